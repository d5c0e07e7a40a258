using System.Security;
using ILNumerics.Core;
using ILNumerics.LSG;

namespace ILNumerics.Toolboxes {
    #region documented enums...
    /// <summary>
    /// Types to approximat Hessians
    /// </summary>
    public enum HessianUpdateMethod {

        /// <summary>
        /// BFGS method for Hessian update
        /// </summary>
        BFGS,

        /// <summary>
        /// Finite difference method for Hessian update
        /// </summary>
        FiniteDiff,

        /// <summary>
        /// BFGS suited for large scale problems
        /// </summary>
        LBFGS
    }
    #endregion // documented enums...
}
