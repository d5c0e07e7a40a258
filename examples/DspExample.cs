using System;
using DSPMatlab;
using MathWorks.MATLAB.NET.Arrays;
using MathWorks.MATLAB.NET.Utility;

namespace Examples
{
    // DSPMatlab: filters a signal with each of the five DSP functions. The MATLAB Runtime is a
    // stand-in here (stubs/MathWorks): it shows each call that reaches it and runs no M-code.
    static class DspExample
    {
        public static void Run()
        {
            var x = new MWArray(new[] { 0.0, 1.0, 0.5, -0.5, -1.0, 0.0 });
            using (var dsp = new DSPClass())
            {
                dsp.Butter(x, new MWArray(0.2), new MWArray(0.3), new MWArray(1.0), new MWArray(40.0), new MWArray("low"));
                dsp.Cheb2(2, x, new MWArray(0.2), new MWArray(0.3), new MWArray(0.25), new MWArray(1.0), new MWArray(40.0), new MWArray("low"));
                dsp.Ellip(x, new MWArray(0.2), new MWArray(0.3), new MWArray(0.25), new MWArray(1.0), new MWArray(40.0), new MWArray("low"));
                dsp.Kaiser(x, new MWArray(new[] { 100.0, 200.0 }), new MWArray(new[] { 1.0, 0.0 }), new MWArray(new[] { 0.05, 0.01 }), new MWArray(1000.0));
                MWArray[] spectrum = null;
                dsp.Spectrum(1, ref spectrum, new[] { x, new MWArray(256.0), new MWArray(1000.0), new MWArray("dB") });
                dsp.WaitForFiguresToDie();
            }
            foreach (var call in MWMCR.Calls)
                Console.WriteLine($"{call.Function}(nargout={call.NumArgsOut}): {string.Join(", ", (object[])call.Args)}");
        }
    }
}
