using ILNumerics.Core.Logging.Events;
using System;
using System.Collections.Generic;


namespace ILNumerics.Core.Logging.Reporting
{
    public abstract class Lifespan {

        public abstract ItemKinds Kind { get; }

        public float StartMs { get; set;  }

        public float EndMs { get; set; }

        /// <summary>
        /// Thread on which this operation occured (as far as we know...).
        /// </summary>
        /// <remarks>
        /// We do not guarantee that events gets attached to the correct thread, but typically all events
        /// from program initialization gets attached to the first reported thread (seen as first 'runnig' thread).
        /// </remarks>
        public int Thread { get; set; }


        public ICollection<LogEventBase> Events { get; set; } = new List<LogEventBase>();
    }

    public abstract class Lifespan<IdT> : Lifespan {

        public IdT ID { get; set; }

        public Lifespan(IdT id)
        {
            this.ID = id;        
        }

        public override int GetHashCode()
        {
            // Uses the same fields as Equals. Times are scaled by 23 and truncated, so close float
            // times can share a hash.
            int hashCode = 17 * ID.GetHashCode() ^ (int)(StartMs * 23.0f) ^ (int)(EndMs * 23.0f) ^ 17 * Thread;
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            // If paramater is null return false.
            if (obj == null || !(obj is Lifespan<IdT>)) return false;

            Lifespan<IdT> other = (Lifespan<IdT>) obj;

            // Exact float comparison of times. Objects of different IdT are never equal.
            return ID.Equals(other.ID) && Thread == other.Thread && StartMs == other.StartMs && EndMs == other.EndMs;
        }
    }


}
