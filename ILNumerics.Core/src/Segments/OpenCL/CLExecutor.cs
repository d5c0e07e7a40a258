/*
 * Declares an internal class holding no state or behaviour.
 */
namespace ILNumerics.Core.Segments.OpenCL {
    class CLExecutor {
        /// <summary>
        /// The constructor does no work.
        /// </summary>
        public CLExecutor() {
        }
    }
}
