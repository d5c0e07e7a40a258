using System;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Composes code fragments of type T into operations (see <see cref="Composer{T}"/>).
    /// </summary>
    public interface IComposer<T>
    {
        T Compose(string value, T comp1, T comp2);

        SegmentKernelKind Kind { get; }
    }

    public static class ComposerExtensions
    {
        /// <summary>Composes a unary operation: <paramref name="value"/> with <paramref name="comp1"/> only.</summary>
        public static T Compose<T>(this IComposer<T> composer, string value, T comp1)
        {
            return composer.Compose(value, comp1, default(T));
        }

        /// <summary>
        /// The first node of type T below <paramref name="root"/> (depth first, children in order) for which
        /// <paramref name="predicate"/> holds; <paramref name="includeSelf"/> tests <paramref name="root"/> too,
        /// <paramref name="skip_1st"/> passes over the first match and returns the next one.
        /// </summary>
        public static T Find<T>(this BaseNode root, Func<T, bool> predicate, bool includeSelf = true, bool skip_1st = false) where T : BaseNode
        {
            bool skip = skip_1st;
            return root.Find<T>(n =>
            {
                if ((!includeSelf && n == root) || (predicate != null && !predicate(n)))
                    return false;
                if (skip)
                {
                    skip = false;
                    return false;
                }
                return true;
            }, true);
        }
    }
}
