using System.Collections.Generic;
using System.Linq;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Accelerator.Segmenter.AST;
using Xunit;

namespace ILNumerics.Tests.Segmenter
{
    // The request and reply cross the wire between the client (002) and the service as XML.
    public class SegmentWriterXmlTests
    {
        [Fact]
        public void InputSurvivesItsXmlRoundTrip()
        {
            // One input carries a tag and one does not, so both forms are read back.
            var ast = new RootNode(new AddNode<double>(new InputArray("A", typeof(double), "tagA"), new InputArray("B", typeof(double))));
            var input = new SegmentWriterInput
            {
                SessionID = "s1", VersionILNumerics = "7.0.1", VersionAPI = "1.2", ServiceUri = "http://127.0.0.1:1/",
                LicenseKey = "", MachineKey = "m", TFM = "net10.0", SegmentNamespace = "NS",
                CompilerSettings = new CompilerSettings("QUASAVEL", true, profilingEnabled: true, saturateIntegerOps: false),
                SegmentAST = ast,
            };
            var back = SegmentWriterInput.Deserialize(input.Serialize());

            // All plain string fields are compared in one tuple.
            Assert.Equal(("s1", "7.0.1", "1.2", "http://127.0.0.1:1/", "m", "net10.0", "NS"),
                (back.SessionID, back.VersionILNumerics, back.VersionAPI, back.ServiceUri, back.MachineKey, back.TFM, back.SegmentNamespace));
            Assert.Equal(input.CompilerSettings, back.CompilerSettings);
            Assert.IsType<RootNode>(back.SegmentAST);
            // Single also checks that no child was added or lost.
            var add = Assert.IsType<AddNode<double>>(Assert.Single(back.SegmentAST.Children));
            Assert.Equal(new[] { "A", "B" }, add.Children.ConvertAll(c => c.Name));
            Assert.Equal("tagA", add.Children[0].Tag);
            // The untagged input keeps its element type.
            Assert.Equal(typeof(double), add.Children[1].Type);
        }

        [Fact]
        public void ScalarConstantKeepsTheTypeOfItsValue()
        {
            var input = new SegmentWriterInput
            {
                SessionID = "s1", VersionILNumerics = "7.0.1", VersionAPI = "1.2",
                SegmentAST = new RootNode(new MultiplyNode<double>(new InputArray("A", typeof(double)), new ScalarConstant(typeof(double), typeof(double), 2.5))),
            };
            var back = SegmentWriterInput.Deserialize(input.Serialize());

            var constant = Assert.IsType<ScalarConstant>(back.SegmentAST.Children.Single().Children[1]);
            // 2.5 has a fraction, so a value read back as an integer would not pass.
            Assert.Equal(2.5, constant.Value);
        }

        [Fact]
        public void ResultSurvivesItsXmlRoundTrip()
        {
            // The empty SubsegmentDefinitions and ServiceUri are not compared below.
            var result = new SegmentWriterResult
            {
                ServiceUri = "u", VersionAPI = "1.0", SegmentRunFunctionFullyQualifiedName = "NS.Seg.Run",
                InvocationSyntaxArgumentListTags = new List<string> { "1", "2" },
                InvocationArgumentConversions = new List<string> { "", "(double)" },
                ClassDefinition = "class Seg { }", SubsegmentDefinitions = "", SegmentId = "42",
                DynamicKernels = new Dictionary<ulong, string> { [7UL] = "__kernel void k() { }" },
                Errors = new List<string> { "E1" },
            };
            var back = SegmentWriterResult.Deserialize(result.Serialize());

            Assert.Equal(result.SegmentRunFunctionFullyQualifiedName, back.SegmentRunFunctionFullyQualifiedName);
            Assert.Equal(result.InvocationSyntaxArgumentListTags, back.InvocationSyntaxArgumentListTags);
            Assert.Equal(result.InvocationArgumentConversions, back.InvocationArgumentConversions);
            Assert.Equal((result.ClassDefinition, result.SegmentId), (back.ClassDefinition, back.SegmentId));
            // The ulong keys and the kernel text must both survive.
            Assert.Equal(result.DynamicKernels, back.DynamicKernels);
            Assert.Equal(result.Errors, back.Errors);
        }
    }
}
