using System;

namespace ILNumerics.Core.Functions.Builtin {
    /// <summary>
    /// Internal implementations of the math functions.
    /// </summary>
    public static partial class MathInternal {
        [ThreadStatic] static Random s_random;
        [ThreadStatic] static NormalRandom s_nrandom;

        /// <summary>Uniformly distributed numbers in [0, 1), one generator per thread.</summary>
        internal static Random RandomGenerator => s_random ??= new Random();

        /// <summary>Standard normally distributed numbers, one generator per thread.</summary>
        internal static NormalRandom NRandomGenerator => s_nrandom ??= new NormalRandom(RandomGenerator);

        /// <summary>
        /// Standard normal numbers by the polar method of Box, Muller and Marsaglia.
        /// </summary>
        internal sealed class NormalRandom {
            readonly Random m_uniform;
            double m_spare;
            bool m_hasSpare;

            internal NormalRandom(Random uniform) { m_uniform = uniform; }

            internal double NextDouble() {
                if (m_hasSpare) {
                    m_hasSpare = false;
                    return m_spare;
                }
                double u, v, s;
                do {
                    u = 2 * m_uniform.NextDouble() - 1;
                    v = 2 * m_uniform.NextDouble() - 1;
                    s = u * u + v * v;
                } while (s >= 1 || s == 0);
                double f = Math.Sqrt(-2 * Math.Log(s) / s);
                m_spare = v * f;
                m_hasSpare = true;
                return u * f;
            }
        }
    }
}
