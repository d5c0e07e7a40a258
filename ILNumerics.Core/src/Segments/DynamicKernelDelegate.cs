/*
 * A delegate type taking one untyped object and returning nothing.
 */
namespace ILNumerics.Core.Segments {
    public delegate void DynamicKernelDelegate(object p); 
}
