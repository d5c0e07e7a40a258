namespace ILNumerics.Core.Global
{
    public static partial class Helper
    {
        /// <summary>
        /// As <see cref="BC_configureFinalize(long*, int)"/>; <paramref name="reference"/>, the size the array is
        /// broadcast against, is not needed for that: singleton dimensions broadcast against any length.
        /// </summary>
        public static unsafe void BC_configureFinalize(long* bsd, long* reference, int wDim0)
        {
            BC_configureFinalize(bsd, wDim0);
        }
    }
}
