using System.Diagnostics;

namespace ILNumerics.Core.Global
{
    /// <summary>Base of the debugger views of arrays.</summary>
    public abstract class ArrayDebuggerProxyBase { }

    /// <summary>One line of an array's text, shown by the debugger as one row.</summary>
    [DebuggerDisplay("{Text,nq}")]
    public sealed class RowVisualizer
    {
        public string Text { get; }

        RowVisualizer(string text) { Text = text; }

        public static RowVisualizer[] Convert(string[] lines) => System.Array.ConvertAll(lines, l => new RowVisualizer(l));
    }
}
