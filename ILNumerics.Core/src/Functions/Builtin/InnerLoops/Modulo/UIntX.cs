using ILNumerics.Core.Arrays;
using ILNumerics.Core.Functions;
using ILNumerics.Core.Functions.Builtin.Unary;
using ILNumerics.Core.Functions.CRTP;
using ILNumerics.Core.Functions.MathFuncs;
using ILNumerics.Core.Functions.Parameters;
using ILNumerics.Core.Functions.Special;
using ILNumerics.Core.Functions.SparseFuncs;
using ILNumerics.Core.Functions.Templates;
using ILNumerics.Core.Functions.Templates.Base;
using ILNumerics.Core.Functions.Templates.Derived;
using ILNumerics.Core.Functions.Templates.Special;
using ILNumerics.Core.Functions.Templates.Unary;
using ILNumerics.Core.Functions.Templates.Ufunc;
using ILNumerics.Core.Storages.General;
using ILNumerics.Core.StorageLayer;
using System;
using System.Runtime.CompilerServices;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Modulo {

    /// <summary>
    /// Saturating modulo for UInt64 operands. The base class broadcasts; the class gives the element
    /// operation.
    /// </summary>
    public class UInt64Sat : BroadcastingBinaryBase<System.UInt64, Array<System.UInt64>, InArray<System.UInt64>, OutArray<System.UInt64>, RetArray<System.UInt64>, Storage<System.UInt64>> {

        /// <summary>
        /// Shared instance, so callers need not allocate one per call. The field is writable, so
        /// every user sees a replacement.
        /// </summary>
        public static UInt64Sat Instance = new UInt64Sat();
        protected override ulong Operation(ulong a, ulong b) => KernelMath.Mod(a, b);

        public UInt64Sat() {
           
        }
    }

    /// <summary>
    /// Int64 counterpart of UInt64Sat, with the same shared instance.
    /// </summary>
    public class Int64Sat : BroadcastingBinaryBase<System.Int64, Array<System.Int64>, InArray<System.Int64>, OutArray<System.Int64>, RetArray<System.Int64>, Storage<System.Int64>> {

        public static Int64Sat Instance = new Int64Sat();
        protected override long Operation(long a, long b) => KernelMath.Mod(a, b);

        public Int64Sat() {

        }
    }

    /// <summary>
    /// UInt32 counterpart of UInt64Sat, with the same shared instance.
    /// </summary>
    public class UInt32Sat : BroadcastingBinaryBase<System.UInt32, Array<System.UInt32>, InArray<System.UInt32>, OutArray<System.UInt32>, RetArray<System.UInt32>, Storage<System.UInt32>> {

        public static UInt32Sat Instance = new UInt32Sat();
        protected override uint Operation(uint a, uint b) => KernelMath.Mod(a, b);

        public UInt32Sat() {

        }
    }

    /// <summary>
    /// Int32 counterpart of UInt64Sat, with the same shared instance.
    /// </summary>
    public class Int32Sat : BroadcastingBinaryBase<System.Int32, Array<System.Int32>, InArray<System.Int32>, OutArray<System.Int32>, RetArray<System.Int32>, Storage<System.Int32>> {

        public static Int32Sat Instance = new Int32Sat();
        protected override int Operation(int a, int b) => KernelMath.Mod(a, b);

        public Int32Sat() {

        }
    }

    /// <summary>
    /// UInt16 counterpart of UInt64Sat, with the same shared instance.
    /// </summary>
    public class UInt16Sat : BroadcastingBinaryBase<System.UInt16, Array<System.UInt16>, InArray<System.UInt16>, OutArray<System.UInt16>, RetArray<System.UInt16>, Storage<System.UInt16>> {

        public static UInt16Sat Instance = new UInt16Sat();
        protected override ushort Operation(ushort a, ushort b) => KernelMath.Mod(a, b);

        public UInt16Sat() {

        }
    }

    /// <summary>
    /// Int16 counterpart of UInt64Sat, with the same shared instance.
    /// </summary>
    public class Int16Sat : BroadcastingBinaryBase<System.Int16, Array<System.Int16>, InArray<System.Int16>, OutArray<System.Int16>, RetArray<System.Int16>, Storage<System.Int16>> {

        public static Int16Sat Instance = new Int16Sat();
        protected override short Operation(short a, short b) => KernelMath.Mod(a, b);

        public Int16Sat() {

        }
    }

    /// <summary>
    /// Byte counterpart of UInt64Sat, with the same shared instance.
    /// </summary>
    public class ByteSat : BroadcastingBinaryBase<System.Byte, Array<System.Byte>, InArray<System.Byte>, OutArray<System.Byte>, RetArray<System.Byte>, Storage<System.Byte>> {

        public static ByteSat Instance = new ByteSat();
        protected override byte Operation(byte a, byte b) => KernelMath.Mod(a, b);

        public ByteSat() {

        }
    }

    /// <summary>
    /// SByte counterpart of UInt64Sat, with the same shared instance.
    /// </summary>
    public class SByteSat : BroadcastingBinaryBase<System.SByte, Array<System.SByte>, InArray<System.SByte>, OutArray<System.SByte>, RetArray<System.SByte>, Storage<System.SByte>> {

        public static SByteSat Instance = new SByteSat();
        protected override sbyte Operation(sbyte a, sbyte b) => KernelMath.Mod(a, b);

        public SByteSat() {

        }
    }
}
