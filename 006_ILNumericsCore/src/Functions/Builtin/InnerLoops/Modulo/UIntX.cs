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
    /// Saturating modulo for UInt64 operands. It declares no members of its own, so all
    /// broadcasting and element work comes from the base class.
    /// </summary>
    public class UInt64Sat : BroadcastingBinaryBase<UInt64, Array<UInt64>, InArray<UInt64>, OutArray<UInt64>, RetArray<UInt64>, Storage<UInt64>> {

        /// <summary>
        /// Shared instance, so callers need not allocate one per call. The field is writable, so
        /// every user sees a replacement.
        /// </summary>
        public static UInt64Sat Instance = new UInt64Sat();

        public UInt64Sat() {
           
        }
    }

    /// <summary>
    /// Int64 counterpart of UInt64Sat, with the same shared instance and no members of its own.
    /// </summary>
    public class Int64Sat : BroadcastingBinaryBase<Int64, Array<Int64>, InArray<Int64>, OutArray<Int64>, RetArray<Int64>, Storage<Int64>> {

        public static Int64Sat Instance = new Int64Sat();

        public Int64Sat() {

        }
    }

    /// <summary>
    /// UInt32 counterpart of UInt64Sat, with the same shared instance and no members of its own.
    /// </summary>
    public class UInt32Sat : BroadcastingBinaryBase<UInt32, Array<UInt32>, InArray<UInt32>, OutArray<UInt32>, RetArray<UInt32>, Storage<UInt32>> {

        public static UInt32Sat Instance = new UInt32Sat();

        public UInt32Sat() {

        }
    }

    /// <summary>
    /// Int32 counterpart of UInt64Sat, with the same shared instance and no members of its own.
    /// </summary>
    public class Int32Sat : BroadcastingBinaryBase<Int32, Array<Int32>, InArray<Int32>, OutArray<Int32>, RetArray<Int32>, Storage<Int32>> {

        public static Int32Sat Instance = new Int32Sat();

        public Int32Sat() {

        }
    }

    /// <summary>
    /// UInt16 counterpart of UInt64Sat, with the same shared instance and no members of its own.
    /// </summary>
    public class UInt16Sat : BroadcastingBinaryBase<UInt16, Array<UInt16>, InArray<UInt16>, OutArray<UInt16>, RetArray<UInt16>, Storage<UInt16>> {

        public static UInt16Sat Instance = new UInt16Sat();

        public UInt16Sat() {

        }
    }

    /// <summary>
    /// Int16 counterpart of UInt64Sat, with the same shared instance and no members of its own.
    /// </summary>
    public class Int16Sat : BroadcastingBinaryBase<Int16, Array<Int16>, InArray<Int16>, OutArray<Int16>, RetArray<Int16>, Storage<Int16>> {

        public static Int16Sat Instance = new Int16Sat();

        public Int16Sat() {

        }
    }

    /// <summary>
    /// Byte counterpart of UInt64Sat, with the same shared instance and no members of its own.
    /// </summary>
    public class ByteSat : BroadcastingBinaryBase<Byte, Array<Byte>, InArray<Byte>, OutArray<Byte>, RetArray<Byte>, Storage<Byte>> {

        public static ByteSat Instance = new ByteSat();

        public ByteSat() {

        }
    }

    /// <summary>
    /// SByte counterpart of UInt64Sat, with the same shared instance and no members of its own.
    /// </summary>
    public class SByteSat : BroadcastingBinaryBase<SByte, Array<SByte>, InArray<SByte>, OutArray<SByte>, RetArray<SByte>, Storage<SByte>> {

        public static SByteSat Instance = new SByteSat();

        public SByteSat() {

        }
    }
}
