using System;

namespace ILNumerics
{
    public sealed partial class Scope : IDisposable
    {
        [ThreadStatic] static Scope s_current;

        Scope m_parent;
        bool m_disposed;

        /// <summary>The innermost scope entered on the current thread, or null.</summary>
        public static Scope Current => s_current;

        /// <summary>What the storages created in this scope know of it.</summary>
        public ScopeInfo Info { get; } = new ScopeInfo();

        /// <summary>Enters a new scope on the current thread; disposing it leaves it.</summary>
        public static Scope Enter()
        {
            var scope = new Scope { m_parent = s_current };
            s_current = scope;
            return scope;
        }

        /// <summary>Leaves this scope: its parent becomes the current scope again.</summary>
        public void Dispose()
        {
            if (m_disposed) return;
            m_disposed = true;
            if (ReferenceEquals(s_current, this)) s_current = m_parent;
            if (m_previousStyle.HasValue) Settings.ArrayStyle = m_previousStyle.Value;
        }
    }
}
