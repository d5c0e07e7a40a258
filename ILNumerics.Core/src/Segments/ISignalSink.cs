using ILNumerics.Core.Multiplaform;

namespace ILNumerics.Core.Segments
{
    /// <summary>
    /// Must be implemented by the target to a signal event
    /// </summary>
    /// <remarks><para>Implementations may implement any kind of reference counting.</para></remarks>
    public unsafe interface ISignalSink
    {
        /// <summary>
        /// Call back method when a signaling object signals 
        /// one or more events
        /// </summary>
        /// <param name="source">Source which triggered the signal</param>
        /// <param name="state">The signal states which where triggered</param>
        /// <param name="userData">User data which was registered</param>
        void   Signal( ISignalingEventHost source, int state, SinkParam userData);

        /// <summary>
        /// The bool results leave the meaning of success to each implementation, since reference
        /// counting is not prescribed.
        /// </summary>
        bool   Retain();
        bool   Release();
        /// <summary>
        /// An identifier for the sink, for telling sinks apart.
        /// </summary>
        int    ID { get; }
    }
}
