using System.Reflection;

// The binary event log stores this version in its header and refuses a log without one
// (LogEventBase.ReadHeader); packed kernels carry it too (DynamicKernel.Unpack).
[assembly: AssemblyVersion("7.0.0.0")]
[assembly: AssemblyFileVersion("7.0.0.0")]
