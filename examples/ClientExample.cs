using System;
using ILNumerics.Accelerator.Client;
using ILNumerics.Accelerator.Segmenter;
using S = ILNumerics.Accelerator.Segmenter.AST;

namespace Examples
{
    // Accelerator client: sends the segment C = A + 2 * sin(B) to the segment creation service and
    // prints the generated segment. The service is the stand-in of stubs/SegmentService: give its address,
    // or the example starts it on a free port of 127.0.0.1.
    static class ClientExample
    {
        public static void Run(string serviceUri)
        {
            using var host = serviceUri == null ? new SegmentService.SegmentServiceHost() : null;
            var client = new SegmenterClient(host?.Uri ?? new Uri(serviceUri));
            var tree = new S.RootNode(new S.ReturnArray(typeof(double),
                new S.AddNode<double>(new S.InputArray("A", typeof(double), 0),
                    new S.MultiplyNode<double>(new S.ScalarConstant(typeof(double), typeof(double), 2),
                        new S.SinNode<double>(new S.InputArray("B", typeof(double), 1))))));
            var result = client.GenerateSegmentCSharp(new SegmentWriterInput { SegmentAST = tree, CompilerSettings = new CompilerSettings(), TFM = "net10.0" });
            Console.WriteLine("service: " + result.ServiceUri);
            Console.WriteLine("run function: " + result.SegmentRunFunctionFullyQualifiedName);
            Console.WriteLine("kernels: " + result.DynamicKernels.Count + ", errors: " + result.Errors.Count);
            Console.WriteLine(result.ClassDefinition);
        }
    }
}
