using ILNumerics.Core.Logging.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ILNumerics.Core.Logging.Reporting
{
    /// <summary>
    /// Maps a thread ID to the awaiter runs started on that thread, keyed by start ticks.
    /// </summary>
    internal class ThreadIndex : Dictionary<int, AwaiterIndex>
    {
        internal void AddRun(AwaiterEventBase evnt, AwaiterRun run) {

            AwaiterIndex idx;
            if (this.TryGetValue(evnt.ThreadID, out idx))
            {// we've seen this thread before
                RunInfo runInfo;
                // When two runs start at the same tick on a thread, only the one ending later is
                // kept.
                if(idx.TryGetValue(evnt.GetStartTicks(), out runInfo))
                {// conflict: two awaiters started at same point: keep one
                    // we replace the currently stored run only if it expires later, otherwise a new sub-awaiter is calculating & doesnt need to be shown
                    if(runInfo.EndTicks < evnt.Ticks)
                    {
                        runInfo.EndTicks = evnt.Ticks;
                        runInfo.AwaiterId = evnt.AwaiterID;
                        runInfo.Run = run;
                    }
                }
                else
                {// thread not yet associated with current run
                    idx.Add(evnt.GetStartTicks(), new RunInfo() { AwaiterId = evnt.AwaiterID, EndTicks = evnt.Ticks, Run = run });
                }
            }
            else
            {// this is the first start of this awaiter we see -> create a new index entry for this thread
                AwaiterIndex ai = new AwaiterIndex() { { evnt.GetStartTicks(), new RunInfo() { AwaiterId = evnt.AwaiterID, EndTicks = evnt.Ticks, Run = run } } };
                this.Add(evnt.ThreadID, ai);
            }
        }

        internal AwaiterRun Find(TimeSpanEvent legEvent)
        {
            AwaiterIndex awaiters;
            // case: events still open while file was cut off
            if(!this.TryGetValue(legEvent.ThreadID, out awaiters)){
                return null;
            }
            if (awaiters.Count() < 1) return null;
            var el = awaiters.SortedKeys.BinarySearch(legEvent.GetStartTicks());
            if (el < 0) { 
                // A miss gives the complement of the insertion point. Subtracting 1 selects the
                // run that started last before the event. Example: keys {10,20}, start 15 gives
                // ~el=1, so el=0.
                el = ~el -1; // gets index of first smaller element
                // el may be negative here:
                if (el < 0) return null; // outside any run.
            }
            RunInfo runInfo = awaiters[awaiters.SortedKeys[el]];
            // Ending exactly at the run's end still counts as inside.
            if (runInfo.EndTicks < legEvent.Ticks) return null; // outside any run (but on the same awaiter)
            return runInfo.Run;
        }
    }

    internal class AwaiterIndex : SortedDictionary<long, RunInfo>
    {
        internal List<long> SortedKeys
        {
            get
            {
                // The key list is cached on first use and never rebuilt. Entries added later are
                // missing from it, so SortedKeys must only be read after all AddRun calls.
                if (sortedKeys == null) sortedKeys = this.Keys.ToList();
                return sortedKeys;
            }
        }

        private List<long> sortedKeys;
    }


    public class AwaiterRun : Lifespan<int> {

        public override ItemKinds Kind
        {
            get
            {
                return ItemKinds.Awaiter;
            }
        }
        public AwaiterRun(int id) : base(id)
        {
        }

        public Segment Segment { get; set;  }

        public Kernel Computation { get; set;  }

        public string Operation { get; internal set; }

        public ICollection<Storage> Storages { get; set; } = new List<Storage>();


        /// <summary>
        /// freq converts ticks to the unit of StartMs/EndMs. Bounds are widened by Globals.eps to
        /// tolerate float rounding.
        /// </summary>
        public bool ContainsEvent(LogEventBase avb, double freq)
        {
            double time = avb.Ticks / freq;
            return this.EndMs >= time - Globals.eps && this.StartMs <= time + Globals.eps;
        }
    }
}
