/*
 * Runs the standalone program with different argument lists and checks its exit code, standard
 * output and standard error; whether "RxCal(" appears on standard error shows whether the script
 * was called.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    // Runs the Sas3EyeOpeningScriptStandalone console program as its own process; the MATLAB
    // Runtime is the MWArray stand-in, which reports the script call on standard error.
    public class Sas3StandaloneTests
    {
        private static (int ExitCode, string Out, string Err) Run(params string[] args)
        {
            using (var process = OutputProgram.Start("Sas3EyeOpeningScriptStandalone.exe", true, args))
            {
                // Standard error is read asynchronously while standard output is read to the end,
                // so neither pipe can fill and block the program.
                var err = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                // The program gets two minutes; a hang fails the test with this message.
                Assert.True(process.WaitForExit(120000), "program did not exit");
                return (process.ExitCode, output, err.Result);
            }
        }

        [Fact]
        public void SixArguments_CallsTheScriptWithTheGivenValues()
        {
            var result = Run("wave.csv", "2.5", "0.125", "xfer.s4p", "out.csv", "true");

            Assert.Equal(0, result.ExitCode);
            // File names arrive in braces, the ratio and value as numbers, and "true" as 1.
            Assert.Contains("RxCal({'wave.csv'}, 2.5, 0.125, {'xfer.s4p'}, 'out.csv', 1)", result.Err);
        }

        [Fact]
        public void WrongArgumentCount_ListsTheArgumentsAndFails()
        {
            var result = Run("wave.csv", "2.5");

            Assert.NotEqual(0, result.ExitCode);
            Assert.Contains("Expected 6 arguments, got 2:", result.Out);
            Assert.Contains("NotSupportedException", result.Err);
            Assert.DoesNotContain("RxCal(", result.Err);
        }

        [Fact]
        public void CommaDecimalRatio_IsReportedAndTheScriptIsNotCalled()
        {
            // "2,5" does not parse as the ratio, and the program still exits with 0.
            var result = Run("wave.csv", "2,5", "0.125", "xfer.s4p", "out.csv", "true");

            Assert.Equal(0, result.ExitCode);
            // The parse error is reported on standard output, and the script is never called.
            Assert.Contains("Input string was not in a correct format.", result.Out);
            Assert.DoesNotContain("RxCal(", result.Err);
        }
    }
}
