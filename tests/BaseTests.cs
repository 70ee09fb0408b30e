/*
 * Exercises the Base library's logging, product setup, licensing, support-file collection,
 * settings serialization, parameters, signal math, SCPI parsing and remoting through xUnit facts.
 * Tests that touch the shared singletons join the ValiFrameBase collection so they never run at
 * the same time, while SignalMathTests stays outside it. BaseTestHelpers supplies fresh temp
 * folders, a reader that can open the logger's file while it is held for writing, and a JSON
 * configuration. SetupProgram puts ProgramInformation into a known state. Several tests call it
 * first, and the program-type test calls it again in its finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Remoting;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Logging;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    /// <summary>
    /// The Base library keeps its state in singletons (VFLogger, ProgramInformation,
    /// VFFeatureManager, VFXml2Serializer), so its tests run alone, one after another.
    /// </summary>
    [CollectionDefinition("ValiFrameBase", DisableParallelization = true)]
    public class ValiFrameBaseCollection { }

    /// <summary>
    /// Stateless helpers, also used by InstrumentsTests; they change only what they write to disk
    /// or into ProgramInformation.
    /// </summary>
    internal static class BaseTestHelpers
    {
        public static string NewTempDirectory()
        {
            // The "N" format gives 32 hex digits with no hyphens, so every call yields a new
            // folder name; nothing here deletes the folder afterwards.
            string path = Path.Combine(Path.GetTempPath(), "vfbase-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>The logger keeps its file open for writing.</summary>
        public static string ReadShared(string path)
        {
            // FileShare.ReadWrite lets this open succeed while another handle is writing; with the
            // default share mode the open would fail because the logger's handle already holds
            // write access.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The tests' expected values come from here: the Display labels StandardLabelLong and
        /// ProgramLabel make up the program name, and the Version numbers, BuildType and Comment
        /// make up the version string. ConfigurationThatTheSchemaRejectsThrows edits the quoted
        /// ProductGroup value in this text, so that value must stay spelled exactly as it is.
        /// </summary>
        public const string ValidConfiguration = @"{
  ""Identity"": { ""Standard"": ""HDMI"", ""ProductGroup"": ""ValiFrameK0"", ""ProgramType"": ""TestAutomation"", ""GroupKey"": 1000000 },
  ""Version"": { ""Major"": 3, ""Minor"": 1, ""Patch"": 0, ""Revision"": 7, ""BuildType"": ""Beta"", ""Comment"": ""rc"", ""ReleaseDate"": ""2021-03-05T00:00:00"" },
  ""Display"": { ""CompanyLabelLong"": ""TelbeRen GmbH"", ""CompanyLabelShort"": ""TelbeRen"", ""StandardLabelLong"": ""HDMI PHY"",
    ""StandardLabelShort"": ""HDMI"", ""PartnerProgramLabel"": """", ""ProgramLabel"": ""Test Automation"", ""GuiStyle"": ""N5991"", ""IconSet"": ""Default"" }
}";

        /// <summary>Sets the program up as the HDMI K0 test automation of ValidConfiguration.</summary>
        public static void SetupProgram()
        {
            // ProgramType is set before Setup because Setup throws when it does not fit the
            // configuration's ProgramType, as SetupAcceptsAConfigurationOfTheParentProgramTypeOnly
            // shows.
            ProgramInformation.ProgramType = ProgramTypeE.TestAutomation;
            ProgramInformation.Setup(ProductConfiguration.FromJsonString(ValidConfiguration));
        }
    }

    [Collection("ValiFrameBase")]
    public class LoggingTests
    {
        [Fact]
        public void LoggerWritesEntriesFromBeforeAndAfterSettingTheFile()
        {
            // A fresh tag keeps this test's lines apart from entries other tests wrote through the
            // same singleton logger.
            string tag = Guid.NewGuid().ToString("N");
            // The "sub" folder does not exist yet, so the test also expects the logger to create
            // it when the file name is set.
            string file = Path.Combine(BaseTestHelpers.NewTempDirectory(), "sub", "run_logfile.txt");
            // Logged before any file name is set; the assertion on it shows such entries are held
            // and written once the file is known.
            VFLogger.Instance.Info("before " + tag);
            VFLogger.Instance.Filename = file;
            // The CR LF inside the message is expected to become a single space in the file's
            // line.
            VFLogger.Instance.Warning("two\r\nlines " + tag);

            string text = BaseTestHelpers.ReadShared(file);
            Assert.Contains("> Info: before " + tag, text);
            Assert.Contains("> Warning: two lines " + tag, text);
        }

        [Fact]
        public void LogListViewShowsNewEntriesButNotInternalOnes()
        {
            string tag = Guid.NewGuid().ToString("N");
            // The view is created before logging so it receives the entries as they arrive; using
            // disposes the control at the end.
            using (var view = new VFLogListView())
            {
                // Turning off the severe-only filter lets the Info entry through; the Internal
                // entry must stay hidden anyway.
                view.OnlySevereItems = false;
                VFLogger.Instance.Warning("shown " + tag);
                VFLogger.Instance.Internal("hidden " + tag);
                // The tag plus 400 characters is far over the row limit, which exercises the cut
                // checked below.
                VFLogger.Instance.Info(tag + new string('x', 400));

                // Column 1 holds the message text; the item's own Text, column 0, holds the
                // severity name checked at the end.
                var rows = view.Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text).ToList();
                Assert.Contains("shown " + tag, rows);
                Assert.DoesNotContain("hidden " + tag, rows);
                // Texts longer than 259 characters are cut to 259, ending with a hint to the log file.
                string longRow = rows.Last();
                Assert.Equal(259, longRow.Length);
                Assert.StartsWith(tag, longRow);
                Assert.EndsWith("select \"Show Log File\")", longRow);
                Assert.Equal("Warning", view.Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == "shown " + tag).Text);
            }
        }
    }

    [Collection("ValiFrameBase")]
    public class ProductSetupTests
    {
        [Fact]
        public void ConfigurationThatTheSchemaAcceptsSetsUpTheProgram()
        {
            BaseTestHelpers.SetupProgram();

            Assert.Equal(ProductGroupE.ValiFrameK0, ProgramInformation.ProductGroup);
            // The name joins StandardLabelLong and ProgramLabel with a space; the version string
            // is Major.Minor.Patch.Revision, then BuildType and Comment, each after an underscore.
            Assert.Equal("HDMI PHY Test Automation", ProgramInformation.Name);
            Assert.Equal("3.1.0.7_Beta_rc", ProgramInformation.Version.VersionString);
            Assert.Equal(new DateTime(2021, 3, 5), ProgramInformation.ReleaseDate);
            Assert.Equal(GuiStyleE.N5991, ProgramInformation.GuiStyle);
        }

        [Fact]
        public void ConfigurationThatTheSchemaRejectsThrows()
        {
            // ValiFrameK7 is not a product group the schema accepts, so FromJsonString itself
            // throws and Setup is never reached.
            string json = BaseTestHelpers.ValidConfiguration.Replace("\"ValiFrameK0\"", "\"ValiFrameK7\"");
            var error = Assert.Throws<Exception>(() => ProductConfiguration.FromJsonString(json));
            Assert.StartsWith("Product configuration parsing error:", error.Message);
            // The message is expected to name the offending field.
            Assert.Contains("ProductGroup", error.Message);
        }

        [Fact]
        public void SetupAcceptsAConfigurationOfTheParentProgramTypeOnly()
        {
            // The configuration is parsed once and reused, so only ProgramInformation.ProgramType
            // differs between the two Setup calls.
            ProductConfiguration config = ProductConfiguration.FromJsonString(BaseTestHelpers.ValidConfiguration);
            try
            {
                ProgramInformation.ProgramType = ProgramTypeE.DiagnosticAutomation;
                // The test expects this TestAutomation configuration to be accepted while the
                // program runs as DiagnosticAutomation, but not as StationConfigurator.
                ProgramInformation.Setup(config);
                ProgramInformation.ProgramType = ProgramTypeE.StationConfigurator;
                Assert.Equal("Inconsistent ProgramType", Assert.Throws<Exception>(() => ProgramInformation.Setup(config)).Message);
            }
            finally
            {
                // Restores the plain TestAutomation setup in the shared ProgramInformation so
                // later tests in the collection start from it even if an assertion above failed.
                BaseTestHelpers.SetupProgram();
            }
        }

        [Fact]
        public void FeatureManagerRefusesEveryFeatureWithoutLicenceContainer()
        {
            // The feature manager is read after the product setup, so ProgramInformation is set
            // first.
            BaseTestHelpers.SetupProgram();
            VFFeatureManager manager = VFFeatureManager.Instance;

            Assert.False(manager.LicenseValid);
            Assert.False(manager.TrialMode);
            Assert.Equal(0, manager.TrialDaysLeft);
            // DemoAll2 is left out of the loop because asking for it throws, which is checked
            // separately below.
            foreach (VFFeatureE feature in Enum.GetValues(typeof(VFFeatureE)).Cast<VFFeatureE>().Where(f => f != VFFeatureE.DemoAll2))
            {
                Assert.False(manager.FeatureAvailable(feature), feature.ToString());
            }
            // The development licence may not be asked for directly.
            Assert.Throws<Exception>(() => manager.FeatureAvailable(VFFeatureE.DemoAll2));
            // Without a licence container even the program this setup describes does not start
            // licensed.
            Assert.False(manager.ApplicationStartLicensed(ProductGroupE.ValiFrameK0, ProgramTypeE.TestAutomation));
            Assert.Contains("No feature available on this machine.", manager.GetSummary());
        }

        [Fact]
        public void InformationCollectorZipsFreshSupportFiles()
        {
            // Setup is needed because the version file's contents come from ProgramInformation.
            BaseTestHelpers.SetupProgram();
            string directory = BaseTestHelpers.NewTempDirectory();
            string staging = Path.Combine(directory, "staging");
            string zip = Path.Combine(directory, "support.zip");
            Directory.CreateDirectory(staging);
            // A leftover file in the staging folder checks that the collector starts from an empty
            // folder rather than zipping whatever is already there.
            File.WriteAllText(Path.Combine(staging, "stale.txt"), "from an earlier run");

            // The text in ExceptionInfo.txt is expected to hold the type name and message in the
            // form Exception.ToString produces.
            new VFInformationCollector().SaveInformationToFiles(staging, new InvalidOperationException("boom"), zip);

            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                // Reads a named entry as text; GetEntry returns null for a missing name, so a
                // missing file fails here with an exception rather than an assertion.
                Func<string, string> read = name =>
                {
                    using (var reader = new StreamReader(archive.GetEntry(name).Open())) return reader.ReadToEnd();
                };
                Assert.Null(archive.GetEntry("stale.txt"));
                Assert.Contains("System.InvalidOperationException: boom", read("ExceptionInfo.txt"));
                // The version file holds one line: the program name, a colon and space, then the
                // version string.
                Assert.Equal("HDMI PHY Test Automation: 3.1.0.7_Beta_rc", read("Version_Information.txt").Trim());
                Assert.Contains("Number of processors:", read("System_Information.txt"));
            }
        }
    }

    [Collection("ValiFrameBase")]
    public class SettingsSerializerTests
    {
        [Fact]
        public void SavedSettingsLoadBackAndBadValuesKeepTheDefault()
        {
            // The "settings" subfolder does not exist yet; saving is expected to create it.
            string file = Path.Combine(BaseTestHelpers.NewTempDirectory(), "settings", "station.vset");
            var saved = new VFObjectList("Station");
            saved.Add(new VFInteger("Count", 7));
            // The angle brackets and ampersand must be escaped in the XML and come back unchanged.
            saved.Add(new VFString("Label", "a<b> & c"));
            saved.Add(new VFNumber("Limit", VFNumber.Invalid));
            VFXml2Serializer.Instance.SaveStandaloneFile(saved, file);

            // Loading fills existing objects matched by name, so a new list uses the same names
            // with different start values, showing which values came from the file.
            var count = new VFInteger("Count", 0);
            var label = new VFString("Label", "");
            var limit = new VFNumber("Limit", 0);
            var loaded = new VFObjectList("Station");
            loaded.Add(count);
            loaded.Add(label);
            loaded.Add(limit);
            VFXml2Serializer.Instance.LoadStandaloneFile(loaded, file);
            Assert.Equal(7, count.Value);
            Assert.Equal("a<b> & c", label.Value);
            // The sentinel is written as "Invalid" and read back as itself.
            Assert.Equal(VFNumber.Invalid, limit.Value);

            // A value that does not parse leaves the object at its value before loading.
            File.WriteAllText(file, File.ReadAllText(file).Replace(">7<", ">seven<"));
            // Starting at 5 rather than 0 shows that the failed parse of "seven" left the value
            // untouched instead of resetting it.
            var other = new VFInteger("Count", 5);
            var list = new VFObjectList("Station");
            list.Add(other);
            VFXml2Serializer.Instance.LoadStandaloneFile(list, file);
            Assert.Equal(5, other.Value);
        }

        [Fact]
        public void ExportingAStandaloneFileKeepsTheOpenSettings()
        {
            string dir = BaseTestHelpers.NewTempDirectory();
            string main = Path.Combine(dir, "main.vset");
            // A minimal settings file with one property, loaded as the open settings before the
            // export.
            File.WriteAllText(main, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Folder name=\"ValiFrame\"><Property name=\"Keep\">1</Property></Folder>");
            VFXml2Serializer.Instance.LoadSettingsFile(main);
            var export = new VFObjectList("Export");
            export.Add(new VFInteger("Count", 7));
            // Saving a separate standalone file must not replace the open settings document.
            VFXml2Serializer.Instance.SaveStandaloneFile(export, Path.Combine(dir, "export.vset"));

            // Writing the open settings back to main.vset must still include the Keep property
            // read at load time.
            VFXml2Serializer.Instance.SaveSettingsFile();
            Assert.Contains("name=\"Keep\"", File.ReadAllText(main));
        }
    }

    [Collection("ValiFrameBase")]
    public class ParameterTests
    {
        [Fact]
        public void ValueTextKeepsItsUnitAndPrefix()
        {
            // The unit named in the text is kept: 2.5 mV is a voltage.
            var value = new VFValue("2.5 mV");
            Assert.Equal(UnitType.Voltage, value.Unit);
            // 2.5 with the milli prefix gives 0.0025; the 12-digit precision absorbs the rounding
            // of the decimal scale.
            Assert.Equal(2.5e-3, value.Value, 12);
            // The prefix is the letter in front of the unit: nano in "5 nm", none in "10 dBm" or "50 Ohm".
            Assert.Equal(5e-9, VFValue.ParseDimValue("5 nm"), 15);
            Assert.Equal(10, VFValue.ParseDimValue("10 dBm"));
            Assert.Equal(50, VFValue.ParseDimValue("50 Ohm"));
            // Decibels and degrees get no metric prefix, as in ToString.
            Assert.Equal("0.5 dB", VFValue.ToFormattedNumberString(UnitType.Decibel, 0.5));
            // 1500 stays 1500 rather than being shown with a kilo prefix, keeping the no-prefix
            // rule for degrees.
            Assert.Equal("1500 °C", VFValue.ToFormattedNumberString(UnitType.Temperature, 1500));
        }

        [Fact]
        public void ACopiedParameterTakesTheSourcesAccessRights()
        {
            var source = new VFInteger("Count", 3);
            source.AccessRights.SetValues(VFAccessRights.ReadOnly);
            var copy = new VFInteger("Count", 0);
            // CopyTo is expected to carry the access rights along with the value.
            source.CopyTo(copy);
            Assert.Equal(VFAccessRights.ReadOnly, copy.AccessRights);
            // The source keeps its rights as well, so copying does not take them away from it.
            Assert.Equal(VFAccessRights.ReadOnly, source.AccessRights);
        }
    }

    /// <summary>
    /// These facts use no singleton, so the class stays outside the ValiFrameBase collection and
    /// may run in parallel with others.
    /// </summary>
    public class SignalMathTests
    {
        [Fact]
        public void ConvolutionCentresTheKernelAndWrapsAtTheEnd()
        {
            var raw = new List<float> { 1, 2, 3, 4 };
            // With the three-tap kernel centred on each sample, the first three outputs are 0 + 1
            // + 2 = 3, 1 + 2 + 3 = 6 and 2 + 3 + 4 = 9.
            var kernel = new List<float> { 1, 1, 1 };
            // Before the start counts as zero, past the end wraps to the start: 4 + 3 + 1 = 8.
            Assert.Equal(new List<float> { 3, 6, 9, 8 }, new Convolution(raw, kernel).Convolve());
            // Before the start is taken from the end of the pre-data: 20 + 1 + 2 = 23.
            Assert.Equal(new List<float> { 23, 6, 9, 8 }, new ConvolutionWithPreData(raw, new List<float> { 10, 20 }, kernel).Convolve());

            // 101 samples repeating 0 to 6 and an uneven four-tap kernel check that the parallel
            // versions give exactly the same list as the sequential ones.
            var longRaw = Enumerable.Range(0, 101).Select(i => (float)(i % 7)).ToList();
            var longKernel = new List<float> { 0.25f, 0.5f, 0.25f, 0.125f };
            Assert.Equal(new Convolution(longRaw, longKernel).Convolve(), new Convolution(longRaw, longKernel).ConvolveInParallel());
            var pre = new List<float> { 5, 6, 7 };
            Assert.Equal(new ConvolutionWithPreData(longRaw, pre, longKernel).Convolve(),
                new ConvolutionWithPreData(longRaw, pre, longKernel).ConvolveInParallel());
        }

        [Fact]
        public void InterpolationIsLinearBetweenPointsForBothSets()
        {
            // The first array is x and the other two are y sets sharing it; Interpolate returns
            // one value per set.
            var interpolation = new Interpolation(new double[] { 0, 10, 20 }, new double[] { 2, 6, 0 }, new double[] { 0, -10, -10 });
            // At 2.5, a quarter of the way from 0 to 10: 2 + 0.25 × (6 - 2) = 3 and 0 + 0.25 ×
            // (-10 - 0) = -2.5.
            Assert.Equal(new[] { 3.0, -2.5 }, interpolation.Interpolate(2.5));
            Assert.Equal(new[] { 6.0, -10.0 }, interpolation.Interpolate(10));
            // Halfway between 10 and 20: 6 + 0.5 × (0 - 6) = 3, while the second set is flat at
            // -10.
            Assert.Equal(new[] { 3.0, -10.0 }, interpolation.Interpolate(15));
            // At and beyond the ends: the end point's own y.
            Assert.Equal(new[] { 0.0, -10.0 }, interpolation.Interpolate(20));
            Assert.Equal(new[] { 0.0, -10.0 }, interpolation.Interpolate(25));
            Assert.Equal(new[] { 2.0, 0.0 }, interpolation.Interpolate(-1));
            // A y set whose length differs from x is rejected at construction.
            Assert.Throws<ArgumentException>(() => new Interpolation(new double[] { 0, 1 }, new double[] { 0 }));
        }

        [Fact]
        public void TableLookupFindsNeighboursAndInterpolates()
        {
            double[] falling = { 30, 20, 10 };
            // The table falls, and 12 lies between 20 at index 1 and 10 at index 2.
            Assert.True(VFMath.FindNextNeighbors(12, falling, out int lower, out int upper));
            Assert.Equal((1, 2), (lower, upper));
            // An exact hit returns the same index for both neighbours.
            Assert.True(VFMath.FindNextNeighbors(20, falling, out lower, out upper));
            Assert.Equal((1, 1), (lower, upper));
            // 31 is above the largest value, so there is no pair to report.
            Assert.False(VFMath.FindNextNeighbors(31, falling, out lower, out upper));

            // Worked: 1 + (12 - 20) / (10 - 20) × (2 - 1) = 1.8.
            Assert.True(VFMath.LinearInterpolation(20, 10, 12, 1, 2, out double y));
            Assert.Equal(1.8, y, 12);
            // With all x values equal there is no line to follow, and the call reports false.
            Assert.False(VFMath.LinearInterpolation(5, 5, 5, 1, 2, out y));
        }

        [Fact]
        public void MonotonyReportsDirectionOrTheFirstJump()
        {
            // A jump index of -1 means none was found in the strictly falling series.
            Assert.True(VFMath.GetMonotony(new double[] { 3, 2, 1 }, out MonotonyType type, out int jump));
            Assert.Equal((MonotonyType.Decreasing, -1), (type, jump));
            // The repeat breaks strict monotony: the type becomes None and the jump index 2 points
            // at the second 2.
            Assert.True(VFMath.GetMonotony(new double[] { 1, 2, 2, 3 }, out type, out jump));
            Assert.Equal((MonotonyType.None, 2), (type, jump));
            // A single value has no direction, so the call returns false.
            Assert.False(VFMath.GetMonotony(new double[] { 1 }, out type, out jump));
        }

        /// <summary>
        /// Upper-case letters mark the SCPI short form, as in DIFF for DIFFerential; the leading
        /// underscore lets a member name start with a digit.
        /// </summary>
        private enum ProbeModeE { DIFFerential, SINGle, _1131A }

        [Fact]
        public void ScpiRepliesParseInShortAndLongForm()
        {
            // A trailing newline, surrounding quotes and lower case are all expected to be
            // tolerated.
            Assert.Equal(ProbeModeE.DIFFerential, VFUtilities.ParseScpiStringToEnum<ProbeModeE>("DIFF\n"));
            Assert.Equal(ProbeModeE.SINGle, VFUtilities.ParseScpiStringToEnum<ProbeModeE>("\"single\""));
            // The reply 1131A is matched to _1131A without its underscore.
            Assert.Equal(ProbeModeE._1131A, VFUtilities.ParseScpiStringToEnum<ProbeModeE>("1131A"));
            // DIF is neither the short form DIFF nor the full name, so it is rejected.
            Assert.Throws<ArgumentException>(() => VFUtilities.ParseScpiStringToEnum<ProbeModeE>("DIF"));
        }
    }

    /// <summary>Test fixture: the object that the remoting server serves.</summary>
    public class RemoteCounter : MarshalByRefObject
    {
        /// <summary>
        /// Per-instance count; with a singleton registration every client call reaches this one
        /// field.
        /// </summary>
        private int m_Count;
        public int Next() { return ++m_Count; }
    }

    /// <summary>
    /// The server opens TCP port 10312 for the whole test process; StartServer does nothing when
    /// it already runs.
    /// </summary>
    [Collection("ValiFrameBase")]
    public class RemotingTests
    {
        [Fact]
        public void ClientsOnLoopbackShareTheServedSingleton()
        {
            VFRemoting.StartServer();
            VFRemoting.StartServer();
            // Registering as a singleton makes every client connection share one server-side
            // RemoteCounter.
            VFRemoting.RegisterSingletonType<RemoteCounter>();

            // Both the numeric loopback address and the host name must reach the same server.
            RemoteCounter byAddress = VFRemoting.GetRemoteObject<RemoteCounter>("127.0.0.1");
            RemoteCounter byName = VFRemoting.GetRemoteObject<RemoteCounter>("localhost");
            // A transparent proxy shows the calls go through remoting rather than to a local
            // instance.
            Assert.True(RemotingServices.IsTransparentProxy(byAddress));

            // The starting count is read rather than assumed, since the singleton may already have
            // been called earlier in this process.
            int first = byAddress.Next();
            Assert.Equal(first + 1, byName.Next());
            Assert.Equal(first + 2, byAddress.Next());
        }
    }
}
