/*
 * Reduces an array of ushort, short, byte, sbyte, fcomplex, complex or float elements to one
 * logical value that is true when no element is zero. Each class overrides Strided. Strided walks
 * the input by linear index through GetValue, stops at the first zero, and stores the outcome at
 * linear index 0 of the result storage through SetValue followed by Assign. Each class holds a
 * static Instance, created once, which all callers for that element type share.
 */
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Allall {

    class UInt16 : AccumulatingAllBase<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {

        /// <summary>
        /// Elements are visited in linear index order whatever the layout, because GetValue takes a
        /// linear index. An empty input skips the loop and yields true. For A = [3, 0, 7] the scan
        /// stops at index 1 with false.
        /// </summary>
        internal override void Strided(Storage<ushort> A, LogicalStorage Ret) {
            bool allTrue = true;
            long len = A.S.NumberOfElements;
            for (int i = 0; i < len; i++) {
                ushort value = A.GetValue(i);
                // Leaving at the first zero is enough because no later element can change the
                // result, so the remaining elements are never read.
                if (value == 0) {
                    allTrue = false;
                    break;
                }
            }
            // SetValue writes allTrue into Ret at linear index 0, and its result is assigned back
            // to Ret, so the answer sits in the first element of Ret.
            Ret.Assign(ExtensionMethods.SetValue<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>(Ret, allTrue, 0L, true), true, false, false);
        }

        /// <summary>
        /// The class declares no instance fields, so the shared instance carries no per-call state.
        /// </summary>
        internal static UInt16 Instance = new UInt16();
    }

    class Int16 : AccumulatingAllBase<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {

        internal override void Strided(Storage<short> A, LogicalStorage Ret) {
            bool allTrue = true;
            long len = A.S.NumberOfElements;
            for (int i = 0; i < len; i++) {
                short value = A.GetValue(i);
                if (value == 0) {
                    allTrue = false;
                    break;
                }
            }
            Ret.Assign(ExtensionMethods.SetValue<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>(Ret, allTrue, 0L, true), true, false, false);
        }

        internal static Int16 Instance = new Int16();
    }

    class Byte : AccumulatingAllBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {

        internal override void Strided(Storage<byte> A, LogicalStorage Ret) {
            bool allTrue = true;
            long len = A.S.NumberOfElements;
            for (int i = 0; i < len; i++) {
                byte value = A.GetValue(i);
                if (value == 0) {
                    allTrue = false;
                    break;
                }
            }
            Ret.Assign(ExtensionMethods.SetValue<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>(Ret, allTrue, 0L, true), true, false, false);
        }

        internal static Byte Instance = new Byte();
    }

    class Sbyte : AccumulatingAllBase<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {

        internal override void Strided(Storage<sbyte> A, LogicalStorage Ret) {
            bool allTrue = true;
            long len = A.S.NumberOfElements;
            for (int i = 0; i < len; i++) {
                sbyte value = A.GetValue(i);
                if (value == 0) {
                    allTrue = false;
                    break;
                }
            }
            Ret.Assign(ExtensionMethods.SetValue<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>(Ret, allTrue, 0L, true), true, false, false);
        }

        internal static Sbyte Instance = new Sbyte();
    }

    class FComplex : AccumulatingAllBase<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {

        internal override void Strided(Storage<fcomplex> A, LogicalStorage Ret) {
            bool allTrue = true;
            long len = A.S.NumberOfElements;
            for (int i = 0; i < len; i++) {
                fcomplex value = A.GetValue(i);
                // Only an element equal to default(fcomplex), whose fields are all zero, ends the
                // scan with false; the test goes through the == operator of fcomplex.
                if (value == default(fcomplex)) {
                    allTrue = false;
                    break;
                }
            }
            Ret.Assign(ExtensionMethods.SetValue<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>(Ret, allTrue, 0L, true), true, false, false);
        }

        internal static FComplex Instance = new FComplex();
    }

    class Complex : AccumulatingAllBase<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {

        internal override void Strided(Storage<complex> A, LogicalStorage Ret) {
            bool allTrue = true;
            long len = A.S.NumberOfElements;
            for (int i = 0; i < len; i++) {
                complex value = A.GetValue(i);
                // As for fcomplex, an element makes the result false only when it equals
                // default(complex) under the == operator of complex.
                if (value == default(complex)) {
                    allTrue = false;
                    break;
                }
            }
            Ret.Assign(ExtensionMethods.SetValue<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>(Ret, allTrue, 0L, true), true, false, false);
        }

        internal static Complex Instance = new Complex();
    }

    class Single : AccumulatingAllBase<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {

        internal override void Strided(Storage<float> A, LogicalStorage Ret) {
            bool allTrue = true;
            long len = A.S.NumberOfElements;
            for (int i = 0; i < len; i++) {
                float value = A.GetValue(i);
                // NaN compares unequal to 0f and so counts as true, while -0f equals 0f and makes
                // the result false.
                if (value == 0f) {
                    allTrue = false;
                    break;
                }
            }
            Ret.Assign(ExtensionMethods.SetValue<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>(Ret, allTrue, 0L, true), true, false, false);
        }

        internal static Single Instance = new Single();
    }
}
