namespace ILNumerics
{
    public partial struct complex
    {
        /// <summary>Both parts negated.</summary>
        public static complex operator -(complex a)
        {
            // A zero part turns into negative zero, and NaN stays NaN.
            return new complex(-a.real, -a.imag);
        }
    }
}
