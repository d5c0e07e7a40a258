/*
 * Counted objects: Retain returns a long, Release returns nothing.
 */
namespace ILNumerics.Core.Segments {
    public interface IReferenceCounted   {

        long Retain();

        void Release();

    }
}
