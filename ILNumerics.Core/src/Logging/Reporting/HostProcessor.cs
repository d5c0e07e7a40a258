/*
 * Segment with ID -1, representing the host processor.
 */
namespace ILNumerics.Core.Logging.Reporting
{
    public class HostProcessor : Segment
    {
        public HostProcessor() : base(-1) {

        }
    }
}
