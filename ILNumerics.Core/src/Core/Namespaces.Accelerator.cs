// Namespaces that the accelerator's kernel code expressions import without using anything from them.
namespace ILNumerics.Core.Engine { }
namespace ILNumerics.Accelerator.Memory { }
namespace ILNumerics.Accelerator.VirtualCL { }
