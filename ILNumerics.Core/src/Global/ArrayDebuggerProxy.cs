/*
 * Gives the debugger a row-by-row text view of an array. The constructor builds a separate storage
 * over the array's handles and size. Rows renders that storage as text and splits it into lines.
 * Dispose releases the storage, so it belongs after the last read of Rows.
 */
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;
using System;
using System.Diagnostics;

namespace ILNumerics.Core.Global {
    using Settings = ILNumerics.Settings;

    public class ArrayDebuggerProxy<T, LocalT, InT, OutT, RetT, StorageT> : ArrayDebuggerProxyBase
            where LocalT  : Mutable   <T, LocalT, InT, OutT, RetT, StorageT>
            where InT     : Immutable <T, LocalT, InT, OutT, RetT, StorageT>
            where OutT    : Mutable   <T, LocalT, InT, OutT, RetT, StorageT>
            where RetT    : ConcreteRetArray <T, LocalT, InT, OutT, RetT, StorageT>
            where StorageT: BaseStorage <T, LocalT, InT, OutT, RetT, StorageT>, new(){

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        StorageT m_storage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Size Dimensions => m_storage.Size;

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public RowVisualizer[] Rows {
            get {
                // The thread limit is held at one only while the text is built, and the using
                // block restores the previous setting afterwards.
                using (Settings.Ensure(() => Settings.MaxNumberThreads, (uint)1)) {
                    // The per-dimension and total element limits and the storage order are read
                    // from global settings on each access.
                    return RowVisualizer.Convert(m_storage.ToString(Settings.ToStringMaxNumberElementsPerDimension, Settings.ToStringMaxNumberElements, Settings.DefaultStorageOrder).ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
                }
            }
        }

        public ArrayDebuggerProxy(ConcreteArray<T,LocalT, InT, OutT, RetT, StorageT> array) {
            StorageT st = BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>.Create(array.Storage.m_handles, array.Storage.Size);
            st.Detach(0);
            m_storage = st;
        }

        public void Dispose() {
            ((BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>)m_storage).Release();
        }
    }
}
