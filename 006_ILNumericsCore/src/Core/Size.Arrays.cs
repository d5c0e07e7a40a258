namespace ILNumerics
{
    public sealed partial class Size
    {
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
