namespace ILNumerics.Core.Segments.Awaiter {
    using System.Diagnostics;

    /// <summary> Representas a 'branch' of dependent awaiters running on a single thread.</summary>
    /// <remarks>
    /// Purpose of this struct (maybe a class?) is to measure the delays encountered by awaiters which are involved in the 
    /// calculation of some special (relevant) awaiter execution. This latter awaiter may complete its work in couple of 
    /// microseconds, but be dependent on one or more other awaiters which may take about a millisecond to complete. 
    /// The goal is to measure the overall response time of a user request - including the creation and execution of dependent
    /// awaiters.
    /// <br/><br/>
    /// The following awaiters will associate the running branch:<br/>
    /// - All awaiters which are executed as a result of waiting on another (event captured) awaiter. Aka: Make sure to 
    /// track all awaiters executed as a result of waiting (possibly recursively) on a single awaiter.<br/>
    /// - All awaiters, for which the SetupTicks are accumulated as the execution branch does call wait on the current awaiter. <br/>
    /// An execution branch is only associate with an awaiter, if ALL awaiters run on the same thread.<br/>
    /// </remarks>
    [DebuggerDisplay("{ShortInfo()}")]
    internal class ExecutionBranch {
        /// <summary>
        /// When was the awaiter started? Is used to set the start time of an awaiter. 
        /// A new AwaiterExecution instance is added to the execution branch. 
        /// </summary>
        /// <remarks> Is set by the AwaiterExecution instance, the branch is created
        /// for (the relevant awaiter).</remarks>
        public long StartTicks { get; private set; }

        /// <summary> Ticks in user space spend by awaiters in the branch. In case a new awaiter is added to the branch,
        /// the awaiter's geSetuptTicks() method is called. The result is accumulated into SetupTicks.
        /// Once all awaiters are done, the user may turn SetupTicks into wall clock time, taking
        /// StartTicks into account.<br/>
        /// Accumulated ticks spend working in user land. See AwaiterBase.Setup() and AwaiterBase.GetSetupTicks()
        /// for more information on the live cycle of AwaiterBase Setup-Time, WaitingForKernelTime and KernelExecution-Time.
        /// <br/>
        /// This property returns the pure Setup-Time accumulated by awaiters in the branch.
        /// </summary>
        /// <seealso cref="AwaiterBase.GetSetupTicks"/>
        /// <seealso cref="AwaiterBase.Setup" />
        /// <seealso cref="SetupTicksAvg"/>
        public long SetupTicksAcc { get; private set; }

        /// <summary>Average setup overhead. Accumulated SetupTicksAcc of all awaiters, divided by the number of awaiters.</summary>
        /// <remarks>
        /// This value may serve as a robust metric for detecting under-performing operations ('large number - bad').
        /// </remarks>
        /// <seealso cref="SetupTicksAcc"/>
        /// <seealso cref="StartTicks"/>
        public long SetupTicksAvg {
            // An empty branch reports 0 and avoids a division by zero. The division is done in
            // double and then truncated, so Acc 10 with Count 3 gives 3.
            get { return Count <= 0 ? 0 : (long)(SetupTicksAcc / (double)Count); }
        }

        /// <summary> Counter: Which invocation in the thread's lifetime was the branch respective
        /// awaiter executed.? </summary>
        public ulong BranchStartInvocID { get; private set; }

        /// <summary>Number of awaiters the execution branch owns.</summary>
        public int Count { get; private set; }

        /// <summary> The branch's respective awaiter's ThreadAwaitersStartedID </summary>
        public long BranchStartCounter { get; internal set; }

        /// <summary> Computes a compact debug info string. </summary>
        public string ShortInfo() {
            return string.Format("Branch {0}: StartTicks: {1} SetupTicksAcc: {2} BranchStartInvocID: {3} BranchStartCounter: {4} ",
                GetHashCode(), StartTicks, SetupTicksAcc, BranchStartInvocID, BranchStartCounter);
        }

        /// <summary>Adds an awaiter to the execution branch.</summary>
        public void Add(AwaiterBase awaiter) {
            // Setup ticks from every added awaiter are summed. Only the first awaiter defines the
            // branch's start values.
            long setupticks = awaiter.GetSetupTicks();
            SetupTicksAcc += setupticks;
            // The first awaiter added fixes StartTicks and both identity fields for the whole
            // branch.
            if (Count == 0) {
                StartTicks = awaiter.StartedTicks;
                BranchStartInvocID = awaiter.Context.InvocationIdent;
                BranchStartCounter = awaiter.ThreadAwaitersStartedID;
            }
            // Each awaiter points back to the branch it was counted in.
            awaiter.ParticipatesIn = this;
            Count += 1;
        }

        /// <summary> Resets the execution branch to an empty, ready-to-go branch instance. </summary>
        internal void Reset() {
            // BranchStartCounter is not cleared here. It is overwritten by the first Add after the
            // reset.
            StartTicks = 0;
            SetupTicksAcc = 0;
            BranchStartInvocID = 0;
            Count = 0;
        }
    }
}
