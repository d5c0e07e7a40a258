using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace ILNumerics.Core.Functions.Builtin
{
    /// <summary>
    /// Finds the kernel of an operation for an element type, InnerLoops.&lt;Operation&gt;.&lt;ElementType&gt;.Instance,
    /// and hands out its entry point as a delegate, so that generic code can run the kernel for its element type.
    /// </summary>
    internal static class KernelLookup
    {
        static readonly ConcurrentDictionary<(string, Type, string, Type), Delegate> s_cache = new();

        /// <summary>The entry point <paramref name="method"/> (of the delegate's signature) of the kernel for
        /// <paramref name="operation"/> and <paramref name="elementType"/>; null if there is no such kernel.</summary>
        internal static D Find<D>(string operation, Type elementType, string method = "operate") where D : Delegate
        {
            return (D)s_cache.GetOrAdd((operation, elementType, method, typeof(D)), key =>
            {
                string name = key.Item2 == typeof(complex) ? "Complex" : key.Item2 == typeof(fcomplex) ? "FComplex" : key.Item2 == typeof(bool) ? "Bool" : key.Item2.Name;
                var kernel = typeof(KernelLookup).Assembly.GetType($"{typeof(KernelLookup).Namespace}.InnerLoops.{operation}.{name}", false, true);
                var instance = kernel?.GetField("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null);
                if (instance == null) return null;
                var parameters = typeof(D).GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
                var entry = kernel.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, parameters);
                return entry == null ? null : Delegate.CreateDelegate(typeof(D), instance, entry);
            });
        }

        /// <summary>As <see cref="Find{D}"/>, throwing where there is no kernel.</summary>
        internal static D Get<D>(string operation, Type elementType, string method = "operate") where D : Delegate
        {
            return Find<D>(operation, elementType, method)
                ?? throw new NotSupportedException($"{operation} is not defined for elements of type {elementType.Name}");
        }
    }
}
