using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using DSPMatlab;
using MathWorks.MATLAB.NET.Arrays;
using MathWorks.MATLAB.NET.Utility;
using Xunit;

namespace ILNumerics.Tests.DSP
{
    public class DSPClassTests
    {
        [Fact]
        public void EachFunctionReachesTheRuntimeWithItsArgumentsInOrder_InEveryCallForm()
        {
            string[] functions = { "Butter", "Cheb2", "Ellip", "Kaiser", "Spectrum" };
            using var dsp = new DSPClass();
            var methods = typeof(DSPClass).GetMethods().Where(m => functions.Contains(m.Name)).ToList();
            // Five functions in three call forms each make 15 distinct overloads.
            Assert.Equal(5 * 3, methods.Select(m => (m.Name, Form(m))).Distinct().Count());
            foreach (var m in methods)
            {
                var ps = m.GetParameters();
                MWArray[] inputs; object[] args; int nargout = 1;
                if (Form(m) == 2)
                {   // (int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
                    // argsOut goes in as null; the method fills the ref slot, whose length is
                    // checked below.
                    inputs = new[] { new MWArray(1.0), new MWArray(2.0) };
                    nargout = 3;
                    args = new object[] { nargout, null, inputs };
                }
                else
                {
                    int first = Form(m) == 1 ? 1 : 0;
                    if (first == 1) nargout = 2;
                    // One distinct MWArray per remaining parameter, so the recorded argument order
                    // can be compared.
                    inputs = ps.Skip(first).Select((p, i) => new MWArray(i)).ToArray();
                    args = (first == 1 ? new object[] { nargout } : new object[0]).Concat(inputs).ToArray();
                }
                object ret = m.Invoke(dsp, args);

                MWMCR.Call call;
                // Calls is shared, so it is locked while its last entry, this invocation's, is
                // read.
                lock (MWMCR.Calls) call = MWMCR.Calls.Last();
                Assert.Equal(m.Name, call.Function);
                Assert.Equal(inputs, call.Args);
                Assert.Equal(nargout, call.NumArgsOut);
                // Form 0 returns one MWArray, form 1 an array of nargout outputs.
                Assert.Equal(nargout, Form(m) == 2 ? ((MWArray[])args[1]).Length : ret is MWArray[] outs ? outs.Length : 1);
            }
        }

        // 0: single output; 1: int numArgsOut; 2: ref MWArray[] argsOut
        static int Form(MethodInfo m)
        {
            var ps = m.GetParameters();
            // An int first parameter with three parameters, the second by-ref, marks form 2; any
            // other int first parameter marks form 1.
            return ps.Length == 0 || ps[0].ParameterType != typeof(int) ? 0 : ps.Length == 3 && ps[1].ParameterType.IsByRef ? 2 : 1;
        }

        [Fact]
        public void NewDSPClassFails_WhenTheRuntimeWasNotInitialized()
        {
            // The static start runs once per load, so the class is loaded afresh in its own context.
            var context = new IsolatedContext(Path.GetDirectoryName(typeof(DSPClass).Assembly.Location));
            // The flag is changed only in the isolated copy of MWMCR, so the shared copy and other
            // tests keep theirs.
            var mcr = context.LoadFromAssemblyName(typeof(MWMCR).Assembly.GetName()).GetType(typeof(MWMCR).FullName);
            mcr.GetProperty(nameof(MWMCR.MCRAppInitialized)).SetValue(null, false);
            var dspType = context.LoadFromAssemblyName(typeof(DSPClass).Assembly.GetName()).GetType(typeof(DSPClass).FullName);

            // Activator wraps the constructor's exception in TargetInvocationException.
            var e = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(dspType));
            Assert.IsType<ApplicationException>(e.InnerException);
            Assert.Equal("MWArray assembly could not be initialized", e.InnerException.Message);
        }

        class IsolatedContext : AssemblyLoadContext
        {
            readonly string dir;
            /// <summary>
            /// isCollectible lets the context and its assembly copies unload after the test.
            /// </summary>
            public IsolatedContext(string dir) : base(isCollectible: true) { this.dir = dir; }
            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(dir, name.Name + ".dll");
                // Only these two assemblies load afresh; null defers every other name, xunit and
                // the core libraries included, to the default context.
                return name.Name is "DSPMatlab" or "MWArray" ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
