using System;

namespace ILNumerics.Toolboxes
{
    /// <summary>
    /// Type of KRR kernel
    /// </summary>
    public enum KRRTypes
    {
        /// <summary>
        /// Linear kernel
        /// </summary>
        linear          = 0,
        /// <summary>
        /// polynomial kernel (requires 'p' parameter)
        /// </summary>
        polynomial      = 1,
        /// <summary>
        /// gaussian or radial basis function kernel (requires 'sigma' parameter)
        /// </summary>
        gaussian        = 2
    }
}
