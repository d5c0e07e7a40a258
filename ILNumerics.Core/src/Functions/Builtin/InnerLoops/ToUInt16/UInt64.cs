/*
 * Narrows each ulong of a source storage to ushort, keeping only the low 16 bits when unchecked:
 * 65536 becomes 0, and 65539 becomes 3. The source is read through an index iterator in the
 * output's storage order. The converted values are written back to back from the output's base
 * offset. The class adds only a shared static instance to its out-of-place base.
 */
using global::System.Runtime.CompilerServices;
using global::System.Security.Permissions;
using ILNumerics;
using ILNumerics.Core;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.Functions;
using ILNumerics.Core.Functions.BuiltInKernels;
using ILNumerics.Core.Functions.Builtin.InnerLoops;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Exceptions;
using ILNumerics.Logging;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToUInt16 {
	#region ulong 
	
	[System.Security.SecuritySafeCriticalAttribute()] internal sealed class UInt64 : 
        UnaryBaseOutOfPlace<ulong, 
            Array<ulong>, ILNumerics.InArray<ulong>, ILNumerics.OutArray<ulong>,
            ILNumerics.RetArray<ulong>, Storage<ulong>, ushort,
            Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>,
            ILNumerics.RetArray<ushort>, Storage<ushort>> 
	{
        [System.Security.SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<ulong> A, Storage<ushort> Out) {
            int x = 0;
            unsafe {
                // The offset in elements is scaled by 2 bytes (sizeof(short), the same width as
                // ushort), so offset 2 gives 4 bytes.
                ushort* pA_ = (ushort*)((byte*)Out.Handles[0].Pointer + (Out.S.BaseOffset * sizeof(short)));
                ulong* pI_ = (ulong*)A.Handles[0].Pointer;
                // Iterator indices address A's buffer directly, in Out's storage order.
                using (var it = A.S.Iterator(Out.S.StorageOrder).GetEnumerator()) {
                    while (it.MoveNext()) {
                        *(pA_ + x) = (ushort)(*(pI_ + it.Current));
                        // The write slot advances in lockstep with the iteration.
                        x++;
                    }
                }
            }
        }

		#region Fields

        /// <summary>
        /// The only field is one static instance, created when the type is initialized.
        /// </summary>
        internal static UInt64 Instance = new UInt64();
	
		#endregion

	}
	#endregion

}
