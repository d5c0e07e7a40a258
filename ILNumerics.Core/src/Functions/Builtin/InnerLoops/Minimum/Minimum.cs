/*
 * Element-wise minimum for three integer types. Each class overrides only Operation(a, b) with
 * System.Math.Min and takes everything else from BroadcastingBinaryBase. Each class keeps one
 * internal static Instance, created when the type is initialized.
 */
using System;
using ILNumerics.Core.Functions.Builtin.Broadcasting;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Minimum {

    #region u64
    /// <summary>An Minimum function implementation for UInt64</summary>
    public class UInt64 : BroadcastingBinaryBase<System.UInt64, Array<System.UInt64>, InArray<System.UInt64>, OutArray<System.UInt64>, RetArray<System.UInt64>, Core.StorageLayer.Storage<System.UInt64>> {
        #region singleton
        /// <summary>Singleton accessor</summary>
        internal static UInt64 Instance = new UInt64(); 
        #endregion
        /// <summary>
        /// Math.Min on ulong compares as unsigned, so 0 is the smallest possible result. When both
        /// inputs are equal, that value is returned.
        /// </summary>
        protected override ulong Operation(ulong a, ulong b) => System.Math.Min(a, b);

  
    } 
    #endregion

	#region i64
	/// <summary>An Minimum function implementation for Int64</summary>
	public class Int64 : BroadcastingBinaryBase<System.Int64, Array<System.Int64>, InArray<System.Int64>, OutArray<System.Int64>, RetArray<System.Int64>, Core.StorageLayer.Storage<System.Int64>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static Int64 Instance = new Int64(); 
		#endregion
		/// <summary>
		/// Signed comparison: Min(-5, 3) gives -5, and long.MinValue wins against any other
		/// operand.
		/// </summary>
		protected override long Operation(long a, long b) => System.Math.Min(a, b);

  
    } 
    #endregion

	#region u32
	/// <summary>An Minimum function implementation for UInt32</summary>
	public class UInt32 : BroadcastingBinaryBase<System.UInt32, Array<System.UInt32>, InArray<System.UInt32>, OutArray<System.UInt32>, RetArray<System.UInt32>, Core.StorageLayer.Storage<System.UInt32>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static UInt32 Instance = new UInt32(); 
		#endregion
		/// <summary>
		/// Unsigned 32-bit compare: Min(4000000000, 7) gives 7, because no uint value is read as
		/// negative.
		/// </summary>
		protected override uint Operation(uint a, uint b) => System.Math.Min(a, b);

  
    } 
    #endregion

} // namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Minimum
