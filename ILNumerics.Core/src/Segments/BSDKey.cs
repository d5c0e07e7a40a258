/*
 * Wraps a long array as a hash key whose hash and equality use only the leading entries. These are
 * three header values plus two per dimension, with the dimension count read from element 0.
 */
using ILNumerics.Storage.Generic;
using System;
using System.Collections.Concurrent;
using System.Security;

namespace ILNumerics.Core.Segments {
    /// <summary>
    /// Global class holding a bsd
    /// </summary>
    [SecuritySafeCritical]
    public class BSDKey {

        private long[] BSD;

        public override int GetHashCode() {
            // http://stackoverflow.com/questions/263400/what-is-the-best-algorithm-for-an-overriden-system-object-gethashcode
            long hash = 19; // any random initial value
            // With BSD[0] = 2 the hash covers indices 0 through 6. Later entries do not affect it,
            // which matches the range Equals compares.
            int lim = (int)(BSD[0] * 2 + 3);
            for (int i = 0; i < lim; i++){
                hash = hash * 17 + BSD[i];
            }
            return (int)hash;
        }

        public override bool Equals(object obj) {
            BSDKey key = obj as BSDKey;
            if (key == null) {
                // A null or non-BSDKey argument falls back to reference equality.
                return base.Equals(obj);
            }
            long[] tBSD = this.BSD;
            long[] kBSD = key.BSD;
            if (tBSD[0] != kBSD[0]) return false;
            if (tBSD[1] != kBSD[1]) return false;
            if (tBSD[2] != kBSD[2]) return false;
            var nr = tBSD[0] * 2; // number of dimensions
            for (int i = 0; i < nr; i++) {
                if (tBSD[3 + i] != kBSD[3 + i]) return false;
            }
            return true;
        }

    }
}
