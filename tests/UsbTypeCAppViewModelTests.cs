/*
 * Tests the USB Type-C app's main view model without a window, on the N7018A fixture. Each test
 * rebuilds the model and view model through SimpleIoc as at start-up, drives them through their
 * commands, and checks view-model properties or, for LFPS, FPGA registers read by a second driver.
 * Most tests start from ConnectedAsConsumer, which connects the device and then establishes a CC1,
 * consumer, DFP, USB 3.1 connection, so the device connect must come before connection settings
 * are chosen and applied.
 */
using System;
using System.Linq;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using Keysight.Velmevio.Apps.UsbTypeCIaController.Models;
using Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A;
using Keysight.Velmevio.Apps.UsbTypeCIaController.ViewModels;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    /// <summary>
    /// The USB Type-C app's main view model without a window, on the N7018A fixture stand-in.
    /// </summary>
    [Collection("N7018A fixture")]
    public class UsbTypeCAppViewModelTests
    {
        /// <summary>
        /// Wires the model and view model up as the app's start-up does.
        /// </summary>
        private static MainViewModel NewViewModel()
        {
            // SimpleIoc.Default is process-wide, so registrations and instances left by the
            // previous test are cleared first.
            SimpleIoc.Default.Reset();
            SimpleIoc.Default.Register<MainViewModel>();
            // ViewModelLocator resolves its view models through the ServiceLocator, so the
            // provider must be set before it is created.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // The model is built with no command-line arguments; the reference is not kept.
            new MainModel(new string[0]);
            return new ViewModelLocator().Main;
        }

        private static MainViewModel ConnectedAsConsumer()
        {
            MainViewModel viewModel = NewViewModel();
            // Commands are executed with a null parameter; the device is connected before any
            // connection setting is chosen.
            viewModel.DeviceConnectCmd.Execute(null);
            viewModel.SelectedConfigChannel = ConfigChannelOption.CC1;
            viewModel.SelectedPowerRole = PowerRoleOption.Consumer;
            viewModel.SelectedDataRole = DataRoleOption.DFP;
            viewModel.SelectedOperatingMode = OperatingModeOption.Usb3_1;
            viewModel.EstablishConnectionCmd.Execute(null);
            return viewModel;
        }

        /// <summary>
        /// A second driver on the same fixture, to look at its FPGA registers.
        /// </summary>
        private static uint FpgaRegister(byte address)
        {
            // A separate driver on the same fixture, so reads do not go through the view model
            // under test.
            var driver = new N7018ADriver();
            Assert.True(driver.Connect());
            return driver.Read32FpgaRegister(address);
        }

        [Fact]
        public void ConnectReportsTheFixtureConnected()
        {
            MainViewModel viewModel = NewViewModel();

            viewModel.DeviceConnectCmd.Execute(null);

            Assert.True(viewModel.IsConnected);
            Assert.Equal("Connected", viewModel.ControllerConnectionStatus);
        }

        [Fact]
        public void EstablishConnectionAppliesTheSelectedSettings()
        {
            MainViewModel viewModel = NewViewModel();
            viewModel.DeviceConnectCmd.Execute(null);
            viewModel.SelectedConfigChannel = ConfigChannelOption.CC2;
            viewModel.SelectedPowerRole = PowerRoleOption.Consumer;
            viewModel.SelectedDataRole = DataRoleOption.UFP;
            viewModel.SelectedOperatingMode = OperatingModeOption.DisplayPort2_2;

            viewModel.EstablishConnectionCmd.Execute(null);

            Assert.Equal(ConfigChannelOption.CC2, viewModel.ConfiguredConfigChannel);
            Assert.Equal(PowerRoleOption.Consumer, viewModel.ConfiguredPowerRole);
            Assert.Equal(DataRoleOption.UFP, viewModel.ConfiguredDataRole);
            Assert.Equal(OperatingModeOption.DisplayPort2_2, viewModel.ConfiguredOperatingMode);
            // The DUT takes the power role opposite to the one configured: Consumer here gives
            // Provider.
            Assert.Equal(PowerRoleOption.Provider, viewModel.DutPowerRole);
        }

        [Fact]
        public void RefreshPdoListShowsTheDutsProviderPdos()
        {
            MainViewModel viewModel = ConnectedAsConsumer();

            viewModel.RefreshPdoListCmd.Execute(null);

            TypeCPdo pdo = Assert.Single(viewModel.AvailablePdos);
            // The same single 5 V, 3 A PDO that the DUT offers in the fixture tests.
            Assert.Equal(new[] { 5m, 3m }, new[] { pdo.MinVoltage, pdo.Current });
        }

        [Fact]
        public void SelectedPdoBecomesTheContractWithTheRequestedCurrent()
        {
            MainViewModel viewModel = ConnectedAsConsumer();
            viewModel.RefreshPdoListCmd.Execute(null);

            // The first listed PDO is selected and 2 A requested before the contract is set up.
            viewModel.SelectPdoCmd.Execute(viewModel.AvailablePdos.First());
            viewModel.RequestCurrent = 2m;
            viewModel.SetupPowerContractCmd.Execute(null);
            // Status is refreshed before the contract text and selected voltage are checked.
            viewModel.RefreshStatusCmd.Execute(null);

            Assert.Equal("5.0", viewModel.SelectedMinV);
            Assert.Equal("Consumer - 5.0V/2.0A", viewModel.PowerContractConcise);
        }

        [Fact]
        public void RefreshStatusReadsTheConnectionAndVbus()
        {
            MainViewModel viewModel = ConnectedAsConsumer();

            viewModel.RefreshStatusCmd.Execute(null);

            Assert.Equal("Connected", viewModel.DataConnectionStatus);
            Assert.Equal("CC1", viewModel.CurrentConfigChannel);
            // VBUS is shown with one decimal and a V suffix.
            Assert.Equal("5.0V", viewModel.VbusReading);
        }

        [Fact]
        public void LfpsPingStopsPollingAndArmsThePing()
        {
            MainViewModel viewModel = ConnectedAsConsumer();
            // The first toggle enables polling, so the ping must turn it off again.
            viewModel.ToggleLfpsPollingCmd.Execute(null);
            viewModel.LfpsPingNumBursts = 3;

            viewModel.SendLfpsPingCmd.Execute(null);

            Assert.False(viewModel.LfpsPollingEnabled);
            uint ping = FpgaRegister(0x0A);
            // The top byte of register 0x0A holds 3, the burst count set above.
            Assert.Equal(0x03000011u, ping);
            // Bit 0 of register 0x0B is the polling enable, cleared by the ping.
            Assert.Equal(0u, FpgaRegister(0x0B) & 1);
        }

        [Fact]
        public void LfpsWarmResetArmsTheWarmResetOnTheSelectedOutput()
        {
            MainViewModel viewModel = ConnectedAsConsumer();
            // Only the other output stays selected for the warm reset.
            viewModel.LfpsTx1Enabled = false;

            viewModel.SendLfpsWarmResetCmd.Execute(null);

            uint ping = FpgaRegister(0x0A);
            // Bits 0 and 16 of register 0x0A must both be set.
            Assert.Equal(0x00010001u, ping & 0x00010001);
            // Shift binds tighter than &, so this reads bits 24 and 25; with TX1 off they hold 2.
            Assert.Equal(2u, ping >> 24 & 3);
        }

        [Fact]
        public void ToggleLfpsPollingSwitchesPollingOnAndOff()
        {
            MainViewModel viewModel = ConnectedAsConsumer();

            viewModel.ToggleLfpsPollingCmd.Execute(null);
            // Once polling is on, the button offers to disable it.
            Assert.Equal("Disable", viewModel.LfpsPollingToggleButtonString);
            // Bit 0 of register 0x0B follows each toggle: 1 after the first, 0 after the second.
            Assert.Equal(1u, FpgaRegister(0x0B) & 1);

            viewModel.ToggleLfpsPollingCmd.Execute(null);
            Assert.Equal(0u, FpgaRegister(0x0B) & 1);
        }

        [Fact]
        public void BreakConnectionClearsThePdosAndTheDataConnection()
        {
            MainViewModel viewModel = ConnectedAsConsumer();
            viewModel.RefreshPdoListCmd.Execute(null);

            // The break is followed by a status refresh before the PDO list and data connection
            // are checked.
            viewModel.BreakConnectionCmd.Execute(null);
            viewModel.RefreshStatusCmd.Execute(null);

            Assert.Empty(viewModel.AvailablePdos);
            Assert.Equal("Disconnected", viewModel.DataConnectionStatus);
        }

        [Fact]
        public void ConnectWithoutAFixtureReportsDisconnectedAndLogsWhy()
        {
            MainViewModel viewModel = NewViewModel();
            // Setting this variable to "0" makes the fixture report no devices for the connect
            // that follows.
            Environment.SetEnvironmentVariable("N7018A_STUB_DEVICES", "0");
            try
            {
                viewModel.DeviceConnectCmd.Execute(null);
            }
            finally
            {
                // Setting the variable to null removes it, even if the command throws, so later
                // tests see the fixture again.
                Environment.SetEnvironmentVariable("N7018A_STUB_DEVICES", null);
            }

            Assert.False(viewModel.IsConnected);
            Assert.Equal("Disconnected", viewModel.ControllerConnectionStatus);
            // The failed connect is logged with this line, ending in a newline.
            Assert.Contains("no devices found; aborting" + Environment.NewLine, viewModel.LogText);
        }
    }
}
