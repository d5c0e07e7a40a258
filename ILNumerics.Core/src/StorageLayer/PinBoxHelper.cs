/*
 * Holds one value of type T in a mutable field of a class instance.
 */
using ILNumerics.Misc;

namespace ILNumerics.Core.StorageLayer {
    internal class PinBoxHelper<T> {
        internal T Value;
    }
}
