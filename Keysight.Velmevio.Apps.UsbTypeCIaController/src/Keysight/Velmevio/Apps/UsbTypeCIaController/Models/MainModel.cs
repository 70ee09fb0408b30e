using GalaSoft.MvvmLight;
using Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A;
using Keysight.Velmevio.Apps.UsbTypeCIaController.ViewModels;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using static Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCTestController;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController.Models
{
    /// <summary>
    /// Wraps the test controller for the view models and logs through WriteToLog.
    /// </summary>
    internal class MainModel : ObservableObject
    {
        readonly TypeCTestController controller;
        public event EventHandler<ControllerConnectionChangedEventArgs> ControllerConnectionChanged;
        public event EventHandler<MessageEventArgs> MessageLogged;

        /// <summary>
        /// The args parameter is not read here.
        /// </summary>
        internal MainModel(string[] args)
        {
            controller = new TypeCTestController(WriteToLog);
            ViewModelLocator locator = new ViewModelLocator();
            // Gives the main view model a reference back to this model; the view model must be
            // registered in the container first.
            locator.Main.SetReferences(this);
        }

        internal static IEnumerable<string> GetAdcChannelNames()
        {
            return Enum.GetNames(typeof(N7018ADriver.AdcChannel));
        }
        internal static N7018ADriver.AdcChannel GetAdcChannelFromName(string name)
        {
            // Matching is case sensitive, and a numeric string also parses even if it names no
            // defined channel.
            if (false == Enum.TryParse(name, out N7018ADriver.AdcChannel channel))
            {
                throw new ArgumentException("Tried to get AdcChannel enum for unrecognized name, conversion cannot be performed");
            }
            return channel;
        }
        #region public occ functions
        internal bool ConnectToController()
        {
            return controller.Connect();
        }
        internal void DisconnectController()
        {
            controller.Disconnect();
        }
        internal bool ControllerConnected()
        {
            return controller.IsConnected();
        }
        internal void OnControllerConnectionChanged()
        {
            // Copy of the delegate so a handler removed concurrently cannot cause a null call; the
            // state is queried only when someone listens.
            var handler = ControllerConnectionChanged;
            if (handler != null)
            {
                bool connected = controller.IsConnected();
                ControllerConnectionChangedEventArgs args = new ControllerConnectionChangedEventArgs(connected);
                handler(this, args);
            }
        }
        #endregion
        #region public functions
        /// <summary>
        /// Returns whether a device is connected to the software's I2C interface for configuring the USB-C controller chip.
        /// </summary>
        /// <returns></returns>
        public bool ReadConfigChannelIsConnected()
        {
            return controller.ReadConfigChannelIsConnected();
        }
        /// <summary>
        /// Returns whether a data connection is established
        /// </summary>
        /// <returns></returns>
        public bool DataConnectionEstablished()
        {
            return controller.ReadDataStatusRegister().DataConnection;
        }
        /// <summary>
        /// Returns current connection settings
        /// </summary>
        /// <returns></returns>
        public TypeCTestController.ConnectionSettings GetConnectionSettings()
        {
            return controller.CurrentConnectionSettings;
        }
        /// <summary>
        /// Establish a new connection with the specified settings
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="powerRole"></param>
        /// <param name="dataRole"></param>
        /// <param name="mode"></param>
        /// <param name="forceSbuLineReversal"></param>
        public void EstablishConnection(ConfigChannel channel, PowerRole powerRole, DataRole dataRole, OperatingMode mode, bool forceSbuLineReversal)
        {
            controller.EstablishConnection(channel, powerRole, dataRole, mode, forceSbuLineReversal);
        }
        /// <summary>
        /// Attempts to restore the last connection.
        /// </summary>
        public void ReEstablishLastConnection()
        {
            controller.ReEstablishLastConnection();
        }
        /// <summary>
        /// Breaks the connection with the power port.
        /// </summary>
        public void BreakConnection()
        {
            controller.BreakConnection();
        }
        /// <summary>
        /// Reads the device's PDOs and returns the parsed contents. When the controller is the source, reads the consumer PDOs, otherwise reads the provider PDOs.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<TypeCPdo> ReadSelectablePdos()
        {
            // The controller as source shows the device's consumer PDOs, and as sink its provider
            // PDOs.
            if (GetConnectionSettings().PowerRole == PowerRole.Provider)
            {
                return controller.ReadDutConsumerPdos();
            }
            return controller.ReadDutProviderPdos();
        }

        /// <summary>
        /// Attempt power contract with a specific PDO. Selects and executes PresentConsumerPdo or PresentProviderPdo appropriately for the source or sink role. 
        /// </summary>
        /// <param name="pdo"></param>
        /// <param name="actualCurrent"></param>
        /// <returns></returns>
        public bool AttemptContractWithPdo(TypeCPdo pdo, decimal actualCurrent)
        {
            // The controller as source answers with a provider PDO, and as sink with a consumer
            // request.
            if (GetConnectionSettings().PowerRole == PowerRole.Provider)
            {
                return PresentProviderPdo(pdo, actualCurrent);
            }
            return PresentConsumerPdo(pdo, actualCurrent);
        }
        bool PresentConsumerPdo(TypeCPdo pdo, decimal requestCurrent)
        {
            var requestPdo = new TypeCPdo(pdo.MinVoltage, pdo.MaxVoltage, requestCurrent, pdo.Type);
            // Caps the balancing current at 0.1; a request of 0.05 gives 0.05, and a request of 3
            // gives 0.1.
            const decimal MaxPowerConsumable = .1m;
            decimal balancingCurrent = Math.Min(MaxPowerConsumable, requestCurrent);

            var requestPdoExtension = new TypeCPdoExtension(balancingCurrent, requestCurrent, askForMax: false);

            return controller.PresentConsumerPdo(requestPdo, requestPdoExtension);
        }

        bool PresentProviderPdo(TypeCPdo pdo, decimal requestCurrent)
        {
            // The request is always fixed supply at the offered minimum voltage; a 5 to 20 range
            // PDO becomes fixed 5.
            var requestPdo = new TypeCPdo(pdo.MinVoltage, pdo.MinVoltage, requestCurrent, TypeCPdo.SupplyType.Fixed);
            return controller.PresentProviderPdo(requestPdo);
        }
        /// <summary>
        /// Reads the contract PDO the device has most recently transmitted.
        /// </summary>
        /// <returns></returns>
        public TypeCPdo ReadActiveContractPdo()
        {
            return controller.ReadActiveContractPdo();
        }
        /// <summary>
        /// Reads the N7018A's status registers to view various USB-C connection statistics
        /// </summary>
        /// <returns></returns>
        public TypeCStatusData ReadTypeCStatus()
        {
            Status status = controller.ReadStatusRegister();
            DataStatus dataStatus = controller.ReadDataStatusRegister();
            TypeCPdo pdo = controller.ReadActiveContractPdo();
            TypeCStatusData data = new TypeCStatusData(status, dataStatus, pdo);

            return data;
        }
        public class TypeCStatusData
        {
            public TypeCStatusData(Status status, DataStatus dataStatus, TypeCPdo activeContractPdo)
            {
                Status = status;
                DataStatus = dataStatus;
                ActiveContractPdo = activeContractPdo;
            }
            public Status Status { get; private set; }
            public DataStatus DataStatus { get; private set; }
            public TypeCPdo ActiveContractPdo { get; private set; }
        }
        /// <summary>
        /// Reads the raw ADC value from one of the N7018A's ADCs.
        /// </summary>
        /// <param name="adcChannelNumber"></param>
        /// <returns></returns>
        public ushort ReadRawAdcValue(byte adcChannelNumber)
        {
            ushort returnVal = 0;
            try
            {
                // Only AdcReadFailedException is caught; other exceptions reach the caller.
                returnVal = controller.Driver.ReadRawAdcValue(adcChannelNumber);
            }
            catch (N7018ADriver.AdcReadFailedException e)
            {
                WriteToLog(e.Message);
            }
            return returnVal;
        }
        /// <summary>
        /// Sends a single LFPS ping pulse
        /// </summary>
        /// <param name="enabledOutputs">Which outputs to send the ping on</param>
        /// <param name="numBursts">Number of bursts you would like the ping pulse to be clocked out</param>
        /// <returns></returns>
        public bool SendLfpsPing(LfpsOutputSelection enabledOutputs, int numBursts)
        {
            return controller.SendLfpsPing(enabledOutputs, numBursts);
        }
        /// <summary>
        /// Sends a single LFPS warm reset
        /// </summary>
        /// <param name="enabledOutputs">Which outputs you would like to send the warm reset on.</param>
        /// <returns></returns>
        public bool SendLfpsWarmReset(LfpsOutputSelection enabledOutputs)
        {
            return controller.SendLfpsWarmReset(enabledOutputs);
        }
        /// <summary>
        /// Enables automatic polling of LFPS bursts, using the passed arguments as the burst to clock out per each poll.
        /// </summary>
        /// <param name="enabledOutputs"></param>
        /// <param name="scdCount"></param>
        /// <param name="lbpmCapByteRepeatCount"></param>
        /// <param name="speedCapability"></param>
        /// <returns></returns>
        public bool EnableLfpsPolling(LfpsOutputSelection enabledOutputs, int scdCount, int lbpmCapByteRepeatCount, UsbSpeedCapability speedCapability)
        {
            return controller.EnableLfpsPolling(enabledOutputs, scdCount, lbpmCapByteRepeatCount, speedCapability);
        }
        /// <summary>
        /// Disables automatic polling of LFPS bursts
        /// </summary>
        /// <returns></returns>
        public bool DisableLfpsPolling()
        {
            return controller.DisableLfpsPolling();
        }
        /// <summary>
        /// Returns whether LFPS polling is enabled
        /// </summary>
        /// <returns></returns>
        public bool ReadLfpsPollingEnabled()
        {
            return controller.ReadLfpsPollingEnabled();
        }

        /// <summary>
        /// Reads the raw ADC value from one of the N7018A's ADCs.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public ushort ReadRawAdcValue(N7018ADriver.AdcChannel channel)
        {
            ushort returnVal = 0;
            try
            {
                returnVal = controller.Driver.ReadRawAdcValue(channel);
            }
            catch (N7018ADriver.AdcReadFailedException e)
            {
                WriteToLog(e.Message);
            }
            return returnVal;
        }
        /// <summary>
        /// Reads the converted ADC value from one of the N7018A's ADCs.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public double ReadConvertedAdcValue(N7018ADriver.AdcChannel channel)
        {
            double returnVal = 0;
            try
            {
                returnVal = controller.Driver.ReadConvertedAdcValue(channel);
            }
            catch (N7018ADriver.AdcReadFailedException e)
            {
                WriteToLog(e.Message);
            }
            return returnVal;
        }
        /// <summary>
        /// Reads a chunk of data from an I2C slave device to the software's configuration channel
        /// </summary>
        /// <param name="deviceAddress"></param>
        /// <param name="readAddress"></param>
        /// <param name="numBytesToRead"></param>
        /// <param name="timeoutMs"></param>
        /// <returns></returns>
        internal string ReadI2CData(byte deviceAddress, uint readAddress, uint numBytesToRead, uint timeoutMs)
        {
            WriteToLog("Reading from I2C");

            // The register address is cut to its low byte, so 0x1FF reads from 0xFF.
            byte[] dataBytes = controller.Driver.I2cRead(deviceAddress, (byte)readAddress, numBytesToRead, timeoutMs);
            if (dataBytes != null)
            {
                WriteToLog("I2C read successful");
                var soapHexBinary = new SoapHexBinary(dataBytes);
                // Gives uppercase hex with two digits per byte; bytes 0x0A 0xFF give "0AFF". An
                // empty string means the read returned null.
                return soapHexBinary.ToString();
            }
            return "";
        }
        /// <summary>
        /// Writes a chunk of data to an I2C slave device on the software's configuration channel 
        /// </summary>
        /// <param name="hexData"></param>
        /// <param name="deviceAddress"></param>
        /// <param name="writeAddress"></param>
        /// <param name="timeoutMs"></param>
        /// <returns></returns>
        internal bool WriteI2CData(string hexData, byte deviceAddress, uint writeAddress, uint timeoutMs)
        {
            WriteToLog("Writing to I2C");

            // Throws on text that is not valid hex.
            SoapHexBinary soapHexBinaryToSend = SoapHexBinary.Parse(hexData);
            byte[] dataToSend = soapHexBinaryToSend.Value;

            // The address is truncated to one byte as in the read path.
            bool result = controller.Driver.I2cWrite(deviceAddress, (byte)writeAddress, dataToSend, timeoutMs);
            if (result)
            {
                WriteToLog("I2C write successful");
            }
            return result;
        }
        /// <summary>
        /// Programs the USB controller's SPI flash with the specified file
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal bool ProgramSpiFlashFromFile(string filePath)
        {
            // The 1000 is passed straight to the driver with the path.
            var result = controller.Driver.ProgramUsbControllerFromFile(filePath, 1000);

            if (result)
            {
                WriteToLog("SPI flash programmed");
            }
            else
            {
                WriteToLog("Failed to program SPI flash");
            }
            return result;
        }
        /// <summary>
        /// Programs the FPGA with the specified file
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal bool ProgramSpiFpgaFromFile(string filePath)
        {
            var result = controller.Driver.ProgramFpgaFromFile(filePath, 1000);

            if (result)
            {
                WriteToLog("FPGA programmed");
            }
            else
            {
                WriteToLog("Failed to program FPGA");
            }
            return result;
        }
        internal void WriteToLog(string message)
        {
            var handler = MessageLogged;
            if (handler != null)
            {
                handler(this, new MessageEventArgs { Message = message });
            }
        }
        #endregion
    }
}
