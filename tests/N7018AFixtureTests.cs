/*
 * Tests TypeCTestController directly on the fixture. Each test connects a fresh controller, drives
 * it and checks the results against FPGA registers, the PD controller flash and the image files in
 * the "images" folder next to the assembly. It also defines the "N7018A fixture" collection, which
 * disables parallel runs because every test on the fixture shares its single in-process state. The
 * checks depend on connect loading the FPGA and a PD controller image, and on establishing a
 * connection replacing that image with the one for the chosen role.
 */
using System.IO;
using System.Linq;
using Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A;
using Xunit;

namespace TelbeRen.ValiFrame.Tests
{
    /// <summary>
    /// Tests that drive the N7018A fixture stand-in (stubs/N7018ANative) share its one in-process
    /// state, so they run one at a time in this collection.
    /// </summary>
    [CollectionDefinition("N7018A fixture", DisableParallelization = true)]
    public class N7018AFixtureCollection
    {
    }

    /// <summary>
    /// Shares the serialized collection defined above with the client and view-model tests that use
    /// the same fixture.
    /// </summary>
    [Collection("N7018A fixture")]
    public class N7018AFixtureTests
    {
        /// <summary>
        /// Images are looked up in an "images" folder beside the assembly that holds
        /// TypeCTestController.
        /// </summary>
        private static string ImagePath(string name) =>
            Path.Combine(Path.GetDirectoryName(typeof(TypeCTestController).Assembly.Location), "images", name);

        /// <summary>
        /// Every test starts from its own connected controller; Connect returns false on failure,
        /// which fails the test here.
        /// </summary>
        private static TypeCTestController Connected()
        {
            var controller = new TypeCTestController();
            Assert.True(controller.Connect());
            return controller;
        }

        private static byte[] PdControllerFlash(TypeCTestController controller)
        {
            var flash = new MemoryStream();
            // Reads the flash range given by 0 and 1024 into the stream; callers compare the
            // result with whole image files, so the lengths must match as well as the bytes.
            Assert.True(controller.Driver.ReadUsbControllerImage(flash, 0, 1024));
            return flash.ToArray();
        }

        [Fact]
        public void ConnectLoadsTheFpgaAndAKnownPdControllerImage()
        {
            var controller = Connected();

            Assert.True(controller.IsConnected());
            byte[] fpgaImage = File.ReadAllBytes(ImagePath("N7018_FPGA_image.bin"));
            // BitConverter takes the first four bytes of the FPGA image in the machine's byte
            // order and compares them with FPGA register 0 after the load.
            Assert.Equal(System.BitConverter.ToUInt32(fpgaImage, 0), controller.Driver.Read32FpgaRegister(0));
            byte[] flash = PdControllerFlash(controller);
            // ImagePath("x") is only a way to get the images folder; any file matching
            // N7018_*_all.bin may be the loaded image.
            var images = Directory.GetFiles(Path.GetDirectoryName(ImagePath("x")), "N7018_*_all.bin");
            // Passes if the flash read equals at least one of the candidate images byte for byte.
            Assert.Contains(images, image => File.ReadAllBytes(image).SequenceEqual(flash));
        }

        [Fact]
        public void EstablishConnectionSetsPowerRoleDataRoleAndConfigChannel()
        {
            var controller = Connected();

            // A provider on CC2 with the UFP data role and USB 3.1, which the asserts below read
            // back from the controller and its flash.
            controller.EstablishConnection(ConfigChannel.CC2, PowerRole.Provider, DataRole.UFP, OperatingMode.Usb3_1);

            Assert.Equal(ConfigChannel.CC2, controller.ReadConnectedConfigChannelLine());
            Assert.Equal(TypeCTestController.Status.PortRole.Provider, controller.ReadStatusRegister().PortRoleStatus);
            Assert.Equal(DataRole.UFP, controller.CurrentConnectionSettings.DataRole);
            // For this provider setup, the flash must hold exactly the N7018_src_usb_all.bin
            // image.
            Assert.Equal(File.ReadAllBytes(ImagePath("N7018_src_usb_all.bin")), PdControllerFlash(controller));
            // The default power contract: PP_5V on (bit 0), the four PROG POWER optos off (bits 1-4).
            Assert.Equal(1u, controller.Driver.Read32FpgaRegister(3) & 0x1F);
        }

        [Fact]
        public void ReadDutProviderPdosParsesTheSourceCapabilities()
        {
            var controller = Connected();
            // With the fixture as consumer, the DUT is the side that offers source capabilities.
            controller.EstablishConnection(ConfigChannel.CC1, PowerRole.Consumer, DataRole.DFP, OperatingMode.Usb3_1);

            // The DUT offers exactly one PDO; Assert.Single fails on zero or several.
            TypeCPdo pdo = Assert.Single(controller.ReadDutProviderPdos());

            // A fixed supply has equal minimum and maximum voltage: 5 V, 5 V at 3 A.
            Assert.Equal(new[] { 5m, 5m, 3m }, new[] { pdo.MinVoltage, pdo.MaxVoltage, pdo.Current });
            Assert.Equal(TypeCPdo.SupplyType.Fixed, pdo.Type);
        }

        [Fact]
        public void PresentConsumerPdoSetsUpThatContract()
        {
            var controller = Connected();
            controller.EstablishConnection(ConfigChannel.CC1, PowerRole.Consumer, DataRole.DFP, OperatingMode.Usb3_1);

            // Offers the DUT a 9 V fixed 2 A consumer PDO with its extension; the call returns
            // true once the contract is set up.
            Assert.True(controller.PresentConsumerPdo(new TypeCPdo(9, 9, 2, TypeCPdo.SupplyType.Fixed), new TypeCPdoExtension(0.1m, 2m)));

            TypeCPdo contract = controller.ReadActiveContractPdo();
            Assert.Equal(new[] { 9m, 2m }, new[] { contract.MinVoltage, contract.Current });
            // After the call the DUT's consumer list holds the default 5 V entry followed by the
            // new 9 V one.
            Assert.Equal(new[] { 5m, 9m }, controller.ReadDutConsumerPdos().Select(p => p.MinVoltage));
        }

        [Fact]
        public void DisplayPortOnCc1FlipsSbuAndReportsTheAlternateMode()
        {
            var controller = Connected();

            // DisplayPort on CC1 is the case in which the controller reverses the SBU lines on its
            // own.
            controller.EstablishConnection(ConfigChannel.CC1, PowerRole.Provider, DataRole.DFP, OperatingMode.DisplayPort4Lane);

            Assert.True(controller.ReadDataStatusRegister().DisplayPortConnection);
            // Bit 0x100 of FPGA register 4 is the SBU reversal bit, the same one the client tests
            // read.
            Assert.Equal(0x100u, controller.Driver.Read32FpgaRegister(4) & 0x100);
        }

        [Fact]
        public void ForcedSbuReversalIsReadBackOnTheNextConnect()
        {
            var controller = Connected();
            // Asks for SBU reversal explicitly on a USB 3.1 connection, where it would not
            // otherwise be set.
            controller.EstablishConnection(ConfigChannel.CC1, PowerRole.Consumer, DataRole.DFP, OperatingMode.Usb3_1, forceSbuLineReversal: true);

            // A second controller connecting to the same fixture must read the forced reversal
            // back from the fixture's state.
            var next = Connected();

            Assert.True(next.CurrentConnectionSettings.ForceSbuLineReversal);
        }

        [Fact]
        public void VbusFollowsTheContractAndDropsWhenTheConnectionBreaks()
        {
            var controller = Connected();
            controller.EstablishConnection(ConfigChannel.CC1, PowerRole.Provider, DataRole.DFP, OperatingMode.Usb3_1);
            // A 15 V 3 A provider PDO; VBUS is then read through the converted ADC channel.
            Assert.True(controller.PresentProviderPdo(new TypeCPdo(15, 15, 3, TypeCPdo.SupplyType.Fixed)));

            // Precision 1: the reading must round to 15.0, and to 0.0 after the break.
            Assert.Equal(15.0, controller.Driver.ReadConvertedAdcValue(N7018ADriver.AdcChannel.VoltageAtVbus), 1);
            controller.BreakConnection();
            Assert.Equal(0.0, controller.Driver.ReadConvertedAdcValue(N7018ADriver.AdcChannel.VoltageAtVbus), 1);
        }

        [Fact]
        public void AdcReadAfterDisconnectThrows()
        {
            var controller = Connected();
            // After Disconnect, the driver's ADC read fails with its own AdcReadFailedException
            // rather than returning a value.
            controller.Disconnect();

            Assert.Throws<N7018ADriver.AdcReadFailedException>(
                () => controller.Driver.ReadConvertedAdcValue(N7018ADriver.AdcChannel.VoltageAtVbus));
        }
    }
}
