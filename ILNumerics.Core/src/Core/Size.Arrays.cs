namespace ILNumerics
{
    public sealed partial class Size
    {
        /// <summary>A dense size of the given dimension lengths in the given storage order.</summary>
        internal static Size Dense(long[] dims, StorageOrders order)
        {
            if (order != StorageOrders.RowMajor) return new Size(dims);
            var strides = new long[dims.Length];
            long s = 1;
            for (int d = dims.Length - 1; d >= 0; d--) { strides[d] = s; s *= dims[d]; }
            return new Size(0, dims, strides);
        }

        /// <summary>True if both sizes have the same dimension lengths.</summary>
        public bool IsSameSize(Size other)
        {
            uint n = System.Math.Max(NumberOfDimensions, other.NumberOfDimensions);
            for (int d = 0; d < n; d++)
                if (this[d] != other[d]) return false;
            return true;
        }
    }
}
