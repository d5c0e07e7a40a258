/*
 * Plain data holder for one processed file: input and output paths, its segments, a modified flag,
 * rewritten text, generated segment definitions and errors.
 */
using System.Collections.Generic;

namespace ILNumerics.Accelerator.Segmenter
{
    public class OutputDescription
    {
        public string InputFilePath { get; set; }
        public string OutputFilePath { get; set; }
        public IEnumerable<SegmentDescription> Segments { get; set; }
        public bool IsModified { get; set; }
        public string Optimized { get; set; }
        public string SegmentsDefinitions { get; set; }
        public string Errors { get; set; }
    }
}
