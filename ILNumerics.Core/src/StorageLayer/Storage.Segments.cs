using System;
using System.Threading;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.Segments;
using static ILNumerics.Scope;

namespace ILNumerics.Core.StorageLayer
{
    /// <summary>
    /// What the segment runtime needs of a storage: reference counts (synchronous and asynchronous), the
    /// awaiter that still computes its elements (<see cref="IStateful"/>), and access to its buffers and size.
    /// </summary>
    public abstract partial class BaseStorage<T, LocalT, InT, OutT, RetT, StorageT> : IStorage, IStateful
    {
        static int s_idCounter;

        readonly int m_id = Interlocked.Increment(ref s_idCounter);
        int m_referenceCount = 1;
        int m_asynchReferenceCount;
        int m_version;
        AwaiterBase m_state;
        ScopeInfo m_scope;

        public int ID => m_id;

        public int Version => m_version;

        /// <summary>True, once no awaiter computes the elements of this storage any more.</summary>
        public bool IsReady
        {
            get
            {
                var state = m_state;
                return state == null || state.Completed;
            }
        }

        public bool IsCell => false;

        public int GetElementTypeLength() => (int)SizeOfT;

        public int GetReferenceCount() => Volatile.Read(ref m_referenceCount);

        public int GetAsynchReferencesCount() => Volatile.Read(ref m_asynchReferenceCount);

        public void Retain() => Interlocked.Increment(ref m_referenceCount);

        public void RetainAsynchReference() => Interlocked.Increment(ref m_asynchReferenceCount);

        public void Release()
        {
            if (Interlocked.Decrement(ref m_referenceCount) == 0 && GetAsynchReferencesCount() == 0)
                releaseHandles();
        }

        public void ReleaseAsynchReference()
        {
            if (Interlocked.Decrement(ref m_asynchReferenceCount) == 0 && GetReferenceCount() == 0)
                releaseHandles();
        }

        void releaseHandles()
        {
            Interlocked.Exchange(ref m_handles, null)?.Release();
        }

        public AwaiterBase GetStateRetained() => AwaiterBase.GetStateRetained(ref m_state);

        public AwaiterBase SetEvent(AwaiterBase newValue, AwaiterBase expected)
        {
            var found = AwaiterBase.SetEvent(newValue, expected, ref m_state);
            if (found == expected) Interlocked.Increment(ref m_version);
            return found;
        }

        public CountableArray GetHandlesInternal() => m_handles;

        public void SetHandlesInternal(CountableArray handles)
        {
            handles?.Retain();
            Interlocked.Exchange(ref m_handles, handles)?.Release();
        }

        public Size GetSizeInternal() => m_size;

        /// <summary>Waits until no awaiter computes the elements of this storage any more.</summary>
        public void Finish()
        {
            var state = GetStateRetained();
            if (state == null) return;
            SpinWait.SpinUntil(() => state.Completed);
            state.Release();
            AwaiterBase.ThrowOnError();
        }

        /// <summary>
        /// Gives this storage buffers of its own on <paramref name="deviceIdx"/>, holding the same elements,
        /// if it shares its buffers with other storages.
        /// </summary>
        /// <returns>True, if the buffers were shared and have been copied.</returns>
        public bool DetachBufferSetInplace(uint deviceIdx)
        {
            var handles = m_handles;
            if (handles == null || handles.ReferenceCount <= 1) return false;
            var own = CountableArray.Create();
            own.SetOrReplace((int)deviceIdx, handles[deviceIdx].Clone());
            own.CurrentDeviceIdx = (int)deviceIdx;
            SetHandlesInternal(own);
            own.Release();
            return true;
        }

        public IStorage GetDetached(uint targetDeviceID)
        {
            var ret = (StorageT)Clone();
            ret.DetachBufferSetInplace(targetDeviceID);
            return ret;
        }

        /// <summary>This storage, with buffers of its own, so that an awaiter may write into it.</summary>
        public IStorage EnsureAsynchWritable()
        {
            DetachBufferSetInplace(DeviceManagement.DeviceManager.PinnedDeviceID);
            return this;
        }

        /// <summary>A new storage sharing the buffers and the size of this storage.</summary>
        public IStorage Clone()
        {
            m_handles?.Retain();
            return Create(m_handles, m_size);
        }

        /// <summary>A new storage sharing the buffers and the size of <paramref name="source"/>; null if it is null.</summary>
        public static StorageT Create(StorageT source, bool shareHandles = true)
        {
            if (source == null) return null;
            var ret = (StorageT)source.Clone();
            if (!shareHandles) ret.DetachBufferSetInplace(DeviceManagement.DeviceManager.PinnedDeviceID);
            return ret;
        }

        /// <summary>A new local array over this storage; <paramref name="retain"/> counts the array as an owner.</summary>
        public LocalT GetLocalArray(bool retain)
        {
            if (retain) Retain();
            return GetLocalArray();
        }

        /// <summary>Makes this storage hold the elements of the returned array <paramref name="ret"/>.</summary>
        public void Assign2(RetT ret)
        {
            Assign3(ret.Storage);
        }

        /// <summary>Makes this storage hold the buffers and the size of <paramref name="source"/>.</summary>
        public void Assign3(StorageT source, bool release = true)
        {
            if (ReferenceEquals(source, this)) return;
            SetHandlesInternal(source.m_handles);
            m_size = source.m_size;
            Interlocked.Increment(ref m_version);
            if (release) source.Release();
        }

        public BaseArray GetBaseArray() => GetLocalArray();

        public BaseArray GetBaseArrayClone() => ((StorageT)Clone()).GetLocalArray();

        /// <summary>Storages of numeric arrays hold no cells.</summary>
        public unsafe IStorage GetCellContentDirect(long* indices, uint lenIndices, uint start)
        {
            throw new NotSupportedException("The storage holds no cells.");
        }

        /// <summary>Storages of numeric arrays hold no cells.</summary>
        public IStorage SetCellContentDirect(BaseArray value, Span<long> indices, uint start, bool allowExpand)
        {
            throw new NotSupportedException("The storage holds no cells.");
        }

        public void EnterScope(ScopeInfo scope) => m_scope = scope;

        public void LeaveScope(ScopeInfo scope)
        {
            if (ReferenceEquals(m_scope, scope)) m_scope = null;
        }

        public string ShortInfo() => ShortInfo(true);

        public string ShortInfo(bool includeType = true, bool includeSize = true, bool includeValues = true, bool includeStorageOrder = true, bool includeDevices = true, bool includeIDs = true, bool includeCounters = true, bool ignoreLocks = false)
        {
            var sb = new System.Text.StringBuilder();
            if (includeType) sb.Append(GetType().Name).Append(' ');
            if (includeIDs) sb.Append("ID=").Append(m_id).Append(" vers=").Append(m_version).Append(' ');
            if (includeSize) sb.Append(m_size).Append(' ');
            if (includeStorageOrder && m_size != null) sb.Append(m_size.StorageOrder).Append(' ');
            if (includeDevices) sb.Append("device=").Append(m_handles?.CurrentDeviceIdx ?? -1).Append(' ');
            if (includeCounters) sb.Append("RefC=(").Append(GetReferenceCount()).Append(",Asynch:").Append(GetAsynchReferencesCount()).Append(") ");
            if (includeValues && (ignoreLocks || IsReady) && m_handles != null && m_size != null)
            {
                long n = Math.Min(m_size.NumberOfElements, 10);
                sb.Append('[');
                for (long i = 0; i < n; i++) sb.Append(i > 0 ? " " : "").Append(GetValue(i));
                if (n < m_size.NumberOfElements) sb.Append(" ...");
                sb.Append(']');
            }
            return sb.ToString().TrimEnd();
        }
    }
}
