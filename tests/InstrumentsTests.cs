/*
 * Covers calibration tables, CalData, specifications, data packets, colour scales, the climate
 * chamber, switch routing and the instrument manager. xUnit builds a new class instance for each
 * fact, so every fact gets its own temporary folder from the constructor, and Dispose deletes that
 * folder with its contents afterwards. The class joins the ValiFrameBase collection because
 * CalData and the instrument manager work with the shared ProgramInformation and settings
 * serializer. GainTable supplies the one table that several facts write, read and load.
 */
using System;
using System.IO;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Instruments.Hdmi;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    // Calibration tables, CalData and specifications of TelbeRen.ValiFrame.Instruments.
    [Collection("ValiFrameBase")]
    public class InstrumentsTests : IDisposable
    {
        /// <summary>
        /// Named with a GUID so concurrent runs never share the folder.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "instruments-tests-" + Guid.NewGuid().ToString("N"));

        public InstrumentsTests()
        {
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        /// <summary>
        /// Points (0, 10), (2, 30) and (4, 40) with rising x, plus a Lane parameter that must
        /// survive export and import.
        /// </summary>
        private static VFCalTable1dim GainTable()
        {
            var table = new VFCalTable1dim("Gain");
            table.Append(0, 10);
            table.Append(2, 30);
            table.Append(4, 40);
            table.AddParameter("Lane", "3");
            return table;
        }

        [Fact]
        public void CalTable0dim_ExportsAndImportsTextFile()
        {
            var table = new VFCalTable0dim("Offsets");
            table.Append(1.5);
            table.Append(-2.25);
            string file = Path.Combine(m_Dir, "Offsets.txt");
            // The export is expected to write the table name and kind along with the values.
            Assert.True(table.ExportToTextFile(file));

            // The reader starts with a different name to show that the name comes from the file.
            var read = new VFCalTable0dim("Other");
            Assert.True(read.ImportFromTextFile(file));
            Assert.Equal("Offsets", read.Name);
            Assert.Equal(CalTableType.FLOAT_VALUES, read.TableType);
            Assert.Equal(2, read.Count);
            double x;
            // Get is zero-based: index 1 is the second value appended.
            Assert.True(read.Get(1, out x));
            Assert.Equal(-2.25, x);
        }

        [Fact]
        public void CalTable1dim_ImportsInterpolatesAndRejectsNonMonotonicX()
        {
            string file = Path.Combine(m_Dir, "Gain.txt");
            Assert.True(GainTable().ExportToTextFile(file));

            var read = new VFCalTable1dim("Gain");
            Assert.True(read.ImportFromTextFile(file));
            Assert.Equal(3, read.Count);
            Assert.Equal("3", read.GetParameter("Lane").Value);
            double value;
            // x = 1 is halfway between (0, 10) and (2, 30), giving 20.
            Assert.True(read.GetInitialY(1, out value));
            Assert.Equal(20, value, 9);
            // y = 35 is halfway between (2, 30) and (4, 40), so the inverse lookup gives x = 3.
            Assert.True(read.GetInitialX(35, out value));
            Assert.Equal(3, value, 9);
            // x = 5 lies beyond the last point, so no value is given.
            Assert.False(read.GetInitialY(5, out value));

            // x values 0, 2, 1 are not increasing.
            File.WriteAllText(file, File.ReadAllText(file).Replace("4, 40", "1, 40"));
            // The import refuses the file as a whole rather than keeping the points before the
            // break.
            Assert.False(new VFCalTable1dim("Gain").ImportFromTextFile(file));
            // Appending x = 1 after x = 4 would break the rising order, so the table refuses it.
            Assert.False(read.Append(1, 50));
        }

        [Fact]
        public void CalData_SavesAndLoadsTables()
        {
            // CalData's default root lies below the product group's folder.
            BaseTestHelpers.SetupProgram();
            var data = new CalData();
            // The file name is the table name plus .txt inside the given folder, as the next check
            // shows.
            data.SaveCalTable(GainTable(), m_Dir, false);
            Assert.True(File.Exists(Path.Combine(m_Dir, "Gain.txt")));

            var loaded = new VFCalTable1dim("Gain");
            // LoadAndAdd also registers the table, so GetCalTable returns this very instance.
            Assert.True(data.LoadAndAddCalTableIfExists(loaded, m_Dir, false));
            Assert.Same(loaded, data.GetCalTable("Gain"));
            Assert.Equal(3, loaded.Count);
            // A table loaded from a file is expected not to be marked offline.
            Assert.False(loaded.IsOffline());

            // Missing file, and a file of the wrong table kind: both load nothing.
            Assert.False(data.LoadCalTableIfExists(new VFCalTable1dim("Missing"), m_Dir, false));
            // Levels.txt holds one-dimensional data, which a zero-dimensional table must refuse
            // even though the name matches.
            File.Copy(Path.Combine(m_Dir, "Gain.txt"), Path.Combine(m_Dir, "Levels.txt"));
            Assert.False(data.LoadCalTableIfExists(new VFCalTable0dim("Levels"), m_Dir, false));
        }

        [Fact]
        public void Specification_AppliesAbsoluteRelativeAndUncertaintyLimits()
        {
            // +-0.1 V plus +-1 % of the set value.
            var spec = new VFSpecification("Level", new VFValue(0.1, UnitType.Voltage), new VFValue(1, UnitType.Percentage));
            // The absolute limit is symmetric, so its lower end is -0.1 V.
            Assert.Equal(-0.1, spec.MinAbsolute.Value, 9);

            // With set value 10 the band is 0.1 + 1 % of 10 = 0.2 V either side, so 10.15 passes
            // while 10.25 and 9.75 fail.
            Assert.True(spec.IsWithin(new VFValue(10.15, UnitType.Voltage), 10.0));
            Assert.False(spec.IsWithin(new VFValue(10.25, UnitType.Voltage), 10.0));
            Assert.False(spec.IsWithin(new VFValue(9.75, UnitType.Voltage), 10.0));
            // Without a set value only the absolute band applies.
            Assert.False(spec.IsWithin(new VFValue(0.15, UnitType.Voltage)));
            // Uncertainty narrows the band: 0.2 - 0.1 < 0.15.
            Assert.False(spec.IsWithin(new VFUncertainValue("m", 10.15, 0.1, UnitType.Voltage), 10.0));
            // NaN never counts as within the limits.
            Assert.False(spec.IsWithin(new VFValue(double.NaN, UnitType.Voltage), 10.0));
        }

        [Fact]
        public void HdmiDataPacket_ConvertsBetweenBytesAndBitStrings()
        {
            // Bit strings hold each byte least-significant bit first.
            var packet = new DataPacket(new byte[] { 0x82, 0x02, 0x0D, 0x55 });
            // The first three bytes make up the 24-bit header and the fourth the 8-bit data.
            Assert.Equal("010000010100000010110000", packet.sHeader);
            Assert.Equal("10101010", packet.sData);
            Assert.Equal(DataPacketE.AviInfo, packet.PacketType);

            // Writing the header string rewrites the header bytes and the packet type but leaves
            // the data bytes alone.
            packet.sHeader = "100000011000000000000000";
            Assert.Equal(new byte[] { 0x81, 0x01, 0x00 }, packet.bHeader);
            Assert.Equal(DataPacketE.VendorSpecific, packet.PacketType);
            Assert.Equal(new byte[] { 0x55 }, packet.bData);

            // A packet made from another is a copy: changing it leaves the original as it was.
            var copy = new DataPacket(packet);
            copy.sHeader = "010000010100000010110000";
            Assert.Equal(new byte[] { 0x81, 0x01, 0x00 }, packet.bHeader);
        }

        [Fact]
        public void HdmiColorScale_KeepsItsColourBarsThroughSerialization()
        {
            // Colour bars with non-default intensity, repetition and aspect ratio let the round
            // trip show that each setting survives.
            var scale = new ColorScale(8) { ColorSource = ColorSourceE.ColorBar, ColorBarIntensity = 100, PixelRepetition = 2, AspectRatio = AspectRatioE.A21_9 };
            var stream = new MemoryStream();
            // BinaryFormatter needs ColorScale and the objects it holds to be serializable; the
            // round trip runs entirely in memory.
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Serialize(stream, scale);
            stream.Position = 0;
            var restored = (ColorScale)formatter.Deserialize(stream);

            int red, green, blue;
            scale.GetColor(0, 0, out red, out green, out blue);
            // A non-zero red at pixel (0, 0) shows the colour bar is really drawn, so the equal
            // value after the round trip means something.
            Assert.NotEqual(0, red);
            int restoredRed;
            restored.GetColor(0, 0, out restoredRed, out green, out blue);
            Assert.Equal(red, restoredRed);
            Assert.Equal(new object[] { 100, 2, AspectRatioE.A21_9 }, new object[] { restored.ColorBarIntensity, restored.PixelRepetition, restored.AspectRatio });
        }

        [Fact]
        public void ClimateChamber_SetsTheChannelsThatStatesAreGivenFor()
        {
            var chamber = new VFClimateChamber { NumberOfDigitalChannels = 4 };
            // States are given for two of the four channels; the test expects the other two to
            // read back as false.
            Assert.True(chamber.SetDigitalChannels(new[] { true, false }));
            bool[] states;
            chamber.GetDigitalChannelStates(out states);
            Assert.Equal(new[] { true, false, false, false }, states);
        }

        [Fact]
        public void SwitchSupport_FindsNoRouteThroughALoopOfCables()
        {
            // The cable from b back to c makes a loop inside the switch; no route leads to Dst.
            var switches = new SwitchSupport();
            // Src and Dst have no internal links; Sw links a with b and c with b.
            switches.AddInstrument("Src", new[] { "out" }, new System.Collections.Generic.List<SwitchConnection>());
            switches.AddInstrument("Sw", new[] { "a", "b", "c" }, new System.Collections.Generic.List<SwitchConnection>
                { new SwitchConnection("a", "b"), new SwitchConnection("c", "b") });
            switches.AddInstrument("Dst", new[] { "in" }, new System.Collections.Generic.List<SwitchConnection>());
            switches.AddConnection("Src", "out", "Sw", "a");
            // This cable from b back to c closes the loop, and no cable reaches Dst at all, so the
            // search is expected to end with an exception rather than circle.
            switches.AddConnection("Sw", "b", "Sw", "c");

            Assert.Throws<Exception>(() => switches.MakeConnectionNew("Src", "out", "Dst", "in"));
        }

        [Fact]
        public void InstrumentManager_LoadsDriversFromSettingsOnlineAndOffline()
        {
            // Driver DLL names without a path are looked up next to TelbeRen.ValiFrame.Base.dll.
            string settings = Path.Combine(m_Dir, "ValiFrame.vset");
            // Each InstrumentN folder gives the driver DLL, an Offline flag, an address and an
            // optional description; Instrument1 names a DLL that does not exist.
            File.WriteAllText(settings, @"<?xml version=""1.0"" encoding=""utf-8""?>
<Folder name=""ValiFrame""><Folder name=""Station""><Folder name=""Instruments"">
  <Folder name=""Instrument0""><Property name=""Dll"">TelbeRen.ValiFrame.Instruments.N7016A.dll</Property>
    <Property name=""Offline"">true</Property><Property name=""Address"">switch-a</Property></Folder>
  <Folder name=""Instrument1""><Property name=""Dll"">NoSuchDriver.dll</Property><Property name=""Offline"">true</Property></Folder>
  <Folder name=""Instrument2""><Property name=""Dll"">TelbeRen.ValiFrame.Instruments.N7016A.dll</Property>
    <Property name=""Offline"">false</Property><Property name=""Address"">switch-b</Property><Property name=""Description"">Lab switch</Property></Folder>
</Folder></Folder></Folder>");
            VFXml2Serializer.Instance.LoadSettingsFile(settings);

            var manager = new VFInstrumentManager();
            // LoadInstruments still returns true when one of the drivers fails to load.
            Assert.True(manager.LoadInstruments("Station/Instruments"));
            // The driver that does not load is skipped.
            Assert.Equal(2, manager.InstrumentList.Count);
            // The list follows the folders that loaded, so Instrument0 and Instrument2 become
            // indexes 0 and 1.
            IVFInstrument offline = manager.InstrumentList[0], online = manager.InstrumentList[1];
            Assert.Equal("TelbeRen.ValiFrame.Instruments.VFN7016A", offline.GetType().FullName);
            // The Offline setting appears as DoNotConnect.
            Assert.True(offline.DoNotConnect);
            Assert.Equal("switch-a", offline.Address);
            Assert.False(online.DoNotConnect);
            Assert.Equal("switch-b", online.Address);
            Assert.Equal("Lab switch", online.Description);

            // Offline instruments are not connected.
            manager.AddInstrumentInUse(offline.GetType(), 0);
            // Connecting succeeds overall while the offline instrument stays unconnected.
            Assert.True(manager.ConnectInstruments());
            Assert.False(offline.Connected);

            // The replacement keeps position, mode and address.
            Assert.True(manager.ReplaceInstrument(offline.GetType(), 1, "TelbeRen.ValiFrame.Instruments.N7016A.dll"));
            // A new driver object takes index 1.
            Assert.NotSame(online, manager.InstrumentList[1]);
            Assert.False(manager.InstrumentList[1].DoNotConnect);
            Assert.Equal("switch-b", manager.InstrumentList[1].Address);
            // Only indexes 0 and 1 exist, so replacing at index 2 throws.
            Assert.Throws<ApplicationException>(() => manager.ReplaceInstrument(offline.GetType(), 2, "TelbeRen.ValiFrame.Instruments.N7016A.dll"));
        }
    }
}
