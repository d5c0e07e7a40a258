namespace ILNumerics.Core.Segments.OpenCL {

    /// <summary>
    /// OpenCL error codes, as returned by the API functions.
    /// </summary>
    public enum ErrorCode {
        MemoryObjectAllocationFailure = -4,
        OutOfResources = -5,
        OutOfHostMemory = -6,
        BuildProgramFailure = -11,
        InvalidValue = -30,
        InvalidContext = -34,
        InvalidHostPointer = -37,
        InvalidBufferSize = -61
    }
}
