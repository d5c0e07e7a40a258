using System;
using ILNumerics;
using ILNumerics.Core;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Scheduling;
using static ILNumerics.Scope;


namespace ILNumerics.Core.StorageLayer {

    /// <summary>
    /// Reference-counted array storage; synchronous and asynchronous references are counted apart.
    /// </summary>
    public interface IStorage {

        string ShortInfo();
        string ShortInfo(bool includeType = true, bool includeSize = true, bool includeValues = true, bool includeStorageOrder = true, bool includeDevices = true, bool includeIDs = true, bool includeCounters = true, bool ignoreLocks = false);

        string ToString();

        BaseArray GetBaseArrayClone();

        BaseArray GetBaseArray();

        /// <summary>
        /// indices must point to at least lenIndices readable longs while the call runs.
        /// </summary>
        unsafe IStorage GetCellContentDirect(long* indices, uint lenIndices, uint start); 
        IStorage SetCellContentDirect(BaseArray value, Span<long> indices, uint start, bool allowExpand);

        int ID {get;}

        /// <summary>
        /// Each Retain must be paired with one Release.
        /// </summary>
        void Retain();

        /// <summary>
        /// Pair each asynchronous retain with ReleaseAsynchReference, not with Release.
        /// </summary>
        void RetainAsynchReference(); 

        void Release();

        void ReleaseAsynchReference(); 

        IStorage Clone();

        /// <summary>
        /// NOT FOR USE! INTERNAL USE ONLY!
        /// Get memory handles for the valid or only storage
        /// </summary>
        /// <remarks>THE CALLER IS NOT ALLOWED TO MODIFIY THE RETURNED BUFFER! ===> ONLY FOR READ ACCESS!<br/>
        /// Don't call before the Storage is ready</remarks>
        CountableArray GetHandlesInternal(); 

        /// <summary>
        /// NOT FOR USE! INTERNAL USE ONLY!
        /// </summary>
        /// <param name="handles">New memory handles</param>
        /// <remarks>don't call before the Storage is ready</remarks>
        void SetHandlesInternal(CountableArray handles);

        /// <summary>
        /// NOT FOR USE! INTERNAL USE ONLY!
        /// </summary>
        /// <returns>
        /// A copy to the internal size data structure
        /// </returns>
        /// <remarks>Do not call before the Storage is ready</remarks>
        ILNumerics.Size GetSizeInternal();

        /// <summary>
        /// Several internal members below must not be called until this is true.
        /// </summary>
        bool IsReady {get;}


        bool IsCell {get;}

        /// <summary>
        /// return the version of this Storage
        /// </summary>
        int Version { get;}

        int GetElementTypeLength();

        int GetReferenceCount();

        int GetAsynchReferencesCount(); 

        /// <summary>
        /// Returns storage that no longer shares buffers, for the given device.
        /// </summary>
        IStorage GetDetached(uint targetDeviceID);

        /// <summary>
        /// Precondition: the buffer associated with the caller device must be the Only or Forked buffer
        /// This method will break the share (storage out-broker) while (inplace) preserving the
        /// desired content. 
        /// Postcondition: the buffer associated with the caller device is in state Only and nothing else
        /// </summary>
        /// <param name="deviceIdx">Only or Forked buffers will be transformed to a single Only buffer</param>
        bool DetachBufferSetInplace( uint deviceIdx);

        /// <summary>
        /// May return a different instance, so callers must go on with the returned storage.
        /// </summary>
        IStorage EnsureAsynchWritable();

        /// <summary>
        /// Enter the scope <paramref name="scope"/>
        /// <para>If this storage object was returned outside any scope (on the global context)
        /// it is time now to move the item into the scope</para>
        /// </summary>
        void EnterScope( ScopeInfo scope);

        /// <summary>
        /// Counterpart to EnterScope and called with the same scope.
        /// </summary>
        void LeaveScope( ScopeInfo scope);

        void Finish();
    }

}
