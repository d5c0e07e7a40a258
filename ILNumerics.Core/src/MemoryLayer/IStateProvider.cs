namespace ILNumerics.Core.MemoryLayer {
    /// <summary>
    /// Encapsulates providing an abstract state object which reflects the status and setup of the currently used 
    /// hardware. 
    /// <para/>State objects can be obtained by introspection of host and compute device properties, failed initialization,
    /// precomputed information, etc..
    /// </summary>
    public interface IStateProvider {

        /// <summary>
        /// True once the state was set up and can be used.
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// True when no state could be obtained, e.g. after a failed initialization.
        /// </summary>
        bool IsEmpty { get; }   
    }
}
