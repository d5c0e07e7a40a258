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

namespace ILNumerics
{
    public sealed partial class Scope : System.IDisposable
    {
        /// <summary>Enters a scope for the given input arrays. Arrays live as long as they are referenced, so
        /// leaving the scope (Dispose) releases nothing of its own.</summary>
        public static Scope Enter(params BaseArray[] inputs) => new Scope();

        public void Dispose() { }
    }
}
