using System.Security;

namespace ILNumerics.Toolboxes {
    /// <summary>
    /// Centrally handle access to native *minpack dlls. 
    /// </summary>
    partial class OptimizationInternal {

    }
}
