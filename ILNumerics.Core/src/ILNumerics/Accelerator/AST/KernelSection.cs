using System;
using System.Collections.Generic;
using ILNumerics.Core;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Represents a section of a kernel. 
    /// </summary>
    /// <remarks>
    /// Sections are defined by a start and end expression which are allowed to be null
    /// </remarks>
    public class KernelSection : System.Collections.Generic.IEnumerable<CodeExpression> 
    {
        /// <summary>
        /// The first expression of the section
        /// </summary>
        public CodeExpression Start { get; set; }

        /// <summary>
        /// The last expression of the section
        /// </summary>
        public CodeExpression End { get; set; }

        /// <summary>
        /// The kernel of the section
        /// </summary>
        internal DynamicKernel Kernel { get; set; }

        /// <summary>
        /// Constructs a new section instance given a kernel
        /// </summary>
        /// <param name="kernel">The kernel</param>
        public KernelSection(DynamicKernel kernel)
        {
            Kernel = kernel;
            // The section begins at whatever expression the kernel held last when it was
            // constructed. End must be assigned before the section is enumerated.
            Start = kernel.GetLastExpression();
        }

        /// <summary>
        /// Returns an enumerator of all expressions in the section
        /// </summary>
        /// <returns>An enumerator</returns>
        /// <exception cref="ArgumentNullException">Thrown if <see cref="Kernel"/> is null</exception>
        public IEnumerator<CodeExpression> GetEnumerator()
        {
            if (Kernel == null)
                throw new ArgumentNullException("Kernel");
            if (End == null)
                throw new ArgumentNullException("End");
            if (Start == null)
                throw new ArgumentNullException("Start");

            if (End == Start)
            {
                yield return Start;
                yield break;
            }

            var kernExp = Kernel.GetExpressions();

            // Positions are looked up by reference or equality within the kernel's current
            // expression list.
            int start = kernExp.IndexOf(Start);
            int end = kernExp.IndexOf(End);
            if (start < 0)
                throw new IndexOutOfRangeException("Invalid kernel section.");

            // An End that is no longer present in the list extends the section to the last
            // expression.
            if (end < 0)
                end = kernExp.Count - 1;

            for (int i = start; i <= end; i++)
            {
                yield return kernExp[i];
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
