using ILNumerics.Core.StorageLayer;
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.BitNeg {


	#region InnerLoops

	// all following functions are unsafe and compiled with unsafe behavior
	// ReSharper disable InconsistentNaming
	/// <summary>
	/// Defines a template for an unary operation in inner loop code 
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array which is worked on</typeparam>
	/// <typeparam name="T_ARRAY">Speficies a ILNumerics Array type for the result Array</typeparam>
	/// <typeparam name="T_IN_ARRAY">Specifies the input type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_OUT_ARRAY">Specifies the return type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_RET_ARRAY">Specifies the type of the functions return type</typeparam>
	/// <typeparam name="T_STORAGE">Specifies the type of the Array's storage object</typeparam>
	[SecuritySafeCritical]
	sealed class UInt64 : UnaryBaseInPlace<System.UInt64, Array<System.UInt64>, InArray<System.UInt64>, OutArray<System.UInt64>, RetArray<System.UInt64>,
		Storage<System.UInt64>>
	{
		/// <summary>
		/// Complements each element of A into Out. Out is filled densely, one element per index
		/// that the iterator yields, in Out's storage order.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<System.UInt64> A, Storage<System.UInt64> Out)
		{
			// cnt is the running position in Out. It grows by one per element, so the writes are
			// contiguous no matter how A is strided.
			int cnt = 0;
			// The output pointer is moved forward by Out's base offset here. Writes then start at
			// Out's first element, and cnt is relative to that point.
			System.UInt64* ref_Out = ((System.UInt64*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			// No offset is added for A. Each index i from the iterator is taken as a position
			// counted from the start of A's buffer.
			System.UInt64* ref_A = ((System.UInt64*)A.Handles[0].Pointer);
			// The iterator walks A in Out's storage order, so the n-th value read belongs at Out
			// position n.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
			{
				*((long*)ref_Out + cnt) = ~*((long*)ref_A + i);
				// The write position advances only after the store. The first element therefore
				// lands at cnt 0.
				++cnt;
			};

		}

		/// <summary>
		/// A single shared instance. The class keeps no per-call state, so it can be reused.
		/// </summary>
		internal static UInt64 Instance = new UInt64();
	}

	// all following functions are unsafe and compiled with unsafe behavior
	// ReSharper disable InconsistentNaming
	/// <summary>
	/// Defines a template for an unary operation in inner loop code 
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array which is worked on</typeparam>
	/// <typeparam name="T_ARRAY">Speficies a ILNumerics Array type for the result Array</typeparam>
	/// <typeparam name="T_IN_ARRAY">Specifies the input type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_OUT_ARRAY">Specifies the return type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_RET_ARRAY">Specifies the type of the functions return type</typeparam>
	/// <typeparam name="T_STORAGE">Specifies the type of the Array's storage object</typeparam>
	[SecuritySafeCritical]
	sealed class Int64 : UnaryBaseInPlace<System.Int64, Array<System.Int64>, InArray<System.Int64>, OutArray<System.Int64>, RetArray<System.Int64>,
		Storage<System.Int64>>
	{
		/// <summary>
		/// Same loop as the UInt64 variant but for signed values. Complementing gives -x-1, for
		/// example 5 becomes -6.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<System.Int64> A, Storage<System.Int64> Out)
		{
			// Output position, counted densely from Out's base offset.
			int cnt = 0;
			// Writes begin at Out's base offset, not at the buffer start.
			System.Int64* ref_Out = ((System.Int64*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			// A is read at absolute positions i from its buffer start.
			System.Int64* ref_A = ((System.Int64*)A.Handles[0].Pointer);
			// Visiting A in Out's storage order keeps each read paired with the next dense output
			// slot.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
			{
				*((long*)ref_Out + cnt) = ~*((long*)ref_A + i);
				// Advanced after the store, so positions run 0, 1, 2 and so on.
				++cnt;
			};

		}

		/// <summary>
		/// One shared, stateless instance per element type.
		/// </summary>
		internal static Int64 Instance = new Int64();
	}




	// all following functions are unsafe and compiled with unsafe behavior
	// ReSharper disable InconsistentNaming
	/// <summary>
	/// Defines a template for an unary operation in inner loop code 
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array which is worked on</typeparam>
	/// <typeparam name="T_ARRAY">Speficies a ILNumerics Array type for the result Array</typeparam>
	/// <typeparam name="T_IN_ARRAY">Specifies the input type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_OUT_ARRAY">Specifies the return type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_RET_ARRAY">Specifies the type of the functions return type</typeparam>
	/// <typeparam name="T_STORAGE">Specifies the type of the Array's storage object</typeparam>
	[SecuritySafeCritical]
	sealed class UInt32 : UnaryBaseInPlace<System.UInt32, Array<System.UInt32>, InArray<System.UInt32>, OutArray<System.UInt32>, RetArray<System.UInt32>,
		Storage<System.UInt32>>
	{
		/// <summary>
		/// Complement for unsigned 32-bit values. Elements are reinterpreted as int, which leaves
		/// the bit pattern unchanged, so 0x0000000F becomes 0xFFFFFFF0.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<System.UInt32> A, Storage<System.UInt32> Out)
		{
			// Dense output position.
			int cnt = 0;
			// The output base includes Out's base offset. A's base does not.
			System.UInt32* ref_Out = ((System.UInt32*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			// Indices i address A from its buffer start.
			System.UInt32* ref_A = ((System.UInt32*)A.Handles[0].Pointer);
			// Traversal follows Out's storage order so the dense writes line up with Out's layout.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
			{
				*((int*)ref_Out + cnt) = ~(int)(*((uint*)ref_A + i));
				// Advanced after each store.
				++cnt;
			};

		}

		/// <summary>
		/// Shared, stateless instance.
		/// </summary>
		internal static UInt32 Instance = new UInt32();
	}

	// all following functions are unsafe and compiled with unsafe behavior
	// ReSharper disable InconsistentNaming
	/// <summary>
	/// Defines a template for an unary operation in inner loop code 
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array which is worked on</typeparam>
	/// <typeparam name="T_ARRAY">Speficies a ILNumerics Array type for the result Array</typeparam>
	/// <typeparam name="T_IN_ARRAY">Specifies the input type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_OUT_ARRAY">Specifies the return type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_RET_ARRAY">Specifies the type of the functions return type</typeparam>
	/// <typeparam name="T_STORAGE">Specifies the type of the Array's storage object</typeparam>
	[SecuritySafeCritical]
	sealed class Int32 : UnaryBaseInPlace<System.Int32, Array<System.Int32>, InArray<System.Int32>, OutArray<System.Int32>, RetArray<System.Int32>,
		Storage<System.Int32>>
	{
		/// <summary>
		/// Complement of signed 32-bit values, -x-1. For example 0 becomes -1, and int.MinValue
		/// becomes int.MaxValue.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<System.Int32> A, Storage<System.Int32> Out)
		{
			// Dense output position.
			int cnt = 0;
			// Writes start at Out's base offset.
			System.Int32* ref_Out = ((System.Int32*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			// A is addressed from its buffer start by i.
			System.Int32* ref_A = ((System.Int32*)A.Handles[0].Pointer);
			// Reads follow Out's storage order.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
			{
				*((int*)ref_Out + cnt) = ~*((int*)ref_A + i);
				// Advanced after each store.
				++cnt;
			};
		}

		/// <summary>
		/// Shared, stateless instance.
		/// </summary>
		internal static Int32 Instance = new Int32();
	}

	// all following functions are unsafe and compiled with unsafe behavior
	// ReSharper disable InconsistentNaming
	/// <summary>
	/// Defines a template for an unary operation in inner loop code 
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array which is worked on</typeparam>
	/// <typeparam name="T_ARRAY">Speficies a ILNumerics Array type for the result Array</typeparam>
	/// <typeparam name="T_IN_ARRAY">Specifies the input type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_OUT_ARRAY">Specifies the return type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_RET_ARRAY">Specifies the type of the functions return type</typeparam>
	/// <typeparam name="T_STORAGE">Specifies the type of the Array's storage object</typeparam>
	[SecuritySafeCritical]
	sealed class UInt16 : UnaryBaseInPlace<System.UInt16, Array<System.UInt16>, InArray<System.UInt16>, OutArray<System.UInt16>, RetArray<System.UInt16>,
		Storage<System.UInt16>>
	{
		/// <summary>
		/// Complement for ushort. C# promotes the operand to int before applying ~. The cast back
		/// to UInt16 keeps the low 16 bits, so 5 yields int -6 and is stored as 65530 (65535 - 5).
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<System.UInt16> A, Storage<System.UInt16> Out)
		{
			// Dense output position.
			int cnt = 0;
			// Writes start at Out's base offset.
			System.UInt16* ref_Out = ((System.UInt16*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			// A is addressed from its buffer start.
			System.UInt16* ref_A = ((System.UInt16*)A.Handles[0].Pointer);
			// Reads follow Out's storage order.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
			{
				*((ushort*)ref_Out + cnt) = (System.UInt16)~*((ushort*)ref_A + i);

				// Advanced after each store.
				++cnt;
			};
		}

		/// <summary>
		/// Shared, stateless instance.
		/// </summary>
		internal static UInt16 Instance = new UInt16();
	}

	// all following functions are unsafe and compiled with unsafe behavior
	// ReSharper disable InconsistentNaming
	/// <summary>
	/// Defines a template for an unary operation in inner loop code 
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array which is worked on</typeparam>
	/// <typeparam name="T_ARRAY">Speficies a ILNumerics Array type for the result Array</typeparam>
	/// <typeparam name="T_IN_ARRAY">Specifies the input type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_OUT_ARRAY">Specifies the return type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_RET_ARRAY">Specifies the type of the functions return type</typeparam>
	/// <typeparam name="T_STORAGE">Specifies the type of the Array's storage object</typeparam>
	[SecuritySafeCritical]
	sealed class Int16 : UnaryBaseInPlace<System.Int16, Array<System.Int16>, InArray<System.Int16>, OutArray<System.Int16>, RetArray<System.Int16>,
		Storage<System.Int16>>
	{
		/// <summary>
		/// Complement for short. The operand is promoted to int, and the result is cast back to
		/// Int16. The result of -x-1 always fits, so the cast only narrows. For example 5 becomes
		/// -6.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<System.Int16> A, Storage<System.Int16> Out)
		{
			// Dense output position.
			int cnt = 0;
			// Writes start at Out's base offset.
			System.Int16* ref_Out = ((System.Int16*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			// A is addressed from its buffer start.
			System.Int16* ref_A = ((System.Int16*)A.Handles[0].Pointer);
			// Reads follow Out's storage order.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
			{
				*((short*)ref_Out + cnt) = (System.Int16)~*((short*)ref_A + i);

				// Advanced after each store.
				++cnt;
			};
		}

		/// <summary>
		/// Shared, stateless instance.
		/// </summary>
		internal static Int16 Instance = new Int16();
	}

	// all following functions are unsafe and compiled with unsafe behavior
	// ReSharper disable InconsistentNaming
	/// <summary>
	/// Defines a template for an unary operation in inner loop code 
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array which is worked on</typeparam>
	/// <typeparam name="T_ARRAY">Speficies a ILNumerics Array type for the result Array</typeparam>
	/// <typeparam name="T_IN_ARRAY">Specifies the input type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_OUT_ARRAY">Specifies the return type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_RET_ARRAY">Specifies the type of the functions return type</typeparam>
	/// <typeparam name="T_STORAGE">Specifies the type of the Array's storage object</typeparam>
	[SecuritySafeCritical]
	sealed class Byte : UnaryBaseInPlace<System.Byte, Array<System.Byte>, InArray<System.Byte>, OutArray<System.Byte>, RetArray<System.Byte>,
		Storage<System.Byte>>
	{
		/// <summary>
		/// Complement for byte. The operand is promoted to int, and the cast keeps the low 8 bits,
		/// so 15 (0x0F) becomes 240 (0xF0).
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<System.Byte> A, Storage<System.Byte> Out)
		{
			// Dense output position.
			int cnt = 0;
			// Writes start at Out's base offset.
			System.Byte* ref_Out = ((System.Byte*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			// A is addressed from its buffer start.
			System.Byte* ref_A = ((System.Byte*)A.Handles[0].Pointer);
			// Reads follow Out's storage order.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
			{
				*((byte*)ref_Out + cnt) = (System.Byte)~*((byte*)ref_A + i);
				// Advanced after each store.
				++cnt;
			};
		}

		/// <summary>
		/// Shared, stateless instance.
		/// </summary>
		internal static Byte Instance = new Byte();
	}

	// all following functions are unsafe and compiled with unsafe behavior
	// ReSharper disable InconsistentNaming
	/// <summary>
	/// Defines a template for an unary operation in inner loop code 
	/// </summary>
	/// <typeparam name="T">Specifies the type of the array which is worked on</typeparam>
	/// <typeparam name="T_ARRAY">Speficies a ILNumerics Array type for the result Array</typeparam>
	/// <typeparam name="T_IN_ARRAY">Specifies the input type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_OUT_ARRAY">Specifies the return type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
	/// <typeparam name="T_RET_ARRAY">Specifies the type of the functions return type</typeparam>
	/// <typeparam name="T_STORAGE">Specifies the type of the Array's storage object</typeparam>
	[SecuritySafeCritical]
	sealed class SByte : UnaryBaseInPlace<System.SByte, Array<System.SByte>, InArray<System.SByte>, OutArray<System.SByte>, RetArray<System.SByte>,
		Storage<System.SByte>>
	{
		/// <summary>
		/// Complement for sbyte. The operand is promoted to int and cast back. The value -x-1 fits
		/// in range, for example -128 becomes 127.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<System.SByte> A, Storage<System.SByte> Out)
		{
			// Dense output position.
			int cnt = 0;
			// Writes start at Out's base offset.
			System.SByte* ref_Out = ((System.SByte*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			// A is addressed from its buffer start.
			System.SByte* ref_A = ((System.SByte*)A.Handles[0].Pointer);
			// Reads follow Out's storage order.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
			{
				*((sbyte*)ref_Out + cnt) = (System.SByte)~*((sbyte*)ref_A + i);
				// Advanced after each store.
				++cnt;
			};
		}

		/// <summary>
		/// Shared, stateless instance.
		/// </summary>
		internal static SByte Instance = new SByte();
	}

	#endregion
}
