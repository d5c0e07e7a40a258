/*
 * Treats each double as true when nonzero and returns their OR; NaN counts as true because NaN !=
 * 0 holds, while -0.0 counts as false.
 */
using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Or
{
    internal class Double : BroadcastingLogicalBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        public Double() { }
                
        internal static Double Instance = new Double();
        protected override bool Operation(double a, double b) => a != 0 || b != 0;
    }
}
