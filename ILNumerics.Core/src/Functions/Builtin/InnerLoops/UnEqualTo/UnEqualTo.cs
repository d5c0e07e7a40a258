/*
 * Element-wise inequality tests that yield one bool per element pair. Every class derives from
 * BroadcastingLogicalBase, whose Operation returns bool rather than the element type, and
 * overrides only Operation(a, b) with the != operator of its element type. The numeric classes
 * work on arrays of their own type, while Bool uses the Logical array family and LogicalStorage.
 * The classes have no access modifier and so are internal to the assembly, as are their static
 * Instance fields.
 */
using System;
using ILNumerics.Core.Functions.Builtin.Broadcasting;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.UnEqualTo {

    #region u64
    /// <summary>An UnEqualTo function implementation for UInt64</summary>
    class UInt64 : BroadcastingLogicalBase<System.UInt64, Array<System.UInt64>, InArray<System.UInt64>, OutArray<System.UInt64>, RetArray<System.UInt64>, Core.StorageLayer.Storage<System.UInt64>> {
        #region singleton
        /// <summary>Singleton accessor</summary>
        internal static UInt64 Instance = new UInt64(); 
        #endregion
        /// <summary>
        /// Plain unsigned comparison: 0 != ulong.MaxValue is true, and the result is false only for
        /// identical values.
        /// </summary>
        protected override bool Operation(ulong a, ulong b) => a != b;
    } 
    #endregion

	#region i64
	/// <summary>An UnEqualTo function implementation for Int64</summary>
	class Int64 : BroadcastingLogicalBase<System.Int64, Array<System.Int64>, InArray<System.Int64>, OutArray<System.Int64>, RetArray<System.Int64>, Core.StorageLayer.Storage<System.Int64>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static Int64 Instance = new Int64(); 
		#endregion
		/// <summary>
		/// Signed comparison: -1 and 1 differ, and long.MinValue against itself yields false.
		/// </summary>
		protected override bool Operation(long a, long b) => a != b;
    } 
    #endregion

	#region u32
	/// <summary>An UnEqualTo function implementation for UInt32</summary>
	class UInt32 : BroadcastingLogicalBase<System.UInt32, Array<System.UInt32>, InArray<System.UInt32>, OutArray<System.UInt32>, RetArray<System.UInt32>, Core.StorageLayer.Storage<System.UInt32>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static UInt32 Instance = new UInt32(); 
		#endregion
		/// <summary>
		/// uint values compare by value only, so 4000000000 != 4000000000 gives false.
		/// </summary>
		protected override bool Operation(uint a, uint b) => a != b;
    } 
    #endregion

	#region i32
	/// <summary>An UnEqualTo function implementation for Int32</summary>
	class Int32 : BroadcastingLogicalBase<System.Int32, Array<System.Int32>, InArray<System.Int32>, OutArray<System.Int32>, RetArray<System.Int32>, Core.StorageLayer.Storage<System.Int32>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static Int32 Instance = new Int32(); 
		#endregion
		/// <summary>
		/// int inequality: the result is true for any pair that differs in any bit.
		/// </summary>
		protected override bool Operation(int a, int b) => a != b;
    } 
    #endregion

	#region u16
	/// <summary>An UnEqualTo function implementation for UInt16</summary>
	class UInt16 : BroadcastingLogicalBase<System.UInt16, Array<System.UInt16>, InArray<System.UInt16>, OutArray<System.UInt16>, RetArray<System.UInt16>, Core.StorageLayer.Storage<System.UInt16>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static UInt16 Instance = new UInt16(); 
		#endregion
		/// <summary>
		/// ushort operands are promoted to int for !=, which keeps each value and so cannot change
		/// the outcome.
		/// </summary>
		protected override bool Operation(ushort a, ushort b) => a != b;
    } 
    #endregion

	#region i16
	/// <summary>An UnEqualTo function implementation for Int16</summary>
	class Int16 : BroadcastingLogicalBase<System.Int16, Array<System.Int16>, InArray<System.Int16>, OutArray<System.Int16>, RetArray<System.Int16>, Core.StorageLayer.Storage<System.Int16>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static Int16 Instance = new Int16(); 
		#endregion
		/// <summary>
		/// The short pair is promoted to int before comparing, with signs kept, so -1 != 1 is true.
		/// </summary>
		protected override bool Operation(short a, short b) => a != b;
    } 
    #endregion

	#region u8
	/// <summary>An UnEqualTo function implementation for Byte</summary>
	class Byte : BroadcastingLogicalBase<System.Byte, Array<System.Byte>, InArray<System.Byte>, OutArray<System.Byte>, RetArray<System.Byte>, Core.StorageLayer.Storage<System.Byte>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static Byte Instance = new Byte(); 
		#endregion
		/// <summary>
		/// byte inequality, computed after promotion to int: 0 != 255 gives true.
		/// </summary>
		protected override bool Operation(byte a, byte b) => a != b;
    } 
    #endregion

	#region i8
	/// <summary>An UnEqualTo function implementation for SByte</summary>
	class SByte : BroadcastingLogicalBase<System.SByte, Array<System.SByte>, InArray<System.SByte>, OutArray<System.SByte>, RetArray<System.SByte>, Core.StorageLayer.Storage<System.SByte>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static SByte Instance = new SByte(); 
		#endregion
		/// <summary>
		/// sbyte inequality: -128 != 127 gives true, and the same value on both sides gives false.
		/// </summary>
		protected override bool Operation(sbyte a, sbyte b) => a != b;
    } 
    #endregion

	#region c64
	/// <summary>An UnEqualTo function implementation for FComplex</summary>
	class FComplex : BroadcastingLogicalBase<ILNumerics.fcomplex, Array<ILNumerics.fcomplex>, InArray<ILNumerics.fcomplex>, OutArray<ILNumerics.fcomplex>, RetArray<ILNumerics.fcomplex>, Core.StorageLayer.Storage<ILNumerics.fcomplex>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static FComplex Instance = new FComplex(); 
		#endregion
		/// <summary>
		/// Uses the != operator defined on fcomplex, so how the two components are compared is
		/// decided by that type.
		/// </summary>
		protected override bool Operation(fcomplex a, fcomplex b) => a != b;
    } 
    #endregion

	#region c128
	/// <summary>An UnEqualTo function implementation for Complex</summary>
	class Complex : BroadcastingLogicalBase<ILNumerics.complex, Array<ILNumerics.complex>, InArray<ILNumerics.complex>, OutArray<ILNumerics.complex>, RetArray<ILNumerics.complex>, Core.StorageLayer.Storage<ILNumerics.complex>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static Complex Instance = new Complex(); 
		#endregion
		/// <summary>
		/// Relies on the != operator of complex for double-precision values.
		/// </summary>
		protected override bool Operation(complex a, complex b) => a != b;
    } 
    #endregion

	#region f32
	/// <summary>An UnEqualTo function implementation for Single</summary>
	class Single : BroadcastingLogicalBase<System.Single, Array<System.Single>, InArray<System.Single>, OutArray<System.Single>, RetArray<System.Single>, Core.StorageLayer.Storage<System.Single>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static Single Instance = new Single(); 
		#endregion
		/// <summary>
		/// IEEE rule: NaN != x is true for every x, NaN itself included, so a NaN element is always
		/// reported unequal. 0.0f != -0.0f is false.
		/// </summary>
		protected override bool Operation(float a, float b) => a != b;
    } 
    #endregion

	#region f64
	/// <summary>An UnEqualTo function implementation for Double</summary>
	class Double : BroadcastingLogicalBase<System.Double, Array<System.Double>, InArray<System.Double>, OutArray<System.Double>, RetArray<System.Double>, Core.StorageLayer.Storage<System.Double>> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static Double Instance = new Double(); 
		#endregion
		/// <summary>
		/// Same IEEE semantics in double precision: NaN differs from everything, including itself,
		/// and +0.0 equals -0.0.
		/// </summary>
		protected override bool Operation(double a, double b) => a != b;
    } 
    #endregion

	#region bl
	/// <summary>An UnEqualTo function implementation for Bool</summary>
	class Bool : BroadcastingLogicalBase<System.Boolean, Logical, InLogical, OutLogical, RetLogical, Core.StorageLayer.LogicalStorage> {
		#region singleton
		/// <summary>Singleton accessor</summary>
		internal static Bool Instance = new Bool(); 
		#endregion
		/// <summary>
		/// On bools, != acts as exclusive or: the result is true only when exactly one of a and b
		/// is true.
		/// </summary>
		protected override bool Operation(bool a, bool b) => a != b;
    } 
    #endregion

} // namespace ILNumerics.Core.Functions.Builtin.InnerLoops.UnEqualTo
