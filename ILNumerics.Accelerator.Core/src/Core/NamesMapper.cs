/*
 * Holds a fixed table pairing identifiers with replacement names, next to a Map method.
 */
using System.Collections.Generic;

namespace ILNumerics.Accelerator.Core {

    internal class NamesMapper {
        /// <summary>
        /// Each pair maps an identifier, some dotted, to its replacement; a duplicate key would
        /// make the type initializer throw.
        /// </summary>
        internal static Dictionary<string, string> Names = new Dictionary<string, string>() {
            { "ExecutionContext", "MemoryCache" },
            { "ExecutionContext.Current", "MemoryCache.Initializer" },
            { "ExecutionContext.Node", "MemoryCache.Chunk" },
            { "IsScalar", "IsDirty" },
            { "IsBroadcasting", "IsND" },
            { "OutSize", "Chunk0" },
            { "WorkSize", "Chunk1" },
            { "NonSingletonDims", "Chunk2" },
            { "Nodes", "Chunks" },
            { "GRange", "OverheadDelay" },
            { "LRange", "GPUThreshold" },
            { "Index", "ParameterCount"}
                                                                                         };

        /// <summary>
        /// Returns the key as given without consulting Names, e.g. Map("IsScalar") returns
        /// "IsScalar".
        /// </summary>
        public static string Map(string key) {
            return key;
        }

    }
}
