/*
 * Converts the elements of complex, byte, sbyte, ushort, short and uint arrays into
 * single-precision complex values, with one sealed kernel class per source type. Each class holds
 * a shared Instance and overrides Strided64. Strided64 walks the source storage in the output's
 * storage order and writes each converted element into the next consecutive slot of the output
 * buffer. The kernels keep no state of their own; all layout comes from the S descriptors of the
 * two storages passed in.
 */
using ILNumerics.Core.StorageLayer;
using System;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToFComplex {
    [SecuritySafeCritical]
    sealed class    Complex : UnaryBaseOutOfPlace<ILNumerics.complex,  Array<ILNumerics.complex>, InArray<ILNumerics.complex>,    OutArray<ILNumerics.complex>,     RetArray<ILNumerics.complex>,    Storage<ILNumerics.complex>,       
                                                      fcomplex,  Array<fcomplex>,    InArray<fcomplex>,    OutArray<fcomplex>,   RetArray<fcomplex>,    Storage<fcomplex>>
    {
        /// <summary>
        /// Single shared kernel object; Strided64 reads only its arguments and no fields, so one
        /// instance can serve every call.
        /// </summary>
        internal static Complex Instance = new Complex();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<complex> A, Storage<fcomplex> Out) {
            // Output position counted from the base offset; it grows by one per visited source
            // element, so the output is filled densely in visiting order.
            int idxout = 0;
            // The output pointer is moved to Out's base offset up front, so that idxout 0 is the
            // first result element.
            fcomplex* pout = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            // Unlike the output pointer, the source pointer stays at the start of A's buffer,
            // because the iterator's values are used unshifted as element offsets into it.
            complex* pA = (complex*)A.Handles[0].Pointer;
            // Visiting A in Out's storage order makes the k-th visited source element land at
            // output slot k, so source and result agree element by element even when A's own
            // layout differs.
            var iter = A.S.Iterator(Out.S.StorageOrder);
            // An empty source yields no iterations, and Out is left untouched.
            foreach (var in1 in iter) {
                pout[idxout++] = (fcomplex)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class Byte : UnaryBaseOutOfPlace<byte, Array<byte>, InArray<byte>,  OutArray<byte>, RetArray<byte>,   Storage<byte> , 
                                                     fcomplex,  Array<fcomplex>,    InArray<fcomplex>,    OutArray<fcomplex>,   RetArray<fcomplex>,    Storage<fcomplex>>
    {
        internal static Byte Instance = new Byte();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<byte> A, Storage<fcomplex> Out) {
            int idxout = 0;
            fcomplex* pout = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            // Same traversal as the complex kernel; the pointer type alone makes each iterator
            // offset step over whole byte elements.
            byte* pA = (byte*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                pout[idxout++] = (fcomplex)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class SByte : UnaryBaseOutOfPlace<sbyte, Array<sbyte>, InArray<sbyte>,  OutArray<sbyte>, RetArray<sbyte>,   Storage<sbyte> , 
                                                     fcomplex,  Array<fcomplex>,    InArray<fcomplex>,    OutArray<fcomplex>,   RetArray<fcomplex>,    Storage<fcomplex>>
    {
        internal static SByte Instance = new SByte();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<sbyte> A, Storage<fcomplex> Out) {
            int idxout = 0;
            fcomplex* pout = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            // The iterator offsets are element counts, scaled here by the sbyte pointer type, so
            // the same iterator logic serves every source width.
            sbyte* pA = (sbyte*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                pout[idxout++] = (fcomplex)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class UInt16 : UnaryBaseOutOfPlace<ushort, Array<ushort>, InArray<ushort>,  OutArray<ushort>, RetArray<ushort>,   Storage<ushort> , 
                                                     fcomplex,  Array<fcomplex>,    InArray<fcomplex>,    OutArray<fcomplex>,   RetArray<fcomplex>,    Storage<fcomplex>>
    {
        internal static UInt16 Instance = new UInt16();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ushort> A, Storage<fcomplex> Out) {
            int idxout = 0;
            fcomplex* pout = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            ushort* pA = (ushort*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                pout[idxout++] = (fcomplex)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class Int16 : UnaryBaseOutOfPlace<short, Array<short>, InArray<short>,  OutArray<short>, RetArray<short>,   Storage<short> , 
                                                     fcomplex,  Array<fcomplex>,    InArray<fcomplex>,    OutArray<fcomplex>,   RetArray<fcomplex>,    Storage<fcomplex>>
    {
        internal static Int16 Instance = new Int16();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<short> A, Storage<fcomplex> Out) {
            int idxout = 0;
            fcomplex* pout = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            short* pA = (short*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                pout[idxout++] = (fcomplex)pA[in1];
            }
        }
    }
    
    [SecuritySafeCritical]
    sealed class UInt32 : UnaryBaseOutOfPlace<uint, Array<uint>, InArray<uint>,  OutArray<uint>, RetArray<uint>,   Storage<uint> , 
                                                     fcomplex,  Array<fcomplex>,    InArray<fcomplex>,    OutArray<fcomplex>,   RetArray<fcomplex>,    Storage<fcomplex>>
    {
        internal static UInt32 Instance = new UInt32();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<uint> A, Storage<fcomplex> Out) {
            int idxout = 0;
            fcomplex* pout = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            uint* pA = (uint*)A.Handles[0].Pointer;
            var iter = A.S.Iterator(Out.S.StorageOrder);
            foreach (var in1 in iter) {
                pout[idxout++] = (fcomplex)pA[in1];
            }
        }
    }
}
