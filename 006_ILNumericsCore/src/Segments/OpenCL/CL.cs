using System;
using System.Runtime.InteropServices;

namespace ILNumerics.Core.Segments.OpenCL {

    /// <summary>
    /// The project's P/Invoke binding of the OpenCL API (entry points of the OpenCL ICD loader).
    /// </summary>
    internal static partial class CL {

        internal const string Library = "OpenCL";

        [DllImport(Library)]
        internal static extern int clRetainKernel(IntPtr kernel);

        [DllImport(Library)]
        internal static extern int clReleaseKernel(IntPtr kernel);

        [DllImport(Library)]
        internal static extern int clGetKernelInfo(IntPtr kernel, uint paramName, IntPtr paramValueSize, IntPtr paramValue, ref IntPtr paramValueSizeRet);
    }
}
