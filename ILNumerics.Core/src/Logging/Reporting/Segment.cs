using System.Collections.Generic;

namespace ILNumerics.Core.Logging.Reporting
{
    [System.Diagnostics.DebuggerDisplay("Segment {ID}: {Name}, {Kernels.Count} Kernels, {Runs.Count} Run")]
    public class Segment : Lifespan<int>
    {

        public override ItemKinds Kind
        {
            get
            {
                return ItemKinds.Segment;
            }
        }

        public string Name { get; set; } 

        /// <summary>
        /// List of Kernels that are part of this segment.
        /// </summary>
        public IDictionary<long, Kernel> Kernels { get; }

        /// <summary>
        /// List of awaiter runs ("computations").
        /// </summary>
        public ICollection<AwaiterRun> Runs { get; set; } = new List<AwaiterRun>();


        /// <summary>
        /// Each segment starts with its LegacyKernel already registered, so Kernels is never empty.
        /// </summary>
        public Segment(int id) : base(id) { 
            Kernels = new Dictionary<long, Kernel>() {
                { Kernel.LegacyKernelID, new LegacyKernel(this) }
            };
        }
    }
}
