/*
 * Serializes dynamic kernels into a binary package that begins with its own total byte size, and
 * optionally Base64 encodes it so it can be placed in source text. Pack2Bytes builds the package,
 * the single-kernel Pack encodes it as Base64, and the dictionary Pack wraps each encoded kernel
 * with its key into a brace-style entry.
 */
using ILNumerics.Accelerator.AST;
using ILNumerics.Core.Segments;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using Diagnostics = System.Diagnostics;

namespace ILNumerics.Accelerator.Segments
{
    /// <summary>
    /// Packs dynamic kernels into a binary or Base64 encoded representation.
    /// </summary>
    public class KernelPacker
    {
        
        /// <summary>
        /// Each entry becomes text such as { 3, "AAAA..." } and entries are joined by commas
        /// without outer braces, so an empty dictionary yields an empty string.
        /// </summary>
        public static string Pack(IDictionary<int, DynamicKernel> kernels)
        {
            List<string> lines = new List<string>();
            foreach(var kv in kernels)
            {
                lines.Add(string.Format("{{ {0}, \"{1}\" }}", kv.Key, Pack(kv.Value)));
            }
            return string.Join(",", lines) ?? "";

        }

        /// <summary>
        /// Fields are written in a fixed order that a reader must follow: size, placeholder, four
        /// version parts, flags (newer versions only), name, dimensions, parameters, expressions.
        /// </summary>
        public static byte[] Pack2Bytes(DynamicKernel kernel)
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    bw.Write((Int64)0); // size - dummy: will be overwritten at package header section below
                    bw.Write((Int64)(-1)); // numArr - placeholder
                    // pack assembly version information:
                    var _ver = Diagnostics.FileVersionInfo.GetVersionInfo(typeof(Array<double>).Assembly.Location);
                    bw.Write(_ver.FileMajorPart);
                    bw.Write(_ver.FileMinorPart);
                    bw.Write(_ver.FileBuildPart);
                    bw.Write(_ver.FilePrivatePart);

                    // DynamicKernel.Unpack reads the flags only from packages of this version on.
                    if (new Version(_ver.FileMajorPart, _ver.FileMinorPart, _ver.FileBuildPart, _ver.FilePrivatePart) >= Version.Parse("6.0.149.3832"))
                        bw.Write((ulong)kernel.Flags);
                    // The name is stored as its UTF-16 byte count followed by those bytes, so "ab"
                    // writes 4 and then four bytes.
                    var nameBytes = Encoding.Unicode.GetBytes(kernel.Name);
                    bw.Write(nameBytes.Length);
                    bw.Write(nameBytes, 0, nameBytes.Length);
                                        
                    bw.Write(kernel.NumberOfWorkingDimensions);
                    // No count precedes these values; only the values themselves are written.
                    foreach(long d in kernel.DataDimensions)
                        bw.Write(d);

                    var nrParam = kernel.Parameters.Count;
                    bw.Write((uint)nrParam);
                    foreach (var p in kernel.Parameters)
                    {
                        p.ToBytes(bw, ref nrParam);
                    }

                    // kernels code - prefix: num expressions in snippet
                    var expressions = kernel.GetExpressions();
                    bw.Write((long)expressions.Count());
                    foreach(var e in expressions)
                    {
                        CodeExpression.Save(bw, e);
                    }

                    // Writing started at offset 0, so the position equals the full package length,
                    // header included.
                    int size = (int)ms.Position;
                    bw.Seek(0, SeekOrigin.Begin);
                    bw.Write((Int64)size);  // size   -   overwriting size package field.
                    bw.Flush();
                    // GetBuffer returns the stream's internal array, which is usually longer than
                    // the written data, so the extra capacity is cut off by copying exactly size
                    // bytes.
                    var fullBuf = ms.GetBuffer();
                    if (fullBuf.Length > size)
                    {
                        byte[] ret = new byte[size];
                        Array.Copy(ms.GetBuffer(), ret, size);
                        return ret;
                    }
                    return fullBuf;
                }
            }
        }

        public static string Pack(DynamicKernel kernel)
        {
            // Base64 turns the binary package into text that fits inside the quoted string the
            // dictionary overload produces.
            return Convert.ToBase64String(Pack2Bytes(kernel));
        }


    }
}
