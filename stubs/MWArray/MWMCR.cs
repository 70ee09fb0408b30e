// Stand-in for the MATLAB Runtime engine (MWMCR) of the MWArray library, which is not available
// here and could not run the compiled script anyway. EvaluateFunction writes to standard error
// which function was called with which arguments, and returns no outputs.
using System;
using System.IO;
using System.Linq;
using MathWorks.MATLAB.NET.Arrays;

namespace MathWorks.MATLAB.NET.Utility
{
    public class MWMCR : IDisposable
    {
        // The stand-in needs no runtime start-up, so it is always ready.
        public static bool MCRAppInitialized => true;

        private readonly string componentPath;

        public MWMCR(string componentId, string componentPath, Stream embeddedCtfStream, bool isLibrary)
        {
            this.componentPath = componentPath;
        }

        public MWArray[] EvaluateFunction(int numArgsOut, string functionName, params MWArray[] argsIn)
        {
            Console.Error.WriteLine(
                $"MWMCR stand-in: no MATLAB Runtime, not run: {functionName}({string.Join(", ", argsIn.Select(a => a?.ToString() ?? "[]"))})"
                + $" from {componentPath}, {numArgsOut} output(s) requested, none returned");
            // No outputs: one empty slot per requested output.
            return new MWArray[numArgsOut];
        }

        // No figures are ever opened by the stand-in, so there is nothing to wait for.
        public void WaitForFiguresToDie()
        {
        }

        public void Dispose()
        {
        }
    }
}
