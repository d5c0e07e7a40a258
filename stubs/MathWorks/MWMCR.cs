// Stand-in for the MATLAB Runtime (MathWorks.MATLAB.NET.Utility.MWMCR), a host program that can't be had here.
// It runs no M-code: it records each call (function name, number of outputs asked for, arguments in order)
// and hands back as many empty arrays as the call asks for, so that the code that calls the runtime runs.
using System.Collections.Generic;
using System.IO;
using MathWorks.MATLAB.NET.Arrays;

namespace MathWorks.MATLAB.NET.Utility
{
    public class MWMCR
    {
        /// <summary>One call that reached the runtime.</summary>
        public record Call(string Function, int NumArgsOut, MWArray[] Args);

        /// <summary>Whether the runtime was initialized for this application.</summary>
        public static bool MCRAppInitialized { get; set; } = true;

        /// <summary>Every call that reached a runtime instance, in order.</summary>
        public static List<Call> Calls { get; } = new List<Call>();

        public MWMCR(string componentId, string componentPath, Stream embeddedCtf, bool isLibrary)
        {
            ComponentPath = componentPath;
        }

        public string ComponentPath { get; }

        public MWArray EvaluateFunction(string functionName, params MWArray[] argsIn)
        {
            return EvaluateFunction(1, functionName, argsIn)[0];
        }

        public MWArray[] EvaluateFunction(int numArgsOut, string functionName, params MWArray[] argsIn)
        {
            lock (Calls)
                Calls.Add(new Call(functionName, numArgsOut, argsIn));
            var argsOut = new MWArray[numArgsOut];
            for (int i = 0; i < numArgsOut; i++)
                argsOut[i] = new MWArray();
            return argsOut;
        }

        public void EvaluateFunction(string functionName, int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
        {
            argsOut = EvaluateFunction(numArgsOut, functionName, argsIn);
        }

        /// <summary>No figure window is ever opened here, so this returns at once.</summary>
        public void WaitForFiguresToDie()
        {
        }
    }
}
