/*
 * Tests VFSerialPortInstrument against a SerialDevice process. Each test gets a fresh temp folder
 * and its own device process, whose pseudo-terminal is linked at m_Port there; the constructor
 * waits for the device's first output line before any test uses the port, and Dispose kills the
 * process and deletes the folder. The port is opened either locally by its path or, in the remote
 * test only, through the remoting server, which a Lazy starts once for the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    // VFSerialPortInstrument (TelbeRen.ValiFrame.Instruments.SerialPort) against the serial device stand-in (stubs/SerialDevice), started here
    // as its own process on a pseudo-terminal linked into a fresh temp folder; the port is opened by
    // that path, locally and through VFSerialPortRemoteServer on this process's remoting server.
    public class SerialPortTests : IDisposable
    {
        /// <summary>
        /// Static and lazy, so the server is started and VFSerialPortRemoteServer registered only
        /// once, and only when a test first reads Value.
        /// </summary>
        private static readonly Lazy<bool> s_Server = new Lazy<bool>(() =>
        {
            VFRemoting.StartServer();
            VFRemoting.RegisterSingletonType<VFSerialPortRemoteServer>();
            return true;
        });

        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "SerialPortTests-" + Guid.NewGuid().ToString("N"));
        private readonly string m_Port;
        private readonly Process m_Device;

        public SerialPortTests()
        {
            Directory.CreateDirectory(m_Folder);
            m_Port = Path.Combine(m_Folder, "ttyFixture");
            // The last argument is the identity the device answers to *IDN?, as the remote test
            // checks.
            m_Device = OutputProgram.Start("SerialDevice.exe", false, m_Port, "STAND-IN,Fixture,1");
            // Blocks until the device prints its first line, which must name m_Port, so the port
            // exists before a test opens it.
            Assert.StartsWith("SerialDevice on " + m_Port, m_Device.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            OutputProgram.Stop(m_Device);
            Directory.Delete(m_Folder, true);
        }

        private static VFSerialPortInstrument Instrument()
        {
            // DoNotConnect false makes Connect open the port rather than staying offline.
            return new VFSerialPortInstrument("Fixture", "Arduino") { DoNotConnect = false };
        }

        [Fact]
        public void LocalPort_OpensWritesAndReadsTheAnswer()
        {
            var instrument = Instrument();
            // A plain path opens the port in this process.
            instrument.Connect(m_Port, TimeSpan.FromSeconds(5), false, false);
            Assert.True(instrument.Connected);

            instrument.OpenPort();
            instrument.WriteLine("SET level 3.3");
            // The device answers a SET with "OK" and a GET with the stored value, each ending in a
            // newline.
            Assert.Equal("OK\n", instrument.ReadLine());
            instrument.WriteLine("GET level");
            Assert.Equal("3.3\n", instrument.ReadLine());

            instrument.Disconnect();
            Assert.False(instrument.Connected);
        }

        [Fact]
        public void PortAtServer_IsOpenedThereThroughRemoting()
        {
            Assert.True(s_Server.Value);
            var instrument = Instrument();
            // The path@host form opens the port at the remoting server on that host.
            instrument.Connect(m_Port + "@127.0.0.1", TimeSpan.FromSeconds(5), false, false);
            Assert.True(instrument.Connected);

            instrument.OpenPort();
            instrument.WriteLine("*IDN?");
            Assert.Equal("STAND-IN,Fixture,1\n", instrument.ReadLine());

            instrument.Disconnect();
            Assert.False(instrument.Connected);
        }

        [Fact]
        public void MissingLocalPort_FailsAndLeavesTheInstrumentDisconnected()
        {
            var instrument = Instrument();

            // A path with no device behind it makes Connect throw IOException, leaving the
            // instrument disconnected and its address unset.
            Assert.Throws<IOException>(() => instrument.Connect(Path.Combine(m_Folder, "ttyNone"), TimeSpan.FromSeconds(5), false, false));
            Assert.False(instrument.Connected);
            Assert.Null(instrument.Address);
        }
    }
}
