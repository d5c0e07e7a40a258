using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Arrays
{
    /// <summary>
    /// An array over a storage. The type parameters name the array family: element type, local, input,
    /// output and return array types, and the storage type.
    /// </summary>
    [System.Diagnostics.DebuggerTypeProxy(typeof(Global.ArrayDebuggerProxy<,,,,,>))]
    public abstract partial class ConcreteArray<ElementT, LocalT, InT, OutT, RetT, StorageT> : BaseArray<ElementT>
        where LocalT : Mutable<ElementT, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<ElementT, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<ElementT, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<ElementT, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<ElementT, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        /// <summary>
        /// Every member below reads through this field, so it must be set before S or StorageOrder
        /// is used.
        /// </summary>
        internal StorageT m_storage;

        /// <summary>
        /// StorageT is a class, so this hands out the same storage object the array holds, and
        /// changes made through it reach this array.
        /// </summary>
        public StorageT Storage => m_storage;

        /// <summary>
        /// The array keeps no size of its own. S is the storage's size, so a change of the
        /// storage's size shows here at once.
        /// </summary>
        public Size S => m_storage.S;

        /// <summary>
        /// Also read from the storage's size, so order and shape always come from the same object.
        /// </summary>
        public StorageOrders StorageOrder => m_storage.S.StorageOrder;
    }

    /// <summary>An array whose elements may be changed.</summary>
    public abstract partial class Mutable<T, LocalT, InT, OutT, RetT, StorageT> : ConcreteArray<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    { }

    /// <summary>An array that is only read.</summary>
    public abstract partial class Immutable<T, LocalT, InT, OutT, RetT, StorageT> : ConcreteArray<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    { }

    /// <summary>A temporary array, returned from a function.</summary>
    public abstract partial class ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT> : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    { }
}

namespace ILNumerics
{
    /// <summary>Base of all arrays.</summary>
    public abstract partial class BaseArray { }

    /// <summary>Base of all arrays of element type T.</summary>
    public abstract partial class BaseArray<T> : BaseArray { }

    public partial class Array<T> : Mutable<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>> { }
    public partial class InArray<T> : Immutable<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>> { }
    public partial class OutArray<T> : Mutable<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>> { }
    public partial class RetArray<T> : ConcreteRetArray<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>> { }

    public partial class Logical : Mutable<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> { }
    public partial class InLogical : Immutable<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> { }
    public partial class OutLogical : Mutable<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> { }
    public partial class RetLogical : ConcreteRetArray<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> { }
}
