using System;
using System.Threading;

namespace ILNumerics.Core.Global {

    /// <summary>
    /// An object that can be kept in an <see cref="InMemoryCache{T}"/>: the cache chains its free
    /// instances through <see cref="Previous"/>.
    /// </summary>
    public interface ICacheable<T> where T : class {
        ref T Previous { get; }
    }

    /// <summary>
    /// Process wide pool of free instances of T, kept as a singly linked list.
    /// </summary>
    public static class InMemoryCache<T> where T : class, ICacheable<T>, new() {

        static T s_head;
        static readonly object s_lock = new object();

        /// <summary>A free instance from the pool, or a new one if the pool is empty.</summary>
        public static T Retrieve() {
            lock (s_lock) {
                var item = s_head;
                if (item == null) {
                    return new T();
                }
                s_head = item.Previous;
                item.Previous = null;
                return item;
            }
        }

        /// <summary>Puts <paramref name="item"/> back into the pool.</summary>
        public static void Store(T item) {
            lock (s_lock) {
                item.Previous = s_head;
                s_head = item;
            }
        }
    }

    /// <summary>
    /// Receives the text lines of the profiler.
    /// </summary>
    public interface ILogger {
        void Info(string message);
    }

    /// <summary>
    /// A logger that drops every line.
    /// </summary>
    public class NullLogger : ILogger {
        public void Info(string message) { }
    }

    /// <summary>
    /// Helpers called by segments and their generated code.
    /// </summary>
    public static partial class Helper {

        /// <summary>
        /// Prepares the strides of a size descriptor (see <see cref="Size.GetBSD"/>) for broadcasting: the
        /// stride of every dimension of length 1 becomes 0, so a kernel walking that dimension keeps reading
        /// the same element. <paramref name="wDim0"/> is the working dimension: its stride is kept, since the
        /// kernel steps along it itself.
        /// </summary>
        public static unsafe void BC_configureFinalize(long* bsd, int wDim0) {
            long ndims = bsd[0];
            for (int d = 0; d < ndims; d++) {
                if (d != wDim0 && bsd[3 + d] == 1) {
                    bsd[3 + ndims + d] = 0;
                }
            }
        }
    }
}
