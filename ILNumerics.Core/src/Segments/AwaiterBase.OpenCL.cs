using System;
using ILNumerics.Core.Segments.OpenCL;

namespace ILNumerics.Core.Segments {

    public abstract partial class AwaiterBase {

        /// <summary>
        /// Sites this awaiter on the OpenCL event <paramref name="clEvent"/> (owned by the caller, released here): the
        /// awaiter completes when the command of the event has completed (<see cref="CLCallback"/>).
        /// </summary>
        /// <param name="wait">True: blocks until the command has completed; false: returns at once.</param>
        internal void Site(nint clEvent, bool wait) {
            CL_ID = clEvent;
            int err = CL.clSetEventCallback(clEvent, CL.CL_COMPLETE, DelegateKeepAlive, IntPtr.Zero);
            if (err != CL.CL_SUCCESS) {
                throw new InvalidOperationException($"{err}: The awaiter could not be sited on the OpenCL event.");
            }
            if (wait) {
                CL.clWaitForEvents(1, ref clEvent);
            }
            CL.clReleaseEvent(clEvent);
        }
    }
}
