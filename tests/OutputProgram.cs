using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    /// <summary>
    /// A program of the test output folder (a stand-in or one of the project's), run as a process of
    /// its own; under Mono through mono.
    /// </summary>
    internal static class OutputProgram
    {
        public static Process Start(string program, bool readError, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program);
            string line = string.Join(" ", args.Select(a => a.StartsWith("--") ? a : "\"" + a.Replace("\"", "\\\"") + "\""));
            bool mono = Type.GetType("Mono.Runtime") != null;
            return Process.Start(new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\" " + line : line)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = readError,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
        }

        /// <summary>
        /// Starts the stand-in SCPI instrument on a free loopback port; returns its VISA address.
        /// </summary>
        public static string StartScpiInstrument(out Process instrument, params string[] args)
        {
            instrument = Start("ScpiInstrument.exe", false, new[] { "0" }.Concat(args).ToArray());
            string line = instrument.StandardOutput.ReadLine();
            Assert.StartsWith("ScpiInstrument listening on 127.0.0.1:", line);
            return "TCPIP0::127.0.0.1::" + line.Substring(line.LastIndexOf(':') + 1) + "::SOCKET";
        }

        public static void Stop(Process process)
        {
            if (process == null)
            {
                return;
            }
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.WaitForExit();
            process.Dispose();
        }
    }
}
