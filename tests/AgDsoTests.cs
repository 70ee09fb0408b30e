/*
 * Tests the VFAgDso oscilloscope driver end to end. Each test starts an instrument process through
 * OutputProgram, writes a settings file that points the manager at that process's address, and
 * connects through VFInstrumentManager. The test then drives the scope through the driver and
 * reads the resulting instrument state back with raw queries. Extra arguments to the process
 * choose the model and firmware, preset values with --set, reject commands with --undefined, or
 * name a file whose bytes answer block queries.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    // The oscilloscope driver VFAgDso (TelbeRen.ValiFrame.Instruments.AgDso), loaded by VFInstrumentManager from a settings file
    // through the assembly's VFInstanceCreator, against the SCPI instrument stand-in
    // (stubs/ScpiInstrument) over the VISA stand-in (stubs/Visa). Each test starts its own stand-in.
    [Collection("ValiFrameBase")]
    public class AgDsoTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own directory,
        /// settings file and block file.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "agdso-tests-" + Guid.NewGuid().ToString("N"));
        private Process m_Instrument;
        private VFInstrumentManager m_Manager;

        public AgDsoTests()
        {
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            // Disconnecting comes before stopping the process, so the driver still has a live peer
            // when it closes. The null check covers a test that failed before Connect created the
            // manager.
            m_Manager?.DisconnectInstruments();
            OutputProgram.Stop(m_Instrument);
            // Deletes recursively because the directory holds the settings file and any block or
            // image files a test wrote.
            Directory.Delete(m_Dir, true);
        }

        private string BlockFile { get { return Path.Combine(m_Dir, "block.bin"); } }

        /// <summary>Starts the stand-in with the arguments after the port and loads and connects the scope.</summary>
        private VFAgDso Connect(params string[] args)
        {
            // Starts the process and gets back the address it listens on; m_Instrument is kept so
            // Dispose can stop it.
            string address = OutputProgram.StartScpiInstrument(out m_Instrument, args);

            string settings = Path.Combine(m_Dir, "ValiFrame.vset");
            // The folder path Station/Instruments/Instrument0 must match the path given to
            // LoadInstruments, and Instrument0 becomes entry 0 in InstrumentList.
            File.WriteAllText(settings, @"<?xml version=""1.0"" encoding=""utf-8""?>
<Folder name=""ValiFrame""><Folder name=""Station""><Folder name=""Instruments"">
  <Folder name=""Instrument0""><Property name=""Dll"">TelbeRen.ValiFrame.Instruments.AgDso.dll</Property>
    <Property name=""Offline"">false</Property><Property name=""Address"">" + address + @"</Property></Folder>
</Folder></Folder></Folder>");
            VFXml2Serializer.Instance.LoadSettingsFile(settings);
            m_Manager = new VFInstrumentManager();
            Assert.True(m_Manager.LoadInstruments("Station/Instruments"));
            // The 5 second timeout is set before connecting, so the identification queries already
            // use it.
            m_Manager.InstrumentList[0].TimeOut = TimeSpan.FromSeconds(5);
            // The driver must be registered as in use with index 0 before ConnectInstruments, or
            // GetInstrumentInUse would have nothing to return.
            m_Manager.AddInstrumentInUse(typeof(VFAgDso), 0);
            Assert.True(m_Manager.ConnectInstruments());
            return m_Manager.GetInstrumentInUse<VFAgDso>();
        }

        [Fact]
        public void Connect_IdentifiesScopeAndAppliesModelAndFirmwareGates()
        {
            // A UXR above 33 GHz on firmware 10.20: the channel count is asked for, the
            // differential partner set, and the ADC clip warning (firmware after 10.0) turned off.
            var scope = Connect("UXR1104A", "10.20.00", "--set", ":SYSTem:CAPability:CHANnel \"2\"",
                "--set", ":ACQuire:BANDwidth:FRAMe 1.1E+11");

            // Company, model and firmware come from the identification reply of the process, which
            // answers with the model and firmware passed as the first two arguments.
            Assert.True(scope.Connected);
            Assert.Equal("STAND-IN", scope.Company);
            Assert.Equal("UXR1104A", scope.Model);
            Assert.Equal(new Version(10, 20, 0), scope.InstrumentRevisionObject);
            Assert.Equal(VFDsoSeriesE._UXR_Senior_Series, scope.DsoSeries);
            Assert.True(scope.Is90kScope);
            Assert.Equal(2, scope.NumberOfChannels);
            Assert.Equal(ScopeSourceE.CHANnel2, scope.GetChannel(2).Source);
            // The preset channel capability of 2 limits the driver, so channel 3 is out of range.
            Assert.Throws<ApplicationException>(() => scope.GetChannel(3));
            Assert.Equal("ADJacent", scope.QueryString(":ACQ:DIFF:PART?"));
            Assert.Equal("0", scope.QueryString(":DISP:CLIP?"));
        }

        [Fact]
        public void ChannelTimebaseAndEdgeTrigger_AreSetAndReadBack()
        {
            // Without extra --set arguments, this model on firmware 6.30 is enough to choose the
            // X90000 series.
            var scope = Connect("DSOX93204A", "6.30");
            Assert.Equal(VFDsoSeriesE._X90000_Series, scope.DsoSeries);

            IVFAgDsoChannel channel = scope.GetChannel(ScopeSourceE.CHANnel2);
            channel.SetDifferential(true);
            channel.SetScale(0.05);
            // On a differential channel the automatic offset is the display offset.
            channel.SetDisplayOffsetAutomatic(0.1);
            channel.SetDisplay(true);
            scope.SetTimeBaseScale(2e-9);
            scope.SetTimeBasePosition(1e-8);
            scope.SetTriggerEdgeMode(new VFTriggerEdgeSetup { Source = DsoTriggerSourceE.CHANnel2, Slope = DsoTriggerSlopeE.NEGative });

            Assert.True(channel.GetDifferential());
            Assert.Equal(0.05, channel.GetScale());
            // The offset was set only through SetDisplayOffsetAutomatic, yet both getters return
            // 0.1, which shows the two share one setting on a differential channel.
            Assert.Equal(0.1, channel.GetDisplayOffset());
            Assert.Equal(0.1, channel.GetDisplayOffsetAutomatic());
            Assert.True(channel.GetDisplay());
            Assert.Equal(2e-9, scope.GetTimeBaseScale());
            Assert.Equal(1e-8, scope.GetTimeBasePosition());
            Assert.Equal(DsoTriggerModeE.EDGE, scope.GetTriggerMode());
            VFTriggerEdgeSetup trigger;
            Assert.True(scope.GetTriggerEdgeMode(out trigger));
            Assert.Equal(DsoTriggerSourceE.CHANnel2, trigger.Source);
            Assert.Equal(DsoTriggerSlopeE.NEGative, trigger.Slope);

            // Levels set on two channels read back each their own.
            scope.SetTriggerLevel(ScopeSourceE.CHANnel1, 0.1);
            scope.SetTriggerLevel(ScopeSourceE.CHANnel3, 0.21);
            Assert.Equal(0.1, scope.GetTriggerLevel(ScopeSourceE.CHANnel1));
            Assert.Equal(0.21, scope.GetTriggerLevel(ScopeSourceE.CHANnel3));

            // Marker sources: a one-digit reply, and a two-digit one (FUNCtion numbers above 3 are
            // FUNCtion4).
            MarkerSourceE source;
            scope.SetMarkerASource(MarkerSourceE.CHANnel3);
            Assert.True(scope.GetMarkerASource(out source));
            Assert.Equal(MarkerSourceE.CHANnel3, source);
            // Sets marker B's source with a raw command, because the driver's setter would not
            // produce the two-digit function number needed here.
            scope.SendCommand(":MARKer:X2Y2source FUNC12");
            Assert.True(scope.GetMarkerBSource(out source));
            Assert.Equal(MarkerSourceE.FUNCtion4, source);
        }

        [Fact]
        public void Numbers_GoToTheScopeWithADecimalPoint_UnderADecimalCommaCulture()
        {
            var scope = Connect("DSOX93204A", "6.30");
            // The culture is saved because CurrentCulture belongs to the thread, and xUnit may run
            // other tests on the same thread.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                scope.GetChannel(ScopeSourceE.CHANnel2).SetOffset(0.5);
                scope.SetTimeBaseScale(2.5e-9);
                // Under de-DE, 0.5 would format as "0,5", so reading back "0.5" shows the driver
                // formats numbers without the thread culture.
                Assert.Equal("0.5", scope.QueryString(":CHAN2:OFFS?"));
                Assert.Equal(2.5e-9, scope.GetTimeBaseScale());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MeasureVAmplitude_ReturnsMeanOfItsResultLine()
        {
            // With :MEAS:SEND on, each result carries a status field after the current value.
            var scope = Connect("DSOX93204A", "6.30", "--set", ":CHANnel1:DIFFerential OFF", "--set", ":MEASure:SEND 1",
                "--set", ":MEASure:RESults V max(2),0.3,0,0.2,0.35,0.31,0.01,250,V amptd(1),0.41,0,0.39,0.43,0.4,0.01,250");

            Assert.Equal(0.4, scope.MeasureVAmplitude(ScopeSourceE.CHANnel1, null, 0));
            // The process answers the query with the argument last sent to that command, so this
            // shows the driver named channel 1 as the measurement source.
            Assert.Equal("CHANnel1", scope.QueryString(":MEASure:VAMPlitude?"));
        }

        [Fact]
        public void Setups_SendTheirSettingsToWhatTheySelect()
        {
            var scope = Connect("DSOX93204A", "6.30");

            // A sequence glitch term on source 1 configures glitch trigger 1, the one it selects.
            scope.SetTriggerSequenceTermGlitch(new VFTriggerGlitchSetupClass(1, 0.2, DsoTriggerPolarityE.NEGative, 1e-9));
            Assert.Equal("GLITch1", scope.QueryString(":TRIGger:SEQuence:TERM1?"));
            Assert.Equal("CHANnel1", scope.QueryString(":TRIGger:GLITch1:SOURce?"));

            // The eye-opening window goes as start, stop and hits, as the horizontal window does.
            scope.SetMeasurementParameter(new VFScopeMeasurementSetup("Eye", new[] { DsoMeasParTypeE.All }));
            Assert.Equal("40, 60, 1", scope.QueryString(":MEASure:CGRade:EWINdow?"));

            // Scope software older than 6.40 has one equalizer, which gets the pole count.
            scope.SetEqualCtleNumberOfPoles(3);
            Assert.Equal("POLE3", scope.QueryString(":SPR:CTL:NUMP?"));
        }

        [Fact]
        public void VoltageMeasurements_OnASourceThatStaysUnmeasurable_GiveUpAfterTheTimeout()
        {
            // Every value field of the result line and the VRMS reply carries this same value, so
            // no poll ever yields a usable number.
            const string unmeasurable = "9.99999E+37";
            var scope = Connect("DSOX93204A", "6.30", "--set", ":CHANnel1:DIFFerential OFF", "--set", ":MEASure:SEND 1",
                "--set", ":MEASure:RESults V p-p(1)," + string.Join(",", unmeasurable, "0", unmeasurable, unmeasurable, unmeasurable, "0", "1"),
                "--set", ":MEASure:VRMS " + unmeasurable);
            // Each Repeated measurement polls until this 1 second timeout runs out, then throws.
            scope.TimeOut = TimeSpan.FromSeconds(1);

            foreach (Func<double> measure in new Func<double>[] {
                () => scope.MeasureVPPRepeated(ScopeSourceE.CHANnel1, 0),
                () => scope.MeasureVRMSRepeated(ScopeSourceE.CHANnel1, AvergaeMeasE.DISPlay, VRMSOptionE.AC, 0) })
            {
                var measuring = System.Threading.Tasks.Task.Run(measure);
                // The 30 second wait bounds the test, so a polling loop that never ends fails with
                // "still polling" instead of hanging the run.
                Assert.True(((IAsyncResult)measuring).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)), "still polling");
                // Task.Run wraps the thrown exception in an AggregateException, so the
                // TimeoutException is its inner exception.
                Assert.IsType<TimeoutException>(measuring.Exception.InnerException);
            }
        }

        [Fact]
        public void DigitizedPattern_WithTheDefaultSetup_CapturesChannel1TriggeredOnChannel4()
        {
            // The block file answers the waveform data query that GetDigitizedPattern sends, and
            // the three presets give it a four-point block to scale.
            File.WriteAllBytes(BlockFile, new byte[] { 0xFF, 0x9C, 0x00, 0x00, 0x00, 0xFA, 0x03, 0xE8 });
            var scope = Connect("DSOX93204A", "6.30", BlockFile, "--set", ":WAVeform:YINCrement 0.001",
                "--set", ":WAVeform:YORigin -0.05", "--set", ":WAVeform:POINts 4");

            // Only the setup name is given, so the source and trigger asserted below come from the
            // driver's defaults for this setup.
            scope.GetDigitizedPattern(new VFScopeDigitizeSetup("Digitize"));

            Assert.Equal("CHANnel1", scope.QueryString(":WAVeform:SOURce?"));
            VFTriggerEdgeSetup trigger;
            Assert.True(scope.GetTriggerEdgeMode(out trigger));
            Assert.Equal(DsoTriggerSourceE.CHANnel4, trigger.Source);
        }

        [Fact]
        public void GetWaveformYData_ScalesWordBlockToVolts()
        {
            // Samples -100, 0, 250, 1000 as 16-bit most significant byte first.
            File.WriteAllBytes(BlockFile, new byte[] { 0xFF, 0x9C, 0x00, 0x00, 0x00, 0xFA, 0x03, 0xE8 });
            var scope = Connect("DSOX93204A", "6.30", BlockFile, "--set", ":WAVeform:YINCrement 0.001",
                "--set", ":WAVeform:YORigin -0.05", "--set", ":WAVeform:POINts 4");

            // Each volt value is sample times YINCrement plus YORigin, for example 250 × 0.001 −
            // 0.05 = 0.2 and −100 × 0.001 − 0.05 = −0.15.
            var samples = scope.GetWaveformYData(ScopeSourceE.CHANnel3, true);

            // Rounding to 9 places removes floating point error in the scaling, so an exact array
            // comparison works.
            Assert.Equal(new[] { -0.15, -0.05, 0.2, 0.95 }, samples.Select(v => Math.Round(v, 9)));
            Assert.Equal("CHANnel3", scope.QueryString(":WAVeform:SOURce?"));
            Assert.Equal("WORD", scope.QueryString(":WAVeform:FORMat?"));
            Assert.Equal("MSBFirst", scope.QueryString(":WAVeform:BYTeorder?"));
        }

        [Fact]
        public void GetScreenshot_ReplacesImageFileWithDisplayData()
        {
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };
            File.WriteAllBytes(BlockFile, png);
            var scope = Connect("DSOX93204A", "6.30", BlockFile);
            string image = Path.Combine(m_Dir, "screen.png");
            // The file is filled first with 100 zero bytes, longer than the 11 bytes of screen
            // data. The equality check then shows the file was overwritten and shortened, not
            // appended to or left as it was.
            File.WriteAllBytes(image, new byte[100]);

            Assert.True(scope.GetScreenshot(image));
            Assert.Equal(png, File.ReadAllBytes(image));
        }

        [Fact]
        public void CommandRejectedByInstrument_IsReportedAsMissingOption()
        {
            // The process rejects :ACQuire:BANDwidth, so the driver gets an error back when it
            // sends SetBandwidth.
            var scope = Connect("DSOX93204A", "6.30", "--undefined", ":ACQuire:BANDwidth");

            var error = Assert.Throws<VFInstrumentException>(() => scope.SetBandwidth(1.6e10));
            // The driver wraps the rejection: the outer VFInstrumentException carries the
            // missing-option text, and the inner exception gives the kind of failure.
            Assert.IsType<VFInstrumentCommandNotSupportedException>(error.InnerException);
            Assert.Contains("Missing option(s): Enhanced Bandwidth or Noise Reduction options", error.Message);
            Assert.Contains("from command ':ACQuire:BANDwidth", error.Message);

            // The error queue was read empty, so the next command goes through.
            scope.SetTimeBaseScale(1e-9);
            // A set and read-back that succeeds proves no stale error from the rejected command is
            // reported against the next command.
            Assert.Equal(1e-9, scope.GetTimeBaseScale());
        }
    }
}
