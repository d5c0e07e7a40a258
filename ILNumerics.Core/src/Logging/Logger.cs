/*
 * Collects logged events in memory and writes them in binary form to any number of BinaryWriter
 * listeners, and reads such a log back. Log adds events to a current ConcurrentBag. When that bag
 * reaches the size limit, or on a flush, Log swaps in a fresh bag and queues the full one as
 * pending. WriteInternal then drains all pending bags under m_synch and saves the events to every
 * writer. Setup events are kept separately and replayed to each new listener. Read loads a stream,
 * sorts the events by start ticks and rebases them so the earliest timed start becomes zero.
 */
using ILNumerics.Core.Logging.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace ILNumerics.Core.Logging
{
    public class Logger {

        public const int HEADER_START_MARK = 0x414E4C49;

        public const int HEADER_BLOB_LENGTH = 1024;

        private bool m_isDisposed = false;
        /// <summary>
        /// Emptied bags returned by WriteInternal, reused by Log when it swaps out the current bag.
        /// </summary>
        private ConcurrentBag<ConcurrentBag<LogEventBase>> m_bagPool = new ConcurrentBag<ConcurrentBag<LogEventBase>>();
        /// <summary>
        /// Full bags swapped out by Log, waiting for WriteInternal to drain and save them.
        /// </summary>
        private ConcurrentBag<ConcurrentBag<LogEventBase>> m_pendingBags = new ConcurrentBag<ConcurrentBag<LogEventBase>>();
        /// <summary>
        /// Bag receiving new events; Log replaces it atomically through
        /// Interlocked.CompareExchange.
        /// </summary>
        private ConcurrentBag<LogEventBase> m_currentBag = new ConcurrentBag<LogEventBase>();
        /// <summary>
        /// Header plus every ISetupEvent logged so far, replayed to each listener added later.
        /// </summary>
        private ConcurrentBag<LogEventBase> m_setupEvents = new ConcurrentBag<LogEventBase>();
        /// <summary>
        /// Writers created by AddListener(string); RemoveListener disposes only these.
        /// </summary>
        private List<BinaryWriter> m_localWriters = new List<BinaryWriter>();
        private ICollection<BinaryWriter> m_writers = new List<BinaryWriter>();
        private object m_synch = new object(); // lock for disposed state.
        /// <summary>
        /// Log swaps bags once the current bag holds at least WriteBufferEventCount - 1, that is
        /// 9999, events.
        /// </summary>
        private const int WriteBufferEventCount = 10000;

        internal Logger()
        {
            m_setupEvents.Add(new HeaderEvent(null));
        }

        public void AddListener(BinaryWriter writer, bool enableLogging = true)
        {
            if (writer == null) return;
            ILNumerics.Settings.ThreadBinLoggingEnabled = enableLogging;
            lock (m_synch)
            {
                // Header and setup events are written under the same lock that WriteInternal
                // takes, so regular events cannot land in this writer before them.
                LogEventBase.WriteHeader(writer); // write log header

                m_writers.Add(writer);
                foreach (LogEventBase loggedEvent in m_setupEvents)
                {
                    loggedEvent.Save(writer);
                }
            }
        }

        public void AddListener(string path, bool enableLogging = true)
        {
            // Empty paths and paths containing invalid characters are rejected before any file is
            // created.
            if (path.Length < 1 || path.IndexOfAny(Path.GetInvalidPathChars()) != -1)
            {
                throw new ArgumentException("Invalid path for log file: '" + path + "'.");
            }
            // For example, "trace" becomes "trace.ilbinlog", while "trace.ilbinlog" is kept as is.
            if (!path.EndsWith(".ilbinlog")) path += ".ilbinlog";
            var writer = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.ReadWrite)); // FileMode.Create == overwrite existing files! (-> "Create")
            // Marked as owned so that RemoveListener disposes it.
            lock (m_synch) m_localWriters.Add(writer);
            AddListener(writer, enableLogging);
        }

        public bool RemoveListener(BinaryWriter writer)
        {
            lock (m_synch)
            {
                // Pending events are written first, so this writer still receives everything
                // logged up to now; the nested lock in WriteInternal re-enters on the same thread.
                Flush(); // save pending events in case we're going
                if (m_localWriters.Remove(writer))
                {
                    using (writer)
                    {
                        return m_writers.Remove(writer);
                    }
                }
                else
                {
                    return m_writers.Remove(writer);
                }
            }
        }

        public void Close()
        {
            GC.SuppressFinalize(this);
            lock (m_synch)
            {
                // A second Close returns here without flushing or closing again.
                if (m_isDisposed) return;
                m_isDisposed = true;
                Flush();
                foreach (var writer in m_writers)
                {
                    // Closes every registered writer, including writers supplied by callers.
                    writer.Close();
                }
                m_writers.Clear();
            }
        }

        public void Log(LogEventBase logEvent, bool flush = false)
        {
            // A null event only matters for a flush, which Flush requests by calling Log(null,
            // true).
            if (logEvent == null && !flush) return;
            ConcurrentBag<LogEventBase> bag = m_currentBag;
            if (flush || bag.Count >= WriteBufferEventCount - 1)
            {
                ConcurrentBag<LogEventBase> cnew = null;
                /// get a new bag...
                if (!m_isDisposed)
                {
                    if (m_bagPool.Count == 0 || !m_bagPool.TryTake(out cnew))
                    {
                        cnew = new ConcurrentBag<LogEventBase>();
                    }
                }
                // After Close no swap happens; the current bag is queued and written synchronously
                // on this thread.
                if (m_isDisposed)
                {   // write remaining events.
                    if (logEvent != null) bag.Add(logEvent);
                    m_pendingBags.Add(bag); // make sure, cbag gets written!
                    WriteInternal();
                }
                // ... and swap with current bag (thread save!)
                else if (Interlocked.CompareExchange(ref m_currentBag, cnew, bag) == bag)
                {
                    // Only the thread whose CompareExchange replaced the bag it read gets here, so
                    // exactly one thread queues that bag.
                    if (logEvent != null) bag.Add(logEvent); // add to the replaced bag
                    // add this bag to the bag-of-bags.
                    // We're taking it over now in order to serialize and sort the events
                    m_pendingBags.Add(bag);
                    // now serialize and write to file...
                    if (flush)
                    {
                        // A flush writes on the calling thread, so the events are saved when Flush
                        // returns.
                        WriteInternal(); // we want to write this thread now
                    }
                    else
                    {
                        // Otherwise writing moves to a thread-pool thread, so the logging thread
                        // does not wait for I/O.
                        ThreadPool.QueueUserWorkItem((state) => { WriteInternal(); }); // have system write this bag in a separate, system thread
                    }
                }
                else
                {
                    // Another thread swapped the bag first; the call retries against the new
                    // current bag.
                    Log(logEvent, flush); // we did not get the current bag -> try again
                    return;
                }
            }
            else
            {
                // Below the threshold the event goes straight into the current bag.
                if (logEvent != null) m_currentBag.Add(logEvent);
            }

            // Setup events also go into the current bag as usual; keeping them here additionally
            // lets later listeners receive them.
            if (logEvent is ISetupEvent)
            {
                m_setupEvents.Add(logEvent);
            }
        }

        private void WriteInternal()
        {
            // With no writers the pending bags stay queued and are not drained.
            if (m_writers.Count == 0 || m_pendingBags.Count == 0) return;
            lock (m_synch)
            {
                // Events from all pending bags are merged into one list, and each emptied bag goes
                // back to the pool.
                List<LogEventBase> bag = new List<LogEventBase>();
                while(true)
                {
                    ConcurrentBag<LogEventBase> b;
                    if (!m_pendingBags.TryTake(out b)) break;
                    LogEventBase evnt = default(LogEventBase);
                    while (b.TryTake(out evnt))
                    {
                        bag.Add(evnt);
                    }
                    m_bagPool.Add(b);
                }
                // Every writer receives the same sequence, in bag order; sorting happens only in
                // Read.
                foreach (var writer in m_writers)
                {
                    foreach (LogEventBase evnt in bag)
                    {
                        evnt.Save(writer);
                    }
                }
                
            }
        }
                
        /// <summary>
        /// Immediately write all pending events to the writers.
        /// </summary>
        public void Flush() {

            Log(null, true);
        }

        public void Flush2File(string filename = "DEBUG_logfile.txt")
        {
            // Only events still in the current bag are written, sorted by start ticks, one
            // ToString line per event.
            var events = this.m_currentBag.ToArray();
            Array.Sort(events, new EventComparer());
            File.WriteAllLines(filename, events.Select(w => w.ToString()));
        }

        public static ICollection<LogEventBase> Read(Stream stream)
        {

            BinaryReader binaryReader = new BinaryReader(stream);
            
            // The header is read first; events are then loaded until the stream position reaches
            // its length.
            LogEventBase.ReadHeader(binaryReader);

            List<LogEventBase> events = new List<LogEventBase>();
            long minStartTicks = long.MaxValue;
            long maxStopTicks = long.MinValue;
            while (binaryReader.BaseStream.Position < binaryReader.BaseStream.Length)
            {
                try
                {
                    var logEvent = LogEventBase.Load(binaryReader);
                    events.Add(logEvent);
                    // Setup events and events with Ticks equal to long.MaxValue do not count
                    // toward the time range.
                    if (!(logEvent is ISetupEvent) && logEvent.Ticks < long.MaxValue)
                    {
                        var ticks = logEvent.GetStartTicks();
                        if (ticks < minStartTicks) minStartTicks = ticks;
                        if (logEvent.Ticks > maxStopTicks) maxStopTicks = logEvent.Ticks;
                    }
                }
                catch (EndOfStreamException)
                {
                    // A truncated event is recorded as an error event instead of ending the read
                    // with an exception.
                    events.Add(new LogErrorEvent("Unexpected end of log event stream encountered."));
                }
            }

            if (minStartTicks > 0 && minStartTicks < long.MaxValue)
            {
                foreach (var logEvent in events)
                {
                    // Setup events get Ticks one below the earliest start; with a minimum of 5000
                    // they get 4999, which becomes -1 after rebasing.
                    if (logEvent is ISetupEvent) logEvent.Ticks = minStartTicks - 1;
                }
                // ... and sort the data now and push it to 'awaiters'
                events.Sort(new EventComparer());
                for (int i = 0; i < events.Count; i++)
                {
                    // Shifts every event so the earliest timed start is 0.
                    events[i].AddTicks(-minStartTicks);
                }
            }

            // For timed events spanning ticks 5000 to 12000, the end-of-file event carries 7000.
            events.Add(new EndOfFileEvent(maxStopTicks - minStartTicks));
            return events;
        }

        private class EventComparer : IComparer<LogEventBase>
        {
            public int Compare(LogEventBase x, LogEventBase y)
            {
                // Orders events by start ticks; equal starts compare as greater, never as 0.
                if (x.GetStartTicks() < y.GetStartTicks()) return -1;
                return 1;
            }
        }
    }

}
