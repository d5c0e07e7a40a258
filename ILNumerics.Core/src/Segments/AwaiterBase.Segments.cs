using System;
using System.Threading;
using ILNumerics.Core.Global;

namespace ILNumerics.Core.Segments {

    public abstract partial class AwaiterBase {

        /// <summary>
        /// Registers <paramref name="sink"/> to be signaled on each stage of this awaiter. The sink is
        /// retained until it receives the completed signal. Stages already reached are signaled at once.
        /// </summary>
        /// <returns>False, if this awaiter has completed already; the sink is then not registered.</returns>
        public bool RegisterEventSink(ISignalSink sink, SinkParam userData = null) {
            lock (m_signalLock) {
                if (Completed) {
                    return false;
                }
                var node = InMemoryCache<SinkNode>.Retrieve();
                node.Sink = sink;
                node.Parameter = userData;
                node.Index = (m_lastSink?.Index ?? 0) + 1;
                node.Previous = m_lastSink;
                sink.Retain();
                m_lastSink = node;
            }
            if (m_currentState != 0) {
                SignalSinks();
            }
            return true;
        }

        /// <summary>
        /// Detaches this awaiter from the OpenCL event it waited for.
        /// </summary>
        protected void Unsite() {
            CL_ID = IntPtr.Zero - 1;
        }

        /// <summary>
        /// Returns the sink nodes to their cache before this awaiter is cached.
        /// </summary>
        protected void CleanUpBeforeDisposeOrCache() {
            SinkNode node;
            lock (m_signalLock) {
                node = m_lastSink;
                m_lastSink = null;
                m_nSinksSignaled[0] = m_nSinksSignaled[1] = m_nSinksSignaled[2] = null;
            }
            while (node != null) {
                var prev = node.Previous;
                node.Sink = null;
                node.Parameter = null;
                node.Previous = null;
                InMemoryCache<SinkNode>.Store(node);
                node = prev;
            }
        }
    }
}

namespace ILNumerics.Core.Segments.Awaiter {

    using ILNumerics.Core.DeviceManagement;
    using ILNumerics.Core.MemoryLayer;

    public partial class SegmentAwaiter {

        /// <summary>
        /// Writes the data and size descriptor pointers of all array parameters (inputs first, then outputs)
        /// into the parameter buffer, at the slots 2i and 2i+1 of the segment's kernel parameter offsets, and
        /// sets the work items from the split dimension of the context: <see cref="AwaiterBase.GlobalRange"/>
        /// elements in items of <see cref="AwaiterBase.LocalSize"/> elements each. An empty range is one item
        /// of size 0, which completes the awaiter without running the kernel.
        /// </summary>
        internal unsafe void FinalizeCLRKernelParameters() {
            var offsets = m_segment.KernelParamsOffsetsCLR;
            uint devIdx = Context.DeviceID.GetValueOrDefault();
            int i = 0;
            foreach (var param in m_inputs) {
                writeArrayParameter(param, offsets, i++, devIdx);
            }
            foreach (var param in m_outputs) {
                writeArrayParameter(param, offsets, i++, devIdx);
            }
            long range = Context.SplitDimNode.GRange;
            GlobalRange = range;
            if (range > 0) {
                LocalSize = Math.Max(1, Context.SplitDimNode.LRange);
                WICounter = (range + LocalSize - 1) / LocalSize;
            } else {
                LocalSize = 0;
                WICounter = 1;
            }
        }

        unsafe void writeArrayParameter(ArrayParam param, System.Collections.Generic.IList<(int offset, int size, Type ktype)> offsets, int i, uint devIdx) {
            byte* buffer = (byte*)SegmParamsBuffer;
            nint data = 0;
            long* bsd = null;
            if (param?.Storage != null) {
                data = param.Storage.GetHandlesInternal()[devIdx].Pointer;
                bsd = param.Storage.GetSizeInternal().GetBSD(false);
            }
            *(nint*)(buffer + offsets[2 * i].offset) = data;
            *(long**)(buffer + offsets[2 * i + 1].offset) = bsd;
        }
    }

    /// <summary>
    /// A memory handle taking part in a copy, and whether it is written.
    /// </summary>
    public struct BufferStateTuple {
        public MemoryHandle Handle;
        public bool IsOutput;
    }

    unsafe internal partial class CopyAwaiter {

        /// <summary>
        /// Copies the source buffer into the target buffer, once both are ready: between host buffers here, from and
        /// to OpenCL buffers by a blocking command in the queue of the OpenCL device.
        /// </summary>
        protected void PerformCopy() {
            var from = m_FromBuffer.Handle;
            var to = m_ToBuffer.Handle;
            ulong n = Math.Min(from.Length.ToUInt64(), to.Length.ToUInt64());
            if (from is NativeHostHandle && to is NativeHostHandle) {
                System.Buffer.MemoryCopy((void*)from.Pointer, (void*)to.Pointer, n, n);
                return;
            }
            IntPtr evnt;
            if (from is OpenCL.Buffer source && to is NativeHostHandle) {
                evnt = ((OpenCL.CLDevice)source.Device).CommandQueue.EnqueueReadBuffer(source, to.Pointer, 0, (uint)n, true, null);
            } else if (from is NativeHostHandle && to is OpenCL.Buffer target) {
                evnt = ((OpenCL.CLDevice)target.Device).CommandQueue.EnqueueWriteBuffer(target, from.Pointer, 0, (uint)n, true, null);
            } else if (from is OpenCL.Buffer src && to is OpenCL.Buffer dst && src.Context == dst.Context) {
                evnt = ((OpenCL.CLDevice)dst.Device).CommandQueue.EnqueueCopyBuffer(src, dst, n, true);
            } else {
                throw new NotSupportedException($"Copying from device {m_fromDevId} to device {m_toDevId} is not supported.");
            }
            OpenCL.Buffer.ReleaseState(evnt);
        }
    }
}

namespace ILNumerics.Core.Segments {

    /// <summary>
    /// A byte of CIL code and its position.
    /// </summary>
    public struct IndexedByte {
        public byte IL;
        public int Index;
    }

    /// <summary>
    /// An instruction found by <see cref="CILInstructionsIter{T}"/>: its opcode, its position, its operand
    /// (raw bits, null if none) and the tag extracted for it.
    /// </summary>
    public class OpCodeInfo<T> {
        public System.Reflection.Emit.OpCode OpCode;
        public int Location;
        public object Operand;
        public int OperandLength;
        public T Tag;
    }
}

namespace ILNumerics.Core.Exceptions {

    /// <summary>
    /// Raised when the asynchronous evaluation of an awaiter fails part way: the awaiter's state is
    /// described in <see cref="StateInfo"/>.
    /// </summary>
    public class AsynchPartialStateException : Exception {

        public AsynchPartialStateException(string message, string stateInfo, Exception inner) : base(message, inner) {
            StateInfo = stateInfo;
        }

        public string StateInfo { get; }
    }
}
