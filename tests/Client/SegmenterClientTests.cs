using System;
using ILNumerics.Accelerator.Client;
using ILNumerics.Accelerator.Segmenter;
using SegmentService;
using Xunit;
using S = ILNumerics.Accelerator.Segmenter.AST;

namespace ILNumerics.Tests.Client
{
    // The client (002) sends segments to the service stand-in (stubs/SegmentService) on 127.0.0.1.
    public class SegmenterClientTests
    {
        static SegmentWriterInput Input(S.BaseNode tree) => new SegmentWriterInput { SegmentAST = tree, CompilerSettings = new CompilerSettings(), TFM = "net10.0" };

        // C = A + 2 * sin(B)
        static S.BaseNode AddSinTree() =>
            new S.RootNode(new S.ReturnArray(typeof(double),
                new S.AddNode<double>(new S.InputArray("A", typeof(double), 0),
                    new S.MultiplyNode<double>(new S.ScalarConstant(typeof(double), typeof(double), 2),
                        new S.SinNode<double>(new S.InputArray("B", typeof(double), 1))))));

        [Fact]
        public void SegmentComesBackFromTheService_ErrorsAsReported()
        {
            using var host = new SegmentServiceHost();
            var client = new SegmenterClient(host.Uri);

            var result = client.GenerateSegmentCSharp(Input(AddSinTree()));
            Assert.Empty(result.Errors);
            Assert.Equal(host.Uri.ToString(), result.ServiceUri);
            Assert.Contains("class Segment", result.ClassDefinition);
            Assert.NotEmpty(result.DynamicKernels);

            // tan has no node that the code generator writes: the service answers with the error.
            var rejected = client.GenerateSegmentCSharp(Input(new S.RootNode(new S.ReturnArray(typeof(double),
                new S.TanNode<double>(new S.InputArray("A", typeof(double), 0))))));
            Assert.Contains(rejected.Errors, e => e.Contains("TanNode"));
        }

        [Fact]
        public void LocalServiceWithoutLicenceRefuses()
        {
            // A file URI asks for the local service assembly, which is used only with a development licence.
            var local = new Uri(typeof(ILNumerics.Accelerator.Service.SegmentWriterService).Assembly.Location);
            var e = Assert.Throws<InvalidOperationException>(() => new SegmenterClient(local).GenerateSegmentCSharp(Input(AddSinTree())));
            Assert.Equal("Unable to find acceleration service.", e.Message);
        }
    }
}
