using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Internal
{
    /// <summary>
    /// Storage helpers that the awaiters and the generated segment code call. Each accepts a null receiver
    /// (an optional parameter not given).
    /// </summary>
    public static partial class SegmentTypeExtensions
    {
        /// <summary>
        /// The storage that an awaiter fills: <paramref name="storage"/> itself, or a new empty one if it is null.
        /// The awaiter gives it its elements and size when the work completes.
        /// </summary>
        public static StorageT CreateSegmentInternal<T, LocalT, InT, OutT, RetT, StorageT>(this StorageT storage)
            where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
        {
            if (storage != null) return storage;
            return BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>.Create(CountableArray.Create(), new Size(0, 0));
        }

        public static Storage<T> CreateSegmentInternal<T>(this Storage<T> storage)
            => CreateSegmentInternal<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>>(storage);

        public static LogicalStorage CreateSegmentInternal(this LogicalStorage storage)
            => CreateSegmentInternal<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>(storage);

        /// <summary>A return array over <paramref name="storage"/>, or null.</summary>
        public static RetT GetRetArray<T, LocalT, InT, OutT, RetT, StorageT>(this StorageT storage)
            where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
            => storage?.RetArray;

        public static RetArray<T> GetRetArray<T>(this Storage<T> storage) => storage?.RetArray;

        public static RetLogical GetRetArray(this LogicalStorage storage) => storage?.RetArray;

        /// <summary>An input array over <paramref name="storage"/>, or null.</summary>
        public static InT AsInArray<T, LocalT, InT, OutT, RetT, StorageT>(this StorageT storage)
            where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
            => storage?.CreateArray<InT>();

        public static InArray<T> AsInArray<T>(this Storage<T> storage) => storage?.CreateArray<InArray<T>>();

        public static InLogical AsInArray(this LogicalStorage storage) => storage?.CreateArray<InLogical>();

        /// <summary>A return array over <paramref name="storage"/>, or null.</summary>
        public static RetT AsRetArray<T, LocalT, InT, OutT, RetT, StorageT>(this StorageT storage)
            where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
            where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
            where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
            where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
            => storage?.RetArray;

        public static RetArray<T> AsRetArray<T>(this Storage<T> storage) => storage?.RetArray;

        public static RetLogical AsRetArray(this LogicalStorage storage) => storage?.RetArray;
    }
}
