using System.Collections.Generic;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics
{
    /// <summary>
    /// The extension members that this assembly calls. The public ExtensionMethods of the numpy part (009)
    /// holds the user-facing ones; it cannot be a partial of this class, because it lives in another assembly.
    /// </summary>
    internal static partial class ExtensionMethods
    {
        /// <summary>Absolute element offsets (base offset included) of <paramref name="size"/> in the given order.</summary>
        public static IEnumerable<long> Iterator(this Size size, StorageOrders order)
        {
            return size.Iterate(order);
        }

        /// <summary>Sets the element at sequential index <paramref name="idx"/> and returns the storage that holds it.</summary>
        public static StorageT SetValue<T, LocalT, InT, OutT, RetT, StorageT>(StorageT storage, T value, long idx, bool allowExpand)
            where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
        {
            storage.SetValueSeq(value, idx);
            return storage;
        }

        extension<T>(Storage<T> storage) where T : unmanaged
        {
            /// <summary>Address of the first element (base offset included) on the host.</summary>
            public unsafe T* Ptr => (T*)storage.Handles[0].Pointer + storage.S.BaseOffset;
        }

        extension<T>(RetArray<T> array) where T : unmanaged
        {
            /// <summary>Address of the first element (base offset included) on the host.</summary>
            public unsafe T* Ptr => array.Storage.Ptr;
        }
    }
}
