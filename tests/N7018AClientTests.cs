/*
 * Tests the VFN7018A driver end to end against the fixture behind a VFN7018AServer in this
 * process. Each test gets an instrument as the instrument manager would: made by its assembly's
 * instance creator, given the loopback address and connected through VFInstrumentManager. It then
 * drives the instrument and checks the effect through a second VFN7018AClient or an N7018ADriver
 * reading an FPGA register. xUnit builds the class fixture once for this class, so the remoting
 * server is started and the server type registered before any test runs.
 */
using System;
using System.Linq;
using Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Instruments.N7018A;
using TelbeRen.ValiFrame.Instruments.TypeC;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    /// <summary>
    /// The N7018A server runs in this process as the Remote Instruments Server runs it, on TCP port
    /// 10312, with the fixture stand-in (stubs/N7018ANative) behind it; the client reaches it on
    /// loopback. The port partner of the stand-in answers with the fixture's own capabilities.
    /// </summary>
    public class N7018AServerStarted
    {
        /// <summary>
        /// xUnit constructs this once for the test class through IClassFixture; the remoting server
        /// is started before VFN7018AServer is registered as its singleton type.
        /// </summary>
        public N7018AServerStarted()
        {
            VFRemoting.StartServer();
            VFRemoting.RegisterSingletonType<VFN7018AServer>();
        }
    }

    /// <summary>
    /// Membership in this collection runs these tests one at a time with the other fixture tests,
    /// since each helper below opens its own connection to the same fixture state.
    /// </summary>
    [Collection("N7018A fixture")]
    public class N7018AClientTests : IClassFixture<N7018AServerStarted>
    {
        // As VFInstrumentManager loads a driver: the assembly's VFInstanceCreator makes the instance.
        private static VFN7018A Created(bool offline)
        {
            // Load reports failure by returning false, which fails the test here; on success
            // creator is the assembly's instance creator.
            Assert.True(new VFComponentLoader().Load(typeof(VFN7018A).Assembly.Location, out VFComponent creator));
            var instrument = (VFN7018A)creator.CreateInstance();
            // With DoNotConnect set, the instrument answers without the fixture: firmware 0.0.0, a
            // fixed PDO list and a failed PDO contract, as the offline test checks.
            instrument.DoNotConnect = offline;
            return instrument;
        }

        private static VFN7018A Instrument(bool offline)
        {
            VFN7018A instrument = Created(offline);
            instrument.Address = "127.0.0.1";
            var manager = new VFInstrumentManager();
            manager.InstrumentList.Add(instrument);
            // Marks the instrument of this type at index 0 as in use; only in-use instruments are
            // returned by GetInstrumentInUse.
            manager.AddInstrumentInUse(typeof(VFN7018A), 0);
            // ConnectInstruments returns false if the connect fails, so a missing server fails the
            // test here rather than at the first call.
            Assert.True(manager.ConnectInstruments());
            return manager.GetInstrumentInUse<VFN7018A>();
        }

        private static VFN7018AClient Client()
        {
            // A second client on the same server, used to read back what the instrument under test
            // configured on the fixture.
            var client = new VFN7018AClient();
            client.Connect("127.0.0.1", 5000);
            return client;
        }

        private static bool SbuFlipped()
        {
            // A separate driver on the same fixture, so the register read reflects the state left
            // by the instrument under test.
            var fixture = new N7018ADriver();
            Assert.True(fixture.Connect());
            // Bit 0x100 of FPGA register 4 is the bit the fixture tests check for SBU reversal;
            // for example 0x104 & 0x100 = 0x100 gives true.
            return (fixture.Read32FpgaRegister(4) & 0x100) != 0;
        }

        [Fact]
        public void ConnectReportsTheServersFirmware()
        {
            VFN7018A n7018a = Instrument(offline: false);

            Assert.True(n7018a.Connected);
            // The firmware version reported through the server is the version of the assembly that
            // holds TypeCTestController.
            Assert.Equal(typeof(TypeCTestController).Assembly.GetName().Version, n7018a.GetFirmwareVersion());
        }

        [Fact]
        public void ConfigurationGivesTheFixtureTheOppositePowerRole()
        {
            VFN7018A n7018a = Instrument(offline: false);

            // The DUT is set up as a consumer, so the fixture must take the provider role, as the
            // client's read-back below shows.
            n7018a.SetConfiguration(DataRoleE.UFP, ConfigChannelE.CC2, PdoPowerRoleE.Consumer, false);

            VFN7018AClient fixture = Client();
            Assert.Equal(PowerRoleE.Provider, fixture.ConfiguredPowerRole);
            Assert.Equal(DataRoleE.UFP, fixture.ConfiguredDataRole);
            Assert.Equal(ConfigChannelE.CC2, fixture.ConfiguredConfigChannel);
        }

        [Fact]
        public void PdoListHoldsTheDutsProviderPdos()
        {
            VFN7018A n7018a = Instrument(offline: false);
            n7018a.SetPdoContractToDUT(TypeCPDO.Custom(9, 2, PdoPowerRoleE.Consumer));

            // Only provider entries are kept; consumer entries in the same list are ignored.
            var providerPdos = n7018a.GetPdoList().Where(p => p.PowerRole == PdoPowerRoleE.Provider);

            // The int and double literals make a double array; the pairs flatten to 5 V/0.15 A and
            // then 9 V/2 A.
            Assert.Equal(new[] { 5, 0.15, 9, 2 }, providerPdos.SelectMany(p => new[] { p.Voltage, p.Current }));
        }

        [Fact]
        public void PdoContractFromAProviderDutMakesTheFixtureConsume()
        {
            VFN7018A n7018a = Instrument(offline: false);

            // A provider DUT contract at 12 V/1.5 A; the call returns true only when the contract
            // is set up.
            Assert.True(n7018a.SetPdoContractToDUT(TypeCPDO.Custom(12, 1.5, PdoPowerRoleE.Provider)));

            VFN7018AClient fixture = Client();
            Assert.Equal(PowerRoleE.Consumer, fixture.ConfiguredPowerRole);
            Assert.Equal(DataRoleE.UFP, fixture.ConfiguredDataRole);
            // The last argument is the decimal precision, so the VBUS reading must round to 12.0.
            Assert.Equal(12.0, n7018a.GetVoltageAtVbus(), 1);
        }

        [Fact]
        public void AltModeReachesTheFixture()
        {
            VFN7018A n7018a = Instrument(offline: false);

            // The alternate mode must reach the fixture itself: GetAltMode reads it back and a
            // separate client sees the DisplayPort connection in the data status register.
            Assert.True(n7018a.SetAltMode(TypeCOperatingModeE.DisplayPort4Lane));

            Assert.Equal(TypeCOperatingModeE.DisplayPort4Lane, n7018a.GetAltMode());
            Assert.True(Client().ReadDataStatusRegister().DisplayPortConnection);
        }

        [Fact]
        public void FlipSbuReversesTheSbuLines()
        {
            VFN7018A n7018a = Instrument(offline: false);
            // Puts the fixture in USB 3.1 mode before flipping, so the flips start from an
            // unflipped SBU state.
            n7018a.SetAltMode(TypeCOperatingModeE.Usb3_1);

            // FlipSBU toggles the reversal, so two calls return the SBU lines to their first
            // state.
            n7018a.FlipSBU();
            Assert.True(SbuFlipped());
            n7018a.FlipSBU();
            Assert.False(SbuFlipped());
        }

        [Fact]
        public void VbusIsCorrectUntilTheConnectionBreaks()
        {
            VFN7018A n7018a = Instrument(offline: false);
            n7018a.SetPdoContractToDUT(TypeCPDO.Custom(15, 3, PdoPowerRoleE.Consumer));

            // Right after a 15 V contract, VBUS is expected to match it; once the connection is
            // broken it no longer does.
            Assert.True(n7018a.IsVbusVoltageCorrect());
            n7018a.BreakConnectionToDUT();
            Assert.False(n7018a.IsVbusVoltageCorrect());
        }

        [Fact]
        public void NoServerAtTheAddressFailsTheConnect()
        {
            // Created rather than Instrument, so no manager connect happens and the failing
            // Connect below is the first attempt.
            VFN7018A n7018a = Created(offline: false);

            // Port 1 on loopback is expected to have no listener; the failed connect surfaces as
            // ApplicationException and must leave Connected false.
            Assert.Throws<ApplicationException>(() => n7018a.Connect("127.0.0.1:1", TimeSpan.FromSeconds(5), true, true));
            Assert.False(n7018a.Connected);
        }

        [Fact]
        public void OfflineInstrumentWorksWithoutTheFixture()
        {
            VFN7018A n7018a = Instrument(offline: true);

            Assert.Equal(new Version(0, 0, 0), n7018a.GetFirmwareVersion());
            // The offline PDO list has fixed voltages 5, 12 and 5, regardless of any fixture.
            Assert.Equal(new[] { 5.0, 12, 5 }, n7018a.GetPdoList().Select(p => p.Voltage));
            Assert.False(n7018a.SetPdoContractToDUT(TypeCPDO.Custom(9, 2, PdoPowerRoleE.Provider)));
        }
    }
}
