/*
 * Tests the server's remoting setup. The constructor starts the remoting server and registers
 * VFN7016AServer, ignoring the RemotingException thrown when another test class of this process
 * has already registered it. One test compiles a small client program at run time and runs it as a
 * separate process that pings the server and prints "pong". The other starts
 * RemoteInstrumentsServer.exe while this process holds the port and polls its log files for the
 * port-conflict message.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.CSharp;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    /// <summary>
    /// The Remote Instruments Server's remoting, as its Main sets it up, in this process on TCP port
    /// 10312, reached from other processes.
    /// </summary>
    [Collection("N7016A switch")]
    public class RemoteInstrumentsServerTests
    {
        /// <summary>
        /// The test output folder, where the compiled client is written and its referenced DLLs are
        /// found.
        /// </summary>
        private static readonly string s_Folder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// xUnit creates a new instance for every test, so this constructor runs before each one
        /// and the registration may already exist.
        /// </summary>
        public RemoteInstrumentsServerTests()
        {
            VFRemoting.StartServer();
            try
            {
                VFRemoting.RegisterSingletonType<VFN7016AServer>();
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                // Already registered by another test class of this process.
            }
        }

        [Fact]
        public void ClientInAnotherProcessReachesTheRegisteredServer()
        {
            // The client's whole program: it gets the remote VFN7016AServer at loopback, calls
            // Ping and prints "pong" only if the call returns.
            string source = "class Client { static void Main() {"
                + " TelbeRen.ValiFrame.Base.VFRemoting.GetRemoteObject<TelbeRen.ValiFrame.Instruments.VFN7016AServer>(\"127.0.0.1\").Ping();"
                + " System.Console.WriteLine(\"pong\"); } }";
            // A unique file name per run, so an executable left by an earlier run cannot clash
            // with this one.
            string exe = Path.Combine(s_Folder, "RemotingClient" + Guid.NewGuid().ToString("N") + ".exe");
            // Each DLL the client's source uses must be referenced here, or compilation fails.
            var parameters = new CompilerParameters(new[] { "System.dll", "System.Runtime.Remoting.dll",
                Path.Combine(s_Folder, "TelbeRen.ValiFrame.Base.dll"),
                Path.Combine(s_Folder, "TelbeRen.ValiFrame.Instruments.N7016A.dll"),
                Path.Combine(s_Folder, "TelbeRen.ValiFrame.Instruments.N7016A.Server.dll") }, exe)
            { GenerateExecutable = true };
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            // On failure the assertion message lists every compiler error.
            Assert.False(compiled.Errors.HasErrors, string.Join("\n", compiled.Errors.Cast<CompilerError>()));

            // OutputProgram.Start combines the name with the output folder, so only the file name
            // is passed.
            using (var client = OutputProgram.Start(Path.GetFileName(exe), false))
            {
                // Standard output is read to the end before waiting, so a full output pipe cannot
                // stop the client from exiting.
                string output = client.StandardOutput.ReadToEnd();
                Assert.True(client.WaitForExit(30000));
                Assert.Equal("pong", output.Trim());
                Assert.Equal(0, client.ExitCode);
            }
            // Deleted only after the process has exited.
            File.Delete(exe);
        }

        [Fact]
        public void SecondServerOnThePortFailsWithAClearMessageInItsLog()
        {
            string logs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "TelbeRen", "Remote Instruments Server", "Logs");
            // One second earlier than now, so a log written in the same second as the start still
            // passes the time filter.
            DateTime started = DateTime.Now.AddSeconds(-1);
            using (var server = OutputProgram.Start("RemoteInstrumentsServer.exe", false))
            {
                string message = null;
                // Polls up to 300 times at 100 ms, about 30 seconds, stopping at the first log
                // that holds the message.
                for (int i = 0; i < 300 && message == null; i++)
                {
                    Thread.Sleep(100);
                    // A missing log folder counts as no logs rather than an error; only logs
                    // written since the start are read.
                    message = (Directory.Exists(logs) ? Directory.GetFiles(logs, "RIS_*_Logfile.txt") : new string[0])
                        .Where(f => File.GetLastWriteTime(f) >= started)
                        .Select(f => File.ReadAllText(f))
                        .FirstOrDefault(text => text.Contains("could not listen on TCP port 10312"));
                }
                // The second server may still be running after it logs the failure; it is killed
                // before the assertion, so a failed assertion does not leave it running.
                if (!server.HasExited)
                {
                    server.Kill();
                }
                Assert.NotNull(message);
            }
        }
    }
}
