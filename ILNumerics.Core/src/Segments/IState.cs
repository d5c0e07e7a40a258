namespace ILNumerics.Core.Segments
{
    /// <summary>
    /// Must be implemented by custom state object which 
    /// are to be registered on a segment.
    /// </summary>
    public interface IState
    {
        /// <summary>
        /// Method is called when the state is about to be 
        /// deregistered from a segment
        /// </summary>
        void Release();

        /// <summary>
        /// called right before the state becomes
        /// bound to a segment
        /// </summary>
        SignalStates Freeze();

        /// <summary>
        /// called when the state is about to be
        /// removed from the segment. 
        /// </summary>
        void Resume();
    }

    /// <summary>
    /// The returned state has already been retained, so the caller owns one reference and must
    /// release it.
    /// </summary>
    public interface ITestStateProvider
    {
        /// <summary>
        /// return a state bound to or aquired by this object
        /// </summary>
        IState GetStateRetained();
    }
   
}
