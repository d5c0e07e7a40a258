using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;

namespace ILNumerics.Core.Segments
{

    /// <typeparam name="T">The type of the tag which this iterator extracts from
    /// the data supplied</typeparam>
    public class CILInstructionsIter<T> : IEnumerator<OpCodeInfo<T>>
    {
        public CILInstructionsIter(IndexedByte[] instructions, Func<IndexedByte, T> tagExtractor = null)
        {
            // Default tag is the byte's Index, boxed and cast; this throws InvalidCastException
            // unless T is the exact type of Index.
            m_tagExtract = tagExtractor ?? (ib => (T)((object)ib.Index));
            if (Equals(instructions, null))
            {
                // A null stream is treated as empty: MoveNext returns false at once.
                m_cil = new IndexedByte[0];
            }
            else
            {
                m_cil = new IndexedByte[instructions.Length];
                // Copied so later changes to the caller's array do not affect the iteration.
                Array.Copy(instructions, m_cil, m_cil.Length);
            }
            Reset();
        }

        #region fields

        IndexedByte[] m_cil;
        int m_curPos;

        /// <summary>
        /// extractor for tag information
        /// </summary>
        Func<IndexedByte, T> m_tagExtract;

        /// <summary>
        /// map of all available opcodes
        /// </summary>
        static Dictionary<short, OpCode> s_opcodes = typeof(OpCodes).GetFields()
            .Select(fi => (OpCode)fi.GetValue(null)).ToDictionary(op => op.Value);

        #endregion

        public OpCodeInfo<T> Current { get; private set; }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public void Dispose()
        {
            /* empty, nothing special to do yet. */
        }

        public IEnumerator<OpCodeInfo<T>> GetEnumerator()
        {
            return (this);
        }

        public bool MoveNext()
        {
            if (m_curPos >= m_cil.Length)
            {
                // end of stream
                return (false);
            }

            int curIdx = m_curPos;
            int operandLen = 0;
            ulong operand = 0;
            IndexedByte opCodeByte = m_cil[curIdx];
            short code = (short)opCodeByte.IL;

            // A 0xFE prefix combines with the next byte into one two-byte opcode; at stream end
            // the lone byte is looked up as is.
            bool twoByte = code == 0xfe && curIdx + 1 < m_cil.Length;
            // Casting to short gives two-byte codes negative values, matching OpCode.Value.
            if (twoByte) code = (short)((code << 8 | m_cil[++curIdx].IL));

            OpCode opC;
            if (!s_opcodes.TryGetValue(code, out opC))
            {
                // Unknown code stops the iteration; the position is not advanced, so later calls
                // return false again.
                return (false); // no opcode found: invalid il stream
            }

            // Location is the offset of the opcode's first byte, including a 0xFE prefix.
            OpCodeInfo<T> info = new OpCodeInfo<T> { OpCode = opC, Location = m_curPos, Operand = null, OperandLength = 0, Tag = m_tagExtract(opCodeByte) };
            // determine operand data (if exists)
            switch (opC.OperandType)
            {
                case OperandType.InlineNone:
                    // no operand
                    operandLen = 0;
                    break;
                case OperandType.ShortInlineBrTarget: // break through
                case OperandType.ShortInlineI: // break through
                case OperandType.ShortInlineVar: // break through
                // Every operand type without its own case, including unlisted ones, is read as one
                // byte.
                default:
                    if (curIdx >= m_cil.Length - 1)
                    {
                        // not enough data (invalid stream)
                        return (false);
                    }
                    operandLen = 1;
                    operand = m_cil[++curIdx].IL;
                    break;
                case OperandType.InlineVar:
                    if (curIdx >= m_cil.Length - 2)
                    {
                        // not enough data (invalid stream)
                        return (false);
                    }
                    operandLen = 2;
                    // Operands are little-endian: the first byte is least significant.
                    operand = m_cil[++curIdx].IL | ((ulong)m_cil[++curIdx].IL << 8);
                    break;
                case OperandType.InlineBrTarget: // break through
                case OperandType.InlineField: // break through
                case OperandType.InlineI: // break through
                case OperandType.InlineMethod: // break through
                case OperandType.InlineSig: // break through
                case OperandType.InlineString: // break through
                // Only the 4-byte count of a switch is kept as operand; the jump targets that follow are
                // skipped.
                case OperandType.InlineSwitch: // break through
                case OperandType.InlineTok: // break through
                case OperandType.InlineType: // break through
                case OperandType.ShortInlineR: // break through
                    // Needs four bytes after curIdx; a truncated stream ends the iteration.
                    if (curIdx >= m_cil.Length - 4)
                    {
                        // not enough data (invalid stream)
                        return (false);
                    }
                    operandLen = 4;
                    operand = m_cil[++curIdx].IL | ((ulong)m_cil[++curIdx].IL << 8) |
                              ((ulong)m_cil[++curIdx].IL << 16) | ((ulong)m_cil[++curIdx].IL << 24);
                    if (opC.OperandType == OperandType.InlineSwitch)
                    {
                        long targetsEnd = (long)curIdx + 4L * (long)operand;
                        if (targetsEnd >= m_cil.Length)
                        {
                            // not enough data (invalid stream)
                            return (false);
                        }
                        curIdx = (int)targetsEnd;
                    }
                    break;
                case OperandType.InlineI8: // break through
                case OperandType.InlineR:
                    if (curIdx >= m_cil.Length - 8)
                    {
                        // not enough data (invalid stream)
                        return (false);
                    }
                    operandLen = 8;
                    operand = m_cil[++curIdx].IL | ((ulong)m_cil[++curIdx].IL << 8) |
                              ((ulong)m_cil[++curIdx].IL << 16) | ((ulong)m_cil[++curIdx].IL << 24) |
                              ((ulong)m_cil[++curIdx].IL << 32) |
                              ((ulong)m_cil[++curIdx].IL << 40) | ((ulong)m_cil[++curIdx].IL << 48) |
                              ((ulong)m_cil[++curIdx].IL << 56);
                    break;
            }
            // Operand is a boxed ulong; a real operand is returned as its raw bits.
            info.Operand = operandLen == 0 ? null : (object)operand; // helper: no operand == null
            info.OperandLength = operandLen;
            Current = info;
            // Moves past the opcode and operand to the start of the next instruction.
            m_curPos = ++curIdx;
            return (true);
        }

        public void Reset()
        {
            Current = null;
            m_curPos = 0;
        }



    }



}
