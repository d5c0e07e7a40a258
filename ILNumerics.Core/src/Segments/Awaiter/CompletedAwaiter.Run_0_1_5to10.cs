/*
 * Runs a caller-supplied work delegate that takes five to ten arguments and returns one array.
 * Each Run_0_1_N method gets a CompletedAwaiter from Create and initialises it for one output
 * parameter with no kernel. It names the awaiter after the delegate and the caller's file, line
 * and member, and creates the output storage whose RetArray it returns. It stores two actions on
 * the awaiter. One only releases the pending kernel count. The other unpacks the arguments kept as
 * a tuple in Workload, calls work, places the result into the output storage and signals
 * completion. Run_0_1_N never calls work itself; work runs only inside that completion action.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using ILNumerics.Core.Global;
using ILNumerics.Core.Internal;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.StorageLayer;

#pragma warning disable 1591
namespace ILNumerics.Core.Segments.Awaiter
{
    using Settings = ILNumerics.Settings;
#pragma warning restore 1591

    /// <summary>
    /// Implements the awaiter interface for segments which don't use kernels. 
    /// </summary>
    public partial class CompletedAwaiter : SegmentAwaiter, ICacheable<CompletedAwaiter>
    {

        /// <summary>
        /// Creates an awaiter of a statix method segments which completes directly after the work method was finished synchronously (and not via kernels)
        /// </summary>
        /// <remarks> 1 parameters - one output array</remarks>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_0_1_5<Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T>(Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Func<Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName]string origMemberName = "", [CallerFilePath]string origSourceFilePath = "", [CallerLineNumber]int origSourceLineNumber = 0)
        {
            // One output array, so Init is told to expect one parameter and the buffer action
            // below loops exactly once.
            const int paramsCount = 1;
            CompletedAwaiter aw = CompletedAwaiter.Create();

            // Init gets null and zero for everything except the parameter count, because the
            // computation lives in m_completedAction rather than in a kernel.
            aw.Init<byte, Func<byte>>(null, null, 0UL, null, paramsCount);
            // If work.Method is null, the name falls back to this method's own name, Run_0_1_5.
            // The next line appends file, line and member, which the caller-info attributes fill
            // in at the call site. A name might read Solve[Calc.cs,42:Compute].
            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += string.Format("[{0},{1}:{2}]", origSourceFilePath, origSourceLineNumber, origMemberName);
            // Records the caller's invocation counter on the awaiter context.
            aw.Context.InvocationIdent = invocCount;
            // The body runs inside the scope of the disposable returned by SegmentLock.Release,
            // which is disposed only after OnCompleted returns. The action reads the storage
            // registered by SetKernelArguments and the tuple in Workload, so both must be set
            // before anything can trigger it.
            aw.m_completedAction = awaiter => {
                using (var lockDispose =
                    SegmentLock.Release(awaiter.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    // Index 0 is the single storage passed to SetKernelArguments below, the same
                    // storage that backs the RetArray returned to the caller. Assign2 places
                    // work's result there.
                    var outStorage_0 = awaiter.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    (Sc0T a0, Sc1T a1, Sc2T a2, Sc3T a3, Sc4T a4) = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T))awaiter.Workload;
                    outStorage_0.Assign2(work(a0, a1, a2, a3, a4));

                    // OnCompleted follows Assign2, so completion is signalled only after the
                    // result is stored in the output storage.
                    awaiter.OnCompleted();
                }
            }; Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // RunCount has just been incremented atomically, once per Run call at setup time, not
            // when work executes. This action allocates nothing. It only calls
            // ReleasePendingKernel(false) paramsCount times, which here is once.
            aw.m_allocateBuffersAction = awaiter => { for(var i = 0; i < paramsCount; i++) awaiter.ReleasePendingKernel(false); };
            Storage<Out0T> outStorage_0 = null;


            // CreateSegmentInternal receives the still-null local and returns the storage that is
            // used from here on.
            outStorage_0 = SegmentTypeExtensions.CreateSegmentInternal(outStorage_0);
            RetArray<Out0T> outArr_0 = SegmentTypeExtensions.GetRetArray(outStorage_0); // possibly an empty RetArray only here !
            // Registers that storage as the awaiter's only output, which the completion action
            // later reads back as OutputStorages[0].
            aw.SetKernelArguments(outStorage_0, null, true);

            // Arguments are captured here in order Sc0 to Sc4 and deconstructed in the same order
            // as a0 to a4 in the completion action. Changing either order alone would pass them to
            // work in the wrong positions.
            aw.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4);
            // Setup is marked complete only after the name, actions, output storage and workload
            // are all in place.
            aw.SetSetupCompleted();
            // Both branches end with ReleasePendingSize(true). With binary logging on, Retain and
            // Release add an extra hold on aw around the log call and that release, so aw stays
            // held while the created event referencing it is built.
            if (aw.Context.BinloggingEnabled)
            {
                aw.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks), false);

                aw.ReleasePendingSize(true);
                aw.Release();
            }
            else
            {
                aw.ReleasePendingSize(true);
            }


            // The RetArray is handed back now. Its content comes from the storage that the
            // completion action fills via Assign2.
            return outArr_0;
        }	/// <summary>
        /// Creates an awaiter of a statix method segments which completes directly after the work method was finished synchronously (and not via kernels)
        /// </summary>
        /// <remarks> 1 parameters - one output array</remarks>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_0_1_6<Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T>(Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Sc5T Sc5, Func<Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName]string origMemberName = "", [CallerFilePath]string origSourceFilePath = "", [CallerLineNumber]int origSourceLineNumber = 0)
        {
            // Same flow as Run_0_1_5 with six arguments; still one output, so paramsCount stays 1.
            const int paramsCount = 1;
            CompletedAwaiter aw = CompletedAwaiter.Create();

            aw.Init<byte, Func<byte>>(null, null, 0UL, null, paramsCount);
            // The fallback name here is Run_0_1_6, since GetCurrentMethod refers to this method.
            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += string.Format("[{0},{1}:{2}]", origSourceFilePath, origSourceLineNumber, origMemberName);
            aw.Context.InvocationIdent = invocCount;
            // As in the five-argument form, this action is the only place work is called. It
            // depends on Workload and OutputStorages[0] set later in this method.
            aw.m_completedAction = awaiter => {
                using (var lockDispose =
                    SegmentLock.Release(awaiter.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var outStorage_0 = awaiter.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    (Sc0T a0, Sc1T a1, Sc2T a2, Sc3T a3, Sc4T a4, Sc5T a5) = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T))awaiter.Workload;
                    outStorage_0.Assign2(work(a0, a1, a2, a3, a4, a5));

                    awaiter.OnCompleted();
                }
            }; Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            aw.m_allocateBuffersAction = awaiter => { for(var i = 0; i < paramsCount; i++) awaiter.ReleasePendingKernel(false); };
            Storage<Out0T> outStorage_0 = null;


            outStorage_0 = SegmentTypeExtensions.CreateSegmentInternal(outStorage_0);
            RetArray<Out0T> outArr_0 = SegmentTypeExtensions.GetRetArray(outStorage_0); // possibly an empty RetArray only here !
            aw.SetKernelArguments(outStorage_0, null, true);

            // A six-element tuple, read back as a0 to a5 in the completion action. Its element
            // types must match the cast there, or the cast fails at run time.
            aw.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4, Sc5);
            aw.SetSetupCompleted();
            // Same logging bracket as above. Without binary logging, only the pending size is
            // released.
            if (aw.Context.BinloggingEnabled)
            {
                aw.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks), false);

                aw.ReleasePendingSize(true);
                aw.Release();
            }
            else
            {
                aw.ReleasePendingSize(true);
            }


            return outArr_0;
        }	/// <summary>
        /// Creates an awaiter of a statix method segments which completes directly after the work method was finished synchronously (and not via kernels)
        /// </summary>
        /// <remarks> 1 parameters - one output array</remarks>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_0_1_7<Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T>(Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Sc5T Sc5, Sc6T Sc6, Func<Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName]string origMemberName = "", [CallerFilePath]string origSourceFilePath = "", [CallerLineNumber]int origSourceLineNumber = 0)
        {
            // Seven arguments, one output. The workload tuple is the largest that fits a single
            // ValueTuple without nesting.
            const int paramsCount = 1;
            CompletedAwaiter aw = CompletedAwaiter.Create();

            aw.Init<byte, Func<byte>>(null, null, 0UL, null, paramsCount);
            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += string.Format("[{0},{1}:{2}]", origSourceFilePath, origSourceLineNumber, origMemberName);
            aw.Context.InvocationIdent = invocCount;
            // The deconstruction below uses the same seven type parameters in the same order as
            // the tuple stored in Workload.
            aw.m_completedAction = awaiter => {
                using (var lockDispose =
                    SegmentLock.Release(awaiter.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var outStorage_0 = awaiter.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    (Sc0T a0, Sc1T a1, Sc2T a2, Sc3T a3, Sc4T a4, Sc5T a5, Sc6T a6) = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T))awaiter.Workload;
                    outStorage_0.Assign2(work(a0, a1, a2, a3, a4, a5, a6));

                    awaiter.OnCompleted();
                }
            }; Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            aw.m_allocateBuffersAction = awaiter => { for(var i = 0; i < paramsCount; i++) awaiter.ReleasePendingKernel(false); };
            Storage<Out0T> outStorage_0 = null;


            outStorage_0 = SegmentTypeExtensions.CreateSegmentInternal(outStorage_0);
            RetArray<Out0T> outArr_0 = SegmentTypeExtensions.GetRetArray(outStorage_0); // possibly an empty RetArray only here !
            aw.SetKernelArguments(outStorage_0, null, true);

            // Seven elements fill one ValueTuple exactly. The eight-argument and larger forms
            // below nest the extra elements in the tuple's Rest field, which the tuple syntax
            // hides.
            aw.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6);
            aw.SetSetupCompleted();
            if (aw.Context.BinloggingEnabled)
            {
                aw.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks), false);

                aw.ReleasePendingSize(true);
                aw.Release();
            }
            else
            {
                aw.ReleasePendingSize(true);
            }


            return outArr_0;
        }	/// <summary>
        /// Creates an awaiter of a statix method segments which completes directly after the work method was finished synchronously (and not via kernels)
        /// </summary>
        /// <remarks> 1 parameters - one output array</remarks>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_0_1_8<Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T>(Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Sc5T Sc5, Sc6T Sc6, Sc7T Sc7, Func<Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName]string origMemberName = "", [CallerFilePath]string origSourceFilePath = "", [CallerLineNumber]int origSourceLineNumber = 0)
        {
            // Eight arguments, one output. paramsCount still counts outputs, not inputs, so it
            // stays 1.
            const int paramsCount = 1;
            CompletedAwaiter aw = CompletedAwaiter.Create();

            aw.Init<byte, Func<byte>>(null, null, 0UL, null, paramsCount);
            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += string.Format("[{0},{1}:{2}]", origSourceFilePath, origSourceLineNumber, origMemberName);
            aw.Context.InvocationIdent = invocCount;
            aw.m_completedAction = awaiter => {
                using (var lockDispose =
                    SegmentLock.Release(awaiter.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var outStorage_0 = awaiter.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    (Sc0T a0, Sc1T a1, Sc2T a2, Sc3T a3, Sc4T a4, Sc5T a5, Sc6T a6, Sc7T a7) = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T))awaiter.Workload;
                    outStorage_0.Assign2(work(a0, a1, a2, a3, a4, a5, a6, a7));

                    awaiter.OnCompleted();
                }
            }; Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            aw.m_allocateBuffersAction = awaiter => { for(var i = 0; i < paramsCount; i++) awaiter.ReleasePendingKernel(false); };
            Storage<Out0T> outStorage_0 = null;


            outStorage_0 = SegmentTypeExtensions.CreateSegmentInternal(outStorage_0);
            RetArray<Out0T> outArr_0 = SegmentTypeExtensions.GetRetArray(outStorage_0); // possibly an empty RetArray only here !
            aw.SetKernelArguments(outStorage_0, null, true);

            // Stored as seven elements plus a nested tuple holding Sc7, matching the shape the
            // completion action casts to.
            aw.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6, Sc7);
            aw.SetSetupCompleted();
            // As in the other overloads, the extra Retain is paired with a Release in the same
            // branch, so the hold count is unchanged after the block.
            if (aw.Context.BinloggingEnabled)
            {
                aw.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks), false);

                aw.ReleasePendingSize(true);
                aw.Release();
            }
            else
            {
                aw.ReleasePendingSize(true);
            }


            return outArr_0;
        }	/// <summary>
        /// Creates an awaiter of a statix method segments which completes directly after the work method was finished synchronously (and not via kernels)
        /// </summary>
        /// <remarks> 1 parameters - one output array</remarks>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_0_1_9<Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T, Sc8T>(Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Sc5T Sc5, Sc6T Sc6, Sc7T Sc7, Sc8T Sc8, Func<Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T, Sc8T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName]string origMemberName = "", [CallerFilePath]string origSourceFilePath = "", [CallerLineNumber]int origSourceLineNumber = 0)
        {
            // Nine arguments, one output. Only the arity and type parameters differ from the other
            // overloads.
            const int paramsCount = 1;
            CompletedAwaiter aw = CompletedAwaiter.Create();

            aw.Init<byte, Func<byte>>(null, null, 0UL, null, paramsCount);
            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += string.Format("[{0},{1}:{2}]", origSourceFilePath, origSourceLineNumber, origMemberName);
            aw.Context.InvocationIdent = invocCount;
            // work receives a0 to a8 in declaration order, and its RetArray result goes into the
            // output storage through Assign2.
            aw.m_completedAction = awaiter => {
                using (var lockDispose =
                    SegmentLock.Release(awaiter.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    var outStorage_0 = awaiter.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    (Sc0T a0, Sc1T a1, Sc2T a2, Sc3T a3, Sc4T a4, Sc5T a5, Sc6T a6, Sc7T a7, Sc8T a8) = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T, Sc8T))awaiter.Workload;
                    outStorage_0.Assign2(work(a0, a1, a2, a3, a4, a5, a6, a7, a8));

                    awaiter.OnCompleted();
                }
            }; Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            aw.m_allocateBuffersAction = awaiter => { for(var i = 0; i < paramsCount; i++) awaiter.ReleasePendingKernel(false); };
            Storage<Out0T> outStorage_0 = null;


            outStorage_0 = SegmentTypeExtensions.CreateSegmentInternal(outStorage_0);
            RetArray<Out0T> outArr_0 = SegmentTypeExtensions.GetRetArray(outStorage_0); // possibly an empty RetArray only here !
            aw.SetKernelArguments(outStorage_0, null, true);

            // Nine arguments become seven top-level elements plus a nested two-element tuple
            // holding Sc7 and Sc8.
            aw.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6, Sc7, Sc8);
            aw.SetSetupCompleted();
            if (aw.Context.BinloggingEnabled)
            {
                aw.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks), false);

                aw.ReleasePendingSize(true);
                aw.Release();
            }
            else
            {
                aw.ReleasePendingSize(true);
            }


            // Returned immediately. Any caller waiting on the result relies on the completion
            // action having filled the storage.
            return outArr_0;
        }	/// <summary>
        /// Creates an awaiter of a statix method segments which completes directly after the work method was finished synchronously (and not via kernels)
        /// </summary>
        /// <remarks> 1 parameters - one output array</remarks>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_0_1_10<Out0T, Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T, Sc8T, Sc9T>(Sc0T Sc0, Sc1T Sc1, Sc2T Sc2, Sc3T Sc3, Sc4T Sc4, Sc5T Sc5, Sc6T Sc6, Sc7T Sc7, Sc8T Sc8, Sc9T Sc9, Func<Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T, Sc8T, Sc9T, RetArray<Out0T>> work, ulong invocCount, [CallerMemberName]string origMemberName = "", [CallerFilePath]string origSourceFilePath = "", [CallerLineNumber]int origSourceLineNumber = 0)
        {
            // Ten arguments, the largest arity in this set, still with a single output array.
            const int paramsCount = 1;
            CompletedAwaiter aw = CompletedAwaiter.Create();

            aw.Init<byte, Func<byte>>(null, null, 0UL, null, paramsCount);
            // The fallback name here is Run_0_1_10.
            aw.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            aw.Name += string.Format("[{0},{1}:{2}]", origSourceFilePath, origSourceLineNumber, origMemberName);
            aw.Context.InvocationIdent = invocCount;
            aw.m_completedAction = awaiter => {
                using (var lockDispose =
                    SegmentLock.Release(awaiter.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    // The storage fetched here is the one created further down by
                    // CreateSegmentInternal, so this action must not run before
                    // SetKernelArguments.
                    var outStorage_0 = awaiter.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    (Sc0T a0, Sc1T a1, Sc2T a2, Sc3T a3, Sc4T a4, Sc5T a5, Sc6T a6, Sc7T a7, Sc8T a8, Sc9T a9) = ((Sc0T, Sc1T, Sc2T, Sc3T, Sc4T, Sc5T, Sc6T, Sc7T, Sc8T, Sc9T))awaiter.Workload;
                    outStorage_0.Assign2(work(a0, a1, a2, a3, a4, a5, a6, a7, a8, a9));

                    awaiter.OnCompleted();
                }
            }; Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            aw.m_allocateBuffersAction = awaiter => { for(var i = 0; i < paramsCount; i++) awaiter.ReleasePendingKernel(false); };
            Storage<Out0T> outStorage_0 = null;


            outStorage_0 = SegmentTypeExtensions.CreateSegmentInternal(outStorage_0);
            RetArray<Out0T> outArr_0 = SegmentTypeExtensions.GetRetArray(outStorage_0); // possibly an empty RetArray only here !
            aw.SetKernelArguments(outStorage_0, null, true);

            // Ten elements become seven top-level elements plus a nested three-element tuple
            // holding Sc7 to Sc9, unpacked into a7 to a9 by the completion action.
            aw.Workload = (Sc0, Sc1, Sc2, Sc3, Sc4, Sc5, Sc6, Sc7, Sc8, Sc9);
            aw.SetSetupCompleted();
            // In both branches ReleasePendingSize(true) runs exactly once, after
            // SetSetupCompleted.
            if (aw.Context.BinloggingEnabled)
            {
                aw.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(aw, work.Method.Name, aw.StartedTicks), false);

                aw.ReleasePendingSize(true);
                aw.Release();
            }
            else
            {
                aw.ReleasePendingSize(true);
            }


            // Like every overload here, returns the RetArray of the single output storage; work is
            // invoked only from m_completedAction.
            return outArr_0;
        }	}
}
