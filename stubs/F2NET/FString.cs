// Stand-in for the F2NET Fortran string type (ILNumerics.F2NET.FString). 006's CLRKernelCompiler only names it
// to find this assembly and add it to the references of the kernels it compiles; nothing uses its members.
namespace ILNumerics.F2NET
{
    /// <summary>Marks the F2NET assembly; has no members.</summary>
    public sealed class FString
    {
    }
}
