/*
 * Exposes public machine-learning routines (expectation maximization, k-nearest neighbors, kernel
 * ridge regression, ridge regression, PCA and k-means) for double and, for most routines, float
 * data. Each overload passes its arguments unchanged to MachineLearningInternal. A static
 * constructor validates the license before first use of the class. Ridge regression returns an
 * ILRidgeRegressionResult that keeps the fitted arrays and a delegate; Apply hands new input,
 * together with the result object itself, to that delegate.
 */
using ILNumerics;
using System.Security;
using System.ComponentModel;

using RenbeRix;

namespace ILNumerics.Toolboxes {
    using ILNumerics.Misc;
	[SecuritySafeCritical]
	[LicenseProvider(typeof(ILLicenseProvider))]
	public static class MachineLearning {

	    #region Private support fields and methods 

		/// <summary>
		/// LicenseManager.Validate throws a LicenseException when no valid license is granted;
		/// thrown from a static constructor it surfaces as a TypeInitializationException, and every
		/// later member access fails too.
		/// </summary>
		static MachineLearning() {
			LicenseManager.Validate(typeof(MachineLearning));
		}
		#endregion

        /// <summary>
        /// Optional output and center arrays default to null and are forwarded as null.
        /// </summary>
        public static ILRetArray<double> em(ILInArray<double> Samples, int k, ILOutArray<double> Sigma = null,
            EMInitializationMethod method = default(EMInitializationMethod), ILInArray<double> UserCenters = null,
            int maxiterexit = 10000, double centerconverg_exit = 0.001) {
            return MachineLearningInternal.em(Samples, k, Sigma, method, UserCenters, maxiterexit, centerconverg_exit);
        }

        public static ILRetArray<float> em(ILInArray<float> Samples, int k, ILOutArray<float> Sigma = null,
            EMInitializationMethod method = default(EMInitializationMethod), ILInArray<float> UserCenters = null,
            int maxiterexit = 10000, double centerconverg_exit = 0.001) {
            return MachineLearningInternal.em(Samples, k, Sigma, method, UserCenters, maxiterexit, centerconverg_exit);
        }

        public static ILRetArray<int> knn(ILInArray<double> Samples, ILInArray<double> Neighbors, int k = 10,
            DistanceMetrics metric = default(DistanceMetrics), double minkowski_parameter = 2d, bool unstable_error = true) {
            return MachineLearningInternal.knn(Samples, Neighbors, k, metric, minkowski_parameter, unstable_error);
        }

        public static ILRetArray<int> knn(ILInArray<float> Samples, ILInArray<float> Neighbors, int k = 10,
            DistanceMetrics metric = default(DistanceMetrics), double minkowski_parameter = 2d, bool unstable_error = true) {
            return MachineLearningInternal.knn(Samples, Neighbors, k, metric, minkowski_parameter, unstable_error);
        }

        public static ILResult<double> krr(ILInArray<double> X, ILInArray<double> Y) {
            return MachineLearningInternal.krr(X, Y);
        }

        public static ILResult<double> krr(ILInArray<double> X, ILInArray<double> Y, KRRTypes kernel,
            ILInArray<double> Kernelparam, ILInArray<double> Regularization) {
            return MachineLearningInternal.krr(X, Y, kernel, Kernelparam, Regularization);
        }

        public static ILRidgeRegressionResult<double> ridge_regression(ILInArray<double> X, ILInArray<double> Y,
            ILBaseArray Degree, ILBaseArray Regularization) {
            return MachineLearningInternal.ridge_regression(X, Y, Degree, Regularization);
        }

        public static ILRetArray<double> pca(ILInArray<double> A, ILOutArray<double> outWeights = null,
            ILOutArray<double> outCenter = null, ILOutArray<double> outScores = null) {
            return MachineLearningInternal.pca(A, outWeights, outCenter, outScores);
        }

        public static ILRetArray<float> pca(ILInArray<float> A, ILOutArray<float> outWeights = null,
            ILOutArray<float> outCenter = null, ILOutArray<float> outScores = null) {
            return MachineLearningInternal.pca(A, outWeights, outCenter, outScores);
        }

        public static ILRetArray<int> kMeansClust(ILInArray<double> X, ILBaseArray k, int maxIterations = 10000,
            bool centerInitRandom = true, ILOutArray<double> outCenters = null) {
            return MachineLearningInternal.kMeansClust(X, k, maxIterations, centerInitRandom, outCenters);
        }

        public static ILRetArray<int> kMeansClust(ILInArray<float> X, ILBaseArray k, int maxIterations = 10000,
            bool centerInitRandom = true, ILOutArray<float> outCenters = null) {
            return MachineLearningInternal.kMeansClust(X, k, maxIterations, centerInitRandom, outCenters);
        }

        public class ILRidgeRegressionResult<T> : ILNumerics.ILResult<T> {

            /// <summary>
            /// Fitted state starts as empty local members that the fitting code fills in; m_p
            /// starts at 1. Dispose releases every array field here.
            /// </summary>
            internal ILArray<T> m_centerX = ILMathInternal.localMember<T>();
            internal ILArray<T> m_centerY = ILMathInternal.localMember<T>();
            internal ILArray<T> m_weights = ILMathInternal.localMember<T>();
            internal int m_p = 1;
            internal ILArray<T> m_pow = ILMathInternal.localMember<T>();

            /// <summary>
            /// Apply invokes this delegate without a null check, so whoever builds the result must
            /// assign it first.
            /// </summary>
            internal ILRidgeRegressionApplyFunc<T> m_applyFunc;

            public override ILNumerics.ILRetArray<T> Apply(ILNumerics.ILInArray<T> X,
                params ILBaseArray[] arguments) {
                if (IsDisposed) {
                    throw new Exceptions.ILInvalidOperationException("the regression result is disposed already");
                }
                return this.m_applyFunc(X, this);
            }

            public override void Dispose() {
                base.Dispose();
                m_centerX.Dispose();
                m_centerY.Dispose();
                m_weights.Dispose();
                m_pow.Dispose();
            }
        }

        /// <summary>
        /// The result instance is passed in so the apply function can read the stored centers,
        /// weights and powers to compute predictions for X.
        /// </summary>
        internal delegate ILRetArray<T> ILRidgeRegressionApplyFunc<T>(ILInArray<T> X, ILRidgeRegressionResult<T> C);
    }
}
