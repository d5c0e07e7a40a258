/*
 * Binds the OpenCL C API for the rest of the OpenCL layer. Every import names the library
 * "OpenCL", and a static constructor installs an import resolver for the whole assembly, so on
 * Linux that name maps to the versioned loader file before any entry point is bound. Around the
 * raw imports sit the status codes that callers compare results against, a parser that turns the
 * reported version text into a comparable integer, and a wrapper that creates a buffer and returns
 * its managed object. Callers check the returned status codes or errcode values themselves.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ILNumerics.Core.Segments.OpenCL {

    /// <summary>
    /// The project's P/Invoke binding of the OpenCL API (entry points of the OpenCL ICD loader).
    /// </summary>
    /// <remarks>On Linux the ICD loader is installed as 'libOpenCL.so.1' only (the unversioned name comes with
    /// the development package), so the library name <see cref="Library"/> is resolved to that file there.</remarks>
    internal static partial class CL {

        internal const string Library = "OpenCL";

        /// <summary>The file name of the ICD loader on Linux.</summary>
        internal const string LinuxLibrary = "libOpenCL.so.1";

        /// <summary>
        /// A static constructor runs before the first access to any static member, and calling an
        /// extern method counts as such an access, so the resolver is in place before the first
        /// native binding. SetDllImportResolver accepts one resolver per assembly and throws if a
        /// second one is set.
        /// </summary>
        static CL() {
            NativeLibrary.SetDllImportResolver(typeof(CL).Assembly, ResolveLibrary);
        }

        /// <summary>
        /// Returns a handle only for the "OpenCL" name on Linux when the versioned file loads.
        /// Returning IntPtr.Zero hands the name back to the runtime's normal probing, so other
        /// libraries, other systems and a missing libOpenCL.so.1 all follow the usual path.
        /// </summary>
        static IntPtr ResolveLibrary(string name, Assembly assembly, DllImportSearchPath? searchPath) {
            // The name check is required because the resolver is called for every DllImport in the
            // assembly, not only for those of this class.
            if (name == Library && OperatingSystem.IsLinux()
                && NativeLibrary.TryLoad(LinuxLibrary, assembly, searchPath, out IntPtr handle)) {
                return handle;
            }
            return IntPtr.Zero; // default probing
        }

        #region constants
        /// <summary>
        /// Status values that the API functions return, with zero for success and negative values
        /// for errors. SVMBuffer.CreateUnowned compares against CL_SUCCESS, and
        /// Enqueue1DRangeKernel turns CL_INVALID_WORK_GROUP_SIZE into its own exception type.
        /// </summary>
        public const int CL_SUCCESS = 0;
        public const int CL_DEVICE_NOT_FOUND = -1;
        public const int CL_DEVICE_NOT_AVAILABLE = -2;
        public const int CL_MEM_OBJECT_ALLOCATION_FAILURE = -4;
        public const int CL_OUT_OF_RESOURCES = -5;
        public const int CL_OUT_OF_HOST_MEMORY = -6;
        public const int CL_MISALIGNED_SUB_BUFFER_OFFSET = -13;
        public const int CL_INVALID_VALUE = -30;
        public const int CL_INVALID_PLATFORM = -32;
        public const int CL_INVALID_DEVICE = -33;
        public const int CL_INVALID_CONTEXT = -34;
        public const int CL_INVALID_QUEUE_PROPERTIES = -35;
        public const int CL_INVALID_COMMAND_QUEUE = -36;
        public const int CL_INVALID_MEM_OBJECT = -38;
        public const int CL_INVALID_WORK_GROUP_SIZE = -54;
        public const int CL_INVALID_OPERATION = -59;
        public const int CL_PLATFORM_NOT_FOUND_KHR = -1001;

        /// <summary>
        /// OpenCL booleans are uint values. EnqueueReadBuffer and EnqueueWriteBuffer pass one of
        /// these two as the blocking flag.
        /// </summary>
        public const uint CL_TRUE = 1;
        public const uint CL_FALSE = 0;

        /// <summary>Execution status of a completed command (clSetEventCallback).</summary>
        public const int CL_COMPLETE = 0;

        public const uint CL_PLATFORM_NAME = 0x0902;
        #endregion

        #region helpers
        /// <summary>
        /// Converts the version string reported by OpenCL ("OpenCL &lt;major&gt;.&lt;minor&gt; &lt;vendor info&gt;") into
        /// major * 100 + minor * 10, e.g. "OpenCL 1.2 ..." gives 120 and "OpenCL 2.0" gives 200.
        /// </summary>
        internal static uint ParseVersionString(string version) {
            string[] parts = version.Trim().Split(' ');
            // Text with fewer than two space-separated parts, such as "" or "OpenCL", has no
            // version field and is rejected.
            if (parts.Length < 2) {
                throw new FormatException($"Unknown OpenCL version string: '{version}'.");
            }
            // Only the second part is read, so for "OpenCL 3.0 CUDA" the trailing vendor text is
            // ignored and "3.0" splits into "3" and "0".
            string[] numbers = parts[1].Split('.');
            // For "2.1", the result is 2*100 + 1*10 = 210. Text without a minor part, such as "3",
            // gives 300. A field that is not a number makes uint.Parse throw FormatException.
            return uint.Parse(numbers[0]) * 100 + (numbers.Length > 1 ? uint.Parse(numbers[1]) * 10 : 0);
        }

        /// <summary>Creates a buffer object and wraps it in a <see cref="Buffer"/> (not yet bound to a device).</summary>
        internal static Buffer clCreateBuffer(IntPtr context, MemoryFlags flags, IntPtr size, IntPtr hostPtr, ref int errcode) {
            // The native status goes only into errcode, and a Buffer is returned in either case,
            // so the caller must check errcode before using the buffer. Unlike
            // SVMBuffer.CreateUnowned, this wrapper sets no context, device, length or pointer.
            var buffer = new Buffer();
            buffer.SetID(clCreateBufferNative(context, flags, size, hostPtr, ref errcode));
            return buffer;
        }
        #endregion

        #region platforms and devices
        [DllImport(Library)]
        internal static extern unsafe int clGetPlatformIDs(uint numEntries, IntPtr* platforms, out uint numPlatforms);

        [DllImport(Library)]
        internal static extern int clGetPlatformInfo(IntPtr platform, uint paramName, IntPtr paramValueSize, IntPtr paramValue, ref IntPtr paramValueSizeRet);

        [DllImport(Library)]
        internal static extern unsafe int clGetDeviceIDs(IntPtr platform, DeviceTypes deviceType, uint numEntries, IntPtr* devices, out uint numDevices);

        [DllImport(Library)]
        internal static extern int clGetDeviceInfo(IntPtr device, uint paramName, IntPtr paramValueSize, IntPtr paramValue, ref IntPtr paramValueSizeRet);
        #endregion

        #region contexts and queues
        /// <summary>
        /// The notify delegate is marshalled to a native function pointer, which does not keep the
        /// delegate alive. The delegate therefore has to stay referenced for as long as the context
        /// may call it.
        /// </summary>
        [DllImport(Library)]
        internal static extern IntPtr clCreateContext(IntPtr properties, uint numDevices, IntPtr devices, clCreateContextCallback notify, IntPtr userData, ref int errcode);

        [DllImport(Library)]
        internal static extern unsafe int clGetContextInfo(IntPtr context, ContextInfoNames paramName, IntPtr paramValueSize, void* paramValue, ref IntPtr paramValueSizeRet);

        [DllImport(Library)]
        internal static extern int clRetainContext(IntPtr context);

        [DllImport(Library)]
        internal static extern int clReleaseContext(IntPtr context);

        [DllImport(Library)]
        internal static extern IntPtr clCreateCommandQueue(IntPtr context, IntPtr device, CommandQueueProperties properties, ref int errcode);

        [DllImport(Library)]
        internal static extern IntPtr clCreateCommandQueueWithProperties(IntPtr context, IntPtr device, IntPtr properties, ref int errcode);

        [DllImport(Library)]
        internal static extern int clGetCommandQueueInfo(IntPtr queue, CommandQueueInfoNames paramName, IntPtr paramValueSize, IntPtr paramValue, ref IntPtr paramValueSizeRet);

        [DllImport(Library)]
        internal static extern int clRetainCommandQueue(IntPtr queue);

        [DllImport(Library)]
        internal static extern int clReleaseCommandQueue(IntPtr queue);
        #endregion

        #region memory
        /// <summary>
        /// EntryPoint lets the raw import and the managed clCreateBuffer wrapper above share the
        /// OpenCL name. SVMBuffer.CreateUnowned calls this raw form and sets the ID and the
        /// remaining fields itself.
        /// </summary>
        [DllImport(Library, EntryPoint = "clCreateBuffer")]
        internal static extern IntPtr clCreateBufferNative(IntPtr context, MemoryFlags flags, IntPtr size, IntPtr hostPtr, ref int errcode);

        /// <summary>
        /// Buffer.GetCLReferenceCount passes sizeof(uint) and the address of a local uint here.
        /// </summary>
        [DllImport(Library)]
        internal static extern int clGetMemObjectInfo(IntPtr memobj, uint paramName, IntPtr paramValueSize, IntPtr paramValue, ref IntPtr paramValueSizeRet);

        [DllImport(Library)]
        internal static extern int clReleaseMemObject(IntPtr memobj);
        #endregion

        #region programs and kernels
        /// <summary>
        /// Passing IntPtr.Zero for lengths tells OpenCL that each source string is null-terminated.
        /// </summary>
        [DllImport(Library)]
        internal static extern IntPtr clCreateProgramWithSource(IntPtr context, uint count, string[] strings, IntPtr lengths, ref int errcode);

        [DllImport(Library)]
        internal static extern int clBuildProgram(IntPtr program, uint numDevices, IntPtr[] deviceList, string options, IntPtr notify, IntPtr userData);

        [DllImport(Library)]
        internal static extern int clGetProgramBuildInfo(IntPtr program, IntPtr device, ProgramBuildInfoNames paramName, IntPtr paramValueSize, IntPtr paramValue, ref IntPtr paramValueSizeRet);

        [DllImport(Library)]
        internal static extern int clGetProgramInfo(IntPtr program, ProgramInfoNames paramName, IntPtr paramValueSize, IntPtr paramValue, ref IntPtr paramValueSizeRet);

        [DllImport(Library)]
        internal static extern int clRetainProgram(IntPtr program);

        [DllImport(Library)]
        internal static extern int clReleaseProgram(IntPtr program);

        [DllImport(Library)]
        internal static extern IntPtr clCreateKernel(IntPtr program, string kernelName, ref int errcode);

        [DllImport(Library)]
        internal static extern int clSetKernelArg(IntPtr kernel, uint argIndex, IntPtr argSize, IntPtr argValue);

        [DllImport(Library)]
        internal static extern int clRetainKernel(IntPtr kernel);

        [DllImport(Library)]
        internal static extern int clReleaseKernel(IntPtr kernel);

        [DllImport(Library)]
        internal static extern int clGetKernelInfo(IntPtr kernel, uint paramName, IntPtr paramValueSize, IntPtr paramValue, ref IntPtr paramValueSizeRet);
        #endregion

        #region commands and events
        /// <summary>
        /// Each pointer parameter may be null. Enqueue1DRangeKernel passes null for the offset, for
        /// a local size of 0 so that OpenCL chooses it, and for an empty wait list.
        /// </summary>
        [DllImport(Library)]
        internal static extern unsafe int clEnqueueNDRangeKernel(IntPtr queue, IntPtr kernel, uint workDim, IntPtr* globalWorkOffset, IntPtr* globalWorkSize, IntPtr* localWorkSize, uint numEventsInWaitList, IntPtr* eventWaitList, IntPtr* evnt);

        /// <summary>
        /// The event written to evnt is owned by the caller and must be freed with clReleaseEvent.
        /// EnqueueReadBuffer returns it for that purpose.
        /// </summary>
        [DllImport(Library)]
        internal static extern unsafe int clEnqueueReadBuffer(IntPtr queue, IntPtr buffer, uint blockingRead, IntPtr offset, IntPtr size, IntPtr ptr, uint numEventsInWaitList, IntPtr* eventWaitList, IntPtr* evnt);

        [DllImport(Library)]
        internal static extern unsafe int clEnqueueWriteBuffer(IntPtr queue, IntPtr buffer, uint blockingWrite, IntPtr offset, IntPtr size, IntPtr ptr, uint numEventsInWaitList, IntPtr* eventWaitList, IntPtr* evnt);

        [DllImport(Library)]
        internal static extern unsafe int clEnqueueCopyBuffer(IntPtr queue, IntPtr srcBuffer, IntPtr dstBuffer, IntPtr srcOffset, IntPtr dstOffset, IntPtr size, uint numEventsInWaitList, IntPtr* eventWaitList, IntPtr* evnt);

        [DllImport(Library)]
        internal static extern int clEnqueueFillBuffer(IntPtr queue, IntPtr buffer, IntPtr pattern, IntPtr patternSize, IntPtr offset, IntPtr size, uint numEventsInWaitList, IntPtr eventWaitList, ref IntPtr evnt);

        [DllImport(Library)]
        internal static extern int clEnqueueBarrierWithWaitList(IntPtr queue, uint numEventsInWaitList, ref IntPtr eventWaitList, ref IntPtr evnt);

        /// <summary>
        /// As with context creation, the delegate must outlive the callback.
        /// commandExecCallbackType takes a status such as CL_COMPLETE.
        /// </summary>
        [DllImport(Library)]
        internal static extern int clSetEventCallback(IntPtr evnt, int commandExecCallbackType, clSetEventCallbackDelegate notify, IntPtr userData);

        /// <summary>
        /// Taking the list by ref fits a single event: EnqueueCopyBuffer passes its one event with
        /// numEvents set to 1 when it blocks.
        /// </summary>
        [DllImport(Library)]
        internal static extern int clWaitForEvents(uint numEvents, ref IntPtr eventList);

        [DllImport(Library)]
        internal static extern int clReleaseEvent(IntPtr evnt);
        #endregion
    }
}
