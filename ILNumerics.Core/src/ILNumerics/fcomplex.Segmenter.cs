namespace ILNumerics
{
    public partial struct fcomplex
    {
        /// <summary>Both parts negated.</summary>
        public static fcomplex operator -(fcomplex a)
        {
            // A zero part turns into negative zero, and NaN stays NaN.
            return new fcomplex(-a.real, -a.imag);
        }
    }
}
