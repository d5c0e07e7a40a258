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
    public sealed partial class Scope
    {
        /// <summary>Enters a new scope for a function with the given input arrays. Arrays live as long as they
        /// are referenced, so the inputs need nothing more.</summary>
        public static Scope Enter(params BaseArray[] inputs) => Enter();

        /// <summary>As <see cref="Enter(BaseArray[])"/>; inside the scope arrays follow <paramref name="style"/>.</summary>
        public static Scope Enter(BaseArray input, ArrayStyles style)
        {
            var scope = Enter();
            scope.m_previousStyle = Settings.ArrayStyle;
            Settings.ArrayStyle = style;
            return scope;
        }

        /// <summary>The array style to restore when this scope is left, if it set one.</summary>
        ArrayStyles? m_previousStyle;
    }
}
