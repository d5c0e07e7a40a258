using System.Reflection;

namespace ILNumerics.Core.Global {

    public static partial class Helper {

        /// <summary>
        /// The identifier of one code file of <paramref name="assembly"/>, which the segmenter's
        /// rewritten code combines with the number of each segment invocation in that file
        /// (ident | n): a hash of the assembly's name in the upper 32 bits and the file's number in
        /// the next 16; the lower 16 bits are left for the invocation number.
        /// </summary>
        public static ulong GetAssemblyIdent(Assembly assembly, int fileId) {
            // FNV-1a: the same for the same name in every process, unlike string.GetHashCode.
            uint hash = 2166136261;
            foreach (char c in assembly.GetName().Name)
                hash = (hash ^ c) * 16777619;
            return ((ulong)hash << 32) | ((ulong)(ushort)fileId << 16);
        }
    }
}
