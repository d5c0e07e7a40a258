using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics
{
    // Conversions between the arrays of a family. A conversion shares the storage; the first write through
    // either array copies it (copy on write). Scalars convert to 1 x 1 arrays.

    public partial class Array<T>
    {
        /// <summary>
        /// A scalar gets a new storage of its own, which yields a 1 x 1 array.
        /// </summary>
        public static implicit operator Array<T>(T value) => Create<Array<T>>(Storage<T>.Create(value));
        /// <summary>
        /// Null converts to null rather than throwing.
        /// </summary>
        public static implicit operator Array<T>(RetArray<T> A) => A is null ? null : Create<Array<T>>(A.Share());
        /// <summary>
        /// Explicit, unlike the other conversions to Array&lt;T&gt;.
        /// </summary>
        public static explicit operator Array<T>(OutArray<T> A) => A is null ? null : Create<Array<T>>(A.Share());
        public static implicit operator Array<T>(InArray<T> A) => A is null ? null : Create<Array<T>>(A.Share());
    }

    public partial class RetArray<T>
    {
        public static implicit operator RetArray<T>(T value) => Create<RetArray<T>>(Storage<T>.Create(value));
        public static implicit operator RetArray<T>(Array<T> A) => A is null ? null : Create<RetArray<T>>(A.Share());
        public static explicit operator RetArray<T>(OutArray<T> A) => A is null ? null : Create<RetArray<T>>(A.Share());
        public static implicit operator RetArray<T>(InArray<T> A) => A is null ? null : Create<RetArray<T>>(A.Share());

        /// <summary>The only element of a scalar array.</summary>
        public static implicit operator T(RetArray<T> A) => A.GetSeq(0);
    }

    public partial class InArray<T>
    {
        public static implicit operator InArray<T>(T value) => Create<InArray<T>>(Storage<T>.Create(value));
        public static implicit operator InArray<T>(Array<T> A) => A is null ? null : Create<InArray<T>>(A.Share());
        public static implicit operator InArray<T>(RetArray<T> A) => A is null ? null : Create<InArray<T>>(A.Share());
        public static implicit operator InArray<T>(OutArray<T> A) => A is null ? null : Create<InArray<T>>(A.Share());
    }

    public partial class OutArray<T>
    {
        /// <summary>The array that this output parameter writes to.</summary>
        Array<T> m_target;

        /// <summary>
        /// Only this conversion sets m_target. An OutArray made any other way writes to no caller's
        /// array.
        /// </summary>
        public static implicit operator OutArray<T>(Array<T> A)
        {
            if (A is null) return null;
            var o = Create<OutArray<T>>(A.Share());
            // Remembering the source lets a result assigned to the output parameter reach the
            // caller's array.
            o.m_target = A;
            return o;
        }

        internal override void AssignFrom(Storage<T> storage)
        {
            base.AssignFrom(storage);
            // The caller's array takes the new storage itself, not a copy. Without this step it
            // would keep its old values.
            if (m_target is not null) m_target.m_storage = storage;
        }
    }

    public partial class Logical
    {
        public static implicit operator Logical(bool value) => Create<Logical>(LogicalStorage.Create(value));
        public static implicit operator Logical(RetLogical A) => A is null ? null : Create<Logical>(A.Share());
    }

    public partial class RetLogical
    {
        public static implicit operator RetLogical(bool value) => Create<RetLogical>(LogicalStorage.Create(value));
        public static implicit operator RetLogical(Logical A) => A is null ? null : Create<RetLogical>(A.Share());

        /// <summary>True if all elements are true (and there is at least one).</summary>
        public static implicit operator bool(RetLogical A)
        {
            // An empty array converts to false, although it has no false element.
            if (A.IsEmpty) return false;
            foreach (var b in A) if (!b) return false;
            return true;
        }
    }

    public partial class InLogical
    {
        public static implicit operator InLogical(bool value) => Create<InLogical>(LogicalStorage.Create(value));
        public static implicit operator InLogical(Logical A) => A is null ? null : Create<InLogical>(A.Share());
        public static implicit operator InLogical(RetLogical A) => A is null ? null : Create<InLogical>(A.Share());
    }

    public partial class OutLogical
    {
        Logical m_target;

        /// <summary>
        /// Same as OutArray&lt;T&gt;: remembers the logical that a result assigned to the parameter
        /// must reach.
        /// </summary>
        public static implicit operator OutLogical(Logical A)
        {
            if (A is null) return null;
            var o = Create<OutLogical>(A.Share());
            o.m_target = A;
            return o;
        }

        internal override void AssignFrom(LogicalStorage storage)
        {
            base.AssignFrom(storage);
            // Hands the new storage to the caller's logical.
            if (m_target is not null) m_target.m_storage = storage;
        }
    }
}
