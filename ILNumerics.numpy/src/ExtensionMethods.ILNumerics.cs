/*
 * Exposes max, min, nanmax and nanmin as extension methods on concrete arrays of many element
 * types, and each one forwards in a single call to performMINMAXInternal. Every call passes the
 * array, the optional axis by reference, the optional Int64 index output, column-major storage
 * order, a flag, a whole-array reducer (maxall or minall) and a per-axis reducer. The flag is true
 * only in the nan variants. The per-axis reducer is where the overloads split: the non-nan Single,
 * Double, complex and fcomplex variants pass numpyInternal.max or min, while the integer variants
 * and every nan variant pass MathInternal.max or min. Adding a type means copying a pair and
 * choosing those two arguments.
 */
using ILNumerics.Core;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;
using System;
using ILNumerics.Core.Functions.Builtin;
using ILNumerics.Core.Factory.Arrays;
using ILNumerics.Core.Functions;
using ILNumerics.Core.Util;

namespace ILNumerics
{
    /// <summary>
    /// Extensions to the ILNumerics API for using numpy as a backend
    /// </summary>
    /// <remarks>
    /// These Extension methods replace the default ILNumerics implementations.
    /// </remarks>
    public static partial class ExtensionMethods
    {
        /// <summary>
        /// Single nanmax sets the flag to true and reduces along an axis with MathInternal.max.
        /// maxall is supplied alongside as the whole-array reducer, and performMINMAXInternal
        /// decides which of the two applies.
        /// </summary>
        public static RetArray<System.Single> nanmax (this ConcreteArray<System.Single, Array<System.Single>, InArray<System.Single>, OutArray<System.Single>, RetArray<System.Single>, Storage<System.Single>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            // axis is passed by ref, so performMINMAXInternal may rewrite it. Only this method's
            // own copy changes, and the caller's int? argument keeps its value.
            return performMINMAXInternal<System.Single>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// Single max differs from Single nanmax in two arguments: the flag is false, and the
        /// per-axis reducer is numpyInternal.max instead of MathInternal.max.
        /// </summary>
        public static RetArray<System.Single> max (this ConcreteArray<System.Single, Array<System.Single>, InArray<System.Single>, OutArray<System.Single>, RetArray<System.Single>, Storage<System.Single>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            // indices defaults to null and is forwarded unchanged, so any filling of the Int64
            // index output is left to performMINMAXInternal.
            return performMINMAXInternal<System.Single>(A, ref axis, indices, StorageOrders.ColumnMajor,false, MathInternal.maxall, numpyInternal.max);
        }

        /// <summary>
        /// For Int64 the nanmax and max overloads pass identical reducers, so the boolean flag is
        /// their only difference.
        /// </summary>
        public static RetArray<System.Int64> nanmax (this ConcreteArray<System.Int64, Array<System.Int64>, InArray<System.Int64>, OutArray<System.Int64>, RetArray<System.Int64>, Storage<System.Int64>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Int64>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// Integer max keeps MathInternal.max as the per-axis reducer, unlike the floating-point
        /// and complex max overloads, which pass numpyInternal.max.
        /// </summary>
        public static RetArray<System.Int64> max (this ConcreteArray<System.Int64, Array<System.Int64>, InArray<System.Int64>, OutArray<System.Int64>, RetArray<System.Int64>, Storage<System.Int64>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Int64>(A, ref axis, indices, StorageOrders.ColumnMajor,false, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// UInt64 follows the Int64 pattern: the flag is true here and false in max, and both use
        /// maxall and MathInternal.max.
        /// </summary>
        public static RetArray<System.UInt64> nanmax (this ConcreteArray<System.UInt64, Array<System.UInt64>, InArray<System.UInt64>, OutArray<System.UInt64>, RetArray<System.UInt64>, Storage<System.UInt64>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.UInt64>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// The index output stays OutArray of Int64 even for UInt64 elements; its type never
        /// follows the element type in any overload here.
        /// </summary>
        public static RetArray<System.UInt64> max (this ConcreteArray<System.UInt64, Array<System.UInt64>, InArray<System.UInt64>, OutArray<System.UInt64>, RetArray<System.UInt64>, Storage<System.UInt64>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.UInt64>(A, ref axis, indices, StorageOrders.ColumnMajor,false, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// Int32 nanmax matches the other integer nanmax overloads argument for argument, apart
        /// from the type parameter.
        /// </summary>
        public static RetArray<System.Int32> nanmax (this ConcreteArray<System.Int32, Array<System.Int32>, InArray<System.Int32>, OutArray<System.Int32>, RetArray<System.Int32>, Storage<System.Int32>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Int32>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// Int32 max keeps the ColumnMajor order argument that every call in this class passes.
        /// </summary>
        public static RetArray<System.Int32> max (this ConcreteArray<System.Int32, Array<System.Int32>, InArray<System.Int32>, OutArray<System.Int32>, RetArray<System.Int32>, Storage<System.Int32>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Int32>(A, ref axis, indices, StorageOrders.ColumnMajor,false, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// UInt32 nanmax passes MathInternal.max along an axis, the same reducer its max
        /// counterpart uses.
        /// </summary>
        public static RetArray<System.UInt32> nanmax (this ConcreteArray<System.UInt32, Array<System.UInt32>, InArray<System.UInt32>, OutArray<System.UInt32>, RetArray<System.UInt32>, Storage<System.UInt32>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.UInt32>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// UInt32 max differs from nanmax above only in the false flag.
        /// </summary>
        public static RetArray<System.UInt32> max (this ConcreteArray<System.UInt32, Array<System.UInt32>, InArray<System.UInt32>, OutArray<System.UInt32>, RetArray<System.UInt32>, Storage<System.UInt32>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.UInt32>(A, ref axis, indices, StorageOrders.ColumnMajor,false, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// Int16 nanmax follows the integer pattern with flag true and the MathInternal reducers.
        /// </summary>
        public static RetArray<System.Int16> nanmax (this ConcreteArray<System.Int16, Array<System.Int16>, InArray<System.Int16>, OutArray<System.Int16>, RetArray<System.Int16>, Storage<System.Int16>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Int16>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// Int16 max differs from the Int16 nanmax above only in the flag.
        /// </summary>
        public static RetArray<System.Int16> max (this ConcreteArray<System.Int16, Array<System.Int16>, InArray<System.Int16>, OutArray<System.Int16>, RetArray<System.Int16>, Storage<System.Int16>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Int16>(A, ref axis, indices, StorageOrders.ColumnMajor,false, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// UInt16 nanmax passes the same reducers as UInt16 max, with the flag set to true.
        /// </summary>
        public static RetArray<System.UInt16> nanmax (this ConcreteArray<System.UInt16, Array<System.UInt16>, InArray<System.UInt16>, OutArray<System.UInt16>, RetArray<System.UInt16>, Storage<System.UInt16>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.UInt16>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// UInt16 max follows the integer pattern: flag false, maxall, and MathInternal.max.
        /// </summary>
        public static RetArray<System.UInt16> max (this ConcreteArray<System.UInt16, Array<System.UInt16>, InArray<System.UInt16>, OutArray<System.UInt16>, RetArray<System.UInt16>, Storage<System.UInt16>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.UInt16>(A, ref axis, indices, StorageOrders.ColumnMajor,false, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// SByte nanmax forwards with flag true and the MathInternal max reducers.
        /// </summary>
        public static RetArray<System.SByte> nanmax (this ConcreteArray<System.SByte, Array<System.SByte>, InArray<System.SByte>, OutArray<System.SByte>, RetArray<System.SByte>, Storage<System.SByte>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.SByte>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// SByte max passes the same arguments as SByte nanmax except the false flag.
        /// </summary>
        public static RetArray<System.SByte> max (this ConcreteArray<System.SByte, Array<System.SByte>, InArray<System.SByte>, OutArray<System.SByte>, RetArray<System.SByte>, Storage<System.SByte>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.SByte>(A, ref axis, indices, StorageOrders.ColumnMajor,false, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// Byte nanmax completes the integer nanmax overloads with the same arguments as the
        /// others.
        /// </summary>
        public static RetArray<System.Byte> nanmax (this ConcreteArray<System.Byte, Array<System.Byte>, InArray<System.Byte>, OutArray<System.Byte>, RetArray<System.Byte>, Storage<System.Byte>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Byte>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// Byte max is the last integer max and, like the rest of them, passes MathInternal.max
        /// rather than numpyInternal.max.
        /// </summary>
        public static RetArray<System.Byte> max (this ConcreteArray<System.Byte, Array<System.Byte>, InArray<System.Byte>, OutArray<System.Byte>, RetArray<System.Byte>, Storage<System.Byte>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Byte>(A, ref axis, indices, StorageOrders.ColumnMajor,false, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// The min overloads mirror max: minall is the whole-array reducer, and for Double the
        /// per-axis reducer is numpyInternal.min with the flag false.
        /// </summary>
        public static RetArray<System.Double> min (this ConcreteArray<System.Double, Array<System.Double>, InArray<System.Double>, OutArray<System.Double>, RetArray<System.Double>, Storage<System.Double>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Double>(A, ref axis, indices, StorageOrders.ColumnMajor,false, MathInternal.minall, numpyInternal.min);
        }

        /// <summary>
        /// Double nanmin switches both arguments relative to Double min: the flag becomes true and
        /// the per-axis reducer becomes MathInternal.min.
        /// </summary>
        public static RetArray<System.Double> nanmin (this ConcreteArray<System.Double, Array<System.Double>, InArray<System.Double>, OutArray<System.Double>, RetArray<System.Double>, Storage<System.Double>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Double>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.minall, MathInternal.min);
        }

        /// <summary>
        /// Single nanmin matches Double nanmin: flag true, minall, and MathInternal.min.
        /// </summary>
        public static RetArray<System.Single> nanmin (this ConcreteArray<System.Single, Array<System.Single>, InArray<System.Single>, OutArray<System.Single>, RetArray<System.Single>, Storage<System.Single>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Single>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.minall, MathInternal.min);
        }

        /// <summary>
        /// Single min uses numpyInternal.min along an axis, the same choice as Single max with
        /// numpyInternal.max.
        /// </summary>
        public static RetArray<System.Single> min (this ConcreteArray<System.Single, Array<System.Single>, InArray<System.Single>, OutArray<System.Single>, RetArray<System.Single>, Storage<System.Single>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<System.Single>(A, ref axis, indices, StorageOrders.ColumnMajor,false, MathInternal.minall, numpyInternal.min);
        }


        /// <summary>
        /// fcomplex nanmax uses the MathInternal pair with the flag true, like the real-valued nan
        /// variants.
        /// </summary>
        public static RetArray<fcomplex> nanmax (this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<fcomplex>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// fcomplex max differs from fcomplex nanmax in both the flag and the per-axis reducer, as
        /// the real floating-point pairs do.
        /// </summary>
        public static RetArray<fcomplex> max(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, int? axis = null, OutArray<System.Int64> indices = null)
        {
            // Single-precision complex max passes numpyInternal.max as the per-axis reducer, like
            // the double-precision complex max further down.
            return performMINMAXInternal<fcomplex>(A, ref axis, indices, StorageOrders.ColumnMajor, false, MathInternal.maxall, numpyInternal.max);
        }

        /// <summary>
        /// complex nanmax forwards with flag true, maxall, and MathInternal.max.
        /// </summary>
        public static RetArray<complex> nanmax (this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<complex>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.maxall, MathInternal.max);
        }

        /// <summary>
        /// complex max shares maxall with nanmax as the whole-array reducer; only the flag and the
        /// per-axis reducer change.
        /// </summary>
        public static RetArray<complex> max(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, int? axis = null, OutArray<System.Int64> indices = null)
        {
            // The false flag together with numpyInternal.max makes this call argument for argument
            // the complex counterpart of the Single max call.
            return performMINMAXInternal<complex>(A, ref axis, indices, StorageOrders.ColumnMajor, false, MathInternal.maxall, numpyInternal.max);
        }


        /// <summary>
        /// complex nanmin pairs minall with MathInternal.min and sets the flag to true.
        /// </summary>
        public static RetArray<complex> nanmin (this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<complex>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.minall, MathInternal.min);
        }

        /// <summary>
        /// complex min is the minimum counterpart of complex max.
        /// </summary>
        public static RetArray<complex> min(this ConcreteArray<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> A, int? axis = null, OutArray<System.Int64> indices = null)
        {
            // numpyInternal.min is the per-axis reducer here, matching Double and Single min.
            return performMINMAXInternal<complex>(A, ref axis, indices, StorageOrders.ColumnMajor, false, MathInternal.minall, numpyInternal.min);
        }

        /// <summary>
        /// fcomplex nanmin matches complex nanmin except for the element type.
        /// </summary>
        public static RetArray<fcomplex> nanmin (this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, int? axis = null, OutArray<System.Int64> indices = null) {
            return performMINMAXInternal<fcomplex>(A, ref axis, indices, StorageOrders.ColumnMajor,true, MathInternal.minall, MathInternal.min);
        }

        /// <summary>
        /// fcomplex min differs from fcomplex nanmin in the false flag and the numpyInternal
        /// per-axis reducer.
        /// </summary>
        public static RetArray<fcomplex> min(this ConcreteArray<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> A, int? axis = null, OutArray<System.Int64> indices = null)
        {
            // Single-precision complex min uses numpyInternal.min along an axis, like fcomplex
            // max, which uses numpyInternal.max.
            return performMINMAXInternal<fcomplex>(A, ref axis, indices, StorageOrders.ColumnMajor, false, MathInternal.minall, numpyInternal.min);
        }
    }
}
