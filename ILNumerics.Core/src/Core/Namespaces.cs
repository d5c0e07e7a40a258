// Namespaces that the files of this part import without using anything from them: each needs to be declared.
namespace ILNumerics.Core.Arrays { }
namespace ILNumerics.Core.DataTypes { }
namespace ILNumerics.Core.Exceptions { }
namespace ILNumerics.Core.Memory { }
namespace ILNumerics.Core.MemoryManagement { }
namespace ILNumerics.Core.Settings { }
namespace ILNumerics.Core.StorageLayerDeclarations { }
namespace ILNumerics.Core.Storages.General { }
namespace ILNumerics.Core.Threading { }
namespace ILNumerics.Core.Functions.Allocations { }
namespace ILNumerics.Core.Functions.Base.Unary { }
namespace ILNumerics.Core.Functions.BuiltInKernels { }
namespace ILNumerics.Core.Functions.CRTP { }
namespace ILNumerics.Core.Functions.InnerLoops { }
namespace ILNumerics.Core.Functions.MathFuncs { }
namespace ILNumerics.Core.Functions.Parameters { }
namespace ILNumerics.Core.Functions.SparseFuncs { }
namespace ILNumerics.Core.Functions.Special { }
namespace ILNumerics.Core.Functions.Templates.Base { }
namespace ILNumerics.Core.Functions.Templates.Derived { }
namespace ILNumerics.Core.Functions.Templates.Special { }
namespace ILNumerics.Core.Functions.Templates.Ufunc { }
namespace ILNumerics.Core.Functions.Templates.Unary { }
namespace ILNumerics.Core.Functions.Types { }
namespace ILNumerics.Core.Functions.Builtin.Broadcasting { }
namespace ILNumerics.Core.Functions.Builtin.Conversion { }
namespace ILNumerics.Core.Functions.Builtin.Specialized { }
namespace ILNumerics.Core.Functions.Builtin.Unary { }
namespace ILNumerics.Exceptions { }
namespace ILNumerics.Logging { }
namespace ILNumerics.Misc { }
namespace ILNumerics.Core.Segments { }
namespace ILNumerics.Core.Segments.Scheduling { }

// Targets of the aliases Apred and Extractor, which the kernel files declare and do not use.
namespace ILNumerics.Storage
{
    /// <summary>
    /// Holds only a nested delegate type. Renaming or removing the class or the delegate would
    /// break the aliases that name them.
    /// </summary>
    internal static class TransparentStorageBase
    {
        /// <summary>
        /// Takes a long index and returns a long. Nothing in these files creates or calls it.
        /// </summary>
        internal delegate long ArrayParameterReductionDelegate(long index);
    }

    /// <summary>
    /// Shaped like TransparentStorageBase: a static class whose only member is a delegate type.
    /// </summary>
    internal static class StorageHelper
    {
        /// <summary>
        /// Has the same long-to-long shape as ArrayParameterReductionDelegate, but it is a distinct
        /// type, so the two do not convert into each other.
        /// </summary>
        internal delegate long IndexReductionDelegate(long index);
    }
}

namespace ILNumerics.Core
{
    // Imported with 'using static' only.
    internal static class CommonStateData { }
    /// <summary>
    /// Like CommonStateData, it is static and empty, so a 'using static' directive that names it
    /// compiles but brings no member into scope.
    /// </summary>
    internal static class ILNumerics_ConsistencyCheck { }
}

namespace ILNumerics.Core.Functions.Builtin.InnerLoops
{
    // Imported with 'using static' only.
    internal static class BuiltinFunctions { }
    /// <summary>
    /// It has no members, so importing it cannot add a name that clashes with a member of
    /// BuiltinFunctions or any other import.
    /// </summary>
    internal static class Utils { }
}
