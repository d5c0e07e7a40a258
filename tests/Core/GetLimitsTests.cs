using System.Linq;
using ILNumerics.Core.InnerLoops.GetLimits;
using Xunit;

namespace ILNumerics.Tests.Core
{
    public unsafe class GetLimitsTests
    {
        [Fact]
        public void ContiguousLimits()
        {
            var data = new byte[] { 9, 3, 200, 17, 4, 255, 1, 80, 80, 12, 6 };
            // result[0] receives the minimum, result[1] the maximum.
            byte* result = stackalloc byte[2];
            fixed (byte* p = data) Byte.Continous64OOP(p, result, data.Length);
            Assert.Equal((1, 255), (result[0], result[1]));
        }

        [Fact]
        public void StridedLimits_32And64BitOffsets_FromAStartIndex()
        {
            // A 3 x 4 int view of a 5 x 4 column-major buffer: byte strides 4 and 20.
            var buffer = Enumerable.Range(0, 20).Select(i => (i % 5) >= 3 ? 1000 - i : i * 7 % 11 - 5).ToArray();
            var view = Enumerable.Range(0, 12).Select(k => buffer[k % 3 + 5 * (k / 3)]).ToArray();
            uint* bsd = stackalloc uint[] { 2, 0, 0, 3, 4, 4, 20 };
            int* r32 = stackalloc int[2], r64 = stackalloc int[2];
            fixed (int* p = buffer)
            {
                // Elements 2 to 10 of the view, taken column-major: start index 2, count 9.
                Int32.Strided32((byte*)p, r32, 2, 9, bsd);
                Int32.Strided64((byte*)p, r64, 2, 9, bsd);
            }
            var expected = view.Skip(2).Take(9).ToArray();
            Assert.Equal((expected.Min(), expected.Max()), (r32[0], r32[1]));
            Assert.Equal((expected.Min(), expected.Max()), (r64[0], r64[1]));
        }
    }
}
