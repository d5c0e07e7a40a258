using System;

namespace ILNumerics.Core.Segments.Scheduling {

    /// <summary>
    /// A chunk is a unit of work over a Segment and is disposable.
    /// </summary>
    public interface IChunk : IDisposable { 

        void Dispose();

        /// <summary>
        /// A reference to the physical data. Access to this data may be
        /// restricted according to the state of the Segment.
        /// </summary>
        Segment Segment {get; set;}
    
        /// <summary>
        /// Number of function evaluations for this chunk - "Costs"
        /// </summary>
        long Cost { get;}

    }

}
