using System;
using ILNumerics;
using ILNumerics.Exceptions;
using ILNumerics.Core;
using ILNumerics.BuildingBlocks;

using ILBaseArray = ILNumerics.ILArray<double>;
using ILInArray = ILNumerics.ILInArray<double>;
using ILRetArray = ILNumerics.ILRetArray<double>;

namespace ILNumerics.Toolboxes.Distributions {


    /// <summary>
    /// Continuous Univariate ChiSquare distribution
    /// <a href="http://en.wikipedia.org/wiki/ChiSquare_distribution">Wikipedia - ChiSquare distribution</a>.
    /// </summary>
    public class ChiSquareDistribution 
    {

        /// <summary>
        /// Degree of freedom and positive parameter
        /// </summary>

        double m_freedom;

        /// <summary>
        /// Checks the licence once per AppDomain, before any instance or static member of this type
        /// is used.
        /// </summary>
        static ChiSquareDistribution()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(Statistics));
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ChiSquareDistribution"/> class.
        /// </summary>
        /// <param name="freedom">degree of freedom. <c>Freedom > 0</c></param>
        public ChiSquareDistribution(double freedom = 2)
        {
            SetParameters(freedom);
        }

        void SetParameters(double freedom)
        {
            // Freedom must be strictly positive. The NaN test is needed because NaN fails the <=
            // comparison.
            if (freedom <= 0.0 || Double.IsNaN(freedom))
                throw new ArgumentException("The degree of freedom should be nonnegative");

            m_freedom = freedom;
        }

        /// <summary>
        /// A <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "ChiSquared(k = " + m_freedom + ")";
        }

        /// <summary>
        /// Gets or sets the degree of freedom.
        /// </summary>
        public double DegreesOfFreedom
        {
            get { return m_freedom; }
            set
            {
                SetParameters(value);
            }
        }

        /// <summary>
        /// Gets the mean of the distribution.
        /// </summary>
        public double Mean
        {
            get { return m_freedom; }
        }

        /// <summary>
        /// Gets the variance of the distribution.
        /// </summary>
        public double Variance
        {
            get { return 2 * m_freedom; }
        }
        
        /// <summary>
        /// Gets the standard deviation of the distribution.
        /// </summary>
        public double StdDev
        {
            get { return ILMath.sqrt(Variance); }
        }

        /// <summary>
        /// entropy is estimated.
        /// </summary>
        public double Entropy
        {
            get {
                // Uses log(2Γ(k/2)), built from exp(gammaLog); a large k can overflow inside exp
                // before the log is taken.
                return m_freedom/2 + ILMath.log(2 * ILMath.exp(ILMath.gammaLog(m_freedom/2))) + (1 - m_freedom/2) * ILMath.diGamma(m_freedom/2); }
        }
        

        /// <summary>
        /// Gets the skewness of the distribution.
        /// </summary>
        public double Skewness
        {
            // For k = 2 this is sqrt(4) = 2.
            get { return ILMath.sqrt(8/m_freedom); }
        }

        /// <summary>
        /// Gets the mode of the distribution.
        /// </summary>
        public double Mode
        {
            // Clamped at zero, so for k < 2 the value returned is zero.
            get { return Math.Max(m_freedom - 2, 0.0); }
        }

        /// <summary>
        /// Gets the median of the distribution.
        /// </summary>
        public double Median
        {
            // For k = 3 this gives 3 - 0.667 ≈ 2.33.
            get { return m_freedom - 2.0 / 3.0; }
        }

        /// <summary>
        /// Gets the minimum of the distribution.
        /// </summary>
        public double Minimum
        {
            get { return 0.0; }
        }

        /// <summary>
        /// Gets the maximum of the distribution.
        /// </summary>
        public double Maximum
        {
            get { return double.PositiveInfinity; }
        }
        
        /// <summary>
        /// Computes the probability density of the distribution
        /// (PDF) at x, <c>ƒ(u) = c * u<sup>(v-1)/2</sup> * exp(-u/2)</c>
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public ILRetArray Density(ILInArray x)
        {
            using(ILScope.Enter(x))
            {
                // Evaluated element-wise. For k = 2 the exponent of x is 0, so the density reduces
                // to exp(-x/2)/2.
                return (ILMath.pow(x, (m_freedom/2 - 1)) * ILMath.exp((-x / 2))) / (ILMath.pow(2, (m_freedom/2)) * ILMath.exp(ILMath.gammaLog(m_freedom/2)));
            }
        }

        /// <summary>
        /// Computes the log probability density of the distribution
        /// (lnPDF) at x, <c>ln(ƒ(u)) = ln(c * u<sup>(v-1)/2</sup>) - (u/2)</c>
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public ILRetArray DensityLog(ILInArray x)
        {
            using(ILScope.Enter(x))
            {
                // At x = 0 with k > 2 the log term gives -infinity; with k = 2 the 0 * log(0)
                // product gives NaN.
                return ((-x / 2) + ((m_freedom/2 - 1) * ILMath.log(x))) - (m_freedom/2)*ILMath.log(2) - ILMath.gammaLog(m_freedom/2);
            }
        }

        /// <summary>
        /// Computes the cumulative distribution (CDF) of the distribution
        /// at x, i.e. <c>ƒ(u) = integrate{0}{x}</c>(P(X=u))
        /// </summary>
        public ILRetArray CumulativeDistribution(ILInArray x)
        {
            using (ILScope.Enter(x))
            {
                // Uses the same incomplete gamma as the chi CDF, but at x/2 instead of x²/2.
                return ILMath.gammaIncomplete(m_freedom / 2, x / 2) / ILMath.exp(ILMath.gammaLog(m_freedom / 2));
            }
        }

        /// <summary>
        /// Generates a sample of the ChiSquare distribution and returns it.
        /// </summary>
        /// <returns>a sample from the distribution</returns>
        public ILRetArray<double> Samples(ILSize size, double freedom)
        {
            ILArray<double> result;
            using (ILScope.Enter())
            {
                result = ILMath.zeros(size);
                // The fractional part of freedom is truncated, so freedom = 2.9 adds only 2
                // squared draws. This differs from the chi loop, which rounds up.
                int rint = (int)freedom;
                for (int i = 0; i < rint; i++)
                    result = result + ILMath.pow(ILMath.randn(size.ToIntArray()), 2);
                // The sum of squared standard normal draws is returned without a square root.
                return result.C;
            }
        }

        /// <summary>
        /// Computes the probability density of the distribution
        /// (PDF) at x, <c>ƒ(u) = c * u<sup>(v-1)/2</sup> * exp(-u/2)</c>
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public ILRetArray PDF(ILInArray x)
        {
            using(ILScope.Enter(x))
            {
                return (ILMath.pow(x, (m_freedom / 2 - 1)) * ILMath.exp((-x / 2))) / (ILMath.pow(2, (m_freedom / 2)) * ILMath.exp(ILMath.gammaLog(m_freedom / 2)));
            }
        }

        /// <summary>
        /// Computes the log probability density of the distribution
        /// (lnPDF) at x, <c>ln(ƒ(u)) = ln(c * u<sup>(v-1)/2</sup>) - (u/2)</c>
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public ILRetArray PDFLog(ILInArray x)
        {
            using(ILScope.Enter(x))
            {
                return ((-x / 2) + ((m_freedom / 2 - 1) * ILMath.log(x))) - (m_freedom / 2) * ILMath.log(2) - ILMath.gammaLog(m_freedom / 2);
            }
        }

        /// <summary>
        /// Computes the cumulative distribution (CDF) of the distribution
        /// at x, i.e. <c>ƒ(u) = integrate{0}{x}</c>(P(X=u))
        /// </summary>
        public ILRetArray CDF(ILInArray x)
        {
            using (ILScope.Enter(x))
            {
                return ILMath.gammaIncomplete(m_freedom / 2, x / 2) / ILMath.exp(ILMath.gammaLog(m_freedom / 2));
            }
        }
    }
}
