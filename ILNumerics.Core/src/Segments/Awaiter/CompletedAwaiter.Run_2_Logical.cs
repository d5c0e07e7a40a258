/*
 * Runs a function of two arrays that yields one array, in five typed variants that differ only in
 * which inputs and which result hold bool values (LogicalStorage, InLogical, RetLogical) and which
 * use a generic element type. If an input is null or both inputs pass isReadyScalar, each variant
 * calls work at once and returns its result. Otherwise it builds a CompletedAwaiter: it stores a
 * completion action that later runs work and writes the result into an output storage, and it
 * registers the two input storages before the output storage. It then returns the output array
 * once setup is done, and the awaiter runs work later. Every deferred call also increments the
 * shared StaticMethodSegment run counter.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;

using ILNumerics.Core.Arrays;
using ILNumerics.Core.Exceptions;
using ILNumerics.Core.Global;
using ILNumerics.Core.Internal;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.Macros;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Segments.Awaiter {
    using Settings = ILNumerics.Settings;

    public partial class CompletedAwaiter : SegmentAwaiter, ICacheable<CompletedAwaiter>  {

        /// <summary>
        /// Both inputs and the result use generic element types here; the variant runs work once,
        /// either immediately or on the awaiter, and returns a RetLogical either way.
        /// </summary>
        [SecuritySafeCritical]
        public static RetLogical Run_2_L_0<In0T, In1T>(BaseArray<In0T> In0, BaseArray<In1T> In1,
               Func<InArray< In0T>, InArray< In1T>, RetLogical> work, ulong invocCount,
               [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", 
                [CallerLineNumber] int origSourceLineNumber = 0) {
            // The shortcut runs only when at least one input is null, or when both inputs pass
            // isReadyScalar. Since && binds tighter than ||, the two isReadyScalar checks form one
            // term. In that case the call needs no segment and returns whatever work returns.
            if (ReferenceEquals(In0, null) || ReferenceEquals(In1, null) || 
                    isReadyScalar<In0T>(In0) && isReadyScalar<In1T>(In1)) {
           return work((InArray< In0T>)((In0?.GetIStorage()) as Storage<In0T>).AsInArray(),  (InArray< In1T>)((In1?.GetIStorage()) as Storage<In1T>).AsInArray());
           }
           // paramsCount is 3 because the awaiter takes two input kernel arguments and one output
           // kernel argument, and the buffer action below releases one pending kernel for each.
           int paramsCount = 3;
           var awaiter = Create();
            // The byte and Func<byte> type arguments, with their null and zero values, only
            // satisfy Init's signature; the slot count paramsCount is the argument that matters
            // here.
            awaiter.Init<byte, Func<byte>>(null, null, 0UL, null, paramsCount);
            // The awaiter is named after the delegate's method, or after this method if that name
            // comes out null. A lambda passed as work gives its compiler-generated method name.
            awaiter.Name = ((MemberInfo)work.Method)?.Name ?? ((MemberInfo)MethodInfo.GetCurrentMethod()).Name;
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;

            // ***********************
            // SET EXECUTOR
			// ***********************
			awaiter.m_completedAction = (aw) =>
            {
                // All of the work below runs while SegmentLock.Release's result is held, and it is
                // disposed only after OnCompleted has returned.
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    {
                         // Index 0 and index 1 of InputStorages are In0 and In1 only because the
                         // SetKernelArguments calls below register In0 first and then In1. The
                         // output storage lives in a separate list at index 0.
                         var In0Kernel= (aw.InputStorages[0].GetStorage() as Storage < In0T>);
                        var In1Kernel= (aw.InputStorages[1].GetStorage() as Storage < In1T>);
                        var Out0Kernel = (aw.OutputStorages[0].GetStorage() as LogicalStorage);
                        // work gets the registered storages wrapped as arrays, and Assign2 moves
                        // its result into the output storage that the caller's returned Out0
                        // already refers to.
                        Out0Kernel.Assign2(work( (InArray< In0T>)((In0Kernel).AsRetArray()),  (InArray< In1T>)((In1Kernel).AsRetArray())));
                    }// keep here to be called from previously queued segment
                        aw.OnCompleted();
                }
            };
            
            // Interlocked makes the increment atomic, so concurrent Run calls on other threads do
            // not lose counts in the shared statistics.
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // This action releases one pending kernel for each of the paramsCount (3) arguments,
            // so it must change whenever the number of registered arguments changes.
            awaiter.m_allocateBuffersAction = (a) =>
            {
                // 1. allocate output buffers
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel(false);
            };

            // The false flag marks an input; the output below is registered with true.
            awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
			awaiter.SetKernelArguments(In1.GetIStorage(), null, false);
            // Because CreateSegmentInternal is called on a variable that holds null, it has to be
            // an extension method; the null-typed variable only selects the LogicalStorage
            // overload.
            LogicalStorage _Out0 = null;
           _Out0 = _Out0.CreateSegmentInternal();
			// Out0 is taken from the new storage before work runs, so the array the caller
			// receives is the one Assign2 later fills.
			RetLogical Out0 = _Out0.GetRetArray();
			// The output storage is registered only after both inputs, which keeps InputStorages
			// at two entries and places the output at OutputStorages[0].
			awaiter.SetKernelArguments(_Out0, null, true);
			(In0 as IVolatile)?.Dispose();
            (In1 as IVolatile)?.Dispose();
            // Setup is marked complete only after every argument is registered and the volatile
            // inputs are disposed; the awaiter's storages by then hold everything the completion
            // action reads.
            awaiter.SetSetupCompleted();
            
            // DEBUGGING ONLY
            if (awaiter.Context.BinloggingEnabled)
            {
                // The extra Retain keeps the awaiter referenced while the log event is built and
                // while ReleasePendingSize runs. The matching Release follows right after, so the
                // net reference count is unchanged.
                awaiter.Retain();   // LOGGING ONLY
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks),
                                    false);
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            }
            else
            {
                // Both branches end with the same ReleasePendingSize(true) call; only the logging
                // branch wraps it in Retain and Release.
                awaiter.ReleasePendingSize(true);
            }
            // The caller receives the output handle right away, and in this path work runs only
            // inside m_completedAction, whenever the awaiter calls it.
            return Out0;
        }
        
        /// <summary>
        /// Both inputs are logical arrays and the result has element type Out0T; in every other
        /// respect this is the same sequence as Run_2_L_0.
        /// </summary>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_LL_1_0<Out0T>(BaseArray<bool> In0, BaseArray<bool> In1,
               Func<InLogical, InLogical, RetArray<Out0T>> work, ulong invocCount,
               [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", 
                [CallerLineNumber] int origSourceLineNumber = 0) {
            if (ReferenceEquals(In0, null) || ReferenceEquals(In1, null) || 
                    isReadyScalar<bool>(In0) && isReadyScalar<bool>(In1)) {
           // With bool inputs the storages are cast to LogicalStorage and wrapped as InLogical,
           // which matches the delegate's parameter types.
           return work((InLogical)((In0?.GetIStorage()) as LogicalStorage).AsInArray(),  (InLogical)((In1?.GetIStorage()) as LogicalStorage).AsInArray());
           }
           int paramsCount = 3;
           var awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0UL, null, paramsCount);
            awaiter.Name = ((MemberInfo)work.Method)?.Name ?? ((MemberInfo)MethodInfo.GetCurrentMethod()).Name;
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;

            // ***********************
            // SET EXECUTOR
			// ***********************
			awaiter.m_completedAction = (aw) =>
            {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    {
                         var In0Kernel= (aw.InputStorages[0].GetStorage() as LogicalStorage);
                        var In1Kernel= (aw.InputStorages[1].GetStorage() as LogicalStorage);
                        // Here the output storage is a typed Storage<Out0T> and not a
                        // LogicalStorage, because work returns RetArray<Out0T>.
                        var Out0Kernel = (aw.OutputStorages[0].GetStorage() as Storage<Out0T>);
                        Out0Kernel.Assign2(work( (InLogical)((In0Kernel).AsRetArray()),  (InLogical)((In1Kernel).AsRetArray())));
                    }// keep here to be called from previously queued segment
                        aw.OnCompleted();
                }
            };
            
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            awaiter.m_allocateBuffersAction = (a) =>
            {
                // 1. allocate output buffers
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel(false);
            };

            awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
			awaiter.SetKernelArguments(In1.GetIStorage(), null, false);
            // The declared type Storage<Out0T> selects which CreateSegmentInternal extension
            // creates the output segment; the null value itself is never used.
            Storage<Out0T> _Out0 = null;
           _Out0 = _Out0.CreateSegmentInternal();
			RetArray<Out0T> Out0 = _Out0.GetRetArray();
			awaiter.SetKernelArguments(_Out0, null, true);
			(In0 as IVolatile)?.Dispose();
            (In1 as IVolatile)?.Dispose();
            awaiter.SetSetupCompleted();
            
            // DEBUGGING ONLY
            if (awaiter.Context.BinloggingEnabled)
            {
                awaiter.Retain();   // LOGGING ONLY
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks),
                                    false);
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            }
            else
            {
                awaiter.ReleasePendingSize(true);
            }
            // This returns a typed RetArray<Out0T> that the completion action later fills with the
            // result of work.
            return Out0;
        }
        
        /// <summary>
        /// The first input has a generic element type, the second is logical, and the result is
        /// logical.
        /// </summary>
        [SecuritySafeCritical]
        public static RetLogical Run_1L_L_0<In0T>(BaseArray<In0T> In0, BaseArray<bool> In1,
               Func<InArray< In0T>, InLogical, RetLogical> work, ulong invocCount,
               [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", 
                [CallerLineNumber] int origSourceLineNumber = 0) {
            if (ReferenceEquals(In0, null) || ReferenceEquals(In1, null) || 
                    isReadyScalar<In0T>(In0) && isReadyScalar<bool>(In1)) {
           // Each input is cast according to its own element type: In0 becomes Storage<In0T> and
           // In1 becomes LogicalStorage.
           return work((InArray< In0T>)((In0?.GetIStorage()) as Storage<In0T>).AsInArray(),  (InLogical)((In1?.GetIStorage()) as LogicalStorage).AsInArray());
           }
           int paramsCount = 3;
           var awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0UL, null, paramsCount);
            awaiter.Name = ((MemberInfo)work.Method)?.Name ?? ((MemberInfo)MethodInfo.GetCurrentMethod()).Name;
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;

            // ***********************
            // SET EXECUTOR
			// ***********************
			awaiter.m_completedAction = (aw) =>
            {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    {
                         // These casts must match the casts in the shortcut above and the
                         // delegate's parameter order; a mismatch makes the as cast yield null.
                         var In0Kernel= (aw.InputStorages[0].GetStorage() as Storage < In0T>);
                        var In1Kernel= (aw.InputStorages[1].GetStorage() as LogicalStorage);
                        var Out0Kernel = (aw.OutputStorages[0].GetStorage() as LogicalStorage);
                        Out0Kernel.Assign2(work( (InArray< In0T>)((In0Kernel).AsRetArray()),  (InLogical)((In1Kernel).AsRetArray())));
                    }// keep here to be called from previously queued segment
                        aw.OnCompleted();
                }
            };
            
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            awaiter.m_allocateBuffersAction = (a) =>
            {
                // 1. allocate output buffers
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel(false);
            };

            awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
			awaiter.SetKernelArguments(In1.GetIStorage(), null, false);
            // The output is logical, so a LogicalStorage segment is created, as in Run_2_L_0.
            LogicalStorage _Out0 = null;
           _Out0 = _Out0.CreateSegmentInternal();
			RetLogical Out0 = _Out0.GetRetArray();
			awaiter.SetKernelArguments(_Out0, null, true);
			(In0 as IVolatile)?.Dispose();
            (In1 as IVolatile)?.Dispose();
            awaiter.SetSetupCompleted();
            
            // DEBUGGING ONLY
            if (awaiter.Context.BinloggingEnabled)
            {
                awaiter.Retain();   // LOGGING ONLY
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks),
                                    false);
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            }
            else
            {
                awaiter.ReleasePendingSize(true);
            }
            return Out0;
        }
        
        /// <summary>
        /// This is the mirror of Run_1L_L_0: the first input is logical, the second has element
        /// type In1T, and the result is logical.
        /// </summary>
        [SecuritySafeCritical]
        public static RetLogical Run_L1_L_0<In1T>(BaseArray<bool> In0, BaseArray<In1T> In1,
               Func<InLogical, InArray< In1T>, RetLogical> work, ulong invocCount,
               [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", 
                [CallerLineNumber] int origSourceLineNumber = 0) {
            if (ReferenceEquals(In0, null) || ReferenceEquals(In1, null) || 
                    isReadyScalar<bool>(In0) && isReadyScalar<In1T>(In1)) {
           return work((InLogical)((In0?.GetIStorage()) as LogicalStorage).AsInArray(),  (InArray< In1T>)((In1?.GetIStorage()) as Storage<In1T>).AsInArray());
           }
           int paramsCount = 3;
           var awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0UL, null, paramsCount);
            awaiter.Name = ((MemberInfo)work.Method)?.Name ?? ((MemberInfo)MethodInfo.GetCurrentMethod()).Name;
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;

            // ***********************
            // SET EXECUTOR
			// ***********************
			awaiter.m_completedAction = (aw) =>
            {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    {
                         // Index 0 is the logical In0 and index 1 is the generic In1, which
                         // follows the registration order below.
                         var In0Kernel= (aw.InputStorages[0].GetStorage() as LogicalStorage);
                        var In1Kernel= (aw.InputStorages[1].GetStorage() as Storage < In1T>);
                        var Out0Kernel = (aw.OutputStorages[0].GetStorage() as LogicalStorage);
                        Out0Kernel.Assign2(work( (InLogical)((In0Kernel).AsRetArray()),  (InArray< In1T>)((In1Kernel).AsRetArray())));
                    }// keep here to be called from previously queued segment
                        aw.OnCompleted();
                }
            };
            
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            awaiter.m_allocateBuffersAction = (a) =>
            {
                // 1. allocate output buffers
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel(false);
            };

            // Registering In0 before In1 is what lets the completion action cast index 0 to
            // LogicalStorage.
            awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
			awaiter.SetKernelArguments(In1.GetIStorage(), null, false);
            LogicalStorage _Out0 = null;
           _Out0 = _Out0.CreateSegmentInternal();
			RetLogical Out0 = _Out0.GetRetArray();
			awaiter.SetKernelArguments(_Out0, null, true);
			(In0 as IVolatile)?.Dispose();
            (In1 as IVolatile)?.Dispose();
            awaiter.SetSetupCompleted();
            
            // DEBUGGING ONLY
            if (awaiter.Context.BinloggingEnabled)
            {
                awaiter.Retain();   // LOGGING ONLY
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks),
                                    false);
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            }
            else
            {
                awaiter.ReleasePendingSize(true);
            }
            return Out0;
        }
        
        /// <summary>
        /// Both inputs and the result are logical, so this variant has no type parameters at all.
        /// </summary>
        [SecuritySafeCritical]
        public static RetLogical Run_LL_L_0(BaseArray<bool> In0, BaseArray<bool> In1,
               Func<InLogical, InLogical, RetLogical> work, ulong invocCount,
               [CallerMemberName] string origMemberName = "", [CallerFilePath] string origSourceFilePath = "", 
                [CallerLineNumber] int origSourceLineNumber = 0) {
            if (ReferenceEquals(In0, null) || ReferenceEquals(In1, null) || 
                    isReadyScalar<bool>(In0) && isReadyScalar<bool>(In1)) {
           return work((InLogical)((In0?.GetIStorage()) as LogicalStorage).AsInArray(),  (InLogical)((In1?.GetIStorage()) as LogicalStorage).AsInArray());
           }
           int paramsCount = 3;
           var awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0UL, null, paramsCount);
            awaiter.Name = ((MemberInfo)work.Method)?.Name ?? ((MemberInfo)MethodInfo.GetCurrentMethod()).Name;
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;

            // ***********************
            // SET EXECUTOR
			// ***********************
			awaiter.m_completedAction = (aw) =>
            {
                using (SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled))
                {
                    {
                         // All three storages are LogicalStorage, so an index taken from the wrong
                         // list would still pass the as cast; only the registration order keeps
                         // inputs and output apart.
                         var In0Kernel= (aw.InputStorages[0].GetStorage() as LogicalStorage);
                        var In1Kernel= (aw.InputStorages[1].GetStorage() as LogicalStorage);
                        var Out0Kernel = (aw.OutputStorages[0].GetStorage() as LogicalStorage);
                        Out0Kernel.Assign2(work( (InLogical)((In0Kernel).AsRetArray()),  (InLogical)((In1Kernel).AsRetArray())));
                    }// keep here to be called from previously queued segment
                        aw.OnCompleted();
                }
            };
            
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            awaiter.m_allocateBuffersAction = (a) =>
            {
                // 1. allocate output buffers
                for (int i = 0; i < paramsCount; i++)
                    a.ReleasePendingKernel(false);
            };

            awaiter.SetKernelArguments(In0.GetIStorage(), null, false);
			awaiter.SetKernelArguments(In1.GetIStorage(), null, false);
            LogicalStorage _Out0 = null;
           _Out0 = _Out0.CreateSegmentInternal();
			RetLogical Out0 = _Out0.GetRetArray();
			awaiter.SetKernelArguments(_Out0, null, true);
			(In0 as IVolatile)?.Dispose();
            (In1 as IVolatile)?.Dispose();
            awaiter.SetSetupCompleted();
            
            // DEBUGGING ONLY
            if (awaiter.Context.BinloggingEnabled)
            {
                awaiter.Retain();   // LOGGING ONLY
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, work.Method.Name, awaiter.StartedTicks),
                                    false);
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            }
            else
            {
                awaiter.ReleasePendingSize(true);
            }
            // This returns the logical output handle that the completion action later fills
            // through Assign2.
            return Out0;
        }
    }
}
