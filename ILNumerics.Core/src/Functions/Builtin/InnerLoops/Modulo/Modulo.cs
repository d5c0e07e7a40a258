/*
 * Element-wise remainder for eight integer types and both floating-point types. Every class
 * overrides just Operation(a, b) and passes the pair to KernelMath.Mod, so sign handling and the
 * zero-divisor case are decided there, not here. Storage, array shapes and iteration come from
 * BroadcastingBinaryBase. Each class holds one public static Instance, created when the type is
 * initialized.
 */
using System;
using ILNumerics.Core.Functions.Builtin.Broadcasting;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Modulo {

    #region u64
    /// <summary>An Modulo function implementation for UInt64</summary>
    public class UInt64 : BroadcastingBinaryBase<System.UInt64, Array<System.UInt64>, InArray<System.UInt64>, OutArray<System.UInt64>, RetArray<System.UInt64>, Core.StorageLayer.Storage<System.UInt64>> {
        #region singleton
        /// <summary>Singleton accessor</summary>
        public static UInt64 Instance = new UInt64(); 
        #endregion
        /// <summary>
        /// Argument order is kept: a is the dividend and b the divisor, so swapping the operands at
        /// a call site changes the result.
        /// </summary>
        protected override ulong Operation(ulong a, ulong b) => KernelMath.Mod(a, b);
    } 
    #endregion

	#region i64
	/// <summary>An Modulo function implementation for Int64</summary>
	public class Int64 : BroadcastingBinaryBase<System.Int64, Array<System.Int64>, InArray<System.Int64>, OutArray<System.Int64>, RetArray<System.Int64>, Core.StorageLayer.Storage<System.Int64>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		public static Int64 Instance = new Int64(); 
		#endregion
		/// <summary>
		/// The signed 64-bit pair is passed on unchanged. How a negative dividend or divisor
		/// affects the sign of the result is decided only by KernelMath.Mod.
		/// </summary>
		protected override long Operation(long a, long b) => KernelMath.Mod(a, b);
    } 
    #endregion

	#region u32
	/// <summary>An Modulo function implementation for UInt32</summary>
	public class UInt32 : BroadcastingBinaryBase<System.UInt32, Array<System.UInt32>, InArray<System.UInt32>, OutArray<System.UInt32>, RetArray<System.UInt32>, Core.StorageLayer.Storage<System.UInt32>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		public static UInt32 Instance = new UInt32(); 
		#endregion
		/// <summary>
		/// Both operands are already uint, so they reach KernelMath.Mod with no cast on the way in
		/// or out.
		/// </summary>
		protected override uint Operation(uint a, uint b) => KernelMath.Mod(a, b);
    } 
    #endregion

	#region i32
	/// <summary>An Modulo function implementation for Int32</summary>
	public class Int32 : BroadcastingBinaryBase<System.Int32, Array<System.Int32>, InArray<System.Int32>, OutArray<System.Int32>, RetArray<System.Int32>, Core.StorageLayer.Storage<System.Int32>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		public static Int32 Instance = new Int32(); 
		#endregion
		/// <summary>
		/// Same forwarding for int. Any change to the remainder rule for signed integers belongs in
		/// KernelMath.Mod, since this override adds no logic of its own.
		/// </summary>
		protected override int Operation(int a, int b) => KernelMath.Mod(a, b);
    } 
    #endregion

	#region u16
	/// <summary>An Modulo function implementation for UInt16</summary>
	public class UInt16 : BroadcastingBinaryBase<System.UInt16, Array<System.UInt16>, InArray<System.UInt16>, OutArray<System.UInt16>, RetArray<System.UInt16>, Core.StorageLayer.Storage<System.UInt16>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		public static UInt16 Instance = new UInt16(); 
		#endregion
		/// <summary>
		/// The result of KernelMath.Mod is returned with no cast, so its return type must convert
		/// implicitly to ushort for this line to compile.
		/// </summary>
		protected override ushort Operation(ushort a, ushort b) => KernelMath.Mod(a, b);
    } 
    #endregion

	#region i16
	/// <summary>An Modulo function implementation for Int16</summary>
	public class Int16 : BroadcastingBinaryBase<System.Int16, Array<System.Int16>, InArray<System.Int16>, OutArray<System.Int16>, RetArray<System.Int16>, Core.StorageLayer.Storage<System.Int16>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		public static Int16 Instance = new Int16(); 
		#endregion
		/// <summary>
		/// The short pair is forwarded as is, and no narrowing cast appears in this override.
		/// </summary>
		protected override short Operation(short a, short b) => KernelMath.Mod(a, b);
    } 
    #endregion

	#region u8
	/// <summary>An Modulo function implementation for Byte</summary>
	public class Byte : BroadcastingBinaryBase<System.Byte, Array<System.Byte>, InArray<System.Byte>, OutArray<System.Byte>, RetArray<System.Byte>, Core.StorageLayer.Storage<System.Byte>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		public static Byte Instance = new Byte(); 
		#endregion
		/// <summary>
		/// byte operands go in and the result comes back without a cast; any promotion needed for
		/// the arithmetic happens inside KernelMath.Mod.
		/// </summary>
		protected override byte Operation(byte a, byte b) => KernelMath.Mod(a, b);
    } 
    #endregion

	#region i8
	/// <summary>An Modulo function implementation for SByte</summary>
	public class SByte : BroadcastingBinaryBase<System.SByte, Array<System.SByte>, InArray<System.SByte>, OutArray<System.SByte>, RetArray<System.SByte>, Core.StorageLayer.Storage<System.SByte>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		public static SByte Instance = new SByte(); 
		#endregion
		/// <summary>
		/// The sbyte pair is forwarded unchanged, so a negative operand reaches KernelMath.Mod with
		/// its sign intact.
		/// </summary>
		protected override sbyte Operation(sbyte a, sbyte b) => KernelMath.Mod(a, b);
    } 
    #endregion

	#region f32
	/// <summary>An Modulo function implementation for Single</summary>
	public class Single : BroadcastingBinaryBase<System.Single, Array<System.Single>, InArray<System.Single>, OutArray<System.Single>, RetArray<System.Single>, Core.StorageLayer.Storage<System.Single>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		public static Single Instance = new Single(); 
		#endregion
		/// <summary>
		/// Single-precision remainder: the operands stay float in this override, with no conversion
		/// through double.
		/// </summary>
		protected override float Operation(float a, float b) => KernelMath.Mod(a, b);
    } 
    #endregion

	#region f64
	/// <summary>An Modulo function implementation for Double</summary>
	public class Double : BroadcastingBinaryBase<System.Double, Array<System.Double>, InArray<System.Double>, OutArray<System.Double>, RetArray<System.Double>, Core.StorageLayer.Storage<System.Double>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		public static Double Instance = new Double(); 
		#endregion
		/// <summary>
		/// Double-precision counterpart of the float kernel. NaN or infinite operands are passed to
		/// KernelMath.Mod without any check here.
		/// </summary>
		protected override double Operation(double a, double b) => KernelMath.Mod(a, b);
    } 
    #endregion

} // namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Modulo
