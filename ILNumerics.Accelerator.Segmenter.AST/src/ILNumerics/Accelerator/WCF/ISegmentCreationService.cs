/*
 * WCF service contract with one operation that turns a SegmentWriterInput into a
 * SegmentWriterResult.
 */
using System.ServiceModel;

namespace ILNumerics.Accelerator.WCF {
    [ServiceContract]
    public interface ISegmentCreationService {
        [OperationContract]
        Segmenter.SegmentWriterResult GenerateSegmentCSharp(Segmenter.SegmentWriterInput input);
    }

}
