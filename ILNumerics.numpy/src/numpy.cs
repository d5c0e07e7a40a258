using System.ComponentModel;
using System.Security;
using System.Security.Permissions;

namespace ILNumerics {
    /// <summary>
    /// The licence manager reads this attribute to find the provider used by the Validate call in
    /// the static constructor. Removing or changing it changes which licence check runs before any
    /// member of the class can be used.
    /// </summary>
    [LicenseProvider(typeof(RenbeRix.RuntimeLicenseProvider))]
    [SecuritySafeCritical]
    public static class numpy {
        /// <summary>
        /// The runtime runs this constructor once, before the first access to any member of numpy,
        /// including Version. If it throws, the type fails to initialise, and every later use of
        /// the class in the same application domain throws TypeInitializationException.
        /// </summary>
        static numpy() {
            // Validate throws a LicenseException when no valid licence is granted for this type,
            // so no function below can run without a licence. Keep this as the constructor's only
            // work, so a failure here cannot leave partly initialised static state behind.
            LicenseManager.Validate(typeof(numpy));
        }
        public static string Version {
            // The getter carries its own safety-critical marking because it asserts a permission.
            // Callers in partially trusted code can still read the version string.
            [SecuritySafeCritical]
            get {
                // Unrestricted file access is asserted so that reading this assembly's name does
                // not fail for callers without file permissions. On runtimes that do not enforce
                // code access security, the assert and revert have no effect.
                FileIOPermission perm = new FileIOPermission(PermissionState.Unrestricted);
                try {
                    // The assert covers only the single statement inside the try block. Keep any
                    // new work outside it, so the elevated permission does not reach more code
                    // than needed.
                    perm.Assert();
                    return typeof(numpy).Assembly.GetName().Version.ToString();
                } finally {
                    // The revert sits in finally, so the assert is removed even when the name
                    // lookup throws. Without it, the elevation would stay on the current stack
                    // frame for later code.
                    PermissionSet.RevertAssert();
                }
            }
        }

        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<ulong> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // There is one overload per element type, so the element type is fixed at compile time
            // and each call goes straight to the matching internal routine. IndT lets the axes be
            // given in any integer type that implements IConvertible. Leaving axes null and
            // keepdims false keeps the internal routine's defaults. The result is always logical,
            // whatever the element type of A.
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<long> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // Same forwarding as the ulong overload. Only the element type of A differs.
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<uint> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<int> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<ushort> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<short> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<byte> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<sbyte> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<fcomplex> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // Complex inputs are accepted here too. How a complex element is judged true is
            // decided by the internal routine.
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<complex> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<float> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether all array elements along a given axis evaluate to true.
        /// </summary>
        public static ILNumerics.RetLogical all<IndT>(ILNumerics.BaseArray<double> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.all(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<ulong> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // This mirrors the all overloads: one overload per element type, the same optional
            // axes and keepdims, and a logical result.
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<long> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<uint> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<int> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<ushort> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<short> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<byte> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<sbyte> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<fcomplex> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // As with all, complex elements are passed unchanged, and their truth test is left to
            // the internal routine.
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<complex> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<float> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Test whether any array element along a given axis evaluates to true.
        /// </summary>
        public static ILNumerics.RetLogical any<IndT>(ILNumerics.BaseArray<double> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.any(A, axes, keepdims);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<double> cumprod<IndT>(ILNumerics.BaseArray<double> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            // axis is a nullable struct of any IConvertible type, and its default is null rather
            // than zero. Passing 0 explicitly is therefore not the same as omitting it.
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<ulong> cumprod<IndT>(ILNumerics.BaseArray<ulong> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            // The result keeps the element type of A. A running product of unsigned integers is
            // limited to that type's range: for byte, 16 * 16 = 256 does not fit into the 0 to 255
            // range.
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<long> cumprod<IndT>(ILNumerics.BaseArray<long> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<uint> cumprod<IndT>(ILNumerics.BaseArray<uint> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<int> cumprod<IndT>(ILNumerics.BaseArray<int> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<ushort> cumprod<IndT>(ILNumerics.BaseArray<ushort> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<short> cumprod<IndT>(ILNumerics.BaseArray<short> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<byte> cumprod<IndT>(ILNumerics.BaseArray<byte> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            // For byte input the cumulative product stays byte, so products grow out of range
            // after only a few elements.
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<sbyte> cumprod<IndT>(ILNumerics.BaseArray<sbyte> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<fcomplex> cumprod<IndT>(ILNumerics.BaseArray<fcomplex> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<complex> cumprod<IndT>(ILNumerics.BaseArray<complex> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative product of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<float> cumprod<IndT>(ILNumerics.BaseArray<float> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumprod(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<short> cumsum<IndT>(ILNumerics.BaseArray<short> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            // cumsum keeps the element type of A, like cumprod. For sbyte, 100 + 100 = 200 cannot
            // be held in the -128 to 127 range.
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<byte> cumsum<IndT>(ILNumerics.BaseArray<byte> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            // For byte input, partial sums above 255 cannot be represented in the returned byte
            // array.
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<sbyte> cumsum<IndT>(ILNumerics.BaseArray<sbyte> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<fcomplex> cumsum<IndT>(ILNumerics.BaseArray<fcomplex> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<complex> cumsum<IndT>(ILNumerics.BaseArray<complex> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<float> cumsum<IndT>(ILNumerics.BaseArray<float> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<double> cumsum<IndT>(ILNumerics.BaseArray<double> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<ulong> cumsum<IndT>(ILNumerics.BaseArray<ulong> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            // The default axis is null, as in cumprod. Which axis null selects is decided by the
            // internal routine.
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<long> cumsum<IndT>(ILNumerics.BaseArray<long> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<uint> cumsum<IndT>(ILNumerics.BaseArray<uint> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<int> cumsum<IndT>(ILNumerics.BaseArray<int> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Return the cumulative sum of elements along a given axis.
        /// </summary>
        public static ILNumerics.RetArray<ushort> cumsum<IndT>(ILNumerics.BaseArray<ushort> A, IndT? axis = default) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.cumsum(A, axis);
        }
        /// <summary>
        /// Maximum along dimension.
        /// </summary>
        public static ILNumerics.RetArray<double> max(ILNumerics.BaseArray<double> A, ILNumerics.OutArray<long> I = null, int dim = -1, bool keepdim = true) {
            // Unlike the axes-based functions, max takes a plain int dim whose default is -1, and
            // keepdim defaults to true rather than false. Callers that switch between max and sum
            // must not assume the same shape defaults.
            return Core.Functions.Builtin.numpyInternal.max(A, I, dim, keepdim);
        }
        /// <summary>
        /// Maximum along dimension.
        /// </summary>
        public static ILNumerics.RetArray<fcomplex> max(ILNumerics.BaseArray<fcomplex> A, ILNumerics.OutArray<long> I = null, int dim = -1, bool keepdim = true) {
            // How complex values are ordered for the maximum is decided by the internal routine,
            // not here.
            return Core.Functions.Builtin.numpyInternal.max(A, I, dim, keepdim);
        }
        /// <summary>
        /// Maximum along dimension.
        /// </summary>
        public static ILNumerics.RetArray<complex> max(ILNumerics.BaseArray<complex> A, ILNumerics.OutArray<long> I = null, int dim = -1, bool keepdim = true) {
            return Core.Functions.Builtin.numpyInternal.max(A, I, dim, keepdim);
        }
        /// <summary>
        /// Maximum along dimension.
        /// </summary>
        public static ILNumerics.RetArray<float> max(ILNumerics.BaseArray<float> A, ILNumerics.OutArray<long> I = null, int dim = -1, bool keepdim = true) {
            return Core.Functions.Builtin.numpyInternal.max(A, I, dim, keepdim);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<double> mean<AxesT>(ILNumerics.BaseArray<double> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            // mean takes its axis type as AxesT rather than IndT. The constraint is the same: a
            // struct implementing IConvertible.
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<double> mean<AxesT>(ILNumerics.BaseArray<ulong> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            // Integer inputs give a double result, so the mean of 1 and 2 comes back as 1.5 rather
            // than being truncated to the input type.
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<double> mean<AxesT>(ILNumerics.BaseArray<long> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<double> mean<AxesT>(ILNumerics.BaseArray<uint> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<double> mean<AxesT>(ILNumerics.BaseArray<int> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<double> mean<AxesT>(ILNumerics.BaseArray<ushort> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<double> mean<AxesT>(ILNumerics.BaseArray<short> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<double> mean<AxesT>(ILNumerics.BaseArray<byte> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            // Byte input also returns double, so the mean is not limited to the 0 to 255 range of
            // the elements.
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<double> mean<AxesT>(ILNumerics.BaseArray<sbyte> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<fcomplex> mean<AxesT>(ILNumerics.BaseArray<fcomplex> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            // The floating and complex overloads keep the element type of A instead of widening to
            // double.
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<complex> mean<AxesT>(ILNumerics.BaseArray<complex> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Mean along dimension.
        /// </summary>
        public static ILNumerics.RetArray<float> mean<AxesT>(ILNumerics.BaseArray<float> A, ILNumerics.BaseArray<AxesT>? axes = null, bool keepdims = false) where AxesT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.mean(A, axes, keepdims);
        }
        /// <summary>
        /// Minimum along dimension.
        /// </summary>
        public static ILNumerics.RetArray<double> min(ILNumerics.BaseArray<double> A, ILNumerics.OutArray<long> I = null, int dim = -1, bool keepdim = true) {
            // min mirrors max: an optional long index output I, dim defaulting to -1, and keepdim
            // defaulting to true.
            return Core.Functions.Builtin.numpyInternal.min(A, I, dim, keepdim);
        }
        /// <summary>
        /// Minimum along dimension.
        /// </summary>
        public static ILNumerics.RetArray<fcomplex> min(ILNumerics.BaseArray<fcomplex> A, ILNumerics.OutArray<long> I = null, int dim = -1, bool keepdim = true) {
            // How complex values are ordered for the minimum is decided by the internal routine.
            return Core.Functions.Builtin.numpyInternal.min(A, I, dim, keepdim);
        }
        /// <summary>
        /// Minimum along dimension.
        /// </summary>
        public static ILNumerics.RetArray<complex> min(ILNumerics.BaseArray<complex> A, ILNumerics.OutArray<long> I = null, int dim = -1, bool keepdim = true) {
            return Core.Functions.Builtin.numpyInternal.min(A, I, dim, keepdim);
        }
        /// <summary>
        /// Minimum along dimension.
        /// </summary>
        public static ILNumerics.RetArray<float> min(ILNumerics.BaseArray<float> A, ILNumerics.OutArray<long> I = null, int dim = -1, bool keepdim = true) {
            return Core.Functions.Builtin.numpyInternal.min(A, I, dim, keepdim);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<ulong> prod<IndT>(ILNumerics.BaseArray<ulong> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // prod keeps the element type of A in its result. For ulong, a product above
            // 18446744073709551615 cannot be represented in the returned array.
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<long> prod<IndT>(ILNumerics.BaseArray<long> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<uint> prod<IndT>(ILNumerics.BaseArray<uint> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<int> prod<IndT>(ILNumerics.BaseArray<int> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<ushort> prod<IndT>(ILNumerics.BaseArray<ushort> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<short> prod<IndT>(ILNumerics.BaseArray<short> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<byte> prod<IndT>(ILNumerics.BaseArray<byte> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // With byte input the product stays byte, so any product above 255 does not fit the
            // result type.
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<sbyte> prod<IndT>(ILNumerics.BaseArray<sbyte> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<fcomplex> prod<IndT>(ILNumerics.BaseArray<fcomplex> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // Complex and floating overloads also keep their input type, with the same optional
            // axes and keepdims defaults as sum.
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<complex> prod<IndT>(ILNumerics.BaseArray<complex> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<float> prod<IndT>(ILNumerics.BaseArray<float> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Return the product of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<double> prod<IndT>(ILNumerics.BaseArray<double> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.prod(A, axes, keepdims);
        }
        /// <summary>
        /// Replaces specified elements of an array with given values.
        /// </summary>
        public static void put<T1, LocalT, InT, OutT, RetT, StorageT, IndT>(ILNumerics.Core.Arrays.Mutable<T1, LocalT, InT, OutT, RetT, StorageT> A, ILNumerics.BaseArray<IndT> indices, ILNumerics.InArray<T1> values, ILNumerics.PutModes mode = PutModes.Raise) where T1: struct where LocalT: ILNumerics.Core.Arrays.Mutable<T1, LocalT, InT, OutT, RetT, StorageT> where InT: ILNumerics.Core.Arrays.Immutable<T1, LocalT, InT, OutT, RetT, StorageT> where OutT: ILNumerics.Core.Arrays.Mutable<T1, LocalT, InT, OutT, RetT, StorageT> where RetT: ILNumerics.Core.Arrays.ConcreteRetArray<T1, LocalT, InT, OutT, RetT, StorageT> where StorageT: ILNumerics.Core.StorageLayer.BaseStorage<T1, LocalT, InT, OutT, RetT, StorageT>,  new() where IndT: struct, System.IConvertible {
            // put writes into A in place and returns nothing. A must therefore be a mutable array,
            // and the generic constraints tie values to the same element type T1. The default mode
            // is PutModes.Raise. Other modes change how the internal routine treats the given
            // indices.
            Core.Functions.Builtin.numpyInternal.put(A, indices, values, mode);
        }
        /// <summary>
        /// Repeat elements of an array.
        /// </summary>
        public static RetT repeat<T1, LocalT, InT, OutT, RetT, StorageT, IndT>(ILNumerics.Core.Arrays.ConcreteArray<T1, LocalT, InT, OutT, RetT, StorageT> A, ILNumerics.BaseArray<IndT> repeats, uint? axis = null) where T1: struct where LocalT: ILNumerics.Core.Arrays.Mutable<T1, LocalT, InT, OutT, RetT, StorageT> where InT: ILNumerics.Core.Arrays.Immutable<T1, LocalT, InT, OutT, RetT, StorageT> where OutT: ILNumerics.Core.Arrays.Mutable<T1, LocalT, InT, OutT, RetT, StorageT> where RetT: ILNumerics.Core.Arrays.ConcreteRetArray<T1, LocalT, InT, OutT, RetT, StorageT> where StorageT: ILNumerics.Core.StorageLayer.BaseStorage<T1, LocalT, InT, OutT, RetT, StorageT>,  new() where IndT: struct, System.IConvertible {
            // repeat returns RetT, the return-array type of A's own family, so the result has the
            // element type and array kind of the input. A is not changed.
            return Core.Functions.Builtin.numpyInternal.repeat(A, repeats, axis);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<byte> sum<IndT>(ILNumerics.BaseArray<byte> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // sum keeps the element type of A in its result. For byte, adding 200 and 100 gives a
            // total of 300, which the returned byte array cannot hold.
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<sbyte> sum<IndT>(ILNumerics.BaseArray<sbyte> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // For sbyte the result is also sbyte, so totals outside -128 to 127 cannot be
            // represented.
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<fcomplex> sum<IndT>(ILNumerics.BaseArray<fcomplex> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // The complex and floating overloads follow the same pattern: one per element type,
            // optional axes, and keepdims false by default.
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<complex> sum<IndT>(ILNumerics.BaseArray<complex> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<float> sum<IndT>(ILNumerics.BaseArray<float> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<double> sum<IndT>(ILNumerics.BaseArray<double> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<ulong> sum<IndT>(ILNumerics.BaseArray<ulong> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            // ulong sums stay ulong and are limited to its range, like the other integer
            // overloads.
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<long> sum<IndT>(ILNumerics.BaseArray<long> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<uint> sum<IndT>(ILNumerics.BaseArray<uint> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<int> sum<IndT>(ILNumerics.BaseArray<int> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<ushort> sum<IndT>(ILNumerics.BaseArray<ushort> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
        /// <summary>
        /// Return the sum of array elements over a given axis.
        /// </summary>
        public static ILNumerics.RetArray<short> sum<IndT>(ILNumerics.BaseArray<short> A, ILNumerics.BaseArray<IndT>? axes = null, bool keepdims = false) where IndT: struct, System.IConvertible {
            return Core.Functions.Builtin.numpyInternal.sum(A, axes, keepdims);
        }
    }
}
