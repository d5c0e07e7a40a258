// Stand-in for the MATLAB Runtime's array type (MathWorks.MATLAB.NET.Arrays.MWArray), which can't be had
// here. It holds the value that it was made from, and nothing else.
using System.Linq;

namespace MathWorks.MATLAB.NET.Arrays
{
    public class MWArray
    {
        public MWArray(object value = null)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString()
        {
            return Value is System.Array a ? "[" + string.Join(" ", a.Cast<object>()) + "]" : Value?.ToString() ?? "[]";
        }
    }
}
