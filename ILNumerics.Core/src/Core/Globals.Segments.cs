namespace ILNumerics
{
    public static partial class Globals
    {
        /// <summary>Distance from 1.0 to the next larger double (2^-52).</summary>
        public const double eps = 2.220446049250313E-16;
    }
}
