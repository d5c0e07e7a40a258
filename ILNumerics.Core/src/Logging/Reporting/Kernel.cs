using ILNumerics.Core.Logging.Events;
using System;

namespace ILNumerics.Core.Logging.Reporting
{
    /// <summary>
    /// Kernels represent parallel compute kernels ("shaders").
    /// 
    /// This class is used to report events associated with a kernel: kernel compilation start and end.
    /// </summary>
    public class Kernel : Lifespan<long>
    {
        /// <summary>
        /// Every Segment reserves this key in its Kernels map for its LegacyKernel.
        /// </summary>
        public const int LegacyKernelID = -1;
        
        public string Identifier { get; set; }

        public Segment Segment { get; private set; }

        public override ItemKinds Kind
        {
            get
            {
                return ItemKinds.Kernel;
            }
        }

        public DateTime? CompileStart { get; set;  }

        public DateTime? CompileEnd { get; set; }

        /// <summary>
        /// The segment is fixed at construction, and Segment has no public setter.
        /// </summary>
        public Kernel(long id, Segment segment) : base(id) {

            this.Segment = segment;
        }
    }
}
