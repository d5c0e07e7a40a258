namespace ILNumerics
{
    /// <summary>
    /// Scopes of array lifetimes.
    /// </summary>
    public sealed partial class Scope
    {
        /// <summary>What a storage knows of the scope that it lives in.</summary>
        public sealed class ScopeInfo { }
    }
}
