using ILNumerics.Core.Logging.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ILNumerics.Core.Logging.Reporting
{
    /// <summary>
    /// Breaks down a sequence of logging events into (possibly overlapping) segments with references to concern kernel execution and/or storages (memory). Also provides information about awaiters and timespans the segment was alive for.
    /// </summary>
    public class SegmentsBuilder
    {
        /// <summary>
        /// Identifier for legacy computations in <see cref="ProcessingCompletedEvent"/> events. This means, it happened on the host and not a (optional) accelerator device.
        /// </summary>
        public const long LegacyKernelIdentifier = -1;

        /// <summary>
        /// Internal list of instantiated segments
        /// </summary>
        private IDictionary<int, Segment> m_segments;

        /// <summary>
        /// The awaiters encountered. This is used for lookups due to a good performance when adding new events. 
        /// </summary>
        private IDictionary<int, List<AwaiterRun>> m_awaiters;

        /// <summary>
        /// All storages encountered.
        /// </summary>
        private IDictionary<int, Storage> m_storages;

        /// <summary>
        /// All buffers encountered
        /// </summary>
        private IDictionary<int, Buffer> m_buffers;

        /// <summary>
        /// The frequency: number of ticks per millisecond.
        /// </summary>
        public float FrequencyMS { get; private set; }

        /// <summary>
        /// The time stamp of the last event read. This is not necessarily a segment's <see cref="Lifespan{T}.EndMs"/>. Rather, some as yet not completed segment(s) might end some events.
        /// </summary>
        public long MaxTicks { get; private set; }

        /// <summary>
        /// The events the segments were built from.
        /// </summary>
        public ICollection<LogEventBase> EventsSource { get; }
        

        /// <summary>
        /// Container of all segments encountered. Indexed by segment ID.
        /// </summary>
        /// <remarks>Legacy events are indicated by segment id = <see cref="LegacyKernelIdentifier"/>.</remarks>
        public IDictionary<int, Segment> Segments => m_segments;

        /// <summary>
        /// All awaiters encountered as part of one or more segments
        /// </summary>
        public IDictionary<int, List<AwaiterRun>> Awaiters => m_awaiters;

        /// <summary>
        /// All storages detected.
        /// </summary>
        public IDictionary<int, Storage> Storages => m_storages;

        /// <summary>
        /// All buffers recorded.
        /// </summary>
        public IDictionary<int, Buffer> Buffers => m_buffers;

        /// <summary>
        /// Names of all involved devices.
        /// </summary>
        public string[] DeviceNames { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentsBuilder"/> class.
        /// </summary>
        /// <param name="events">Events to build up the structure from.</param>
        /// <exception cref="System.ArgumentNullException">events</exception>
        public SegmentsBuilder(ICollection<LogEventBase> events)
        {
            // A null collection is rejected before any state is touched, so a constructed builder
            // always has its dictionaries populated by Build.
            if (events == null)
            {
                throw new ArgumentNullException(nameof(events));
            }
            EventsSource = events;
            // Build replaces all four dictionaries, so after construction every public collection
            // reflects exactly this event set.
            Build(events);
        }


        /// <summary>
        /// search the awaiter's runs, with or without a segment, for an open run with given awaiter ID.
        /// </summary>
        /// <param name="awID">The awaiter ID.</param>
        /// <returns>The run else <c>null</c>.</returns>
        private AwaiterRun searchRun(int awID)
        {
            // Only open runs count: a run whose EndMs is still float.MaxValue has not yet been
            // ended by a cached or split event. The first open run found for the ID is returned.
            if (m_awaiters.TryGetValue(awID, out var runs))
            {
                foreach (var awR in runs)
                {
                    if (awR.EndMs == float.MaxValue)
                    {
                        return awR;
                    }
                }
            }
            // No open run for this ID exists; callers decide whether to drop the
            // event or create a placeholder run.
            return null;
        }

        /// <summary>
        /// Takes a raw input stream of all events available and 
        /// separates all that in single <see cref="Segment"/>s.
        /// </summary>
        /// <param name="events">The events.</param>
        /// <returns>The indexed collection of all segments built.</returns>
        protected IDictionary<int, Segment> Build(ICollection<LogEventBase> events)
        {
            m_segments = new Dictionary<int, Segment>();
            // The host segment is registered under -1 up front, so legacy events that cannot be
            // matched to a run always have a segment to land on.
            m_segments[(int)LegacyKernelIdentifier] = new HostProcessor(); // segment for legacy computations
            m_awaiters = new Dictionary<int, List<AwaiterRun>>();
            m_storages = new Dictionary<int, Storage>();
            m_buffers = new Dictionary<int, Buffer>();
            // Collects legacy fallback runs per thread so that host-side ProcessingCompletedEvents
            // can be matched to them after the main pass.
            ThreadIndex tI = new ThreadIndex();

            // Ordered by start, as Logger.Read orders them: a run starts with its earliest event.
            var evts = events.OrderBy(e => e.GetStartTicks()).ToList();
            // Legacy ProcessingCompletedEvents are held back and only assigned after every run is
            // known, because a matching run may appear later in the stream.
            var legacyProcessedEvents = new List<ProcessingCompletedEvent>();

            foreach (var ev in evts)
            {
                // SegmentAwaiter events:
                if (ev is AwaiterArrayArgumentSetEvent evArgSet)
                {
                    // The segment, the awaiter run and the storage are all created on first sight,
                    // so argument events may precede their creation events.
                    var seg = ensureSegment(evArgSet.SegmentID, evArgSet);
                    var run = ensureAwaiter(seg, evArgSet.AwaiterID, evArgSet);
                    var stor = ensureStorage(evArgSet.StorageID, evArgSet);
                    run.Storages.Add(stor);

                }
                else if (ev is AwaiterScalarArgumentSetEvent evArgScalarSetEvent)
                {
                    var seg = ensureSegment(evArgScalarSetEvent.SegmentID, evArgScalarSetEvent);
                    var run = ensureAwaiter(seg, evArgScalarSetEvent.AwaiterID, evArgScalarSetEvent);

                }
                else if (ev is SegmentAwaiterCachedEvent ossaCached)
                {
                    var seg = ensureSegment(ossaCached.SegmentID, ossaCached);
                    var run = ensureAwaiter(seg, ossaCached.AwaiterID, ossaCached);
                    // Caching marks the end of the awaiter's current run; the next event for this
                    // awaiter ID will then open a fresh run in ensureAwaiter.
                    run.EndMs = ossaCached.Ticks / FrequencyMS;

                }
                else if (ev is SegmentAwaiterCreatedEvent ossaCreated)
                {
                    var seg = ensureSegment(ossaCreated.SegmentID, ossaCreated);
                    var run = ensureAwaiter(seg, ossaCreated.AwaiterID, ossaCreated);
                    // The operation label comes from the segment's name, which is only set once a
                    // SegmentInstantiatedEvent for it has been seen.
                    run.Operation = seg.Name;

                }
                else if (ev is CompletedAwaiterCreatedEvent oscaCreated)
                {
                    var seg = ensureSegment(oscaCreated.SegmentID, oscaCreated);
                    var run = ensureAwaiter(seg, oscaCreated.AwaiterID, oscaCreated);
                    run.Operation = oscaCreated.Operation;

                }
                else if (ev is CopyAwaiterCreatedEvent ocaCreated)
                {
                    var seg = ensureSegment(ocaCreated.SegmentID, ocaCreated);
                    var run = ensureAwaiter(seg, ocaCreated.AwaiterID, ocaCreated);
                    run.Operation = $"Copy dev#{ocaCreated.FromDeviceId} -> {ocaCreated.ToDeviceId}";

                }
                else if (ev is SimpleAwaiterCreatedEvent osaCreated)
                {
                    var seg = ensureSegment(osaCreated.SegmentID, osaCreated);
                    var run = ensureAwaiter(seg, osaCreated.AwaiterID, osaCreated);
                    run.Operation = osaCreated.Operation;

                }
                else if (ev is SignalingEvent uEvt)
                {
                    // Signaling awaiters
                    var seg = ensureSegment(uEvt.SegmentID, uEvt);
                    var run = ensureAwaiter(seg, uEvt.AwaiterID, uEvt);
                    // The signal is attached to the run of the awaiter being signaled, not to the
                    // signaling awaiter's own run.
                    var tgtRun = searchRun(uEvt.TargetAwaiterID);
                    if (tgtRun == null)
                    {
                        // A signal whose target has no open run is dropped and recorded only on
                        // the signaling run.
                        continue;
                        // we ignore such events for the time being. Ideally, the causing event should be delayed until this signal event has been found.
                    }
                    tgtRun.Events.Add(uEvt);
                }
                else if (ev is HeaderEvent hdrEvt)
                {
                    // Every later millisecond value is Ticks divided by this frequency, so times
                    // computed before the header arrives use the previous value of FrequencyMS.
                    FrequencyMS = hdrEvt.FrequencyMs;
                    DeviceNames = hdrEvt.DeviceNames;
                }
                else if (ev is AwaiterCachedEvent awCached)
                {
                    Segment seg = null;
                    // Looks for the open run across all segments, since this event carries no
                    // segment ID of its own.
                    var awarerun = searchRun(awCached.AwaiterID);
                    if (awarerun == null)
                    {
                        // this is probably an issue which can be fixed easily:
                        seg = ensureSegment(int.MinValue, awCached);
                        awarerun = ensureAwaiter(seg, awCached.AwaiterID, awCached);
                    }
                    awarerun.EndMs = awCached.Ticks / FrequencyMS;
                    // ensureAwaiter may already have added this event when it created the run, so
                    // the check keeps each event listed once.
                    if (!awarerun.Events.Contains(awCached))
                    {
                        awarerun.Events.Add(awCached);
                    }

                }
                else if (ev is AwaiterStateChangedEvent awStateChanged)
                {
                    throw new NotSupportedException();
                }
                else if (ev is BroadcastingSplitPerformedEvent bcEvt)
                {
                    var seg = ensureSegment(bcEvt.OldTopSegmentID, bcEvt);
                    var run = ensureAwaiter(seg, bcEvt.AwaiterID, bcEvt);
                    // The split closes the run in the old top segment at the split time.
                    run.EndMs = bcEvt.Ticks / FrequencyMS;
                    var seg2 = ensureSegment(bcEvt.NewTopSegmentID, bcEvt);
                    // Because the run was just closed above, this condition holds whenever the
                    // list is non-empty, so a new open run starting at the split time is appended
                    // for the new top segment.
                    if (m_awaiters[bcEvt.AwaiterID].Count == 0 ||
                        m_awaiters[bcEvt.AwaiterID].Last().EndMs < float.MaxValue)
                    {
                        // this should actually not happen. It would mean that the awaiter was marked as completed accidentially and had to be invalidated due to a BcEvt. However, the awaiter can only be completed after it's been started. So it was started an the started again?
                        // Exception: Awaiters reported directly from the host could be ended earlier than its counter part on the target device has already been started. This is a corner case and is detected within SegmentsView. If this happend, it should be allowed to add multiple complete/uncomplete segments
                        var run2 = new AwaiterRun(bcEvt.AwaiterID)
                        {
                            StartMs = bcEvt.Ticks / FrequencyMS,
                            EndMs = float.MaxValue,
                            Operation = seg2.Name
                        };
                        m_awaiters[bcEvt.AwaiterID].Add(run2);
                    }
                }
                else if (ev is CompileKernelStartedEvent cksStarted)
                {
                    var seg = ensureSegment(cksStarted.SegmentID, cksStarted);
                    var cKs = ensureKernel(seg, cksStarted);
                    // Compile times keep raw ticks in a DateTime rather than milliseconds;
                    // DateTime.MaxValue marks a compilation still in progress.
                    cKs.CompileStart = new DateTime(cksStarted.Ticks);
                    cKs.CompileEnd = DateTime.MaxValue;
                }
                else if (ev is CompileKernelCompletedEvent cksCompleted)
                {
                    var seg = ensureSegment(cksCompleted.SegmentID, cksCompleted);
                    var cKs = ensureKernel(seg, cksCompleted);
                    cKs.CompileEnd = new DateTime(cksCompleted.Ticks);
                }
                else if (ev is CompileKernelErrorEvent cksErr)
                {
                    var seg = ensureSegment(cksErr.SegmentID, cksErr);
                    var cKs = ensureKernel(seg, cksErr);
                    // Only the thread is recorded for a compile error; CompileEnd keeps whatever
                    // value it already had.
                    cKs.Thread = cksErr.ThreadID;
                }
                else if (ev is DeviceSelectedEvent devSelect)
                {
                    var seg = ensureSegment(devSelect.SegmentID, devSelect);
                    var run = ensureAwaiter(seg, devSelect.AwaiterID, devSelect);
                    // The run may have been opened by an earlier event with a later timestamp; the
                    // run start is moved back to the earliest StartTicks seen, never forward.
                    var startMs = run.StartMs;
                    var evStartMs = (float?)(devSelect.StartTicks / FrequencyMS);
                    if (startMs > evStartMs)
                    {
                        run.StartMs = (float)(devSelect.StartTicks / FrequencyMS);
                    }
                }
                else if (ev is KernelRunStartedEvent krsEvt)
                {
                    var seg = ensureSegment(krsEvt.SegmentID, krsEvt);
                    // Kernel run events must name an awaiter; a missing ID aborts the whole build
                    // with an exception.
                    if (krsEvt.AwaiterID == null)
                    {
                        throw new ArgumentException($"Missing 'AwaiterID' in {nameof(KernelRunCompletedEvent)}. Segment: {krsEvt.SegmentID}.");
                    }
                    var run = ensureAwaiter(seg, krsEvt.AwaiterID.Value, krsEvt);
                    var kernel = ensureKernel(seg, krsEvt);
                    run.Computation = kernel;
                }
                else if (ev is KernelRunCompletedEvent krcEvt)
                {
                    var seg = ensureSegment(krcEvt.SegmentID, krcEvt);
                    if (krcEvt.AwaiterID == null)
                    {
                        throw new ArgumentException($"Missing 'AwaiterID' in {nameof(KernelRunCompletedEvent)}. Segment: {krcEvt.SegmentID}.");
                    }
                    var run = ensureAwaiter(seg, krcEvt.AwaiterID.Value, krcEvt);
                    var kernel = ensureKernel(seg, krcEvt);
                    run.Computation = kernel;
                }
                else if (ev is LegacyFallbackRunCompletedEvent lfEvt)
                {
                    var seg = ensureSegment(lfEvt.SegmentID, lfEvt);
                    var run = ensureAwaiter(seg, lfEvt.AwaiterID, lfEvt);
                    // Reads the kernel stored under the legacy identifier in the run's segment;
                    // Kernels is indexed with the long key here.
                    var kernel = run.Segment.Kernels[LegacyKernelIdentifier];
                    run.Computation = kernel;
                    run.Events.Add(lfEvt);
                    // Registers the run per thread so that the later pass over legacy
                    // ProcessingCompletedEvents can find it.
                    tI.AddRun(lfEvt, run);
                }
                else if (ev is PartialWorkloadCompletedEvent pwcEvt)
                {
                    var seg = ensureSegment(pwcEvt.SegmentID, pwcEvt);
                    var run = ensureAwaiter(seg, pwcEvt.AwaiterID, pwcEvt);
                    var startMs = run.StartMs;
                    var evStartMs = (float?)(pwcEvt.StartTicks / FrequencyMS);
                    if (startMs > evStartMs)
                    {
                        run.StartMs = (float)(pwcEvt.StartTicks / FrequencyMS);
                    }
                }
                else if (ev is ProcessingCompletedEvent pcEvt)
                {
                    // Only events whose Kind equals the legacy identifier are kept; all other
                    // processing events are skipped.
                    if (pcEvt.Kind != LegacyKernelIdentifier)
                    {
                        // not a legacy computation; nothing to do here
                        continue;
                    }
                    legacyProcessedEvents.Add(pcEvt);
                }
                else if (ev is SegmentInstantiatedEvent ostEvt)
                {
                    var seg = ensureSegment(ostEvt.SegmentID, ostEvt);
                    // Awaiter runs created before this event do not pick up the name;
                    // SegmentAwaiterCreatedEvent copies it only when it is processed.
                    seg.Name = ostEvt.SegmentName;
                }
                else if (ev is SetSizePerformedEvent sspEvt)
                {
                    var seg = ensureSegment(sspEvt.SegmentID, sspEvt);
                    var run = ensureAwaiter(seg, sspEvt.AwaiterID, sspEvt);
                    var startMs = run.StartMs;
                    var evStartMs = (float?)(sspEvt.StartTicks / FrequencyMS);
                    if (startMs > evStartMs)
                    {
                        run.StartMs = (float)(sspEvt.StartTicks / FrequencyMS);
                    }
                }
                else if (ev is StorageCreatedEvent stcEvt)
                {
                    var stor = ensureStorage(stcEvt.StorageID, stcEvt);
                    stor.StartMs = stcEvt.Ticks / FrequencyMS;
                    // float.MaxValue marks a storage that is still alive; a StorageCachedEvent
                    // sets the real end.
                    stor.EndMs = float.MaxValue;
                    stor.Thread = stcEvt.ThreadID;
                }
                else if (ev is StorageBufferAllocatedEvent stbaEvt)
                {
                    var stor = ensureStorage(stbaEvt.StorageID, stbaEvt);
                    var buf = ensureBuffer(stbaEvt.BufferID, stbaEvt);
                    buf.StartMs = stbaEvt.Ticks / FrequencyMS;
                    buf.EndMs = float.MaxValue;
                }
                else if (ev is StorageBufferDisposedEvent stbaDstEvt)
                {
                    var stor = ensureStorage(stbaDstEvt.StorageID, stbaDstEvt);
                    var buf = ensureBuffer(stbaDstEvt.BufferID, stbaDstEvt);
                    buf.EndMs = stbaDstEvt.Ticks / FrequencyMS;
                    // The buffer is removed from the dictionary once disposed, so Buffers only
                    // lists buffers still allocated at the end of the stream. A later event with
                    // the same ID creates a new Buffer.
                    m_buffers.Remove(buf.ID);
                }
                else if (ev is StorageStateChangedEvent stStEvt)
                {
                    // Only registers the event on the storage; the state change itself does not
                    // alter the lifetime.
                    var stor = ensureStorage(stStEvt.StorageID, stStEvt);
                }
                else if (ev is StorageCachedEvent stcdEvt)
                {
                    var stor = ensureStorage(stcdEvt.StorageID, stcdEvt);
                    stor.EndMs = stcdEvt.Ticks / FrequencyMS;
                    // Cached storages leave the dictionary, so Storages holds only storages not
                    // cached by the end of the stream; a reused ID starts a new Storage.
                    m_storages.Remove(stcdEvt.StorageID);
                }
                else if (ev is EndOfFileEvent endEvt)
                {
                    // Records the stream's last timestamp; open items keep float.MaxValue as their
                    // end and report against this value.
                    MaxTicks = endEvt.Ticks;
                }
            }
            // now we can add legacy events to the host (or the right matching run)
            foreach (var pc in legacyProcessedEvents)
            {
                // Tries the exact per-thread match first; only unmatched events fall back to the
                // host segment.
                var matchingRun = tI.Find(pc);
                if (matchingRun != null)
                {
                    // Writes the matched awaiter ID back into the event itself, so the event
                    // object is modified by Build.
                    pc.AwaiterID = matchingRun.ID;
                    matchingRun.Events.Add(pc);
                }
                else
                {
                    // if we cannot match the run exactly (maybe due to offset issues), we simply record this event directly on the host segment
                    var run = ensureAwaiter(m_segments[(int)LegacyKernelIdentifier], (int)pc.Kind, pc);
                    // start time maybe too forward-shifted:
                    if (run.StartMs > pc.GetStartTicks() / FrequencyMS)
                    {
                        // Pulls the run start back if this event started earlier than the run was
                        // opened; e.g. 2000 start ticks at 10 ticks/ms give 200 ms.
                        run.StartMs = pc.GetStartTicks() / FrequencyMS;
                    }
                    // Each unmatched event ends the shared host run at its own time, so in a
                    // time-ordered stream the last one determines EndMs.
                    run.EndMs = pc.Ticks / FrequencyMS;
                }
            }
            return m_segments;
        }

        /// <summary>
        /// searches for events which started (<see cref="TimeSpanEvent.GetStartTicks"/>) within a <see cref="TimeSpanEvent"/> <c>run</c> and adds them to its <see cref="Lifespan{T}.Events"/>.
        /// </summary>
        /// <param name="pwc">The next workload marker event encountered.</param>
        /// <param name="run">The awaiter allocated (and active) at this time.</param>
        /// <param name="legacyProcessedEvents">Events to be searched for starting within the (open ended) timespan of <paramref name="pwc"/>.</param>
        private void addLegacyEvents(PartialWorkloadCompletedEvent pwc, AwaiterRun run, List<ProcessingCompletedEvent> legacyProcessedEvents)
        {
            // add all old style computational events that occured on this thread within the timeframe of this processing run
            var mine = legacyProcessedEvents.Where(ev => ev.ThreadID == pwc.ThreadID && ev.GetStartTicks() >= pwc.GetStartTicks() && ev.Ticks <= pwc.Ticks);
            // An event is kept only if it lies fully inside the workload's time window on the same
            // thread; matched events are removed so no event is assigned to two runs.
            foreach (var pc in mine.ToList()) // ToList necessary since collection is modified in the loop
            {
                pc.AwaiterID = run.ID;
                run.Events.Add(pc);
                legacyProcessedEvents.Remove(pc);
            }
        }

        /// <summary>
        /// Gets the kernel reference and creates a new <see cref="Kernel"/> entry in case it doesn't exist.
        /// </summary>
        /// <param name="segment">The current <see cref="Segment"/>.</param>
        /// <param name="cks">The event referencing the kernel.</param>
        /// <returns>The <see cref="Kernel"/></returns>
        private Kernel ensureKernel(Segment segment, KernelEventBase cks)
        {
            // Kernels are keyed per segment, so the same kernel identifier in two segments yields
            // two Kernel entries.
            if (!segment.Kernels.ContainsKey(cks.KernelIdentifier))
            {
                segment.Kernels.Add(cks.KernelIdentifier, new Kernel(cks.KernelIdentifier, segment)
                {
                    StartMs = cks.Ticks / FrequencyMS,
                    EndMs = segment.EndMs
                });
            }
            return segment.Kernels[cks.KernelIdentifier];
        }

        /// <summary>
        /// If needed: assigns a new buffer to the list and modifies its launch/shutdown time
        /// </summary>
        /// <param name="bufferID">The buffer handle in external storage.</param>
        /// <param name="evt">The event being used to timestamp count-up the lifetime.</param>
        /// <returns>The buffer.</returns>
        private Buffer ensureBuffer(int bufferID, LogEventBase evt)
        {
            if (!m_buffers.ContainsKey(bufferID))
            {
                m_buffers.Add(bufferID, new Buffer(bufferID));
            }
            var buf = m_buffers[bufferID];
            // Compares the stored millisecond start, scaled by 10000, against the raw event ticks
            // and only moves the start back to an earlier event.
            if (buf.StartMs * 10000 > evt.Ticks)
            {
                buf.StartMs = evt.Ticks / FrequencyMS;
            }
            // Every event touching the buffer is recorded, duplicates included.
            buf.Events.Add(evt);
            return buf;
        }

        /// <summary>
        /// If needed: assigns a new storage to the list and modifies its launch/shutdown time
        /// </summary>
        /// <param name="storageID">The storage handle in external storage.</param>
        /// <param name="evt">The event being used to timestamp count-up the lifetime.</param>
        /// <returns>The Storage.</returns>
        private Storage ensureStorage(int storageID, LogEventBase evt)
        {
            if (!m_storages.ContainsKey(storageID))
            {
                m_storages.Add(storageID, new Storage(storageID)
                {
                    StartMs = evt.Ticks / FrequencyMS,
                    EndMs = float.MaxValue
                });
            }
            var stor = m_storages[storageID];
            if (stor.StartMs * 10000 > evt.Ticks)
            {
                stor.StartMs = evt.Ticks / FrequencyMS;
            }
            // Unlike ensureAwaiter, no duplicate check is done, so an event passed twice is listed
            // twice.
            stor.Events.Add(evt);
            return stor;
        }

        /// <summary>
        /// Gets and potentially creates the segment referenced by the event.
        /// </summary>
        /// <param name="segmentId">The segment id.</param>
        /// <param name="evt">The <see cref="LogEventBase">event</see> used to create the segment instance.</param>
        /// <returns>The <see cref="Segment"/>.</returns>
        private Segment ensureSegment(int? segmentId, LogEventBase evt)
        {
            if (!segmentId.HasValue)
            {
                // Events without a segment ID yield a null segment; downstream code must accept a
                // null Segment on runs.
                return null;
            }
            Segment seg;
            if (!m_segments.ContainsKey(segmentId.Value))
            {
                seg = new Segment(segmentId.Value)
                {
                    StartMs = evt.Ticks / FrequencyMS,
                    EndMs = float.MaxValue
                };
                // Only the event that creates the segment is recorded on it; later events for the
                // same segment are not added here.
                seg.Events.Add(evt);
                m_segments.Add(seg.ID, seg);
            }
            seg = m_segments[segmentId.Value];
            return seg;
        }

        /// <summary>
        /// Gets or creates (and safes) an awaiter with all runs; as well as the specific run for the current segment
        /// </summary>
        /// <param name="seg">The segment.</param>
        /// <param name="awaiterID">The awaiter ID.</param>
        /// <param name="evt">The event referencing the awaiter.</param>
        /// <returns>The <see cref="AwaiterRun"/>.</returns>
        private AwaiterRun ensureAwaiter(Segment seg, int awaiterID, LogEventBase evt)
        {
            if (!m_awaiters.ContainsKey(awaiterID))
            {
                m_awaiters.Add(awaiterID, new List<AwaiterRun>());
            }
            AwaiterRun run = null;
            // A new run is opened when the awaiter has no runs yet or its last run is already
            // closed, so at most the last run of an awaiter is open.
            if (m_awaiters[awaiterID].Count == 0 || m_awaiters[awaiterID].Last().EndMs < float.MaxValue)
            {
                run = new AwaiterRun(awaiterID)
                {
                    StartMs = evt.GetStartTicks() / FrequencyMS,
                    EndMs = float.MaxValue
                };
                m_awaiters[awaiterID].Add(run);
            }
            run = m_awaiters[awaiterID].Last();
            // The first segment seen for a run sticks and lists the run; later events for other
            // segments do not reassign it.
            if (run.Segment == null)
            {
                run.Segment = seg;
                seg?.Runs.Add(run);
            }
            // Keeps each event at most once per run even when several code paths add the same
            // event.
            if (!run.Events.Contains(evt))
                run.Events.Add(evt);
            return run;
        }

    }

    /// <summary>
    /// Describes the lifetime of a storage instance. Times are in milliseconds.
    /// </summary>
    public class Storage : Lifespan<int>
    {
        /// <summary>
        /// The kind of item we are
        /// </summary>
        public override ItemKinds Kind { get { return ItemKinds.Storage; } }

        /// <summary>
        /// List of all buffers allocated in this storage.
        /// </summary>
        public ICollection<Buffer> Buffers { get; set; } = new List<Buffer>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Storage"></see> class.
        /// </summary>
        /// <param name="id"></param>
        public Storage(int id) : base (id) { EndMs = float.MaxValue; }


    }
}
