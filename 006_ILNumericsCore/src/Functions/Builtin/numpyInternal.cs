namespace ILNumerics.Core.Functions.Builtin
{
    /// <summary>
    /// The numpy-style functions behind ILNumerics.numpy and the numpy extension methods.
    /// </summary>
    public static partial class numpyInternal
    {
    }
}
