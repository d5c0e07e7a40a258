using ILNumerics.Core.DeviceManagement;

namespace ILNumerics.Core.Segments.OpenCL {

    /// <summary>
    /// Hands work on elements of T to an OpenCL CPU device.
    /// </summary>
    public class ClCPUEnqueuer<T> : Enqueuer<T> {
        public ClCPUEnqueuer(CLCPUDevice device) : base(device) { }
    }
}
