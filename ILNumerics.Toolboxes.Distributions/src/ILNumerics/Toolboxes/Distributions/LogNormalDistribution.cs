using System;
using ILNumerics;
using ILNumerics.Core;

using ILBaseArray = ILNumerics.ILArray<double>;
using ILInArray = ILNumerics.ILInArray<double>;
using ILRetArray = ILNumerics.ILRetArray<double>;

namespace ILNumerics.Toolboxes.Distributions {

    /// <summary>
    /// Continuous Univariate Log-Normal distribution.
    /// </summary>
    /// <remarks>
    /// <para>
    /// For details about this distribution, see
    /// <a href="http://en.wikipedia.org/wiki/Log-normal_distribution">Wikipedia - Log-Normal distribution</a>.
    /// </para>
    /// </remarks>
    public class LogNormalDistribution
    {
        double m_mu;
        double m_sigma;

        static LogNormalDistribution()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(Statistics));
        }
       
        /// <summary>
        /// Initializes a new instance of the <see cref="LogNormalDistribution"/> class.
        /// </summary>
        /// <param name="mu">
        /// The location (μ) parameter for this distribution
        /// </param>
        /// <param name="sigma">
        /// The scale (σ) parameter for this distribution
        /// </param>
        public LogNormalDistribution(double mu = 0, double sigma = 1)
        {
            SetParameters(mu, sigma);
        }

        void SetParameters(double mu, double sigma)
        {
            // A sigma of zero passes this check, and then the density and CDF divide by zero.
            if (sigma < 0.0 || Double.IsNaN(mu) || Double.IsNaN(sigma))
            {
                throw new ArgumentException("An invalid value of sigma arguments have been provided");
            }

            m_mu = mu;
            m_sigma = sigma;
        }

        /// <summary>
        /// Gets or sets the μ (mu) parameter.
        /// </summary>
        public double Mu {
            get { return m_mu; }
            set
            {
                SetParameters(value, m_sigma);
            }
        }

        /// <summary>
        /// Gets or sets the σ (sigma) parameter.
        /// </summary>
        public double Sigma {
            get { return m_sigma; }
            set
            {
                SetParameters(m_mu, value);
            }
        }

        /// <summary>
        /// Gets the mean of the distribution.
        /// </summary>
        public double Mean
        {
            // For μ = 0 and σ = 1 this gives e^0.5 ≈ 1.649.
            get { return ILMath.exp(m_mu + m_sigma * m_sigma / 2); }
        }

        /// <summary>
        /// Gets the variance of the distribution.
        /// </summary>
        public double Variance
        {
            get
            {
                double sigma2 = m_sigma * m_sigma;
                // For μ = 0 and σ = 1 this gives (e - 1)·e ≈ 4.67.
                return (ILMath.exp(sigma2) - 1) * ILMath.exp(2 * m_mu + sigma2);
            }
        }
        
        /// <summary>
        /// Gets the standard deviation of the distribution.
        /// </summary>
        public double StdDev
        {
            get {
                double sigma2 = m_sigma*m_sigma;
                return ILMath.sqrt((ILMath.exp(sigma2) - 1)*ILMath.exp(2*m_mu + sigma2)); }
        }

        /// <summary>
        /// entropy is estimated.
        /// </summary>
        public double Entropy
        {
            get { return 0.5 + ILMath.log(m_sigma) + m_mu + ILMath.log(ILMath.sqrt(2 * ILMath.pi)); }
        }
        

        /// <summary>
        /// Gets the skewness of the distribution.
        /// </summary>
        public double Skewness
        {
            get {
                // The name aside, this holds exp(σ²) and not the variance; it is held in a
                // double and used twice below.
                double expVariance = ILMath.exp(m_sigma*m_sigma);
                return (expVariance + 2) * ILMath.sqrt(expVariance - 1); 
            }
        }

        /// <summary>
        /// Gets the mode of the distribution.
        /// </summary>
        public double Mode
        {
            get { return ILMath.exp(m_mu - m_sigma * m_sigma); }
        }

        /// <summary>
        /// Gets the median of the distribution.
        /// </summary>
        public double Median
        {
            get { return ILMath.exp(m_mu); }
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
        /// Computes the probability density of the distribution (PDF) at x, ƒ(<paramref name="x"/>).
        /// </summary>
        /// <param name="x">The location at which to compute the density.</param>
        /// <returns>the density ƒ(<paramref name="x"/>).</returns>
        /// <seealso cref="DensityLn"/>
        public double Density(double x) 
        {
            // Zero is not excluded, so x = 0 leads to log(0) and a division by zero.
            if (x < 0.0) return 0.0;

            double s = (ILMath.log(x) - m_mu) / m_sigma;
            return ILMath.exp(-0.5 * s * s) / (x * m_sigma * ILMath.sqrt(2 * ILMath.pi));
        }

        /// <summary>
        /// Computes the log probability density of the distribution (lnPDF) at x, ln ƒ(<paramref name="x"/>).
        /// </summary>
        /// <param name="x">The location at which to compute the log density.</param>
        /// <returns>the log density ln ƒ(<paramref name="x"/>).</returns>
        /// <seealso cref="Density"/>
        public double DensityLn(double x)
        {
            // Negative x gives a log density of -infinity, matching the zero density returned by
            // Density.
            if (x < 0.0) return double.NegativeInfinity;

            double s = (ILMath.log(x) - m_mu) / m_sigma;
            return -0.5 * s * s - ILMath.log(x * m_sigma) - ILMath.log(ILMath.sqrt(2 * ILMath.pi));
        }

        /// <summary>
        /// Generates a sample from the Log-Normal distribution.
        /// </summary>
        /// <returns>a sample from the distribution</returns>
        public ILRetArray<double> Samples(ILSize size)
        {
            using (ILScope.Enter())
            {
                // Exponentiates normal samples drawn with the same μ and σ, which is the
                // definition of the log-normal distribution.
                return ILMath.exp(NormalDistribution.Samples(size, m_mu, m_sigma));
            }
        }

        /// <summary>
        /// Computes the cumulative distribution (CDF) of the distribution at x, i.e. ∫P(X ≤ x).
        /// </summary>
        /// <param name="x">The location at which to compute the cumulative distribution function.</param>
        /// <returns>the cumulative distribution at location <paramref name="x"/>.</returns>
        public double CumulativeDistributionF(double x)
        {
            if (x >= 0.0)
            {
                // Written as erfc((μ - ln x)/(σ√2))/2, which equals the usual Φ((ln x - μ)/σ). At
                // x = e^μ it gives 0.5.
                return 0.5 * ILMath.errorFunctionComplement((m_mu - ILMath.log(x)) / (m_sigma * ILMath.sqrt(2)));
            }

            return 0.0;
        }

        /// <summary>
        /// Computes the inverse of the cumulative distribution function (CDF).
        /// </summary>
        /// <param name="x">The location at which to compute the inverse cumulative distribution function.</param>
        /// <returns>the inverse cumulative distribution at location <paramref name="x"/>.</returns>
        public double InverseCumulativeDistributionF(double x)
        {
            // Probabilities at or below 0 map to the lower bound, and at or above 1 to the upper
            // bound.
            if (x <= 0.0) return 0.0;
            if (x >= 1.0) return double.PositiveInfinity;
            return ILMath.exp(m_mu + m_sigma * ILMath.sqrt(2) * ILMath.errorFunctionInverse(2 * x - 1));
        }

        /// <summary>
        /// A <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "LogNormal(μ = " + m_mu + ", σ = " + m_sigma + ")";
        }
    }
}
