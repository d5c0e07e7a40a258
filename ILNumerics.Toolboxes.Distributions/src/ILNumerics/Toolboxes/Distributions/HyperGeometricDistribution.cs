using System;
using ILNumerics;
using ILNumerics.Exceptions;
using ILNumerics.Core;
using ILNumerics.BuildingBlocks;

using ILBaseArray = ILNumerics.ILArray<double>;
using ILInArray = ILNumerics.ILInArray<double>;
using ILRetArray = ILNumerics.ILRetArray<double>;

using ILBaseArrayInt = ILNumerics.ILArray<int>;
using ILInArrayInt = ILNumerics.ILInArray<int>;
using ILRetArrayInt = ILNumerics.ILRetArray<int>;

namespace ILNumerics.Toolboxes.Distributions {


    /// <summary>
    /// Discrete univariate Hypergeometric distribution.
    /// <a href="http://en.wikipedia.org/wiki/Hypergeometric_distribution">Wikipedia - Hypergeometric distribution</a>.
    /// </summary>
    public class HypergeometricDistribution 
    {

        /// <summary>
        /// The population size
        /// </summary>
        int m_population;

        /// <summary>
        /// The number of successes in the population
        /// </summary>
        int m_success;

        /// <summary>
        /// The number of draws
        /// </summary>
        int m_draws;

        static HypergeometricDistribution()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(Statistics));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HypergeometricDistribution"/> class.
        /// </summary>
        public HypergeometricDistribution(int population = 100, int success = 50, int draws = 3)
        {
            SetParameters(population, success, draws);
        }

        void SetParameters(int population, int success, int draws)
        {
            // All three counts must be non-negative, and neither successes nor draws may exceed
            // the population. Nothing is assigned unless every check passes.
            if (population >= 0 && success >= 0 && draws >= 0 && success <= population && draws <= population)
            {
                m_population = population;
                m_success = success;
                m_draws = draws;
            }
            else throw new ArgumentException("Argument of the hypergeometric class are invalid. Please make sur that the following condition is fulfilled: population >= 0 && success >= 0 && draws >= 0 && (success <= population && draws <= population)");
        }

        /// <summary>
        /// A <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "Hypergeometric(N = " + m_population + ", M = " + m_success + ", n = " + m_draws + ")";
        }

        /// <summary>
        /// Gets or sets the population size parameter.
        /// </summary>
        public int Population {
            get { return m_population; }
            set { 
                // Each setter revalidates with the other two current values, so shrinking
                // Population below Success or Draws throws and leaves all fields unchanged.
                SetParameters(value, m_success, m_draws); 
            }
        }

        /// <summary>
        /// Gets or sets the number of draws parameter.
        /// </summary>
        public int Draws {
            get { return m_draws; }
            set { 
                SetParameters(m_population, m_success, value); 
            }
        }

        /// <summary>
        /// Gets or sets the number of success in the population.
        /// </summary>
        public int Success {
            get { return m_success; }
            set { 
                SetParameters(m_population, value, m_draws); 
            }
        }

        /// <summary>
        /// Gets the mean of the distribution.
        /// </summary>
        public double Mean
        {
            // Casts to double first so the product cannot overflow or be truncated by integer
            // division. For N = 100, M = 50, n = 3 this gives 1.5.
            get { return (double)m_success * (double)m_draws / m_population; }
        }

        /// <summary>
        /// Gets the variance of the distribution.
        /// </summary>
        public double Variance
        {
            // The products are taken in double, so large counts do not overflow. When the
            // population is 1 the denominator is zero.
            get { return (double)m_draws * m_success * (m_population - m_draws) * (m_population - m_success) / ((double)m_population * m_population * (m_population - 1d)); }
        }
        
        /// <summary>
        /// Gets the standard deviation of the distribution.
        /// </summary>
        public double StdDev
        {
            get { return ILMath.sqrt(Variance); }
        }

        /// <summary>
        /// Not implemented, the entropy is incomputable.
        /// </summary>
        public double Entropy
        {
            get {  
                throw new NotSupportedException(); 
            }
        }
        

        /// <summary>
        /// Gets the mode of the distribution.
        /// </summary>
        public int Mode
        {
            // Integer division floors the result. For N = 100, M = 50, n = 3 this gives 4·51/102 =
            // 2.
            get { return (m_draws + 1) * (m_success + 1) / (m_population + 2); }
        }

        /// <summary>
        /// Gets the median of the distribution.
        /// </summary>
        public int Median
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Gets the minimum of the distribution.
        /// </summary>
        public int Minimum
        {
            // Computes max(0, n + M - N). For N = 100, M = 50, n = 3 this is 0.
            get { if (0 <= m_draws + m_success - m_population) return m_draws + m_success - m_population; else return 0; }
        }

        /// <summary>
        /// Gets the maximum of the distribution.
        /// </summary>
        public int Maximum
        {
            // Computes min(n, M).
            get { if (m_success >= m_draws) return m_draws; else return m_success; }
        }

        /// <summary>
        /// Computes the probability mass (PMF) at k, i.e. <c>P(X = k)</c>.
        /// </summary>
        /// <param name="k"></param>
        /// <returns></returns>
        public ILRetArray Density(ILInArrayInt k)
        {
            using (ILScope.Enter(k))
            {
                // Element-wise over k. The three coefficients are each taken in full before
                // dividing, so large populations rely on binomialCoefficients staying in range.
                return (ILMath.binomialCoefficients(m_success, k) * ILMath.binomialCoefficients(m_population - m_success, m_draws - k)) 
                    / ILMath.binomialCoefficients(m_population, m_draws);
            }
        }

        /// <summary>
        /// Computes the log probability mass (lnPMF) at k, i.e. <c>ln(P(X = k))</c>.
        /// </summary>
        public ILRetArray DensiityLog(ILInArrayInt k)
        {
            using (ILScope.Enter(k))
            {
                return ILMath.log(Density(k));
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
                // Gets one result slot per element of x, in linear order.
                ILArray<double> cf = ILMath.zeros(x.S);
                int idx = 0;
                foreach (double ix in x)
                {
                    if (ix < Minimum)
                    {
                        cf[idx] = 0.0;
                        idx++;
                        continue;
                    }
                    // The clamps to 0 and 1 skip the summation below.
                    if (ix >= Maximum)
                    {
                        cf[idx] = 1.0;
                        idx++;
                        continue;
                    }
                    // Only the integer part is summed, so x = 2.7 accumulates the terms for k = 0,
                    // 1 and 2.
                    int k = (int)(double)ILMath.floor(ix);

                    // Log of the total number of ways to draw, C(N, n), taken once per element and
                    // subtracted from each term.
                    ILRetArray pmf = ILMath.binomialCoefficientsLog(m_population, m_draws);
                    for (int i = 0; i <= k; i++)
                    {
                        // Adds the probability of each term, taken back from log space.
                        cf[idx] += ILMath.exp(
                            (ILMath.binomialCoefficientsLog(m_success, i) +
                            ILMath.binomialCoefficientsLog(m_population - m_success, m_draws - i)) -
                            pmf);
                    }
                    idx++;
                }
                return cf;
            }
        }

        /// <summary>
        /// Generates a sample from the Hypergeometric distribution.
        /// </summary>
        /// <returns>a sample from the distribution</returns>
        public ILRetArrayInt Samples(ILSize size)
        {
            ILArray<int> ret_next;
            using (ILScope.Enter())
            {
                ret_next = ILMath.zeros<int>(size);

                // Each sample slot tracks its own count of remaining successes, starting from M.
                ILArray<int> rM = ILMath.array<int>(m_success, size);
                int N = m_population;
                int n = m_draws;

                // Takes one draw per step, n steps in total, while the population shrinks by one
                // each time.
                while (n > 0)
                {
                    // Each slot uses its own threshold, its remaining ratio of successes, in this
                    // step.
                    ILArray<double> rM_max = ILMath.todouble(rM) / N;
                    ILArray<double> x = ILMath.rand(size.ToIntArray());
                    // The mask is recomputed for each indexing, always from the same x, so the
                    // count and rM are updated for the same slots.
                    ret_next[x < rM_max] = ret_next[x < rM_max] + 1;
                    rM[x < rM_max] = rM[x < rM_max] - 1;
                    N--;
                    n--;
                }

                return ret_next;
            }   
        }
    }
}
