/*
 * Squares each element of storages of the signed and unsigned 8-, 16-, 32- and 64-bit integer
 * types, with one sealed class per type and a static Instance in each. Each class's Strided64
 * walks A through an iterator that follows Out's storage order, passes each element to
 * PrivateHelper.squared and writes the results densely into Out from its base offset. Input and
 * output element types match in every class, so each square is stored in the type of its input.
 */
using ILNumerics.Core.Functions.InnerLoops;
using ILNumerics.Core.Functions.Builtin.InnerLoops;
using ILNumerics.Core.StorageLayer;
using ILNumerics;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Squared {
    using System;
    using ILNumerics;
	using ILNumerics.Core.StorageLayer;

    /// <summary>
    /// Performs element-wise squared.
    /// </summary>
    [SecuritySafeCritical]
    sealed class Byte : UnaryBaseOutOfPlace <byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>, byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>> {

        /// <summary>
        /// Crates and stores a new instance of the class.
        /// 
        /// </summary>
        static internal Byte Instance = new Byte ();

		/// <summary>
		/// Fills Out contiguously rather than by its strides: count is the output position and
		/// rises by one per element, while i is the source position chosen by A's iterator. For
		/// example, if the iterator yields 0, 3, 6 and Out's base offset is 4, the squares land at
		/// Out positions 4, 5 and 6.
		/// </summary>
		[SecuritySafeCritical]
		public unsafe override void Strided64 (Storage<byte> A, Storage<byte> Out) {
			int count = 0;
			// The base offset is added to the output pointer only. Any offset of A has to show up
			// in the indices the iterator returns, because dA starts at A's raw handle pointer.
			byte* dOut = (byte *)Out.Handles[0].Pointer + Out.S.BaseOffset;
			byte* dA = (byte *)A.Handles[0].Pointer;
			// Passing Out's storage order makes A be visited in the order Out's elements are laid
			// out, so the nth visited element becomes Out's nth element.
			foreach (var i in A.S.Iterator (Out.S.StorageOrder)) {
                // The helper's result is stored as byte, the same element type as the input.
                dOut [count] = PrivateHelper.squared(dA [i]);
				count++;
			}
		}
	}
    /// <summary>
    /// Performs element-wise squared.
    /// </summary>
    [SecuritySafeCritical]
    sealed class SByte : UnaryBaseOutOfPlace <sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {

        /// <summary>
        /// Crates and stores a new instance of the class.
        /// 
        /// </summary>
        static internal SByte Instance = new SByte ();

		/// <summary>
		/// Repeats the byte loop for sbyte elements. Apart from the element type, the loops in this
		/// file are identical.
		/// </summary>
		[SecuritySafeCritical]
		public unsafe override void Strided64 (Storage<sbyte> A, Storage<sbyte> Out) {
			int count = 0;
			sbyte* dOut = (sbyte *)Out.Handles[0].Pointer + Out.S.BaseOffset;
			sbyte* dA = (sbyte *)A.Handles[0].Pointer;
			foreach (var i in A.S.Iterator (Out.S.StorageOrder)) {
                dOut [count] = PrivateHelper.squared(dA [i]);
				count++;
			}
		}
	}
    /// <summary>
    /// Performs element-wise squared.
    /// </summary>
    [SecuritySafeCritical]
    sealed class UInt16 : UnaryBaseOutOfPlace <ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>, ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> {

        /// <summary>
        /// Crates and stores a new instance of the class.
        /// 
        /// </summary>
        static internal UInt16 Instance = new UInt16 ();

		/// <summary>
		/// Uses the same dense write for ushort. Pointer arithmetic scales by element size, so each
		/// index step moves two bytes.
		/// </summary>
		[SecuritySafeCritical]
		public unsafe override void Strided64 (Storage<ushort> A, Storage<ushort> Out) {
			int count = 0;
			ushort* dOut = (ushort *)Out.Handles[0].Pointer + Out.S.BaseOffset;
			ushort* dA = (ushort *)A.Handles[0].Pointer;
			foreach (var i in A.S.Iterator (Out.S.StorageOrder)) {
                dOut [count] = PrivateHelper.squared(dA [i]);
				count++;
			}
		}
	}
    /// <summary>
    /// Performs element-wise squared.
    /// </summary>
    [SecuritySafeCritical]
    sealed class Int16 : UnaryBaseOutOfPlace <short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>, short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> {

        /// <summary>
        /// Crates and stores a new instance of the class.
        /// 
        /// </summary>
        static internal Int16 Instance = new Int16 ();

		/// <summary>
		/// For short, count and i are element indices, not byte offsets: dOut[count] addresses the
		/// element BaseOffset + count past Out's handle pointer.
		/// </summary>
		[SecuritySafeCritical]
		public unsafe override void Strided64 (Storage<short> A, Storage<short> Out) {
			int count = 0;
			short* dOut = (short *)Out.Handles[0].Pointer + Out.S.BaseOffset;
			short* dA = (short *)A.Handles[0].Pointer;
			foreach (var i in A.S.Iterator (Out.S.StorageOrder)) {
                dOut [count] = PrivateHelper.squared(dA [i]);
				count++;
			}
		}
	}
    /// <summary>
    /// Performs element-wise squared.
    /// </summary>
    [SecuritySafeCritical]
    sealed class UInt32 : UnaryBaseOutOfPlace <uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>, uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>> {

        /// <summary>
        /// Crates and stores a new instance of the class.
        /// 
        /// </summary>
        static internal UInt32 Instance = new UInt32 ();

		/// <summary>
		/// For uint, the number of elements written equals the number of indices A's iterator
		/// yields. Out must therefore have room for that many elements after its base offset.
		/// </summary>
		[SecuritySafeCritical]
		public unsafe override void Strided64 (Storage<uint> A, Storage<uint> Out) {
			int count = 0;
			uint* dOut = (uint *)Out.Handles[0].Pointer + Out.S.BaseOffset;
			uint* dA = (uint *)A.Handles[0].Pointer;
			foreach (var i in A.S.Iterator (Out.S.StorageOrder)) {
                dOut [count] = PrivateHelper.squared(dA [i]);
				count++;
			}
		}
	}
    /// <summary>
    /// Performs element-wise squared.
    /// </summary>
    [SecuritySafeCritical]
    sealed class Int32 : UnaryBaseOutOfPlace <int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>, int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {

        /// <summary>
        /// Crates and stores a new instance of the class.
        /// 
        /// </summary>
        static internal Int32 Instance = new Int32 ();

		/// <summary>
		/// For int, Strided64 uses only its arguments and locals, and the class declares no fields
		/// of its own, so the single Instance can serve every call.
		/// </summary>
		[SecuritySafeCritical]
		public unsafe override void Strided64 (Storage<int> A, Storage<int> Out) {
			int count = 0;
			int* dOut = (int *)Out.Handles[0].Pointer + Out.S.BaseOffset;
			int* dA = (int *)A.Handles[0].Pointer;
			foreach (var i in A.S.Iterator (Out.S.StorageOrder)) {
                dOut [count] = PrivateHelper.squared(dA [i]);
				count++;
			}
		}
	}
    /// <summary>
    /// Performs element-wise squared.
    /// </summary>
    [SecuritySafeCritical]
    sealed class UInt64 : UnaryBaseOutOfPlace <ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>, ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>> {

        /// <summary>
        /// Crates and stores a new instance of the class.
        /// 
        /// </summary>
        static internal UInt64 Instance = new UInt64 ();

		/// <summary>
		/// For ulong, each element spans eight bytes; otherwise the loop is the byte version
		/// unchanged.
		/// </summary>
		[SecuritySafeCritical]
		public unsafe override void Strided64 (Storage<ulong> A, Storage<ulong> Out) {
			int count = 0;
			ulong* dOut = (ulong *)Out.Handles[0].Pointer + Out.S.BaseOffset;
			ulong* dA = (ulong *)A.Handles[0].Pointer;
			foreach (var i in A.S.Iterator (Out.S.StorageOrder)) {
                dOut [count] = PrivateHelper.squared(dA [i]);
				count++;
			}
		}
	}
    /// <summary>
    /// Performs element-wise squared.
    /// </summary>
    [SecuritySafeCritical]
    sealed class Int64 : UnaryBaseOutOfPlace <long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>, long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> {

        /// <summary>
        /// Crates and stores a new instance of the class.
        /// 
        /// </summary>
        static internal Int64 Instance = new Int64 ();

		/// <summary>
		/// For long, if A's iterator yields no indices, count stays zero and Out is left unwritten.
		/// </summary>
		[SecuritySafeCritical]
		public unsafe override void Strided64 (Storage<long> A, Storage<long> Out) {
			int count = 0;
			long* dOut = (long *)Out.Handles[0].Pointer + Out.S.BaseOffset;
			long* dA = (long *)A.Handles[0].Pointer;
			foreach (var i in A.S.Iterator (Out.S.StorageOrder)) {
                dOut [count] = PrivateHelper.squared(dA [i]);
				count++;
			}
		}
	}
}
