using System;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Arrays
{
    /// <summary>
    /// An array that lives only until it is used once (a returned array): whoever uses it disposes it.
    /// </summary>
    public interface IVolatile : IDisposable { }

    public abstract partial class ConcreteArray<ElementT, LocalT, InT, OutT, RetT, StorageT>
    {
        public override IStorage GetIStorage() => m_storage;
    }
}

namespace ILNumerics
{
    using ILNumerics.Core.StorageLayer;

    public abstract partial class BaseArray
    {
        /// <summary>The storage of this array, as the segment runtime sees it.</summary>
        public abstract IStorage GetIStorage();
    }
}
