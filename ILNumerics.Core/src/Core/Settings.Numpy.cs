namespace ILNumerics
{
    public static partial class Settings
    {
        /// <summary>The fewest dimensions that a size has (<see cref="Size"/> adds trailing dimensions of length 1 up to it).</summary>
        public static uint MinNumberOfArrayDimensions => 2;
    }
}
