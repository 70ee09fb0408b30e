using System;
using System.Diagnostics;
using System.IO;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    // The SAS-3 eye-opening script client (TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript), loaded by VFInstrumentManager, against its server
    // served in this process on TCP port 10312. The server takes the waveform from the SCPI
    // instrument stand-in through VFAgDso (TelbeRen.ValiFrame.Instruments.AgDso) and runs Sas3EyeOpeningScriptStandalone.exe,
    // whose MATLAB Runtime is the MWArray stand-in: the script is not run and writes no output file.
    [Collection("N7016A switch")]
    public class Sas3EyeOpeningTests : IDisposable
    {
        private static readonly string s_ServerFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TelbeRen", "Remote Instruments Server");
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "sas3-tests-" + Guid.NewGuid().ToString("N"));
        private Process m_Instrument;
        private VFInstrumentManager m_Manager;

        public Sas3EyeOpeningTests()
        {
            Directory.CreateDirectory(m_Dir);
            VFRemoting.StartServer();
            try
            {
                VFRemoting.RegisterSingletonType<Sas3EyeOpeningScriptServer>();
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                // Already registered by another test of this process.
            }
        }

        public void Dispose()
        {
            m_Manager?.DisconnectInstruments();
            OutputProgram.Stop(m_Instrument);
            Directory.Delete(m_Dir, true);
        }

        /// <summary>Loads the scope driver and the script client from their DLLs; returns the script client.</summary>
        private VFSas3EyeOpeningScript Load(bool offline)
        {
            string settings = Path.Combine(m_Dir, "ValiFrame.vset");
            File.WriteAllText(settings, @"<?xml version=""1.0"" encoding=""utf-8""?>
<Folder name=""ValiFrame""><Folder name=""Station""><Folder name=""Instruments"">
  <Folder name=""Instrument0""><Property name=""Dll"">TelbeRen.ValiFrame.Instruments.AgDso.dll</Property>
    <Property name=""Offline"">true</Property></Folder>
  <Folder name=""Instrument1""><Property name=""Dll"">TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.dll</Property>
    <Property name=""Offline"">" + (offline ? "true" : "false") + @"</Property><Property name=""Address"">127.0.0.1</Property></Folder>
</Folder></Folder></Folder>");
            VFXml2Serializer.Instance.LoadSettingsFile(settings);
            m_Manager = new VFInstrumentManager();
            Assert.True(m_Manager.LoadInstruments("Station/Instruments"));
            // Both DLLs hold a TelbeRen.ValiFrame.Instruments.VFInstanceCreator; each creates its own driver.
            Assert.IsType<VFAgDso>(m_Manager.InstrumentList[0]);
            Assert.IsType<VFSas3EyeOpeningScript>(m_Manager.InstrumentList[1]);
            m_Manager.AddInstrumentInUse(typeof(VFSas3EyeOpeningScript), 0);
            Assert.True(m_Manager.ConnectInstruments());
            return m_Manager.GetInstrumentInUse<VFSas3EyeOpeningScript>();
        }

        private string StartInstrument(params string[] args)
        {
            return OutputProgram.StartScpiInstrument(out m_Instrument, args);
        }

        [Fact]
        public void EyeOpeningRun_AcquiresWaveformRunsTheScriptAndReadsTheResults()
        {
            // Samples -100, 0, 250, 1000 as 16-bit most significant byte first, 1 mV per step.
            string block = Path.Combine(m_Dir, "block.bin");
            File.WriteAllBytes(block, new byte[] { 0xFF, 0x9C, 0x00, 0x00, 0x00, 0xFA, 0x03, 0xE8 });
            string scope = StartInstrument("DSOX93204A", "6.30", block, "--set", ":WAVeform:YINCrement 0.001",
                "--set", ":WAVeform:YORigin 0", "--set", ":WAVeform:POINts 4", "--set", ":ACQuire:SRATe 8E10");
            // The script's working directory, which the server's installation provides.
            Directory.CreateDirectory(Path.Combine(s_ServerFolder, "SAS"));
            var script = Load(false);

            script.AcquireWaveform(new Sas3EyeOpeningDsoParameters
            {
                DsoAddress = scope, MeasurmentSource = ScopeSourceE.CHANnel1, Timeout = TimeSpan.FromSeconds(5)
            });
            string waveform = Path.Combine(s_ServerFolder, "Temp", "VFWaveformData.txt");
            Assert.Equal("  -0.1\n   0\n   0.25\n   1\n", File.ReadAllText(waveform));

            // An output file of an earlier run is removed before the script runs; the stand-in
            // runtime writes none, so there are no results.
            string output = Path.Combine(s_ServerFolder, "Temp", "VFOutput.txt");
            File.WriteAllText(output, "Result: 1 % 1 mV 1 mV\n");
            script.CalculateResult(new Sas3EyeOpeningParameters
            {
                UsageModel = VFSas3UsageModelE.Stressed_Rx_Host_to_Drive, DataRate = 1.2e10, CrosstalkAmplitudePeakPeak = 0.05
            });
            Assert.False(File.Exists(output));
            Assert.False(script.GetResults().IsValid());

            // What the script writes: the TX amplitude line and the result line.
            File.WriteAllText(output, "Eye opening run\n  Extracted TX amplitude at ET (DC losses not de-embedded): 812.5 mVpp\n"
                + "Result: 43.75 % 250 mV 12.5 mV\n");
            var results = script.GetResults();
            Assert.True(results.IsValid());
            Assert.Equal(812.5, results.ExtractedTxAmplitude);
            Assert.Equal(43.75, results.EyeOpeningPercentage);
            Assert.Equal(0.25, results.ReferenceCursor);
            Assert.Equal(12.5, results.MaxDfe);
            File.Delete(output);
        }

        [Fact]
        public void OfflineClient_RunsNothingAndReturnsZeroResults()
        {
            var script = Load(true);
            // Connecting an offline client keeps it offline.
            script.Connect("127.0.0.1", TimeSpan.FromSeconds(1), false, false);

            script.AcquireWaveform(new Sas3EyeOpeningDsoParameters());
            script.CalculateResult(new Sas3EyeOpeningParameters());
            var results = script.GetResults();

            Assert.True(results.IsValid());
            Assert.Equal(0, results.EyeOpeningPercentage);
        }
    }
}
