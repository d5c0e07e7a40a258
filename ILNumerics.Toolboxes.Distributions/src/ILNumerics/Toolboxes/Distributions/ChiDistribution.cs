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
    /// Continuous Univariate Chi distribution
    /// <a href="http://en.wikipedia.org/wiki/Chi_distribution">Wikipedia - Chi distribution</a>.
    /// </summary>
    public class ChiDistribution 
    {

        /// <summary>
        /// Degree of freedom
        /// </summary>
        double m_freedom;

        /// <summary>
        /// Runs once before the first use of the type, so an unlicensed installation fails on first
        /// use of any member rather than on each call.
        /// </summary>
        static ChiDistribution()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(Statistics));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChiDistribution"/> class.
        /// </summary>
        public ChiDistribution(double freedom = 0.5) 
        {
            SetParameters(freedom);
        }

        void SetParameters(double freedom) 
        {
            // Zero and negative values are rejected even though the message says "nonnegative";
            // the NaN test is needed because NaN compares false with every value.
            if (freedom <= 0 || Double.IsNaN(freedom))
            {
                throw new ArgumentException("The degree of freedom should be nonnegative");
            }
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
            return "Chi(k = " + m_freedom+")";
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
            // Works through log-gamma and exp instead of gamma directly, so large degrees of
            // freedom do not overflow before the division. For k = 1 the ratio Γ(1)/Γ(0.5) is
            // about 0.564, and times √2 gives a mean of about 0.798.
            get { return ILMath.sqrt(2)*ILMath.exp(ILMath.gammaLog((m_freedom+1)/2))/ILMath.exp(ILMath.gammaLog(m_freedom/2)); }
        }

        /// <summary>
        /// Gets the variance of the distribution.
        /// </summary>
        public double Variance
        {
            // Uses E[X²] = k, so the variance is the degrees of freedom minus the squared mean.
            // For k = 1 that is 1 - 0.637 ≈ 0.363.
            get { return m_freedom - Mean*Mean; }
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
                // Combines log-gamma and digamma, both taken at k/2.
                return ILMath.gammaLog(m_freedom/2)+(m_freedom-ILMath.log(2)-(m_freedom-1)*ILMath.diGamma(m_freedom/2))/2; 
            }
        }
        

        /// <summary>
        /// Gets the skewness of the distribution.
        /// </summary>
        public double Skewness
        {
            get {
                double std = StdDev;
                // Std is squared and cubed from a single StdDev read, so Mean and the variance are
                // each evaluated only once here.
                return Mean*(1-2*(std*std))/(std*std*std);
            }
        }

        /// <summary>
        /// Gets the mode of the distribution.
        /// </summary>
        public double Mode
        {
            get { 
                // The mode sqrt(k-1) only exists for k >= 1, so smaller k throws instead of
                // returning NaN.
                if(m_freedom < 1)
                    throw new NotSupportedException();
                else
                    return ILMath.sqrt(m_freedom-1); 
            }
        }

        /// <summary>
        /// Gets the median of the distribution.
        /// </summary>
        public double Median
        {
            get { throw new NotSupportedException(); }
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
            using (ILScope.Enter(x))
            {
                // Evaluated element-wise over x. For negative x, pow with a fractional exponent
                // k-1 gives NaN, because no range check is made here.
                return (ILMath.pow(2, 1 - m_freedom / 2) * ILMath.pow(x, (m_freedom - 1)) * ILMath.exp((-x * x / 2))) / ILMath.exp(ILMath.gammaLog(m_freedom / 2));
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
            using (ILScope.Enter(x))
            {
                // Log form of the same density with the terms summed, so log(0) at x = 0 gives
                // -infinity for k > 1.
                return ((1 - m_freedom / 2) * ILMath.log(2) + ((m_freedom - 1) * ILMath.log(x))) - ((x * x) / 2) - ILMath.gammaLog(m_freedom / 2);
            }
        }

        /// <summary>
        /// Computes the cumulative distribution (CDF) of the distribution
        /// at x, i.e. <c>ƒ(u) = integrate{0}{x}</c>(P(X=u))
        /// </summary>
        public ILRetArray CumulativeDistribution(ILInArray x)
        {
            using (ILScope.Enter())
            {
                // The regularised lower incomplete gamma at k/2 and x²/2. The result only holds if
                // gammaIncomplete returns the unregularised value, because it is divided by Γ(k/2)
                // here.
                return ILMath.gammaIncomplete(m_freedom / 2, x * x / 2) / ILMath.exp(ILMath.gammaLog(m_freedom / 2));
            }
        }

        /// <summary>
        /// Generates a sample of the Chi distribution and returns it.
        /// </summary>
        /// <returns>a sample from the distribution</returns>
        public static ILRetArray<double> Samples(ILSize size, int freedom)
        {
            ILArray<double> result;
            using (ILScope.Enter())
            {
                result = ILMath.zeros(size);
                // Adds one squared standard normal draw per degree of freedom, then takes the square root.
                // With freedom = 0 the result is all zeros.
                for (int i = 0; i < freedom; i++)
                {
                    result = result + ILMath.pow(ILMath.randn(size.ToIntArray()), 2);
                }

                return ILMath.sqrt(result);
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
            using (ILScope.Enter(x))
            {
                return (ILMath.pow(2, 1 - m_freedom / 2) * ILMath.pow(x, (m_freedom - 1)) * ILMath.exp((-x * x / 2))) / ILMath.exp(ILMath.gammaLog(m_freedom / 2));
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
            using (ILScope.Enter(x))
            {
                return ((1 - m_freedom / 2) * ILMath.log(2) + ((m_freedom - 1) * ILMath.log(x))) - ((x * x) / 2) - ILMath.gammaLog(m_freedom / 2);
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
                // Same as CumulativeDistribution, except that x is entered into the scope here.
                return ILMath.gammaIncomplete(m_freedom / 2, x * x / 2) / ILMath.exp(ILMath.gammaLog(m_freedom / 2));
            }
        }

        /// <summary>
        /// Generates a sample of the Chi distribution and returns it.
        /// </summary>
        /// <returns>a sample from the distribution</returns>
        public ILRetArray<double> Samples(ILSize size)
        {
            ILArray<double> result;
            using (ILScope.Enter())
            {
                result = ILMath.zeros(size);
                // Because m_freedom is a double, the loop runs ceil(k) times. For example, k = 2.5
                // gives 3 squared draws.
                for (int i = 0; i < m_freedom; i++)
                {
                    result = result + ILMath.pow(ILMath.randn(size.ToIntArray()), 2);
                }

                return ILMath.sqrt(result);
            }
        }
    }
}
