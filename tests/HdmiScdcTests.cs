/*
 * Drives the I2C controller window end to end: each test builds an I2CControllerForm over an
 * HdmiScdcSystem, clicks its buttons by control name and asserts on the text of the "Output"
 * control. Connected picks the system from the controller name; every name other than "Aardvark"
 * first starts the AllionBox.exe process on BoxPort with the sample files. It then shows the form
 * and requires a successful Connect before the job under test runs. The constructor points two
 * environment variables at the sample sink files before each test, and Dispose closes the form,
 * stops the box and deletes its port path. The remote-server test starts the in-process server
 * once per process through a lazy flag.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HdmiI2CController;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Instruments.Hdmi;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    // The HDMI I2C controller's jobs, run as the program runs them (HdmiI2CController's I2CControllerForm over the chosen
    // TelbeRen.ValiFrame.Instruments.HdmiScdc SCDC system) on the Aardvark stand-in (stubs/Aardvark) and on the Allion box stand-in
    // (stubs/AllionBox, started here on /dev/ttyUSBAllionTest; Mono opens it only with
    // LD_PRELOAD=bin/libptyioctl.so). Both hold the sink of bin/sample-sink-edid.txt and -scdc.txt.
    public class HdmiScdcTests : IDisposable
    {
        /// <summary>
        /// Device path handed to the box process; Dispose deletes it after stopping the box, so the
        /// next test that starts a box begins without it.
        /// </summary>
        const string BoxPort = "/dev/ttyUSBAllionTest";

        /// <summary>
        /// Lazy&lt;bool&gt; runs the server start and the singleton registration at most once per
        /// process, however many tests read Value; the bool only signals that the setup ran.
        /// </summary>
        private static readonly Lazy<bool> s_Server = new Lazy<bool>(() =>
        {
            VFRemoting.StartServer();
            VFRemoting.RegisterSingletonType<RemoteConnectionTotalPhaseAardvark>();
            return true;
        });

        /// <summary>
        /// Set only when Connected starts a box; Dispose uses non-null to know that a process and
        /// its port path need cleaning up.
        /// </summary>
        private Process m_Box;
        /// <summary>
        /// Stays null when a test fails before a window is made, hence the null-conditional calls
        /// in Dispose.
        /// </summary>
        private I2CControllerForm m_Form;

        /// <summary>
        /// Runs before every test, so the variable that Aardvark_NoAdapter_ConnectFails clears is
        /// set again for the next test.
        /// </summary>
        public HdmiScdcTests()
        {
            Environment.SetEnvironmentVariable("AARDVARK_EDID", Sample("edid"));
            Environment.SetEnvironmentVariable("AARDVARK_SCDC", Sample("scdc"));
        }

        /// <summary>
        /// The form is closed before it is disposed, and the box is stopped before its port path is
        /// deleted.
        /// </summary>
        public void Dispose()
        {
            m_Form?.Close();
            m_Form?.Dispose();
            if (m_Box != null)
            {
                OutputProgram.Stop(m_Box);
                File.Delete(BoxPort);
            }
        }

        /// <summary>
        /// For example, "edid" resolves to sample-sink-edid.txt in the directory the tests run
        /// from.
        /// </summary>
        private static string Sample(string part)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-sink-" + part + ".txt");
        }

        /// <summary>The chosen system and the main window, as Program makes them, shown and connected.</summary>
        private HdmiScdcSystem Connected(string controller, string scdcFile = null)
        {
            HdmiScdcSystem system;
            if (controller == "Aardvark")
                system = new TotalPhaseAardvarkScdcSystem();
            else
            {
                // The box gets the port, the EDID file and the SCDC file; scdcFile replaces the
                // sample only for the checksum test.
                m_Box = OutputProgram.Start("AllionBox.exe", false, BoxPort, Sample("edid"), scdcFile ?? Sample("scdc"));
                // ReadLine blocks until the box has written its first line, and the check requires
                // that line to name the port before any system is made or connected.
                Assert.StartsWith("AllionBox on " + BoxPort, m_Box.StandardOutput.ReadLine());
                system = new AllionScdcSystem();
            }
            m_Form = new I2CControllerForm(system);
            m_Form.Show();
            // Exact match: any other Connect output fails the test before the job under test runs.
            Assert.Equal("Connect:" + Environment.NewLine + "Connected: True", Run("Connect"));
            return system;
        }

        /// <summary>
        /// Single throws unless exactly one control has the job's name. The exact-match assertions
        /// in the tests only hold if Output shows just the last job's text.
        /// </summary>
        private string Run(string job)
        {
            ((Button)m_Form.Controls.Find(job, true).Single()).PerformClick();
            return m_Form.Controls.Find("Output", true).Single().Text;
        }

        /// <summary>
        /// The named check box is set before the job button that uses it is clicked.
        /// </summary>
        private void Check(string input, bool on)
        {
            ((CheckBox)m_Form.Controls.Find(input, true).Single()).Checked = on;
        }

        /// <summary>
        /// Each theory runs once per controller name, so both systems must produce the same text.
        /// </summary>
        [Theory]
        [InlineData("Aardvark")]
        [InlineData("Allion")]
        public void ReadScdc_ShowsTheSinksRegisters(string controller)
        {
            Connected(controller);
            string scdc = Run("Read SCDC");
            Assert.Contains("040: 5B 21 43 00", scdc);
            Assert.Contains("0F0: 00 00", scdc);
        }

        [Theory]
        [InlineData("Aardvark")]
        [InlineData("Allion")]
        public void ReadEdid_ShowsBaseBlockAndExtension(string controller)
        {
            Connected(controller);
            string edid = Run("Read EDID");
            Assert.Contains("000: 00 FF FF FF FF FF FF 00 50 52", edid);
            Assert.Contains("080: 02 03 14 00 41 90 65 03 0C 00 10 00 67 D8 5D C4", edid);
            // EndsWith requires the 0F0 row to be the last line; 0x0F0 + 16 = 0x100, so the read
            // ends after 256 bytes, the base block plus one extension.
            Assert.EndsWith("0F0: 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 D9", edid);
        }

        [Theory]
        [InlineData("Aardvark")]
        [InlineData("Allion")]
        public void Scrambling_AndClockRatio_AreSetApart(string controller)
        {
            Connected(controller);
            Check("Scrambling", true);
            Run("Set scrambling");
            // Replace swaps "\n" for Environment.NewLine, so the expected text matches the
            // window's line breaks on any platform.
            Assert.Equal("Read scrambling:\nScrambling_Enable: True\nTMDS_Bit_Clock_Ratio 1/40: False".Replace("\n", Environment.NewLine), Run("Read scrambling"));

            // Inverting both check boxes shows that the scrambling bit and the clock-ratio bit are
            // written independently.
            Check("Scrambling", false);
            Check("Clock ratio 1/40", true);
            Run("Set scrambling");
            Assert.Equal("Read scrambling:\nScrambling_Enable: False\nTMDS_Bit_Clock_Ratio 1/40: True".Replace("\n", Environment.NewLine), Run("Read scrambling"));
        }

        [Theory]
        [InlineData("Aardvark")]
        [InlineData("Allion")]
        public void StatusFlags_ShowLaneOneUnlocked(string controller)
        {
            Connected(controller);
            string flags = Run("Read status flags");
            Assert.Contains("Clock_Detected: True", flags);
            Assert.Contains("Ch0_Ln0_Locked: True", flags);
            Assert.Contains("Ch1_Ln1_Locked: False", flags);
            Assert.Contains("Ch3_Ln3_Locked: True", flags);
            Assert.Contains("FltReady: True", flags);
        }

        [Theory]
        [InlineData("Aardvark")]
        [InlineData("Allion")]
        public void CharacterErrors_AreCountedPerLaneWithValidChecksum(string controller)
        {
            Connected(controller);
            string errors = Run("Read character errors");
            Assert.Contains("Data0: 3", errors);
            Assert.Contains("Data3: 2", errors);
            Assert.Contains("ChecksumValid: True", errors);
            // AllErrors is checked on its own, because not every lane's count is asserted here.
            Assert.Contains("AllErrors: 6", errors);
        }

        [Fact]
        public void CharacterErrors_AboveOneByte_KeepAValidChecksumOnTheAllion()
        {
            // Lane 0 counts 0x105: the checksum covers its low and high byte, not the 16-bit word.
            string scdc = Path.GetTempFileName();
            // Copies the sample SCDC file with one byte sequence replaced, and the box is started
            // on the copy.
            File.WriteAllText(scdc, File.ReadAllText(Sample("scdc")).Replace("03 80 00 80 01 80 FA 02 80", "05 81 00 80 01 80 F7 02 80"));
            Connected("Allion", scdc);
            string errors = Run("Read character errors");
            // Deleting before the asserts means the temporary file is removed even when an assert
            // fails.
            File.Delete(scdc);
            // 261 is the comment's 0x105 written in decimal.
            Assert.Contains("Data0: 261", errors);
            Assert.Contains("ChecksumValid: True", errors);
        }

        [Theory]
        [InlineData("Aardvark")]
        [InlineData("Allion")]
        public void FrlRate_IsWrittenAndLinkTrainingRequestsRead(string controller)
        {
            HdmiScdcSystem system = Connected(controller);
            ((NumericUpDown)m_Form.Controls.Find("FRL rate", true).Single()).Value = 6;
            Assert.EndsWith("FRL rate code: 6", Run("Set FRL rate"));
            // Reading back the whole register table confirms the rate reached the sink, not just
            // the form's echo.
            Assert.Contains("030: 00 06", Run("Read SCDC"));

            string requests = Run("Read LTP requests");
            Assert.Contains("Lane0_Request: LTP1_All_1s_NoEncoding", requests);
            Assert.Contains("Lane3_Request: LTP4_FFE_ComplianceTestPattern_NoEncoding", requests);
        }

        [Theory]
        [InlineData("Aardvark")]
        [InlineData("Allion")]
        public void UpdateFlags_OnlyTheCheckedOneIsSet(string controller)
        {
            Connected(controller);
            Check("FLT_update", true);
            Run("Set update flags");
            string flags = Run("Read update flags");
            Assert.Contains("FLT_update: True", flags);
            // FRL_start stays False, which shows that only the checked flag is written.
            Assert.Contains("FRL_start: False", flags);
        }

        [Theory]
        [InlineData("Aardvark")]
        [InlineData("Allion")]
        public void FiveVolts_OffSilencesTheSink_AndOnOrCycleRestartsIt(string controller)
        {
            HdmiScdcSystem system = Connected(controller);
            // Shortens the off period used by the Cycle 5V job.
            system.Cycle5VoffTime = 50;
            Check("Scrambling", true);
            Run("Set scrambling");

            Check("+5V", false);
            Run("Switch 5V");
            // With +5V off, the sink no longer answers, so the read reports a failure.
            Assert.StartsWith("Read SCDC failed", Run("Read SCDC"));
            Check("+5V", true);
            Run("Switch 5V");
            // Scrambling was set before the power went off but reads False now, so switching 5V
            // back on restarted the sink with fresh registers.
            Assert.Contains("Scrambling_Enable: False", Run("Read scrambling"));

            // The Scrambling box is still checked, so this sets the bit again; the cycle must then
            // clear it too.
            Run("Set scrambling");
            Assert.EndsWith("+5V cycled", Run("Cycle 5V"));
            Assert.Contains("Scrambling_Enable: False", Run("Read scrambling"));
        }

        [Fact]
        public void Aardvark_AtRemoteInstrumentsServer_ReadsTheEdid()
        {
            // Reading Value forces the one-time server start that this test depends on.
            Assert.True(s_Server.Value);
            m_Form = new I2CControllerForm(new TotalPhaseAardvarkScdcSystem());
            m_Form.Show();
            // Points the connection at the server running in this process, over loopback.
            m_Form.Controls.Find("Server address", true).Single().Text = "127.0.0.1";

            Assert.EndsWith("Connected: True", Run("Connect"));
            Assert.Contains("000: 00 FF FF FF FF FF FF 00 50 52", Run("Read EDID"));
        }

        [Fact]
        public void Aardvark_NoAdapter_ConnectFails()
        {
            // With AARDVARK_EDID unset, no controller is found and Connect reports exactly this
            // failure.
            Environment.SetEnvironmentVariable("AARDVARK_EDID", null);
            m_Form = new I2CControllerForm(new TotalPhaseAardvarkScdcSystem());
            m_Form.Show();

            Assert.Equal("Connect failed: No controller detected", Run("Connect"));
        }
    }
}
