namespace ILNumerics.Core.Segments { 

    /// <summary>
    /// Clear also clears nested clearable members, not only this object.
    /// </summary>
    public interface IClearable {
        /// <summary>
        /// calls clear on everything which is clearable and resets this object
        /// to its default state.
        /// </summary>
        void Clear();
    }
}
