using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A
{
    /// <summary>
    /// Controller for the Type C test/compliance fixture (product name N7018A). The fixture's FPGA and TI USB controller are programmed with image files stored in the "images" folder next to this assembly.
    /// </summary>
    public class TypeCTestController
    {
        /// <summary>
        /// Driver access to the FPGA and USB controller in the fixture.
        /// </summary>
        public N7018ADriver Driver { get; private set; }

        /// <summary>
        /// The last connection settings used to connect to the DUT.
        /// </summary>
        public ConnectionSettings CurrentConnectionSettings { get; private set; }

        private string lastImageName = "";  //!< @brief The name of the last known TI image that was loaded in the TI USB controller.
        private TypeCPdo defaultSinkPdoPos1 = new TypeCPdo(5, 5, 0.1M, TypeCPdo.SupplyType.Fixed);
        private TypeCPdoExtension defaultSinkPdoExtPos1 = new TypeCPdoExtension(0.1M, 0.1M, false);
        private TypeCPdo defaultSourcePdoPos1 = new TypeCPdo(5, 5, 0.150M, TypeCPdo.SupplyType.Fixed);
        private static Dictionary<String, ImageConfig> Sha1HashToImageConfig = new Dictionary<String, ImageConfig>();
        private static bool Sha1HashToImageConfigPopulated = false;

        /// <summary>
        /// Both DisplayPort modes share the "dp" images, so their connections differ only in pin
        /// assignment and SBU orientation, not in image.
        /// </summary>
        private static Dictionary<OperatingMode, String> OpModeToImageString = new Dictionary<OperatingMode, String>()
        {
            {OperatingMode.Usb3_1, "usb"},
            {OperatingMode.DisplayPort4Lane, "dp"},
            {OperatingMode.DisplayPort2_2, "dp"},
            {OperatingMode.Thunderbolt, "tblt"},
            {OperatingMode.UsbSourceDemo, "DEMO"}
        };
        private static Dictionary<PowerRole, String> PowerRoleToImageString = new Dictionary<PowerRole, String>()
        {
            {PowerRole.Provider, "src"},
            {PowerRole.Consumer, "snk"}
        };

        public enum LfpsOutputSelection
        {
            None,
            Tx1,
            Tx2,
            Both_Tx1_Tx2,
        }

        public enum UsbSpeedCapability
        {
            SS_5Gbps,
            SSP_10Gbps,
        }

        const byte FpgaVersionRegister = 0x00;

        // TI USB controller registers and lengths
        const byte DpSidConfigRegister = 0x51;
        const int DpSidConfigRegisterLength = 5;

        // FPGA type-C registers
        const byte FpgaConnDirReg = 4;
        const UInt32 CcConnBitMask = 0xff;
        const UInt32 SbuFlippedBitMask = 0x0100;

        const byte FpgaGpioRegister = 3;

        const byte TxSinkCapabilitiesRegister = 0x33;
        const byte TxSinkCapabilitiesLength = 57;

        const byte TxSourceCapabilitiesRegister = 0x32;
        const byte TxSourceCapabilitiesLength = 31;

        const String GetSourceCapabilitiesCommand = "GSrC";
        const byte RxSourceCapabilitiesRegister = 0x30;
        const byte RxSourceCapabilitiesLength = 29;

        const String GetSinkCapabilitiesCommand = "GSkC";
        const byte RxSinkCapabilitiesRegister = 0x31;
        const byte RxSinkCapabilitiesLength = 29;

        const byte ActiveContractPdoRegister = 0x34;
        const byte ActiveContractPdoRegisterLength = 6;

        const byte DataStatusRegister = 0x5F;
        const byte DataStatusRegisterLength = 4;

        const byte StatusRegister = 0x1A;
        const byte StatusRegisterLength = 4;

        // PD TI controller doesn't allow full image flash, only image updates (partial flashing regions only)
        const uint pdControllerImageOffset = 0x0000;
        private bool pdControllerImageSizeInitialized = false;
        private uint pdControllerImageSize;

        #region PingControl and ScdLbpmControl register access
        /// <summary>
        /// Enables the fixture circuitry to (periodically) send 2 bursts of LFPS Ping signals (to get the DUT to exit it's sleep mode). Also triggers 1-burst of LFPS Polling 
        /// signal (for DUT compliance). It automatically disables LFPS polling.
        /// </summary>
        /// <param name="enabledOutputs"> Selector that determines which transmitters the LFPS signals will be generated from: Tx1, Tx2, Both, or None</param>
        /// <param name="numBursts"> Controls whether a single 2-burst ping is sent, or if it is to be repeatedly sent at 5 second intervals. Typically the latter case is used.</param>
        /// <returns></returns>
        public bool SendLfpsPing(LfpsOutputSelection enabledOutputs, int numBursts)
        {
            // Polling is stopped first so the ping and polling sequences are never both enabled on
            // the transmitters.
            DisableLfpsPolling();

            PingControlRegister reg = new PingControlRegister();
            reg.PingEnable = true;
            reg.ContinuousMode = false;
            // numBursts is truncated to a byte and then stored minus one in a five-bit field, so
            // only 1 to 32 round-trip unchanged; 0 behaves like 1.
            reg.NumPings = (byte)numBursts;
            reg.WarmResetEnable = false;
            reg.EnabledOutputs = enabledOutputs;

            return PingControlRegister.Set(Driver, reg);
        }

        /// <summary>
        /// Enables the fixture circuitry to send LFPS Warm Reset signals.
        /// </summary>
        /// <returns></returns>
        public bool SendLfpsWarmReset(LfpsOutputSelection enabledOutputs)
        {
            // As with pings, polling is turned off before the warm reset is armed.
            DisableLfpsPolling();
            PingControlRegister reg = new PingControlRegister();
            reg.PingEnable = true;
            reg.WarmResetEnable = true;
            reg.EnabledOutputs = enabledOutputs;

            return PingControlRegister.Set(Driver, reg);
        }

        private bool DisableLfpsPing()
        {
            PingControlRegister reg = new PingControlRegister();
            reg.PingEnable = false;
            reg.WarmResetEnable = false;

            return PingControlRegister.Set(Driver, reg);
        }

        public bool ReadLfpsPollingEnabled()
        {
            ScdLbpmControlRegister reg = ScdLbpmControlRegister.Read(Driver);
            return reg.Enable;
        }
        /// <summary>
        /// Enables the fixture to continuously send LFPS polling signals until commanded to stop with DisableLfpsPolling()
        /// </summary>
        /// <param name="enabledOutputs">Selector that determines which transmitters the LFPS signals will be generated from: Tx1, Tx2, Both, or None</param>
        /// <param name="scdCount">Number of SCD symbols to send between LFPS polling bursts</param>
        /// <param name="lbpmCapByteRepeatCount">Number of repeats each lbpm/capability byte symbol </param>
        /// <param name="speedCapability">SCD Speed capability setting </param>
        /// <returns></returns>
        public bool EnableLfpsPolling(LfpsOutputSelection enabledOutputs, int scdCount, int lbpmCapByteRepeatCount, UsbSpeedCapability speedCapability)
        {
            // enable polling
            DisableLfpsPing();
            // Only the output-select bits are changed here; the ping enable bits cleared by
            // DisableLfpsPing are left alone.
            PingControlRegister.EnableOutputs(Driver, enabledOutputs);

            ScdLbpmPatternsRegister.SetSpeedCapability(Driver, speedCapability);

            ScdLbpmControlRegister reg = new ScdLbpmControlRegister();

            reg.Enable = true;
            reg.ScdCount = (byte)scdCount;
            reg.LbpmCapByteCount = (byte)lbpmCapByteRepeatCount;

            return ScdLbpmControlRegister.Set(Driver, reg);
        }

        /// <summary>
        /// Disables sending LFPS polling signals.
        /// </summary>
        /// <returns>True if successful, false otherwise</returns>
        public bool DisableLfpsPolling()
        {
            ScdLbpmControlRegister reg = new ScdLbpmControlRegister();

            reg.Enable = false;

            return ScdLbpmControlRegister.Set(Driver, reg);
        }

        private class PingControlRegister
        {
            const byte Address = 0x0A;

            const int PingEnableBit = 0;
            const int ContinuousModeBit = 1;
            const int NumPingsStartBit = 3;
            const int NumPingsEndBit = 7;
            const int WarmResetEnableBit = 16;
            const int OutputEnableStartBit = 24;
            const int OutputEnableEndBit = 25;

            public bool PingEnable { get; set; }
            public bool ContinuousMode { get; set; }
            public byte NumPings { get; set; }
            public bool WarmResetEnable { get; set; }
            public LfpsOutputSelection EnabledOutputs { get; set; }

            public PingControlRegister()
            {
                // set default values. Not specifying or explicitly setting a PingControlRegister field 
                // will cause the controller to operate with the default value it was built with.
                PingEnable = false;
                ContinuousMode = false;
                NumPings = 1;
                WarmResetEnable = false;
                EnabledOutputs = LfpsOutputSelection.None;
            }

            public static bool Set(N7018ADriver driver, PingControlRegister reg)
            {
                // Read-modify-write: bits outside the fields listed here keep whatever the FPGA
                // already held.
                UInt32 data = driver.Read32FpgaRegister(Address);

                data = reg.PingEnable ? SetBit(data, PingEnableBit) : ClearBit(data, PingEnableBit);
                data = reg.ContinuousMode ? SetBit(data, ContinuousModeBit) : ClearBit(data, ContinuousModeBit);
                // NumPings: 0->1, 1->2, 2->3, 3->4, 4->5, 5->6, 6->7, 7->8
                uint o = (uint)(reg.NumPings > 0 ? reg.NumPings - 1 : 0);
                // Bits 3-7 form a five-bit field, so values above 31 after the minus-one are
                // masked off by SetBitsUintVal rather than rejected.
                data = SetBitsUintVal(data, NumPingsStartBit, NumPingsEndBit, o);
                data = reg.WarmResetEnable ? SetBit(data, WarmResetEnableBit) : ClearBit(data, WarmResetEnableBit);
                // Only bits 24-25 are touched, so the four LfpsOutputSelection values map
                // one-to-one onto the two-bit field.
                data = SetBitsUintVal(data, OutputEnableStartBit, OutputEnableEndBit, OutputSelectionToUint(reg.EnabledOutputs));

                return driver.Write32FpgaRegister(Address, data);
            }

            public static PingControlRegister Read(N7018ADriver driver)
            {
                UInt32 data = driver.Read32FpgaRegister(Address);

                PingControlRegister reg = new PingControlRegister();
                reg.PingEnable = BitIsSet(data, PingEnableBit);
                reg.ContinuousMode = BitIsSet(data, ContinuousModeBit);
                // NumPings: 0->1, 1->2, 2->3, 3->4, 4->5, 5->6, 6->7, 7->8
                reg.NumPings = (byte)(ReadBitsUintVal(data, NumPingsStartBit, NumPingsEndBit) + 1);
                reg.WarmResetEnable = BitIsSet(data, WarmResetEnableBit);
                reg.EnabledOutputs = UintToOutputSelection(ReadBitsUintVal(data, OutputEnableStartBit, OutputEnableEndBit));

                return reg;
            }

            /* convenience method to set just EnabledOutputs */
            public static bool EnableOutputs(N7018ADriver driver, LfpsOutputSelection outputSelection)
            {
                UInt32 data = driver.Read32FpgaRegister(Address);
                data = SetBitsUintVal(data, OutputEnableStartBit, OutputEnableEndBit, OutputSelectionToUint(outputSelection));
                return driver.Write32FpgaRegister(Address, data);
            }

            private static LfpsOutputSelection UintToOutputSelection(uint value)
            {
                switch (value)
                {
                    case 0:
                        return LfpsOutputSelection.None;
                    case 1:
                        return LfpsOutputSelection.Tx1;
                    case 2:
                        return LfpsOutputSelection.Tx2;
                    case 3:
                        return LfpsOutputSelection.Both_Tx1_Tx2;
                    default:
                        throw new ArgumentException("Unhandled data value", nameof(value));
                }
            }

            private static uint OutputSelectionToUint(LfpsOutputSelection selection)
            {
                switch (selection)
                {
                    case LfpsOutputSelection.None:
                        return 0;
                    case LfpsOutputSelection.Tx1:
                        return 1;
                    case LfpsOutputSelection.Tx2:
                        return 2;
                    case LfpsOutputSelection.Both_Tx1_Tx2:
                        return 3;
                    default:
                        throw new ArgumentException("Unhandled enum value", nameof(selection));
                }
            }
        }

        private class ScdLbpmControlRegister
        {
            // FPGA type-C registers
            const byte Address = 0x0B;

            const int ScdLbpmEnableBit = 0;
            const int ScdCountStartBit = 11;
            const int ScdCountEndBit = 15;
            const int CapByteStartBit = 16;
            const int CapByteEndBit = 19;

            public bool Enable { get; set; }
            public byte ScdCount { get; set; }
            public byte LbpmCapByteCount { get; set; }

            public ScdLbpmControlRegister()
            {
                Enable = false;
                ScdCount = 16;
                LbpmCapByteCount = 4;
            }

            public static bool Set(N7018ADriver driver, ScdLbpmControlRegister reg)
            {
                UInt32 data = driver.Read32FpgaRegister(Address);

                data = reg.Enable ? SetBit(data, ScdLbpmEnableBit) : ClearBit(data, ScdLbpmEnableBit);
                // ScdCount: 0->1, 1->2, 2->3, 3->4, 4->5, 5->6, 6->7, 7->8
                byte o = (byte)(reg.ScdCount > 0 ? reg.ScdCount - 1 : 0);
                data = SetBitsUintVal(data, ScdCountStartBit, ScdCountEndBit, o);

                // Lbmp/CapByte
                byte p = (byte)(reg.LbpmCapByteCount > 0 ? reg.LbpmCapByteCount - 1 : 0);
                data = SetBitsUintVal(data, CapByteStartBit, CapByteEndBit, p);

                return driver.Write32FpgaRegister(Address, data);
            }

            public static ScdLbpmControlRegister Read(N7018ADriver driver)
            {
                UInt32 data = driver.Read32FpgaRegister(Address);

                ScdLbpmControlRegister reg = new ScdLbpmControlRegister();
                reg.Enable = BitIsSet(data, ScdLbpmEnableBit);
                // ScdCount: 0->1, 1->2, 2->3, 3->4, 4->5, 5->6, 6->7, 7->8
                reg.ScdCount = (byte)(ReadBitsUintVal(data, ScdCountStartBit, ScdCountEndBit) + 1);

                // Lbmp/CapByte
                reg.LbpmCapByteCount = (byte)(ReadBitsUintVal(data, CapByteStartBit, CapByteEndBit) + 1);

                return reg;
            }
        }

        private class ScdLbpmPatternsRegister
        {
            // FPGA type-C registers
            const byte Address = 0x0C;

            const int SpeedCapStartBit = 8;
            const int SpeedCapEndBit = 15;


            public UsbSpeedCapability SpeedCapability { get; set; }

            public ScdLbpmPatternsRegister()
            {
                SpeedCapability = UsbSpeedCapability.SS_5Gbps;
            }

            public static bool Set(N7018ADriver driver, ScdLbpmPatternsRegister reg)
            {
                UInt32 data = driver.Read32FpgaRegister(Address);

                data = SetBitsUintVal(data, SpeedCapStartBit, SpeedCapEndBit, SpeedCapabilityToUint(reg.SpeedCapability));

                return driver.Write32FpgaRegister(Address, data);
            }

            public static ScdLbpmPatternsRegister Read(N7018ADriver driver)
            {
                UInt32 data = driver.Read32FpgaRegister(Address);

                ScdLbpmPatternsRegister reg = new ScdLbpmPatternsRegister();

                reg.SpeedCapability = UintToSpeedCapability(ReadBitsUintVal(data, SpeedCapStartBit, SpeedCapEndBit));

                return reg;
            }

            /* convenience method to set just Speed Capability */
            public static bool SetSpeedCapability(N7018ADriver driver, UsbSpeedCapability speedCapability)
            {
                UInt32 data = driver.Read32FpgaRegister(Address);
                data = SetBitsUintVal(data, SpeedCapStartBit, SpeedCapEndBit, SpeedCapabilityToUint(speedCapability));
                return driver.Write32FpgaRegister(Address, data);
            }

            private static UsbSpeedCapability UintToSpeedCapability(uint value)
            {
                switch (value)
                {
                    case 0:
                        return UsbSpeedCapability.SS_5Gbps;
                    // Only 0 and 0x04 are known encodings; any other value read back is reported
                    // as SS_5Gbps instead of raising an error.
                    case 0x04:
                        return UsbSpeedCapability.SSP_10Gbps;
                    default:
                        return UsbSpeedCapability.SS_5Gbps;
                }
            }

            private static uint SpeedCapabilityToUint(UsbSpeedCapability speedCap)
            {
                switch (speedCap)
                {
                    case UsbSpeedCapability.SS_5Gbps: return 0;
                    case UsbSpeedCapability.SSP_10Gbps: return 0x4;
                    default:
                        throw new ArgumentException("Unhandled enum value", nameof(speedCap));
                }
            }
        }

        #endregion

        #region bit manipulation helpers
        static uint ClearBit(uint data, int bit)
        {
            uint mask = (uint)(0x1 << bit);
            return data & ~(mask);
        }

        static uint SetBit(uint data, int bit)
        {
            uint mask = (uint)(0x1 << bit);
            return data | (mask);
        }

        static bool BitIsSet(uint data, int bit)
        {
            UInt32 mask = (UInt32)(0x1 << bit);
            return (data & mask) != 0;
        }
        static uint ClearBits(uint data, int startbit, int endbit)
        {
            // calculate a run of 1 bits covering the field, shifted to the start point
            uint bits = (uint)(Math.Pow(2, endbit - startbit + 1) - 1);
            uint mask = (uint)(bits << startbit);
            return data & ~(mask);
        }

        static uint SetBitsUintVal(uint data, int startbit, int endbit, uint value)
        {
            data = ClearBits(data, startbit, endbit);

            uint bits = (uint)(Math.Pow(2, endbit - startbit + 1) - 1);
            // The value is masked to the field width before shifting, so it cannot spill into
            // neighbouring bits.
            uint mask = (uint)(value & bits);
            mask <<= startbit;
            return data | mask;
        }

        static uint ReadBitsUintVal(uint data, int startbit, int endbit)
        {
            // calculate a run of 1 bits covering the field, shifted to the start point
            uint bits = ((uint)(Math.Pow(2, endbit - startbit + 1) - 1));
            uint mask = (uint)(bits << startbit);
            return (data & mask) >> startbit;
        }

        const UInt32 BIT0 = 1 << 0;  ///< @brief Bit number 0
        const UInt32 BIT1 = 1 << 1;  ///< @brief Bit number 1
        const UInt32 BIT2 = 1 << 2;  ///< @brief Bit number 2
        const UInt32 BIT3 = 1 << 3;  ///< @brief Bit number 3
        const UInt32 BIT4 = 1 << 4;  ///< @brief Bit number 4
        const UInt32 BIT5 = 1 << 5;  ///< @brief Bit number 5
        const UInt32 BIT6 = 1 << 6;  ///< @brief Bit number 6
        const UInt32 BIT7 = 1 << 7;  ///< @brief Bit number 7
        const UInt32 BIT8 = 1 << 8;  ///< @brief Bit number 8
        const UInt32 BIT9 = 1 << 9;  ///< @brief Bit number 9
        const UInt32 BIT10 = 1 << 10; ///< @brief Bit number 10
        const UInt32 BIT11 = 1 << 11; ///< @brief Bit number 11
        const UInt32 BIT12 = 1 << 12; ///< @brief Bit number 12
        const UInt32 BIT13 = 1 << 13; ///< @brief Bit number 13
        const UInt32 BIT14 = 1 << 14; ///< @brief Bit number 14
        const UInt32 BIT15 = 1 << 15; ///< @brief Bit number 15
        const UInt32 BIT16 = 1 << 16; ///< @brief Bit number 16
        const UInt32 BIT17 = 1 << 17; ///< @brief Bit number 17
        const UInt32 BIT18 = 1 << 18; ///< @brief Bit number 18
        const UInt32 BIT19 = 1 << 19; ///< @brief Bit number 19
        const UInt32 BIT20 = 1 << 20; ///< @brief Bit number 20
        const UInt32 BIT21 = 1 << 21; ///< @brief Bit number 21
        const UInt32 BIT22 = 1 << 22; ///< @brief Bit number 22
        const UInt32 BIT23 = 1 << 23; ///< @brief Bit number 23
        const UInt32 BIT24 = 1 << 24; ///< @brief Bit number 24
        const UInt32 BIT25 = 1 << 25; ///< @brief Bit number 25
        const UInt32 BIT26 = 1 << 26; ///< @brief Bit number 26
        const UInt32 BIT27 = 1 << 27; ///< @brief Bit number 27
        const UInt32 BIT28 = 1 << 28; ///< @brief Bit number 28
        const UInt32 BIT29 = 1 << 29; ///< @brief Bit number 29
        const UInt32 BIT30 = 1 << 30; ///< @brief Bit number 30
        const UInt32 BIT31 = 1u << 31; ///< @brief Bit number 31

        #endregion

        private Action<String> reportMessage;

        /// <summary>
        /// Contains the Connect/Type-C connection settings that will be or have been established between the instrument/host
        /// and the Device Under Test.
        /// </summary>
        public class ConnectionSettings
        {
            /// <summary>
            /// Constructor. Used by host to initialize the next or last connection that has been set up between the host and the DUT.
            /// </summary>
            /// <param name="configChannel">Cable orientation of the Type-C connection. Determines whether CC1 or CC2 will be transmitting the configuration data.</param>
            /// <param name="powerRole">Power role that the PD system is assuming. Note this is the intended PD role and does not necessarily reflect whether
            /// the PD controller successfully established itself as either a power provider or consumer.</param>
            /// <param name="dataRole">Data role that the PD system with do. (DFP=Downstream Facing Port, UFP=Upstream Facing Port).</param>
            /// <param name="operatingMode">Operating mode of the Type-C connection. This comes into play when using either the DisplayPort or Thunderbolt alternate modes.
            /// Normally it should be set to UsbSuperSpeed. </param>
            public ConnectionSettings(ConfigChannel configChannel, PowerRole powerRole, DataRole dataRole, OperatingMode operatingMode, bool forceSbuLineReversal = false)
            {
                ConfigChannel = configChannel;
                PowerRole = powerRole;
                DataRole = dataRole;
                this.OperatingMode = operatingMode;
                this.ForceSbuLineReversal = forceSbuLineReversal;
            }

            /// <summary>
            /// Cable orientation of the Type-C connection. Determines whether CC1 or CC2 will be transmitting the configuration data.
            /// </summary>
            public ConfigChannel ConfigChannel { get; private set; }

            /// <summary>
            /// Power role that the PD system is assuming. Note this is the intended PD role and does not necessarily reflect whether
            /// the PD controller successfully established itself as either a power provider or consumer.
            /// </summary>
            public PowerRole PowerRole { get; private set; }

            /// <summary>
            /// Data role that the PD system with do. (DFP=Downstream Facing Port, UFP=Upstream Facing Port).
            /// </summary>
            public DataRole DataRole { get; private set; }

            /// <summary>
            /// Operating mode of the Type-C connection. This comes into play when using either the DisplayPort or Thunderbolt 
            /// alternate modes.  Normally it should be set to UsbSuperSpeed.
            /// </summary>
            public OperatingMode OperatingMode { get; private set; }

            /// <summary>
            /// If true, then the calculated SBU line orientation of the established connection will be reversed. This
            /// should be used only for test/debug purposes as it does not reflect an actual valid Type C connection situation.
            /// </summary>
            public bool ForceSbuLineReversal { get; private set; }
        }

        private struct ImageConfig
        {
            public readonly OperatingMode OpModeSetting;
            public readonly PowerRole PowerRoleSetting;

            public ImageConfig(OperatingMode opMode, PowerRole pr)
            {
                OpModeSetting = opMode;
                PowerRoleSetting = pr;
            }
        }

        /// <summary>
        /// Default constructor. Sets up the connection, but doesn't communicate with the hardware until the Connect() method is called.
        /// </summary>
        public TypeCTestController()
        {
            InitState();
            Driver = new N7018ADriver();
        }

        /// <summary>
        /// Constructor. Sets up the connection, but doesn't communicate with the hardware until the Connect() method is called.
        /// </summary>
        /// <param name="reportMsgCallback"></param>
        public TypeCTestController(Action<String> reportMsgCallback)
        {
            InitState();
            reportMessage = reportMsgCallback;
            Driver = new N7018ADriver(reportMsgCallback);
        }

        private void InitState()
        {
            // default connection
            CurrentConnectionSettings = new ConnectionSettings(
                ConfigChannel.CC1,
                PowerRole.Consumer,
                DataRole.DFP,
                OperatingMode.Usb3_1
            );
        }

        /// <summary>
        /// Attempts to open a connection to the hardware adapter.
        /// This will also "initialize" the firmware of the fixture by loading the FPGA and TI U27 control chip.
        /// </summary>
        public bool Connect()
        {
            bool connected = false;

            // Get underlying driver to connect
            if (Driver.Connect())
            {
                connected = InitializeController();
            }
            return connected;
        }

        /// <summary>
        /// Disconnects from the fixture.
        /// </summary>
        public void Disconnect()
        {
            Driver.Disconnect();
        }

        /// <summary>
        /// Determines whether the test/compliance fixture is connected by querying the FPGA version register.
        /// </summary>
        public bool IsConnected()
        {
            // test that the fixture is actually responding
            // need to guard against an invalid return from ReadFpgaRegister
            bool success = false;
            UInt32 fpgaVersion = Driver.Read32FpgaRegister(FpgaVersionRegister, out success);
            // A zero version is treated as no fixture, even when the read reports success.
            return success && fpgaVersion != 0;
        }

        private bool InitializeFpga()
        {
            // don't re-load FPGA if it is already programmed and ready for use
            // to get connection, first try to read a known FPGA register (FPGA version ID)
            bool success = false;
            UInt32 fpgaVersion = Driver.Read32FpgaRegister(FpgaVersionRegister, out success);
            bool initialized = false;

            // A nonzero version register means the FPGA is taken as already programmed and is not
            // reloaded.
            if (success && fpgaVersion != 0)
            {
                // this means that we got a valid response and there is a valid FPGA image and its healthy!
                initialized = true;
            }
            else
            {
                // not healthy! let's try to reload
                initialized = LoadFpgaImage();
            }
            return initialized;
        }

        private bool InitializePdControllerAndOpMode()
        {
            // Load TI pd controller image based on hash - if the current image Sha1Hash digest matches a known image, then the connection settings are read and the connection re-established.

            if (!Sha1HashToImageConfigPopulated)
            {
                PopulateImageFileHashDictionary();
            }

            bool initialized;
            string imageHash = ComputeCurrentImageSha1Hash();
            // An empty hash from a failed read is not among the file hashes, so it leads to a full
            // reprogram.
            if (Sha1HashMatchesKnownImage(imageHash))
            {
                // we found an image in the USB controller that we recognize as a valid PD image, so use it and re-establish the connection
                ImageConfig imageConfig = GetImageConfigForKnownSha1Hash(imageHash);
                // The image decides power role and operating mode; channel, data role and SBU flag
                // are carried over from the earlier settings.
                CurrentConnectionSettings = new ConnectionSettings(
                    CurrentConnectionSettings.ConfigChannel,
                    imageConfig.PowerRoleSetting,
                    CurrentConnectionSettings.DataRole,
                    imageConfig.OpModeSetting,
                    CurrentConnectionSettings.ForceSbuLineReversal);
                // Recording the name stops LoadTiImage from reflashing an image that is already
                // loaded.
                lastImageName = GetTiImageName(CurrentConnectionSettings);
                initialized = true;
            }
            else
            {
                // couldn't determine the operating mode from the existing image so re-program the image using the current connection settings
                initialized = ReprogramEntireTiImage(CurrentConnectionSettings); 
            }
            return initialized;
        }

        /// <summary>
        /// If the fixture is not initialized or confused about it's current state, this method will initialize the FPGA and TI USB Controller.
        /// Note that if fixture has an existing connection with a DUT, this will break that connection.
        /// Normally this method isn't needed because it's called automatically when the host calls Connect().
        /// However it can be used later in case the host or fixture gets confused about it's state later on for some reason.
        /// @return true if successful
        /// </summary>
        public bool InitializeController()
        {
            // Both steps always run; the PD controller is reached even when the FPGA step fails.
            bool fpgaSuccess = InitializeFpga();
            bool pdControllerSuccess = InitializePdControllerAndOpMode();

            // Connection settings are rebuilt from the relay state, so a later
            // ReEstablishLastConnection keeps the current orientation.
            ConfigChannel? configChannelEstablished = ReadConnectedConfigChannelLine();
            // With no CC line connected, CC1 is assumed.
            ConfigChannel configChannel = configChannelEstablished.HasValue ? configChannelEstablished.GetValueOrDefault() : ConfigChannel.CC1;
            bool sbuLineReversalForced = ReadSbuOrientationIsReversed();
            CurrentConnectionSettings = new ConnectionSettings(configChannel, CurrentConnectionSettings.PowerRole, CurrentConnectionSettings.DataRole,
                CurrentConnectionSettings.OperatingMode, sbuLineReversalForced);

            if (fpgaSuccess)
            {
                // fixture hardware initialized
                return pdControllerSuccess;
            }

            return false;   // failed to initialize hardware, since FPGA didn't respond
        }

        /// <summary>
        /// Sets up the type C connection by loading the corresponding image into the TI USB controller chip and configuring the FPGA.
        /// Only changes images in the TI USB controller if the prior set up is different than the current request
        /// (where "different" means a different PowerRole or operating mode, determined by value of ConnectionSettings.Mode passed as argument
        /// on the last call to EstablishConnection() or InitializeController()).
        /// </summary>
        public void EstablishConnection(ConfigChannel configChannel, PowerRole powerRole, DataRole dataRole, OperatingMode mode, bool forceSbuLineReversal = false)
        {
            EstablishConnection(new ConnectionSettings(configChannel, powerRole, dataRole, mode, forceSbuLineReversal));
        }

        /// <summary>
        /// Sets up the type C connection by loading the corresponding image into the TI USB controller chip and configuring the FPGA.
        /// Only changes images in the TI USB controller if the prior set up is different than the current request
        /// (where "different" means a different PowerRole or operating mode, determined by value of ConnectionSettings.Mode passed as argument.
        /// </summary>
        public void EstablishConnection(ConnectionSettings connectionSettings)
        {
            EstablishConnection(connectionSettings, true);
        }

        /// <summary>
        /// Sets up the type C connection, exactly as it was last set up using the last call to EstablishConnection() or InitializeController(),
        /// even if the client software has invalidated the connection by doing things like loading an image in the TI USB controller or 
        /// changing state of the FPGA through the driver object directly.
        /// </summary>
        public void ReEstablishLastConnection()
        {
            // Passing false skips SetDefaultPowerContract, so the PP_5V and opto GPIO bits set by
            // the Present methods survive the reconnect.
            EstablishConnection(CurrentConnectionSettings, false);
        }

        private void EstablishConnection(ConnectionSettings connectionSettings, bool defaultPowerContract)
        {
            // For the given connection settings, loads the approrpiate images, sets registers for orientation, self power, and connects
            // the appropriate CC line(s) to initiate the USB PD discovery process

            // To apply settings without invalidating the last temporary power contract, use ReEstablishLastConnection

            BreakConnection();
            // Stored before the image load, so the settings are updated even if LoadTiImage fails.
            CurrentConnectionSettings = connectionSettings;
            // The result is ignored; a failed load still leads on to orientation and CC
            // connection.
            LoadTiImage(connectionSettings);

            // first think logically determined CC line        
            SbuOrientation orientation = DetermineSbuOrientation(connectionSettings);
            // and then override if requested
            if (connectionSettings.ForceSbuLineReversal)
            {
                // if requested, reverse the determined orientation
                orientation = ReverseSbuOrientation(orientation);
            }
            SetSbuOrientation(orientation);

            /* The next two setup calls access DisplayPort registers in the TI controller. These registers
             * will be used to allow the configuration of the intended DisplayPort pin assignment. The current
             * FW still sets and expects pin assignment A which is 4-lane DP signaling. In addition, using 
             * this mode requires that the USB3 connection and Frame Reversal are disabled.
             */
            if (defaultPowerContract)
            {
                // Runs after the image load and orientation set, as the following steps expect the
                // contract lines in their default state.
                SetDefaultPowerContract(); // after the image has changed and the fixture's orientation is known, setup the fixture for a default power contract 
            }
            if (connectionSettings.OperatingMode == OperatingMode.DisplayPort4Lane)
            {
                AllowDisplayPortPinAssignDPOnly();
            }
            else if (connectionSettings.OperatingMode == OperatingMode.DisplayPort2_2)
            {
                AllowDisplayPortPinAssignMultifunction();
            }
            // Kept last because connecting a CC line is what starts discovery with the DUT.
            ConnectCcLine(connectionSettings.ConfigChannel);    // starts the connection process
        }

        private void AllowDisplayPortPinAssignMultifunction()
        {
            uint supportedPinAssignment;
            byte[] registerValue = Driver.ReadUsbControllerRegisterWithBytePrefix(DpSidConfigRegister, DpSidConfigRegisterLength);
            // If the read fails, the DP configuration is left untouched and no error is reported.
            if (registerValue != null)
            {
                supportedPinAssignment = 0x3C;          // MF Pin Assignment select C, D, E

                // Byte 2 gets the supported pin assignment mask 0x3C; bytes 0-1 of the read buffer
                // are written back unchanged.
                registerValue[2] = (byte)(supportedPinAssignment & N7018ADriver.LowerByteMask);
                registerValue[3] = 0x0C;
                registerValue[4] = 0x01; // 0x01 = Multi-Function pin assignment
                Driver.WriteUsbControllerRegisterWithBytePrefix(DpSidConfigRegister, registerValue);
            }
        }

        private void AllowDisplayPortPinAssignDPOnly()
        {
            uint supportedPinAssignment;
            byte[] registerValue = Driver.ReadUsbControllerRegisterWithBytePrefix(DpSidConfigRegister, DpSidConfigRegisterLength);
            if (registerValue != null)
            {
                supportedPinAssignment = 0x14;          // DP-only Pin Assignment select A, A has less required signals than B
                registerValue[2] = (byte)(supportedPinAssignment & N7018ADriver.LowerByteMask);
                registerValue[3] = 0x14;
                registerValue[4] = 0x00; // 0x00 = DP-only pin assignment
                Driver.WriteUsbControllerRegisterWithBytePrefix(DpSidConfigRegister, registerValue);
            }
        }

        /// <summary>
        /// Breaks the existing Type C connection that was instantiated by calls to InitializeController() and/or EstablishConnection().
        /// </summary>
        public void BreakConnection()
        {
            DisconnectCcLines();
        }

        private void ConnectCcLine(ConfigChannel channel)
        {
            // CC1 closes relay bits 0-1 (0x03) and CC2 bits 2-3 (0x0C); only the low byte is
            // written so the SBU bit 8 is kept.
            UInt32 ccLine = (channel == ConfigChannel.CC1) ? (UInt32)0x03 : (UInt32)0x0C;
            // Only connects the desired line, but leaves the other line disconnected.
            // access FPGA Register 10 to control relays
            //                     15-14 13-12 11-10 09-08 07-06 05-04 03-02 01-00
            //   Register 10     CC2_SBU SBU_CC2 CC2_SBU SBU_CC2 CC1_SBU SBU_CC1 CC1_SBU SBU_CC1
            //    Binary value      11    00    00    11    00    00    00    11    <-- CC1 connected map to CC1/SBU2/SBU1 FPGA pins
            //    Binary value      00    11    11    00    11    11    11    00    <-- CC2 connected map to CC2/SBU1/SBU2 FPGA pins
            //    Binary value      00    00    11    00    00    00    11    00    <-- SBU ---> ASIC: Line 00 for normal and  Line 11 swapped SBU1/2
            //    Binary value      11    11    00    11    11    11    00    11    <-- ASIC ---> SBU: swapped SBU1/2 when connection is normal

            Driver.Write32FpgaRegisterMasked(FpgaConnDirReg, ccLine, CcConnBitMask);
        }

        private void DisconnectCcLines()
        {
            Driver.Write32FpgaRegisterMasked(FpgaConnDirReg, 0x00, CcConnBitMask);
        }

        /// <summary>
        /// Reads the fixture's Type-C connection direction register to determine which pair of lines
        /// is established for configuration channel data.
        /// @return configuration line (CC1 or CC2) connected (nullable) or null if no connection
        /// </summary>
        public ConfigChannel? ReadConnectedConfigChannelLine()
        {
            UInt32 connectionState = Driver.Read32FpgaRegister(FpgaConnDirReg);
            switch (connectionState & CcConnBitMask)
            {
                case 0x03: return ConfigChannel.CC1;    // CC1 banana jumper pins are shorted together
                case 0x0C: return ConfigChannel.CC2;    // CC2 banana jumper pins are shorted together
                case 0x00: return null;                 // CC 1 and CC2 lines are separate
                // Any other relay pattern is reported as CC1 instead of null.
                default: return ConfigChannel.CC1;
            }
        }

        /// <summary>
        /// Reads the fixture's Type-C connection direction register to determine whether there is a Type-C connection between the host and the fixture.
        /// @return true if a configuration line is connected and false when it is disconnected.
        /// @see ReadConnectedConfigChannelLine()
        /// </summary>
        public bool ReadConfigChannelIsConnected()
        {
            UInt32 connectionState = Driver.Read32FpgaRegister(FpgaConnDirReg);
            return (connectionState & CcConnBitMask) != 0;
        }

        private void SetSbuOrientation(SbuOrientation sbuOrientation)
        {
            UInt32 sbuConnectionLine = (sbuOrientation == SbuOrientation.Normal) ? (UInt32)0x0000 : (UInt32)0x0100;
            // Only bit 8 is written, so the CC relay byte is untouched.
            Driver.Write32FpgaRegisterMasked(FpgaConnDirReg, sbuConnectionLine, SbuFlippedBitMask); // only set SBU1/2 orientation by clearing/setting the 0x00000100 bit
        }

        private SbuOrientation ReadSbuOrientation()
        {
            UInt32 connectionState = Driver.Read32FpgaRegister(FpgaConnDirReg);

            // one value means normal orientation, the other means inverted
            return ((connectionState & SbuFlippedBitMask) != 0) ? SbuOrientation.Flipped : SbuOrientation.Normal;
        }

        private bool ReadSbuOrientationIsReversed()
        {
            // Compares the expected orientation for the current settings with the relay state, so
            // a true result means the stored forced-reversal flag is set.
            SbuOrientation expectedSbuOrientation = DetermineSbuOrientation(CurrentConnectionSettings);
            return expectedSbuOrientation != ReadSbuOrientation();
        }

        private SbuOrientation DetermineSbuOrientation(ConnectionSettings connectionSettings)
        {
            SbuOrientation orientation = SbuOrientation.Normal;

            OperatingMode mode = connectionSettings.OperatingMode;
            ConfigChannel configChannel = connectionSettings.ConfigChannel;

            // DisplayPort modes flip SBU for CC1, Thunderbolt flips for CC2, and every other mode
            // stays Normal.
            if (mode == OperatingMode.DisplayPort4Lane || mode == OperatingMode.DisplayPort2_2)
            {
                orientation = (configChannel == ConfigChannel.CC1) ?
                    SbuOrientation.Flipped :
                    SbuOrientation.Normal;
            }
            else if (mode == OperatingMode.Thunderbolt)
            {
                orientation = (configChannel == ConfigChannel.CC1) ? SbuOrientation.Normal : SbuOrientation.Flipped;
            }

            return orientation;
        }

        private SbuOrientation ReverseSbuOrientation(SbuOrientation orientation)
        {
            return orientation == SbuOrientation.Normal ? SbuOrientation.Flipped : SbuOrientation.Normal;
        }

        private void HandleControllerDisconnect()
        {
            lastImageName = "";
        }

        private void SetDefaultPowerContract()
        {
            // Voltage and current resistor settings are set by 5 opto-couplers using pins 0-4 (to "pull" the
            // appropriate resistor in and out of the circuit).
            // [OPT HV] [OPT EXT] [OPT CBL] [OPT 5V] [OPT CABLE INVERTER]

            // At the same time PP_5V0 is set to remove VBUS OVP protection.
            // [PP_5V0]
            Driver.Write32FpgaRegisterMasked(FpgaGpioRegister, 0x0001, 0x01);  // Enable PP_5V output to DUT, VBUS protection is removed
            Driver.Write32FpgaRegisterMasked(FpgaGpioRegister, 0x0000, 0x1E);  // Disable optos for transistors that control PROG POWER                                 
        }

        /// <summary>
        /// Tells the fixture to simulate being a power consumer, offering the supplied power capability to a connected power provider. 
        /// </summary>
        public bool PresentConsumerPdo(TypeCPdo pdo, TypeCPdoExtension pdoExt)
        {
            bool success = false;

            // changing the simulated power settings only takes effect after a 'clean' connection.
            // break the existing connection with the DUT, present different simulated capability, then reconnect.
            BreakConnection();

            // Enable or disable the VBUS output (using a non-PD mechanism), 
            // depending on the request (disabled if a 5V PDO is offered, enabled otherwise).
            /* VBUS [PP_5V0][OPT HV][OPT EXT][OPT CBL][OPT 5V]V ******Register 3: 0x0001****** PROG POWER CONSUMER */
            bool is5VOnly = false;
            // Any PDO whose minimum voltage is 5, of whatever supply type, is offered alone
            // without the default 5 V entry.
            if (pdo.MinVoltage == 5)
            {
                is5VOnly = true;
                Driver.Write32FpgaRegisterMasked(FpgaGpioRegister, 0x0000, 0x01);  // Disable PP_5V output to DUT, VBUS protection is added
            }
            else
                Driver.Write32FpgaRegisterMasked(FpgaGpioRegister, 0x0001, 0x01);   // Enable PP_5V output to DUT, VBUS protection is removed

            // Read/modify/write entire 57-byte TX sink capabilities register
            byte[] registerValue = Driver.ReadUsbControllerRegisterWithBytePrefix(TxSinkCapabilitiesRegister, TxSinkCapabilitiesLength);
            if (registerValue == null)
            {
                // Returning here leaves the CC lines disconnected, because
                // ReEstablishLastConnection is not reached.
                return false;   //failed to program the TI register at all!
            }
            if (is5VOnly)
            {
                FillInNumPdos(registerValue, 1);   // a single PDO

                // define the capabilities associated with PDO1
                FillInTxSinkCapData(
                    registerValue,
                    pdo,
                    pdoExt,
                    1);
            }
            else
            {
                FillInNumPdos(registerValue, 2);   // default 5V PDO plus the requested PDO

                // default 5V capability in PDO1
                FillInTxSinkCapData(
                    registerValue,
                    defaultSinkPdoPos1,
                    defaultSinkPdoExtPos1,
                    1);

                // define the capabilities associated with PDO2
                FillInTxSinkCapData(
                    registerValue,
                    pdo,
                    pdoExt,
                    2);
            }
            success = Driver.WriteUsbControllerRegisterWithBytePrefix(TxSinkCapabilitiesRegister, registerValue);

            // when this is the first time being programmed there is NOT an existing connection,
            // this just establishes the connection with the new capabilities.
            ReEstablishLastConnection();
            return success;
        }

        private void FillInNumPdos(byte[] txCapabilityBytes, int numPdos)
        {
            // An out-of-range count is written as 0 PDOs rather than being wrapped into the
            // three-bit field.
            if (numPdos < 0 || numPdos > 7)
            {
                numPdos = 0;
            }
            // clear the existing settings in NumPdos and any other bits that may have been set for the NumPDO field
            // numPDO is the first byte of the TX Capabilities register
            txCapabilityBytes[0] = (byte)(txCapabilityBytes[0] & 0xf8);

            // fill in the NumPdos field in TX capabilities
            txCapabilityBytes[0] |= (byte)(numPdos & 0x07);
        }

        private void FillInTxSinkCapData(byte[] txSinkCapBytes, TypeCPdo pdo, TypeCPdoExtension pdoExt, int pdoNumber)
        {
            // Out-of-range slot numbers are ignored silently, leaving the register bytes
            // unchanged.
            if (pdoNumber < 1 || pdoNumber > 7)
            {
                // The slot is limited to 1-7 because NumPdos is a three-bit field.
                return; // pdo number needs to be between 1 and 7 since there's a set NumPdos count at the beginning of the data structure
            }

            UInt32 pdoWord = SerializePdo(pdo);

            // fill in the PDO in the TX capabilities register
            int PdoOffsetIntoTxSinkCapabilitiesRegister = (pdoNumber - 1) * 4 + 1; // skip first byte, since it's NumPDO
            WriteWordIntoByteArrayLE(txSinkCapBytes, pdoWord, PdoOffsetIntoTxSinkCapabilitiesRegister);

            UInt32 pdoExtWord = SerializePdoExt(pdoExt);
            // The extensions follow the seven PDO slots: PDO 1's extension sits at 1 + 28 = byte
            // 29, and PDO 7's ends at byte 56, the last byte of the 57-byte register.
            int PdoExtOffsetIntoTxSinkCapabilitiesRegister = (pdoNumber - 1) * 4 + 1 + 7 * 4; // skip first byte (NumPdos), and skip 7 PDOs worth of data, then index into PdoExt for this pdo
            WriteWordIntoByteArrayLE(txSinkCapBytes, pdoExtWord, PdoExtOffsetIntoTxSinkCapabilitiesRegister);
        }

        /// <summary>
        /// Tells the fixture to simulate being a power provider, offering the supplied power capability to a connected power consumer. 
        /// </summary>
        public bool PresentProviderPdo(TypeCPdo pdo)
        {
            bool success = false;

            // changing the simulated power settings only takes effect after a 'clean' connection.
            // break the existing connection with the DUT, present different simulated capability, then reconnect.
            BreakConnection();

            // Enable or disable the VBUS output (using a non-PD mechanism), 
            // depending on the request (disabled if a 5V Fixed PDO is offered, enabled otherwise).
            /* VBUS [PP_5V0][OPT HV][OPT EXT][OPT CBL][OPT 5V]V ******Register 3: 0x0001****** PROG POWER CONSUMER */
            bool is5VOnly = false;
            // Unlike the consumer path, a 5 V minimum only counts as 5 V-only when the PDO is
            // Fixed.
            if (pdo.Type == TypeCPdo.SupplyType.Fixed && pdo.MinVoltage == 5)
            {
                is5VOnly = true;
                Driver.Write32FpgaRegisterMasked(FpgaGpioRegister, 0x0000, 0x01);  // Disable PP_5V output to DUT, VBUS protection is added
            }
            else
                Driver.Write32FpgaRegisterMasked(FpgaGpioRegister, 0x0001, 0x01);   // Enable PP_5V output to DUT, VBUS protection is removed

            // Read/modify/write entire TX source capabilities register
            byte[] registerValue = Driver.ReadUsbControllerRegisterWithBytePrefix(TxSourceCapabilitiesRegister, TxSourceCapabilitiesLength);
            if (registerValue == null)
            {
                // Returning here leaves the CC lines disconnected.
                return false;   //failed to program the TI register at all!
            }
            if (is5VOnly)
            {
                FillInNumPdos(registerValue, 1);   // a single PDO

                // define the capabilities associated with PDO1
                FillInTxSourceCapData(
                    registerValue,
                    pdo,
                    1);
            }
            else
            {
                FillInNumPdos(registerValue, 2);   // default 5V PDO plus the requested PDO

                // default 5V capability in PDO1
                FillInTxSourceCapData(
                    registerValue,
                    defaultSourcePdoPos1,
                    1);

                // define the capabilities associated with PDO2
                FillInTxSourceCapData(
                    registerValue,
                    pdo,
                    2);
            }
            success = Driver.WriteUsbControllerRegisterWithBytePrefix(TxSourceCapabilitiesRegister, registerValue);

            // when this is the first time being programmed there is NOT an existing connection,
            // this just establishes the connection with the new capabilities.
            ReEstablishLastConnection();
            return success;
        }

        /// <summary>
        /// Writes the given PDO, marked as USB communication capable, into the TX source capabilities data.
        /// </summary>
        /// <param name="txSourceCapBytes"></param>
        /// <param name="pdo"></param>
        /// <param name="pdoNumber"></param>
        private void FillInTxSourceCapData(byte[] txSourceCapBytes, TypeCPdo pdo,  int pdoNumber)
        {
            // Out-of-range slot numbers are ignored silently.
            if (pdoNumber < 1 || pdoNumber > 7)
            {
                return; // pdo number needs to be between 1 and 7 since there's a set NumPdos count at the beginning of the data structure
            }

            // The PDO is always encoded as Fixed whatever its declared type, then bit 26 is added.
            UInt32 pdoWord = SerializeUsbCommCapableFixedPdo(pdo);   // this sets USB communication capable bit in the fixed pdo capabilities

            // fill in the PDO in the TX capabilities register
            int PdoOffsetIntoTxCapabilitiesRegister = (pdoNumber - 1) * 4 + 1 + 2;     // skip first byte (NumPdos) then skip 2 more bytes
            WriteWordIntoByteArrayLE(txSourceCapBytes, pdoWord, PdoOffsetIntoTxCapabilitiesRegister);
        }

        private void WriteWordIntoByteArrayLE(byte[] array, UInt32 word, int offset)
        {
            // Relies on CcConnBitMask being exactly 0xff; changing that mask for the CC relay
            // field would corrupt every PDO written through this helper.
            array[offset] = (byte)(word & CcConnBitMask);
            array[offset + 1] = (byte)(word >> 8 & CcConnBitMask);
            array[offset + 2] = (byte)(word >> 16 & CcConnBitMask);
            // The low-byte mask is 0xff, so each byte of the word goes out least significant
            // first; for example 0x12345678 is written as 78 56 34 12.
            array[offset + 3] = (byte)(word >> 24 & CcConnBitMask);
        }

        private UInt32 BytesToUint32WordLE(byte[] array, int offset)
        {
            // Inverse of WriteWordIntoByteArrayLE: bytes 78 56 34 12 give 0x12345678.
            UInt32 word = 0x00000000;
            word |= array[offset];
            word |= (UInt32)(array[offset + 1] << 8);
            word |= (UInt32)(array[offset + 2] << 16);
            word |= (UInt32)(array[offset + 3] << 24);
            return word;
        }

        /// <summary>
        /// Asks the PD controller for the DUT's source capabilities and returns the PDOs it received.
        /// Returns an empty list if the command fails or the capabilities can't be read.
        /// </summary>
        public IEnumerable<TypeCPdo> ReadDutProviderPdos()
        {
            List<TypeCPdo> pdoList = new List<TypeCPdo>();

            bool result = Driver.IssueCommandAndLookForCompletion(GetSourceCapabilitiesCommand);
            if (result)
            {
                byte[] pdoListBytes = Driver.ReadUsbControllerRegisterWithBytePrefix(RxSourceCapabilitiesRegister, RxSourceCapabilitiesLength);
                if (pdoListBytes != null)
                {
                    pdoList.AddRange(ParsePdoList(pdoListBytes));
                }
            }
            return pdoList;
        }

        /// <summary>
        /// Asks the PD controller for the DUT's sink capabilities and returns the PDOs it received.
        /// This call should only be made AFTER establishing a type-C connection.
        /// </summary>
        public IEnumerable<TypeCPdo> ReadDutConsumerPdos()
        {
            List<TypeCPdo> pdoList = new List<TypeCPdo>();

            bool result = Driver.IssueCommandAndLookForCompletion(GetSinkCapabilitiesCommand);
            if (result)
            {
                byte[] pdoListBytes = Driver.ReadUsbControllerRegisterWithBytePrefix(RxSinkCapabilitiesRegister, RxSinkCapabilitiesLength);
                if (pdoListBytes != null)
                {
                    pdoList.AddRange(ParsePdoList(pdoListBytes));
                }
            }
            return pdoList;
        }

        // Parses PDOs (1 byte NumPdos plus up to 7 4-byte PDOs) from data returned from the RX SNK/SRC capabilities registers
        private IEnumerable<TypeCPdo> ParsePdoList(byte[] pdoListBytes)
        {
            List<TypeCPdo> pdoList = new List<TypeCPdo>();

            // lower 3 bits of the first byte is the size of the PDO list (between 0 and 7 PDOs)
            int numPdos = pdoListBytes[0] & 0x07;

            for (int idx = 0; idx < numPdos; ++idx)
            {
                int offset = (idx * 4) + 1; // PDOs are consecutively written after NumPdos (skip first byte)
                UInt32 pdoWord = BytesToUint32WordLE(pdoListBytes, offset);
                pdoList.Add(DeserializePdo(pdoWord));
            }

            return pdoList;
        }

        private TypeCPdo DeserializePdo(uint pdoWord)
        {
            // USB-C 2.1, Table 6-31 - PDO: Fixed/Battery/Variable Supply
            TypeCPdo.SupplyType supply;
            // Encoding 3 has no SupplyType here and is read as Fixed.
            uint supplyEncoding = (pdoWord & 0xc0000000) >> 30;
            switch (supplyEncoding)
            {
                case 0x0: supply = TypeCPdo.SupplyType.Fixed; break;
                case 0x1: supply = TypeCPdo.SupplyType.Battery; break;
                case 0x2: supply = TypeCPdo.SupplyType.Variable; break;
                default: supply = TypeCPdo.SupplyType.Fixed; break;
            };

            // Current is in 10 mA units: a field of 300 gives 300*10/1000 = 3.00 A.
            decimal current = ((decimal)((pdoWord & 0x000003FF) * 10)) / 1000;           // lowest 10-bits is current
            // Voltage is in 50 mV units: a field of 100 gives 100*50/1000 = 5.00 V.
            decimal minVoltage = ((decimal)(((pdoWord & 0x000ffc00) >> 10) * 50)) / 1000; // next lowest 10 bits is min voltage
            decimal maxVoltage = ((decimal)(((pdoWord & 0x3ff00000) >> 20) * 50)) / 1000; // next lowest 10 last bits is max voltage

            if (supply == TypeCPdo.SupplyType.Fixed)
            {
                // For Fixed supplies bits 20-29 are not a maximum voltage, so the minimum is used
                // for both.
                return new TypeCPdo(minVoltage, minVoltage, current, supply);
            }
            return new TypeCPdo(minVoltage, maxVoltage, current, supply);
        }

        private UInt32 SerializePdo(TypeCPdo pdo)
        {
            // USB-C 2.1, Table 6-31 - PDO: Fixed/Battery/Variable Supply
            uint pdoWord = 0x00000000;

            uint supply;
            switch (pdo.Type)
            {
                case TypeCPdo.SupplyType.Fixed: supply = 0x0; break;
                case TypeCPdo.SupplyType.Battery: supply = 0x1; break;
                case TypeCPdo.SupplyType.Variable: supply = 0x2; break;
                default: supply = 0x0; break;
            };
            // Fixed encodes as 0, so a Fixed PDO leaves bits 30-31 clear.
            pdoWord |= (uint)(supply << 30 & 0xC0000000);

            // current (lowest 10 bits) = 10mA units
            pdoWord |= (uint)((pdo.Current * 1000) / 10) & 0x3FF;

            // minimum voltage (bits 10-19) = 50mV units
            pdoWord |= ((uint)((pdo.MinVoltage * 1000) / 50) << 10) & 0xFFC00;

            //maximum voltage (bits 20-29) = 50mV units
            if (pdo.Type != TypeCPdo.SupplyType.Fixed)
            {
                // if not 'voltage fixed' then set bits 20-29 (max voltage)
                pdoWord |= ((uint)((pdo.MaxVoltage * 1000) / 50) << 20) & 0x3FF00000;
            }
            return pdoWord;
        }

        private UInt32 SerializeUsbCommCapableFixedPdo(TypeCPdo pdo)
        {
            // create as default - do Serialize() to get the structure
            TypeCPdo updatedPdo = new TypeCPdo(
                pdo.MinVoltage,
                pdo.MaxVoltage,
                pdo.Current,
                TypeCPdo.SupplyType.Fixed);
            UInt32 pdoWord = SerializePdo(updatedPdo);

            // now modify the data structure to have usbCommCapable set to true
            pdoWord |= BIT26;

            return pdoWord;
        }

        private UInt32 SerializePdoExt(TypeCPdoExtension pdoExt)
        {
            uint pdoWord = 0x00000000;
            if (pdoExt.AskForMax)
            {
                // if ask for max then set bit 30 for max current
                pdoWord |= BIT30;
            }

            // current (lowest 10 bits) = 10mA units
            pdoWord |= (uint)((pdoExt.MaxOperatingCurrent * 1000) / 10) & 0x3FF;

            // current (bits 10-19) = 10mA units
            pdoWord |= ((uint)((pdoExt.MinOperatingCurrent * 1000) / 10) << 10) & 0xFFC00;

            return pdoWord;
        }

        /// <summary>
        /// Fetches the actual PDO that the type-C system has selected with the PD sink/source controller.
        /// The results are valid only after negotiation with an actual DUT has been completed, typically indicated
        /// by the PD controller being put into a USB3 or Thunderbolt mode, or the case of a DisplayPort alternate mode with the
        /// "init alt mode" toggle from config channel data.
        /// </summary>
        public TypeCPdo ReadActiveContractPdo()
        {
            byte[] pdoBytes = Driver.ReadUsbControllerRegisterWithBytePrefix(ActiveContractPdoRegister, ActiveContractPdoRegisterLength);
            if (pdoBytes != null)
            {
                // Only the first four of the six bytes read are decoded as the PDO word.
                UInt32 pdoWord = BytesToUint32WordLE(pdoBytes, 0);
                TypeCPdo pdo = DeserializePdo(pdoWord);
                return pdo;
            }
            // On a failed read a zero-valued Fixed PDO is returned, not null.
            return new TypeCPdo(0, 0, 0, TypeCPdo.SupplyType.Fixed);
        }

        /// <summary>
        /// Reads the PD controller's data status register and parses out the individual data status fields.
        /// </summary>
        public DataStatus ReadDataStatusRegister()
        {
            DataStatus status = new DataStatus();
            byte[] dataStatusBytes = Driver.ReadUsbControllerRegisterWithBytePrefix(DataStatusRegister, DataStatusRegisterLength);
            if (dataStatusBytes != null)
            {
                UInt32 dataStatusWord = BytesToUint32WordLE(dataStatusBytes, 0);

                status.DataConnection = ((dataStatusWord & 1) != 0);
                status.ActiveCable = ((dataStatusWord & 4) != 0);
                status.Overcurrent = ((dataStatusWord & 8) != 0);
                status.Usb2Connection = ((dataStatusWord & BIT4) != 0);
                status.Usb3Connection = ((dataStatusWord & BIT5) != 0);
                // A clear bit 6 reads as Gen1 even when no USB3 connection is present.
                status.Usb3ConnectionSpeed = ((dataStatusWord & BIT6) != 0) ? DataStatus.Usb3Speed.Gen2_10Gbps : DataStatus.Usb3Speed.Gen1_5Gbps;
                status.UsbDataRoleStatus = ((dataStatusWord & BIT7) != 0) ? DataStatus.UsbDataRole.UFP : DataStatus.UsbDataRole.DFP;
                status.DisplayPortConnection = ((dataStatusWord & 0x100) != 0);
                status.ThunderboltConnection = ((dataStatusWord & BIT16) != 0);
                status.CapabilityMismatch = ((dataStatusWord & BIT24) != 0);
            }
            // If the read fails, every flag stays false and the speed and role enums keep their
            // first values.
            return status;
        }

        /// <summary>
        /// Contains the data status as read from TI's polled registers.
        /// </summary>
        public class DataStatus
        {
            public DataStatus()
            {
                this.DataConnection = false;
                this.ActiveCable = false;
                this.Overcurrent = false;
                this.Usb2Connection = false;
                this.Usb3Connection = false;
                this.DisplayPortConnection = false;
                this.ThunderboltConnection = false;
                this.CapabilityMismatch = false;
            }

            public enum Usb3Speed { Gen1_5Gbps, Gen2_10Gbps };
            public enum UsbDataRole { DFP, UFP };

            public bool DataConnection { get; set; }
            public bool ActiveCable { get; set; }
            public bool Overcurrent { get; set; }
            public bool Usb2Connection { get; set; }
            public bool Usb3Connection { get; set; }
            public Usb3Speed Usb3ConnectionSpeed { get; set; }
            public UsbDataRole UsbDataRoleStatus { get; set; }
            public bool DisplayPortConnection { get; set; }
            public bool ThunderboltConnection { get; set; }
            public bool CapabilityMismatch { get; set; }
        }

        /// <summary>
        /// Reads the PD controller's status register and parses out the individual status fields.
        /// </summary>
        public Status ReadStatusRegister()
        {
            Status status = new Status();
            byte[] statusBytes = Driver.ReadUsbControllerRegisterWithBytePrefix(StatusRegister, StatusRegisterLength);
            if (statusBytes != null)
            {
                UInt32 statusWord = BytesToUint32WordLE(statusBytes, 0);

                status.PlugPresent = (statusWord & 0x01) != 0;
                // Bit 5 clear means the controller is the consumer.
                status.PortRoleStatus = ((statusWord & 0x20) == 0) ? Status.PortRole.Consumer : Status.PortRole.Provider;
                // Bit 6 set means DFP; the Status enum orders UFP first, opposite to DataStatus.
                status.DataRoleStatus = ((statusWord & 0x40) != 0) ? Status.DataRole.DFP : Status.DataRole.UFP;
                status.VconnEnabled = ((statusWord & 0x80) != 0);

                // Each power path switch uses two bits starting at bit 8: PP_5V0 at 8-9, HV at
                // 10-11, EXT at 12-13, cable at 14-15.
                status.PP_5V0SwitchState = Status.SwitchStateFromBits(GetBitsFromWordAndShift(statusWord, 2, 8));
                status.PP_HVSwitchState = Status.SwitchStateFromBits(GetBitsFromWordAndShift(statusWord, 2, 10));
                status.PP_EXTSwitchState = Status.SwitchStateFromBits(GetBitsFromWordAndShift(statusWord, 2, 12));
                status.PP_CableSwitchState = Status.SwitchStateFromBits(GetBitsFromWordAndShift(statusWord, 2, 14));

                status.Overcurrent = (statusWord & BIT16) != 0;
            }
            return status;
        }

        /// <summary>
        /// Contains the PD Powerpath status (GPIO status) as read from TI's polled registers.
        /// </summary>
        public class Status
        {
            public Status()
            {
                this.PlugPresent = false;
            }

            public enum PortRole { Consumer, Provider };
            public enum DataRole { UFP, DFP };
            public enum SwitchState { Disabled, Fault, Enabled }

            public bool PlugPresent { get; set; }
            public PortRole PortRoleStatus { get; set; }
            public DataRole DataRoleStatus { get; set; }
            public bool VconnEnabled { get; set; }
            public SwitchState PP_5V0SwitchState { get; set; }
            public SwitchState PP_HVSwitchState { get; set; }
            public SwitchState PP_EXTSwitchState { get; set; }
            public SwitchState PP_CableSwitchState { get; set; }
            public bool Overcurrent { get; set; }

            public static SwitchState SwitchStateFromBits(uint value)
            {
                switch (value)
                {
                    case 0:
                        return SwitchState.Disabled;
                    case 1:
                        return SwitchState.Fault;
                    // Any value other than 0 or 1, that is 2 or 3, is treated as Enabled.
                    default:
                        return SwitchState.Enabled;
                }
            }
        }

        // n bits starting at (and including) the bit at "firstBit."
        private uint GetBitsFromWordAndShift(uint word, int numBits, int firstBit)
        {
            int numBitsInWord = 32;
            // A first bit past bit 31 yields 0, and a field that runs off the top is cut at bit
            // 31.
            if (firstBit > numBitsInWord - 1)
            {
                return 0;
            }

            // prevent more bits than word length from being considered
            if (numBits + firstBit > numBitsInWord)
            {
                numBits = numBitsInWord - firstBit;
            }
            // With numBits 2 and firstBit 8 the mask is 0x3 << 8 = 0x300, and the result is bits
            // 8-9 moved down to 0-3.
            uint mask = ((uint)(Math.Pow(2.0, (double)numBits)) - 1) << firstBit;
            return (word & mask) >> firstBit;
        }

        // Folder path to where .bin image files are stored on the host PC.
        private static string GetBinImagesDirectory()
        {
            string dllLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // lower case here matching directory name
            return Path.Combine(dllLocation, "images");
        }

        private static string GetImageFilePath(string imageFilename)
        {
            return Path.Combine(GetBinImagesDirectory(), imageFilename);
        }
  
        private bool LoadFpgaImage()
        {
            string fpgaFilename = "N7018_FPGA_image.bin";
            string fullPath = Path.Combine(GetBinImagesDirectory(), fpgaFilename);
            return Driver.ProgramFpgaFromFile(fullPath);
        }

        private bool LoadTiImage(ConnectionSettings connectionSettings)
        {
            bool success = true;    // Assume it's successful if the image doesn't need changing. return is more precisely meaning "image is loaded with what we wanted it to have".

            string imageName = GetTiImageName(connectionSettings);
            // Programming only happens when the computed image name differs from the last one
            // loaded; after HandleControllerDisconnect or a failed load it always runs.
            if (lastImageName != imageName)
            {
                // need to (re)program the usb controller chip
                string imagePath = GetImageFilePath(imageName);
                success = Driver.PartialProgramUsbControllerFromFile(imagePath);
                if (success)
                {
                    // Only remember this new image name if successfully loaded
                    lastImageName = imageName;
                }
            }
            return success;
        }

        private bool ReprogramEntireTiImage(ConnectionSettings connectionSettings)
        {
            // Cleared first so a failed full program forces a later LoadTiImage to flash again.
            lastImageName = "";

            string imageName = GetTiImageName(connectionSettings);
            string imagePath = GetImageFilePath(imageName);
            bool result = Driver.ProgramUsbControllerFromFile(imagePath);
            if (result)
                lastImageName = imageName;
            return result;
        }

        private static void PopulateImageFileHashDictionary()
        {
            // The flag is set before the scan, so a scan that throws partway is never retried and
            // leaves the dictionary partly filled.
            Sha1HashToImageConfigPopulated = true;
            HashSet<String> imageNamesFound = new HashSet<String>();
            foreach (OperatingMode om in Enum.GetValues(typeof(OperatingMode)))
            {
                foreach (PowerRole pr in Enum.GetValues(typeof(PowerRole)))
                {
                    string imageName = GetImageFilePath(GetTiImageName(om, pr));
                    // Modes sharing a file, such as both DisplayPort modes mapping to "dp", are
                    // hashed once, and the first mode in enum order takes the entry.
                    if (!imageNamesFound.Contains(imageName) && N7018ADriver.IsValidTiImageFile(imageName))
                    {
                        imageNamesFound.Add(imageName);

                        // Compute the SHA1 hash value for the file
                        using (var stream = new FileStream(imageName, FileMode.Open))
                        {
                            String hashValue = ComputeSha1Hash(stream);
                            // When two files have identical contents, the first (mode, role) pair
                            // found keeps the hash.
                            if (!Sha1HashToImageConfig.ContainsKey(hashValue))
                            {
                                Sha1HashToImageConfig.Add(hashValue, new ImageConfig(om, pr));
                            }
                        }
                    }
                }
            }
        }

        private bool Sha1HashMatchesKnownImage(string hashValue)
        {
            return Sha1HashToImageConfig.ContainsKey(hashValue);
        }

        private ImageConfig GetImageConfigForKnownSha1Hash(string hashValue)
        {
            return Sha1HashToImageConfig[hashValue];
        }

        private uint CalculatePdControllerImageSize()
        {
            uint defaultMemoryImageSize = 195928;  // the PD controller images used by the test cap fixture are 195928

            string usbPdControllerFile = GetImageFilePath(GetTiImageName(OperatingMode.Usb3_1, PowerRole.Consumer));
            FileInfo fileInfo = new FileInfo(usbPdControllerFile);
            if (fileInfo.Exists && !FileIsDirectory(fileInfo))
            {
                uint size = (uint)fileInfo.Length;
                // The file length is only accepted between 1 KiB and 256 KiB; otherwise the
                // built-in 195928 is used.
                if (size >= 1024 && size <= 262144)
                {
                    defaultMemoryImageSize = size;
                }
            }

            return defaultMemoryImageSize;
        }

        private static bool FileIsDirectory(FileInfo fileInfo)
        {
            return fileInfo.Exists
                && (fileInfo.Attributes & FileAttributes.Directory) != 0;
        }

        private string ComputeCurrentImageSha1Hash()
        {
            if (Driver.IsConnected())
            {
                if (!pdControllerImageSizeInitialized)
                {
                    // Computed once per instance from the USB 3.1 consumer image file and reused
                    // for every later readback.
                    pdControllerImageSize = CalculatePdControllerImageSize();
                    pdControllerImageSizeInitialized = true;
                }

                // The image will fail to fully read back if the device is in its recovery image.
                MemoryStream imageStream = new MemoryStream();
                // Reads back exactly as many bytes as the reference image so the hash is taken
                // over the same length as the file hashes.
                bool readImageResult = Driver.ReadUsbControllerImage(imageStream, pdControllerImageOffset, pdControllerImageSize);
                if (readImageResult)
                {
                    // The stream is rewound because writing left its position at the end.
                    imageStream.Seek(0, SeekOrigin.Begin);
                    return ComputeSha1Hash(imageStream);
                }
            }
            // An empty string means not connected or the readback failed; it never matches a known
            // image.
            return "";
        }

        private static String ComputeSha1Hash(Stream stream)
        {
            using (SHA1Managed sha1 = new SHA1Managed())
            {
                // Hex digits without dashes, 40 upper-case characters for SHA-1, matching the form
                // used when hashing the files.
                return BitConverter.ToString(sha1.ComputeHash(stream)).Replace("-", "");
            }
        }

        private static String GetTiImageName(OperatingMode mode, PowerRole powerRole)
        {
            // There is only a provider image for the demo mode, so a consumer role is mapped to
            // it.
            if(mode == OperatingMode.UsbSourceDemo && powerRole == PowerRole.Consumer)
            {
                powerRole = PowerRole.Provider;
            }
            // For example Usb3_1 as Consumer gives "N7018_snk_usb_all.bin".
            return String.Format("N7018_{0}_{1}_all.bin", PowerRoleToImageString[powerRole], OpModeToImageString[mode]);
        }

        private static String GetTiImageName(ConnectionSettings connectionSettings)
        {
            return GetTiImageName(connectionSettings.OperatingMode, connectionSettings.PowerRole);
        }

    }
}
