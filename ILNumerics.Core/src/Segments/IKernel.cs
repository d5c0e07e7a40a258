/*
 * Describes what a kernel supplies to its users: a name, code text per context, an identifier, its
 * parameters and a bitmask of elements that may be specialized, together with the flag enums used
 * for that mask and for parameter qualifiers. A second namespace holds numeric constants and
 * callback signatures of the OpenCL standard, so enum members can be passed to or compared with
 * native OpenCL values without translation, and their numbers must not be changed.
 */
using ILNumerics.Core.Segments;
using System.Collections.Generic;

namespace ILNumerics.Core.Segments { 

    public interface IKernel {

        string GetName();

        /// <summary>
        /// Only the code text is requested with a context; name, identifier and parameters take no
        /// argument.
        /// </summary>
        string GetCode( ExecutionContext context);

        string GetIdentifier();

        /// <summary>
        /// Returned as IEnumerable, so a caller that needs a count or an index has to materialize
        /// the sequence first.
        /// </summary>
        IEnumerable<Parameter> GetParameters();


        // conditionally specializable elements: 
        //      algorithms, unroll@idx, unroll@factor, vector@idx, vector@factor, arraystyle, 
        //      wdim0@idx, splitdim, cost, BSD datafields
        //      BSDsFull -> datafield, algorithm, arraystyle, splitdim, 
        //
        SpecializeFlags GetSpecializeFlags(); 
    }

    /// <summary>
    /// Each member is one bit and members combine with |; bits 14 to 19 are unassigned, so
    /// DataArray and ScalarArray sit at bits 20 and 21.
    /// </summary>
    [System.Flags]
    public enum SpecializeFlags : uint {
        None            = 0,
        Algorithm       = 1 << 0,
        UnrollIndex     = 1 << 1,
        UnrollFactor    = 1 << 2,
        VectorIndex     = 1 << 3,
        VectorFactor    = 1 << 4,
        SplitDim        = 1 << 5,
        Wdim0Index      = 1 << 6,
        ChunkLength     = 1 << 7,
        BSDsNDims       = 1 << 8,
        BSDsNELements   = 1 << 9,
        BSDsOffsets     = 1 << 10,
        BSDsLengths     = 1 << 11,
        BSDsStrides     = 1 << 12,
        /// <summary>
        /// BSDsAll covers bits 8 to 12: 256+512+1024+2048+4096 = 7936, or 0x1F00.
        /// </summary>
        BSDsAll         = BSDsNDims | BSDsNELements| BSDsOffsets| BSDsLengths| BSDsStrides,
        ArrayStyle      = 1 << 13,
        DataArray       = 1 << 20,
        ScalarArray     = 1 << 21,

        /// <summary>
        /// Default = 1+2+4+8+16+32 + 256 + 8192 = 8511 (0x213F); it excludes Wdim0Index,
        /// ChunkLength, every BSD field except NDims, DataArray and ScalarArray.
        /// </summary>
        Default = Algorithm | UnrollIndex | UnrollFactor | VectorIndex | VectorFactor | SplitDim | BSDsNDims | ArrayStyle
    };

    /// <summary>
    /// Input through Const take the implicit values 0 to 4 and act as one ordinal, while Global,
    /// Restrict and Constant use bits 8, 9 and 10 above it; e.g. Output | Restrict = 1 + 512 = 513,
    /// and masking with 0xFF gives back Output.
    /// </summary>
    [System.Flags]
    public enum ParameterQualifiers  { 
        /// <summary>
        /// Input has the value 0, the same as an empty combination, so a bitwise test such as
        /// HasFlag(Input) is true for every value.
        /// </summary>
        Input, 
        Output, 
        Scalar, 
        __global, 
        Const,
        // Flags, combined by the kernel writers of the accelerator.
        Global = 1 << 8,
        Restrict = 1 << 9,
        Constant = 1 << 10
    };

}

namespace ILNumerics.Core.Segments.OpenCL {

    /// <summary>
    /// These are the OpenCL build-status codes that a BUILD_STATUS query via ProgramBuildInfoNames
    /// yields; IN_PROGRESS means the build has not finished.
    /// </summary>
    public enum BuildStatus {
        SUCCESS                     = 0, 
        NONE                        = -1,   // CL_BUILD_NONE
        ERROR                       = -2,   // CL_BUILD_ERROR,
        IN_PROGRESS                 = -3    // CL_BUILD_IN_PROGRESS
    }

    /// <summary>
    /// uint matches the 32-bit OpenCL info type; SIZE and DEVICE_DEFAULT concern device-side
    /// queues.
    /// </summary>
    public enum CommandQueueInfoNames : uint { 
        CONTEXT                     = 0x1090, 
        DEVICE                      = 0x1091,
        REFERENCE_COUNT             = 0x1092,
        PROPERTIES                  = 0x1093,
        SIZE                        = 0x1094,
        DEVICE_DEFAULT              = 0x1095
    }

    /// <summary>
    /// ulong matches the 64-bit OpenCL bitfield; e.g. OUT_OF_ORDER_EXEC_MODE_ENABLE |
    /// PROFILING_ENABLE = 3. Under the standard, ON_DEVICE_DEFAULT is valid only together with
    /// ON_DEVICE.
    /// </summary>
    [System.Flags]
    public enum CommandQueueProperties : ulong { 
        OUT_OF_ORDER_EXEC_MODE_ENABLE       = (1 << 0), 
        PROFILING_ENABLE                    = (1 << 1),
        ON_DEVICE                           = (1 << 2),     
        ON_DEVICE_DEFAULT                   = (1 << 3)
    }  

    public enum ContextInfoNames {
        REFERENCE_COUNT                   = 0x1080,
        DEVICES                           = 0x1081,
        PROPERTIES                        = 0x1082,
        NUM_DEVICES                       = 0x1083
    }

    /// <summary>
    /// Unlike clCreateContextCallback, this form takes the error text as a string and private data
    /// as a byte array, with no separate size argument.
    /// </summary>
    public delegate void ContextNotify( string errorInfo, byte[] privateInfo, System.IntPtr userData);

    /// <summary>
    /// Each value is a property name in a zero-terminated name/value list, e.g. {PLATFORM,
    /// platformHandle, 0}.
    /// </summary>
    public enum ContextProperties { 
        PLATFORM                            = 0x1084,
        INTEROP_USER_SYNC                   = 0x1085
    }
    /// <summary>
    /// uint matches the 32-bit OpenCL info type; values run from 0x1000 to 0x105D, and 0x1033 has
    /// no member here.
    /// </summary>
    public enum DeviceInfos : uint { 
        TYPE                            = 0x1000,
        VENDOR_ID                       = 0x1001,
        MAX_COMPUTE_UNITS               = 0x1002,
        MAX_WORK_ITEM_DIMENSIONS        = 0x1003,
        MAX_WORK_GROUP_SIZE             = 0x1004,
        MAX_WORK_ITEM_SIZES             = 0x1005,
        PREFERRED_VECTOR_WIDTH_CHAR     = 0x1006,
        PREFERRED_VECTOR_WIDTH_SHORT    = 0x1007,
        PREFERRED_VECTOR_WIDTH_INT      = 0x1008,
        PREFERRED_VECTOR_WIDTH_LONG     = 0x1009,
        PREFERRED_VECTOR_WIDTH_FLOAT    = 0x100A,
        PREFERRED_VECTOR_WIDTH_DOUBLE   = 0x100B,
        MAX_CLOCK_FREQUENCY             = 0x100C,
        ADDRESS_BITS                    = 0x100D,
        MAX_READ_IMAGE_ARGS             = 0x100E,
        MAX_WRITE_IMAGE_ARGS            = 0x100F,
        MAX_MEM_ALLOC_SIZE              = 0x1010,
        IMAGE2D_MAX_WIDTH               = 0x1011,
        IMAGE2D_MAX_HEIGHT              = 0x1012,
        IMAGE3D_MAX_WIDTH               = 0x1013,
        IMAGE3D_MAX_HEIGHT              = 0x1014,
        IMAGE3D_MAX_DEPTH               = 0x1015,
        IMAGE_SUPPORT                   = 0x1016,
        MAX_PARAMETER_SIZE              = 0x1017,
        MAX_SAMPLERS                    = 0x1018,
        MEM_BASE_ADDR_ALIGN             = 0x1019,
        MIN_DATA_TYPE_ALIGN_SIZE        = 0x101A,
        SINGLE_FP_CONFIG                = 0x101B,
        GLOBAL_MEM_CACHE_TYPE           = 0x101C,
        GLOBAL_MEM_CACHELINE_SIZE       = 0x101D,
        GLOBAL_MEM_CACHE_SIZE           = 0x101E,
        GLOBAL_MEM_SIZE                 = 0x101F,
        MAX_CONSTANT_BUFFER_SIZE        = 0x1020,
        MAX_CONSTANT_ARGS               = 0x1021,
        LOCAL_MEM_TYPE                  = 0x1022,
        LOCAL_MEM_SIZE                  = 0x1023,
        ERROR_CORRECTION_SUPPORT        = 0x1024,
        PROFILING_TIMER_RESOLUTION      = 0x1025,
        ENDIAN_LITTLE                   = 0x1026,
        AVAILABLE                       = 0x1027,
        COMPILER_AVAILABLE              = 0x1028,
        EXECUTION_CAPABILITIES          = 0x1029,
        QUEUE_PROPERTIES                = 0x102A,
        /// <summary>
        /// Shares 0x102A with QUEUE_PROPERTIES, so both names make the same query, and ToString on
        /// that number may return either name.
        /// </summary>
        QUEUE_ON_HOST_PROPERTIES        = 0x102A,
        NAME                            = 0x102B,
        VENDOR                          = 0x102C,
        CL_DRIVER_VERSION               = 0x102D,
        PROFILE                         = 0x102E,
        VERSION                         = 0x102F,
        EXTENSIONS                      = 0x1030,
        PLATFORM                        = 0x1031,
        DOUBLE_FP_CONFIG                = 0x1032,
        PREFERRED_VECTOR_WIDTH_HALF     = 0x1034,
        HOST_UNIFIED_MEMORY             = 0x1035,
        NATIVE_VECTOR_WIDTH_CHAR        = 0x1036,
        NATIVE_VECTOR_WIDTH_SHORT       = 0x1037,
        NATIVE_VECTOR_WIDTH_INT         = 0x1038,
        NATIVE_VECTOR_WIDTH_LONG        = 0x1039,
        NATIVE_VECTOR_WIDTH_FLOAT       = 0x103A,
        NATIVE_VECTOR_WIDTH_DOUBLE      = 0x103B,
        NATIVE_VECTOR_WIDTH_HALF        = 0x103C,
        OPENCL_C_VERSION                = 0x103D,
        LINKER_AVAILABLE                = 0x103E,
        BUILT_IN_KERNELS                = 0x103F,
        IMAGE_MAX_BUFFER_SIZE           = 0x1040,
        IMAGE_MAX_ARRAY_SIZE            = 0x1041,
        PARENT_DEVICE                   = 0x1042,
        PARTITION_MAX_SUB_DEVICES       = 0x1043,
        PARTITION_PROPERTIES            = 0x1044,
        PARTITION_AFFINITY_DOMAIN       = 0x1045,
        PARTITION_TYPE                  = 0x1046,
        REFERENCE_COUNT                 = 0x1047,
        PREFERRED_INTEROP_USER_SYNC     = 0x1048,
        PRINTF_BUFFER_SIZE              = 0x1049,
        IMAGE_PITCH_ALIGNMENT           = 0x104A,
        IMAGE_BASE_ADDRESS_ALIGNMENT    = 0x104B,
        MAX_READ_WRITE_IMAGE_ARGS       = 0x104C,
        MAX_GLOBAL_VARIABLE_SIZE        = 0x104D,
        QUEUE_ON_DEVICE_PROPERTIES      = 0x104E,
        QUEUE_ON_DEVICE_PREFERRED_SIZE  = 0x104F,
        QUEUE_ON_DEVICE_MAX_SIZE        = 0x1050,
        MAX_ON_DEVICE_QUEUES            = 0x1051,
        MAX_ON_DEVICE_EVENTS            = 0x1052,
        SVM_CAPABILITIES                = 0x1053,
        GLOBAL_VARIABLE_PREFERRED_TOTAL_SIZE  = 0x1054,
        MAX_PIPE_ARGS                    = 0x1055,
        PIPE_MAX_ACTIVE_RESERVATIONS     = 0x1056,
        PIPE_MAX_PACKET_SIZE             = 0x1057,
        PREFERRED_PLATFORM_ATOMIC_ALIGNMENT  = 0x1058,
        PREFERRED_GLOBAL_ATOMIC_ALIGNMENT    = 0x1059,
        PREFERRED_LOCAL_ATOMIC_ALIGNMENT     = 0x105A,
        IL_VERSION                           = 0x105B,
        MAX_NUM_SUB_GROUPS                   = 0x105C,
        SUB_GROUP_INDEPENDENT_FORWARD_PROGRESS = 0x105D
    }

    /// <summary>
    /// Bits returned by the SINGLE_FP_CONFIG and DOUBLE_FP_CONFIG queries; e.g. 0x3E = INF_NAN |
    /// ROUND_TO_NEAREST | ROUND_TO_ZERO | ROUND_TO_INF | FMA, without FP_DENORM.
    /// </summary>
    [System.Flags]  
    public enum FPCapabilities : ulong { 
        FP_DENORM                       = 0x00000001,
        FP_INF_NAN                      = 0x00000002,
        FP_ROUND_TO_NEAREST             = 0x00000004,
        FP_ROUND_TO_ZERO                = 0x00000008,
        FP_ROUND_TO_INF                 = 0x00000010,
        FP_FMA                          = 0x00000020,
        FP_SOFT_FLOAT                   = 0x00000040,
        FP_CORRECTLY_ROUNDED_DIVIDE_SQRT= 0x00000080
    }  

    public enum GlobalMemoryCacheType  { 
	    NONE                            = 0x0,
	    READ_ONLY_CACHE                 = 0x1,
	    READ_WRITE_CACHE                = 0x2,
    }  

    public enum KernelInfoNames {
        FUNCTION_NAME                   = 0x1190,
        NUM_ARGS                        = 0x1191,
        REFERENCE_COUNT                 = 0x1192,
        CONTEXT                         = 0x1193,
        PROGRAM                         = 0x1194,
        ATTRIBUTES                      = 0x1195,
        MAX_NUM_SUB_GROUPS              = 0x11B9,
        COMPILE_NUM_SUB_GROUPS          = 0x11BA
    }

    /// <summary>
    /// Plain values answering LOCAL_MEM_TYPE: LOCAL is dedicated local memory, GLOBAL means local
    /// memory is taken from global memory.
    /// </summary>
    public enum LocalMemoryType  { 
	    NONE                            = 0x0,
	    LOCAL                           = 0x1,
	    GLOBAL                          = 0x2,
    }  

    /// <summary>
    /// ulong matches the 64-bit OpenCL flag type; one access bit is combined with host flags, e.g.
    /// READ_ONLY | COPY_HOST_PTR = 4 + 32 = 36. Bit 6 has no member.
    /// </summary>
    [System.Flags]
    public enum MemoryFlags:ulong { 
        READ_WRITE                      = 1 << 0,
        WRITE_ONLY                      = 1 << 1,
        READ_ONLY                       = 1 << 2,
        USE_HOST_PTR                    = 1 << 3,
        ALLOC_HOST_PTR                  = 1 << 4,
        COPY_HOST_PTR                   = 1 << 5,
        HOST_WRITE_ONLY                 = 1 << 7,
        HOST_READ_ONLY                  = 1 << 8,
        HOST_NO_ACCESS                  = 1 << 9,
        /// <summary>
        /// These SVM bits (1024, 2048) differ from the same-named SVMCapabilities values 0x2 and
        /// 0x8, so the two enums cannot be cast into each other.
        /// </summary>
        SVM_FINE_GRAIN_BUFFER           = 1 << 10,   
        SVM_ATOMICS                     = 1 << 11,
        KERNEL_READ_AND_WRITE           = 1 << 12
    }

    /// <summary>
    /// TYPE yields a MemoryObjectTypes value.
    /// </summary>
    public enum MemoryInfoNames {
        TYPE                            = 0x1100,
        FLAGS                           = 0x1101,
        SIZE                            = 0x1102,
        HOST_PTR                        = 0x1103,
        MAP_COUNT                       = 0x1104,
        REFERENCE_COUNT                 = 0x1105,
        CONTEXT                         = 0x1106,
        ASSOCIATED_MEMOBJECT            = 0x1107,
        OFFSET                          = 0x1108,
        USES_SVM_POINTER                = 0x1109
    }
    public enum MemoryObjectTypes {
        BUFFER                          = 0x10F0,
        IMAGE2D                         = 0x10F1,
        IMAGE3D                         = 0x10F2,
        IMAGE2D_ARRAY                   = 0x10F3,
        IMAGE1D                         = 0x10F4,
        IMAGE1D_ARRAY                   = 0x10F5,
        IMAGE1D_BUFFER                  = 0x10F6,
        PIPE                            = 0x10F7
    }

    public enum PartitionProperties {
        PARTITION_EQUALLY               = 0x1086,
        PARTITION_BY_COUNTS             = 0x1087,
        /// <summary>
        /// BY_COUNTS is followed by compute-unit counts and then this 0 terminator, e.g.
        /// {BY_COUNTS, 4, 2, LIST_END, 0} requests sub-devices of 4 and 2 units.
        /// </summary>
        PARTITION_BY_COUNTS_LIST_END    = 0x0,
        PARTITION_BY_AFFINITY_DOMAIN    = 0x1088
    }

    /// <summary>
    /// Plain ordinals 0 and 1, not OpenCL numbers; the standard reports the profile as text.
    /// </summary>
    public enum Profiles { 
        Full,
        Embedded
    }

    /// <summary>
    /// Each query yields a 64-bit nanosecond device timestamp; COMMAND_END minus COMMAND_START is
    /// the command's run time.
    /// </summary>
    public enum ProfilingInfoNames:uint { 
        COMMAND_QUEUED                  = 0x1280,
        COMMAND_SUBMIT                  = 0x1281,
        COMMAND_START                   = 0x1282,
        COMMAND_END                     = 0x1283,
        COMMAND_COMPLETE_200            = 0x1284
    }

    public enum ProgramBuildInfoNames : uint { 
        BUILD_STATUS                    = 0x1181,
        BUILD_OPTIONS                   = 0x1182,
        BUILD_LOG                       = 0x1183,
        BINARY_TYPE                     = 0x1184,
        BUILD_GLOBAL_VARIABLE_TOTAL_SIZE = 0x1185
    }

    public enum ProgramInfoNames  { 
	    REFERENCE_COUNT                 = 0x1160,
	    CONTEXT                         = 0x1161,
	    NUM_DEVICES                     = 0x1162,
	    DEVICES                         = 0x1163,
	    SOURCE                          = 0x1164,
	    /// <summary>
	    /// BINARY_SIZES and BINARIES hold one entry per device, in the order DEVICES reports.
	    /// </summary>
	    BINARY_SIZES                    = 0x1165,
	    BINARIES                        = 0x1166,
	    NUM_KERNELS                     = 0x1167,
	    KERNEL_NAMES                    = 0x1168,
        IL                              = 0x1169
    }

    /// <summary>
    /// Not marked [Flags] though each value is a distinct bit; a SVM_CAPABILITIES result such as
    /// 0x3 has to be tested bitwise after a cast.
    /// </summary>
    public enum SVMCapabilities  { 
        SVM_COARSE_GRAIN_BUFFER         = 0x1,   
        SVM_FINE_GRAIN_BUFFER           = 0x2,  
        SVM_FINE_GRAIN_SYSTEM           = 0x4,  
        SVM_ATOMICS                     = 0x8,
    }

    /// <summary>
    /// The event handle, its execution status as int, and the user data pointer given at
    /// registration.
    /// </summary>
    public delegate void clSetEventCallbackDelegate( System.IntPtr evnt, int state, System.IntPtr data);

    /// <summary>
    /// All four arguments are raw pointers; errinfo points to a C string and cb gives the byte
    /// length of privateInfo.
    /// </summary>
    public delegate void clCreateContextCallback(System.IntPtr errinfo, System.IntPtr privateInfo, System.IntPtr cb, System.IntPtr userData);
}
