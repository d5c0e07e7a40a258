using System;

using System.Runtime.CompilerServices;
using System.Reflection;
using System.Security;
using System.Threading;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Global;
using ILNumerics.Core.Internal;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.Logging.Events;

namespace ILNumerics.Core.Segments.Awaiter {
    public partial class CompletedAwaiter : SegmentAwaiter, ICacheable<CompletedAwaiter> {
        /// <summary>
        /// Static Run method variation for one input and one output variable.
        /// </summary>
        /// <typeparam name="In0T">Input element type</typeparam>
        /// <typeparam name="Out0T">Ouput element type</typeparam>
        /// <param name="work">The delegate that holds the actual computation.</param>
        /// <returns>RetArray</returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_1_0<In0T, Out0T>(BaseArray<In0T> In0,  Func<InArray <In0T>, RetArray<Out0T>> work, ulong invocCount,[CallerMemberName] string origMemberName="", [CallerFilePath] string origSourceFilePath="", [CallerLineNumber] int origSourceLineNumber=0) {

            // check if the segment can be dropped completely.
            if (object.Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                // When In0 is null or a ready scalar, no segment is built and work runs
                // synchronously on the spot. A null In0 reaches work as a null InArray, because
                // the ?. chain yields null before AsInArray is called.
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray());
            }
           
            // get the current call context object / segment
            var segCtx = Create();

            // until storage setup is complete there's nothing we can do
            int paramsCount = 2;
            
            // at least we don't need a lock when setting up our machine
            segCtx.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            // When work.Method has no name, the name of the running Run method is used instead.
            // Caller file, line and member are then appended, so a call site in Foo at line 12 of
            // A.cs yields a name such as "Kernel[A.cs,12:Foo]".
            segCtx.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            segCtx.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            // The invocation counter passed in by the caller identifies this run in the context.
            // It is set before any storage setup so that later logging can see it.
            segCtx.Context.InvocationIdent = invocCount;

            // The kernel run (method body) defines a single input and a single output parameter
            segCtx.m_completedAction = (CompletedAwaiter aw) => {
                // we don't need a lock - we just don't allow concurrency for CompAw
                using (SegmentLock gl = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    // retrieve storage and as parameters
                    Storage<In0T> storIn0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    // The output storage is read back from the segment rather than from the
                    // captured local. This relies on SetKernelArguments having registered it as
                    // OutputStorages[0] before the completed action runs.
                    Storage<Out0T> storOut0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;

                    // run the actual code
                    storOut0.Assign2(work(storIn0.AsRetArray()));
                    // notify any done() subscribers that we are done. Note: Do not wait for any result.
                    aw.OnCompleted();

                    // all done, the lock will be released ...
                }
            };

            // count run 
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // assign allocate- / free- buffers methods. 
            segCtx.m_allocateBuffersAction = (CompletedAwaiter a) => {
                // we need to do kernel counting anyway, so we do not use freeMax
                for (int i = 0; i < paramsCount; i++) {
                    // The loop runs once per entry of paramsCount, which is 2 here: one input
                    // storage plus one output storage. Each pass calls
                    // ReleasePendingKernel(false), so the count of released kernels matches the
                    // count given to Init.
                    a.ReleasePendingKernel(false);
                }
            };
            // ### Setup a! ###  assign input storage
            segCtx.SetKernelArguments(In0.GetIStorage());


            // Output storage setup is independent of the input. We don't need to ensure access 
            // for the input storages and completion of previous runs - at this point we can setup the output regardless.
            Storage<Out0T> storOut0 = null;
            // assign output storage. This may reuse existing storage and input storage, but
            // no kernel to output storage dependency is introduced (if the framework manages sharing for any vars)
            // Note: Since the output storage will be used immediately, no case of in-place operation must be covered here: 
            // framework would need to wait until invocation and then enforce the wait for the signal this function is still 
            // running. That case is exclusively managed by the still running core.
            storOut0 = SegmentTypeExtensions.CreateSegmentInternal(storOut0);
            // ### Setup b! ### assign result array and storage data. Compute size.
            RetArray<Out0T> ret0 = storOut0.GetRetArray();
            // Assign output params/vars to our call state.  
            // This framework creates all variables / storages and no other setup is required.
            // Kernel return values are all assigned here.
            segCtx.SetKernelArguments(storOut0, isOutput: true);

            // hint: done with the arrays
            (In0 as IVolatile)?.Dispose();

            // ### SETUP COMPLETED ###
            segCtx.SetSetupCompleted();

            // run the core code
            if (segCtx.Context.BinloggingEnabled) {
                // Retain is taken before logging so that the segment stays alive while the created
                // event holds and reads it. Release afterwards returns that extra reference only
                // once ReleasePendingSize has run.
                segCtx.Retain();
                ILNumerics.Settings.Logger.Log(new CompletedAwaiterCreatedEvent(segCtx, work.Method.Name, segCtx.StartedTicks), false);
                segCtx.ReleasePendingSize();
                segCtx.Release();
            } else {
                // Without binary logging no extra reference is held, so only the pending size is
                // released. Both branches must call ReleasePendingSize exactly once.
                segCtx.ReleasePendingSize();
            }

            // return array object to caller
            return ret0;
        }
        
        
        /// <summary>
        /// Static Run method variation for one input and one output variable.
        /// </summary>
        /// <typeparam name="In0T">Input element type</typeparam>
        /// <param name="work">The delegate that holds the actual computation.</param>
        /// <returns>RetArray</returns>
        [SecuritySafeCritical]
        public static RetLogical Run_1_L_0<In0T>(BaseArray<In0T> In0,  Func<InArray <In0T>, RetLogical> work, ulong invocCount,[CallerMemberName] string origMemberName="", [CallerFilePath] string origSourceFilePath="", [CallerLineNumber] int origSourceLineNumber=0) {

            // check if the segment can be dropped completely.
            if (object.Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                // In this early path the logical result comes straight from work. No output
                // storage is created and RunCount is not incremented, so only segment runs are
                // counted.
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray());
            }
           
            // get the current call context object / segment
            var segCtx = Create();

            // until storage setup is complete there's nothing we can do
            int paramsCount = 2;
            
            // at least we don't need a lock when setting up our machine
            segCtx.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            segCtx.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            segCtx.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            segCtx.Context.InvocationIdent = invocCount;

            // The kernel run (method body) defines a single input and a single output parameter
            segCtx.m_completedAction = (CompletedAwaiter aw) => {
                // we don't need a lock - we just don't allow concurrency for CompAw
                using (SegmentLock gl = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    // retrieve storage and as parameters
                    Storage<In0T> storIn0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    // LogicalStorage replaces Storage<bool> for logical results, so the cast must
                    // match the storage created further below. If the two types differ, the cast
                    // yields null and Assign2 fails.
                    LogicalStorage storOut0 = aw.OutputStorages[0].GetStorage() as LogicalStorage;

                    // run the actual code
                    storOut0.Assign2(work(storIn0.AsRetArray()));
                    // notify any done() subscribers that we are done. Note: Do not wait for any result.
                    aw.OnCompleted();

                    // all done, the lock will be released ...
                }
            };

            // count run 
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // assign allocate- / free- buffers methods. 
            segCtx.m_allocateBuffersAction = (CompletedAwaiter a) => {
                // we need to do kernel counting anyway, so we do not use freeMax
                for (int i = 0; i < paramsCount; i++) {
                    // Two kernel releases are made here, matching paramsCount. Changing the number
                    // of arguments requires changing paramsCount and Init together.
                    a.ReleasePendingKernel(false);
                }
            };
            // ### Setup a! ###  assign input storage
            segCtx.SetKernelArguments(In0.GetIStorage());


            // Output storage setup is independent of the input. We don't need to ensure access 
            // for the input storages and completion of previous runs - at this point we can setup the output regardless.
            LogicalStorage storOut0 = null;
            // assign output storage. This may reuse existing storage and input storage, but
            // no kernel to output storage dependency is introduced (if the framework manages sharing for any vars)
            // Note: Since the output storage will be used immediately, no case of in-place operation must be covered here: 
            // framework would need to wait until invocation and then enforce the wait for the signal this function is still 
            // running. That case is exclusively managed by the still running core.
            storOut0 = SegmentTypeExtensions.CreateSegmentInternal(storOut0);
            // ### Setup b! ### assign result array and storage data. Compute size.
            RetLogical ret0 = storOut0.GetRetArray();
            // Assign output params/vars to our call state.  
            // This framework creates all variables / storages and no other setup is required.
            // Kernel return values are all assigned here.
            segCtx.SetKernelArguments(storOut0, isOutput: true);

            // hint: done with the arrays
            (In0 as IVolatile)?.Dispose();

            // ### SETUP COMPLETED ###
            segCtx.SetSetupCompleted();

            // run the core code
            if (segCtx.Context.BinloggingEnabled) {
                // The extra reference keeps the segment alive while the created event is logged.
                // The matching Release follows after ReleasePendingSize.
                segCtx.Retain();
                ILNumerics.Settings.Logger.Log(new CompletedAwaiterCreatedEvent(segCtx, work.Method.Name, segCtx.StartedTicks), false);
                segCtx.ReleasePendingSize();
                segCtx.Release();
            } else {
                // This branch releases only the pending size because no Retain was taken.
                segCtx.ReleasePendingSize();
            }

            // return array object to caller
            return ret0;
        }
        
        
        /// <summary>
        /// Static Run method variation for one input and one output variable.
        /// </summary>
        /// <typeparam name="Out0T">Ouput element type</typeparam>
        /// <param name="work">The delegate that holds the actual computation.</param>
        /// <returns>RetArray</returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_L_1_0<Out0T>(BaseArray<bool> In0,  Func<InLogical, RetArray<Out0T>> work, ulong invocCount,[CallerMemberName] string origMemberName="", [CallerFilePath] string origSourceFilePath="", [CallerLineNumber] int origSourceLineNumber=0) {

            // check if the segment can be dropped completely.
            if (object.Equals(In0, null) || isReadyScalar<bool>(In0)) {
                // A logical input is read as LogicalStorage. A null In0 passes a null InLogical to
                // work without creating a segment.
                return work((In0?.GetIStorage() as LogicalStorage).AsInArray());
            }
           
            // get the current call context object / segment
            var segCtx = Create();

            // until storage setup is complete there's nothing we can do
            int paramsCount = 2;
            
            // at least we don't need a lock when setting up our machine
            segCtx.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            segCtx.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            segCtx.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            segCtx.Context.InvocationIdent = invocCount;

            // The kernel run (method body) defines a single input and a single output parameter
            segCtx.m_completedAction = (CompletedAwaiter aw) => {
                // we don't need a lock - we just don't allow concurrency for CompAw
                using (SegmentLock gl = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    // retrieve storage and as parameters
                    LogicalStorage storIn0 = aw.InputStorages[0].GetStorage() as LogicalStorage;
                    // The output is read from OutputStorages[0] as the typed storage. It must be
                    // the same type that CreateSegmentInternal produced below.
                    Storage<Out0T> storOut0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;

                    // run the actual code
                    storOut0.Assign2(work(storIn0.AsRetArray()));
                    // notify any done() subscribers that we are done. Note: Do not wait for any result.
                    aw.OnCompleted();

                    // all done, the lock will be released ...
                }
            };

            // count run 
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // assign allocate- / free- buffers methods. 
            segCtx.m_allocateBuffersAction = (CompletedAwaiter a) => {
                // we need to do kernel counting anyway, so we do not use freeMax
                for (int i = 0; i < paramsCount; i++) {
                    // One release is made for each of the two registered arguments.
                    a.ReleasePendingKernel(false);
                }
            };
            // ### Setup a! ###  assign input storage
            segCtx.SetKernelArguments(In0.GetIStorage());


            // Output storage setup is independent of the input. We don't need to ensure access 
            // for the input storages and completion of previous runs - at this point we can setup the output regardless.
            Storage<Out0T> storOut0 = null;
            // assign output storage. This may reuse existing storage and input storage, but
            // no kernel to output storage dependency is introduced (if the framework manages sharing for any vars)
            // Note: Since the output storage will be used immediately, no case of in-place operation must be covered here: 
            // framework would need to wait until invocation and then enforce the wait for the signal this function is still 
            // running. That case is exclusively managed by the still running core.
            storOut0 = SegmentTypeExtensions.CreateSegmentInternal(storOut0);
            // ### Setup b! ### assign result array and storage data. Compute size.
            RetArray<Out0T> ret0 = storOut0.GetRetArray();
            // Assign output params/vars to our call state.  
            // This framework creates all variables / storages and no other setup is required.
            // Kernel return values are all assigned here.
            segCtx.SetKernelArguments(storOut0, isOutput: true);

            // hint: done with the arrays
            (In0 as IVolatile)?.Dispose();

            // ### SETUP COMPLETED ###
            segCtx.SetSetupCompleted();

            // run the core code
            if (segCtx.Context.BinloggingEnabled) {
                // Retain and Release bracket the logging call, so the event may reference the
                // segment safely while it is logged.
                segCtx.Retain();
                ILNumerics.Settings.Logger.Log(new CompletedAwaiterCreatedEvent(segCtx, work.Method.Name, segCtx.StartedTicks), false);
                segCtx.ReleasePendingSize();
                segCtx.Release();
            } else {
                // Without binary logging only the pending size is released.
                segCtx.ReleasePendingSize();
            }

            // return array object to caller
            return ret0;
        }
        
        
        /// <summary>
        /// Static Run method variation for one input and one output variable.
        /// </summary>
        /// <param name="work">The delegate that holds the actual computation.</param>
        /// <returns>RetArray</returns>
        [SecuritySafeCritical]
        public static RetLogical Run_L_L_0(BaseArray<bool> In0,  Func<InLogical, RetLogical> work, ulong invocCount,[CallerMemberName] string origMemberName="", [CallerFilePath] string origSourceFilePath="", [CallerLineNumber] int origSourceLineNumber=0) {

            // check if the segment can be dropped completely.
            if (object.Equals(In0, null) || isReadyScalar<bool>(In0)) {
                // Both the input and the result are logical here. A null or ready scalar input
                // bypasses the segment entirely.
                return work((In0?.GetIStorage() as LogicalStorage).AsInArray());
            }
           
            // get the current call context object / segment
            var segCtx = Create();

            // until storage setup is complete there's nothing we can do
            int paramsCount = 2;
            
            // at least we don't need a lock when setting up our machine
            segCtx.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            segCtx.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            segCtx.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            segCtx.Context.InvocationIdent = invocCount;

            // The kernel run (method body) defines a single input and a single output parameter
            segCtx.m_completedAction = (CompletedAwaiter aw) => {
                // we don't need a lock - we just don't allow concurrency for CompAw
                using (SegmentLock gl = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    // retrieve storage and as parameters
                    LogicalStorage storIn0 = aw.InputStorages[0].GetStorage() as LogicalStorage;
                    // The logical output storage is read back from the segment's output slot 0.
                    LogicalStorage storOut0 = aw.OutputStorages[0].GetStorage() as LogicalStorage;

                    // run the actual code
                    storOut0.Assign2(work(storIn0.AsRetArray()));
                    // notify any done() subscribers that we are done. Note: Do not wait for any result.
                    aw.OnCompleted();

                    // all done, the lock will be released ...
                }
            };

            // count run 
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // assign allocate- / free- buffers methods. 
            segCtx.m_allocateBuffersAction = (CompletedAwaiter a) => {
                // we need to do kernel counting anyway, so we do not use freeMax
                for (int i = 0; i < paramsCount; i++) {
                    // One release is made for each of the two registered arguments.
                    a.ReleasePendingKernel(false);
                }
            };
            // ### Setup a! ###  assign input storage
            segCtx.SetKernelArguments(In0.GetIStorage());


            // Output storage setup is independent of the input. We don't need to ensure access 
            // for the input storages and completion of previous runs - at this point we can setup the output regardless.
            LogicalStorage storOut0 = null;
            // assign output storage. This may reuse existing storage and input storage, but
            // no kernel to output storage dependency is introduced (if the framework manages sharing for any vars)
            // Note: Since the output storage will be used immediately, no case of in-place operation must be covered here: 
            // framework would need to wait until invocation and then enforce the wait for the signal this function is still 
            // running. That case is exclusively managed by the still running core.
            storOut0 = SegmentTypeExtensions.CreateSegmentInternal(storOut0);
            // ### Setup b! ### assign result array and storage data. Compute size.
            RetLogical ret0 = storOut0.GetRetArray();
            // Assign output params/vars to our call state.  
            // This framework creates all variables / storages and no other setup is required.
            // Kernel return values are all assigned here.
            segCtx.SetKernelArguments(storOut0, isOutput: true);

            // hint: done with the arrays
            (In0 as IVolatile)?.Dispose();

            // ### SETUP COMPLETED ###
            segCtx.SetSetupCompleted();

            // run the core code
            if (segCtx.Context.BinloggingEnabled) {
                // A reference is held across logging and released afterwards.
                segCtx.Retain();
                ILNumerics.Settings.Logger.Log(new CompletedAwaiterCreatedEvent(segCtx, work.Method.Name, segCtx.StartedTicks), false);
                segCtx.ReleasePendingSize();
                segCtx.Release();
            } else {
                // The non-logging path releases only the pending size.
                segCtx.ReleasePendingSize();
            }

            // return array object to caller
            return ret0;
        }
        
        
        /// <summary>
        /// Static Run method variation for one input and one output variable.
        /// </summary>
        /// <typeparam name="In0T">Input element type</typeparam>
        /// <typeparam name="Out0T">Ouput element type</typeparam>
        /// <param name="work">The delegate that holds the actual computation.</param>
        /// <returns>RetArray</returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_1_1<In0T, Out0T, Sc0T>(BaseArray<In0T> In0, Sc0T Sc0,  Func<InArray <In0T>, Sc0T, RetArray<Out0T>> work, ulong invocCount,[CallerMemberName] string origMemberName="", [CallerFilePath] string origSourceFilePath="", [CallerLineNumber] int origSourceLineNumber=0) {

            // check if the segment can be dropped completely.
            if (object.Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                // Sc0 is passed directly to work here. It is stored as Workload only on the
                // segment path.
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Sc0);
            }
           
            // get the current call context object / segment
            var segCtx = Create();

            // until storage setup is complete there's nothing we can do
            int paramsCount = 2;
            
            // at least we don't need a lock when setting up our machine
            segCtx.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            segCtx.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            segCtx.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            segCtx.Context.InvocationIdent = invocCount;

            // The kernel run (method body) defines a single input and a single output parameter
            segCtx.m_completedAction = (CompletedAwaiter aw) => {
                // we don't need a lock - we just don't allow concurrency for CompAw
                using (SegmentLock gl = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    // retrieve storage and as parameters
                    Storage<In0T> storIn0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    // The output storage type must match the one registered by SetKernelArguments
                    // with isOutput set to true.
                    Storage<Out0T> storOut0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // Workload holds Sc0 boxed as object, so this cast must use exactly Sc0T. A
                    // mismatch throws InvalidCastException.
                    Sc0T Scalar0 = (Sc0T)aw.Workload;

                    // run the actual code
                    storOut0.Assign2(work(storIn0.AsRetArray(), Scalar0));
                    // notify any done() subscribers that we are done. Note: Do not wait for any result.
                    aw.OnCompleted();

                    // all done, the lock will be released ...
                }
            };

            // count run 
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // assign allocate- / free- buffers methods. 
            segCtx.m_allocateBuffersAction = (CompletedAwaiter a) => {
                // we need to do kernel counting anyway, so we do not use freeMax
                for (int i = 0; i < paramsCount; i++) {
                    // The scalar is not counted in paramsCount. Only the two storages take part in
                    // kernel releases.
                    a.ReleasePendingKernel(false);
                }
            };
            // ### Setup a! ###  assign input storage
            segCtx.SetKernelArguments(In0.GetIStorage());


            // Output storage setup is independent of the input. We don't need to ensure access 
            // for the input storages and completion of previous runs - at this point we can setup the output regardless.
            Storage<Out0T> storOut0 = null;
            // assign output storage. This may reuse existing storage and input storage, but
            // no kernel to output storage dependency is introduced (if the framework manages sharing for any vars)
            // Note: Since the output storage will be used immediately, no case of in-place operation must be covered here: 
            // framework would need to wait until invocation and then enforce the wait for the signal this function is still 
            // running. That case is exclusively managed by the still running core.
            storOut0 = SegmentTypeExtensions.CreateSegmentInternal(storOut0);
            // ### Setup b! ### assign result array and storage data. Compute size.
            RetArray<Out0T> ret0 = storOut0.GetRetArray();
            // Assign output params/vars to our call state.  
            // This framework creates all variables / storages and no other setup is required.
            // Kernel return values are all assigned here.
            segCtx.SetKernelArguments(storOut0, isOutput: true);

            // ### Setup c! ### assign workload data. Assume workload settings are complete.

            segCtx.Workload = Sc0;

            // hint: done with the arrays
            (In0 as IVolatile)?.Dispose();

            // ### SETUP COMPLETED ###
            segCtx.SetSetupCompleted();

            // run the core code
            if (segCtx.Context.BinloggingEnabled) {
                // Logging is bracketed by Retain and Release, as in the other variants.
                segCtx.Retain();
                ILNumerics.Settings.Logger.Log(new CompletedAwaiterCreatedEvent(segCtx, work.Method.Name, segCtx.StartedTicks), false);
                segCtx.ReleasePendingSize();
                segCtx.Release();
            } else {
                // Only the pending size is released when logging is off.
                segCtx.ReleasePendingSize();
            }

            // return array object to caller
            return ret0;
        }
        
        
        /// <summary>
        /// Static Run method variation for one input and one output variable.
        /// </summary>
        /// <typeparam name="In0T">Input element type</typeparam>
        /// <typeparam name="Out0T">Ouput element type</typeparam>
        /// <param name="work">The delegate that holds the actual computation.</param>
        /// <returns>RetArray</returns>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_1_1_2<In0T, Out0T, Sc0T, Sc1T>(BaseArray<In0T> In0, Sc0T Sc0, Sc1T Sc1,  Func<InArray <In0T>, Sc0T, Sc1T, RetArray<Out0T>> work, ulong invocCount,[CallerMemberName] string origMemberName="", [CallerFilePath] string origSourceFilePath="", [CallerLineNumber] int origSourceLineNumber=0) {

            // check if the segment can be dropped completely.
            if (object.Equals(In0, null) || isReadyScalar<In0T>(In0)) {
                // Both scalars are passed directly in the early path and never reach Workload.
                return work((In0?.GetIStorage() as Storage<In0T>).AsInArray(), Sc0, Sc1);
            }
           
            // get the current call context object / segment
            var segCtx = Create();

            // until storage setup is complete there's nothing we can do
            int paramsCount = 2;
            
            // at least we don't need a lock when setting up our machine
            segCtx.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);

            segCtx.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            segCtx.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            segCtx.Context.InvocationIdent = invocCount;

            // The kernel run (method body) defines a single input and a single output parameter
            segCtx.m_completedAction = (CompletedAwaiter aw) => {
                // we don't need a lock - we just don't allow concurrency for CompAw
                using (SegmentLock gl = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {
                    // retrieve storage and as parameters
                    Storage<In0T> storIn0 = aw.InputStorages[0].GetStorage() as Storage<In0T>;
                    // The output storage is read from slot 0 of the output storages.
                    Storage<Out0T> storOut0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    (Sc0T,Sc1T) Workload = ((Sc0T,Sc1T))aw.Workload;

                    // run the actual code
                    storOut0.Assign2(work(storIn0.AsRetArray(), Workload.Item1, Workload.Item2));
                    // notify any done() subscribers that we are done. Note: Do not wait for any result.
                    aw.OnCompleted();

                    // all done, the lock will be released ...
                }
            };

            // count run 
            Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);

            // assign allocate- / free- buffers methods. 
            segCtx.m_allocateBuffersAction = (CompletedAwaiter a) => {
                // we need to do kernel counting anyway, so we do not use freeMax
                for (int i = 0; i < paramsCount; i++) {
                    // Only the two storages are counted here. The two scalars travel in Workload
                    // and are not counted.
                    a.ReleasePendingKernel(false);
                }
            };
            // ### Setup a! ###  assign input storage
            segCtx.SetKernelArguments(In0.GetIStorage());


            // Output storage setup is independent of the input. We don't need to ensure access 
            // for the input storages and completion of previous runs - at this point we can setup the output regardless.
            Storage<Out0T> storOut0 = null;
            // assign output storage. This may reuse existing storage and input storage, but
            // no kernel to output storage dependency is introduced (if the framework manages sharing for any vars)
            // Note: Since the output storage will be used immediately, no case of in-place operation must be covered here: 
            // framework would need to wait until invocation and then enforce the wait for the signal this function is still 
            // running. That case is exclusively managed by the still running core.
            storOut0 = SegmentTypeExtensions.CreateSegmentInternal(storOut0);
            // ### Setup b! ### assign result array and storage data. Compute size.
            RetArray<Out0T> ret0 = storOut0.GetRetArray();
            // Assign output params/vars to our call state.  
            // This framework creates all variables / storages and no other setup is required.
            // Kernel return values are all assigned here.
            segCtx.SetKernelArguments(storOut0, isOutput: true);

            // ### Setup c! ### assign workload data. Assume workload settings are complete.

            segCtx.Workload = (Sc0, Sc1);

            // hint: done with the arrays
            (In0 as IVolatile)?.Dispose();

            // ### SETUP COMPLETED ###
            segCtx.SetSetupCompleted();

            // run the core code
            if (segCtx.Context.BinloggingEnabled) {
                // A reference is held across the created-event log call.
                segCtx.Retain();
                ILNumerics.Settings.Logger.Log(new CompletedAwaiterCreatedEvent(segCtx, work.Method.Name, segCtx.StartedTicks), false);
                segCtx.ReleasePendingSize();
                segCtx.Release();
            } else {
                // Without binary logging only the pending size is released.
                segCtx.ReleasePendingSize();
            }

            // return array object to caller
            return ret0;
        }
    }
}
