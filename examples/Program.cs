using System;

namespace Examples
{
    // One short example per part, started with the part's name: dotnet run --project examples -- <part>
    public static class Program
    {
        /// <summary>
        /// Only the first argument picks the part; the client example alone reads a second one.
        /// </summary>
        public static int Main(string[] args)
        {
            string part = args.Length > 0 ? args[0] : "";
            switch (part)
            {
                case "dsp":
                    DspExample.Run();
                    return 0;
                case "client":
                    // A missing second argument reaches the client example as null.
                    ClientExample.Run(args.Length > 1 ? args[1] : null);
                    return 0;
                case "core":
                    CoreExample.Run();
                    return 0;
                case "licensing":
                    LicensingExample.Run();
                    return 0;
                case "optimization":
                    OptimizationExample.Run();
                    return 0;
                case "numpy":
                    NumpyExample.Run();
                    return 0;
                default:
                    Console.WriteLine("usage: dotnet run --project examples -- <part>");
                    // With no argument the usage is printed and the exit code is 0. An unknown
                    // part prints it too, with exit code 1.
                    return part == "" ? 0 : 1;
            }
        }
    }
}
