using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A
{
    /// <summary>
    /// Access to the N7018A fixture through its USB adapter: the FPGA's 32-bit registers and the
    /// ADC readings it holds (I2C 0x76), the USB PD controller's registers and 4CC commands (I2C
    /// 0x38), the PD controller's SPI flash and the FPGA's SPI configuration port.
    /// </summary>
    public class N7018ADriver
    {
        public const uint LowerByteMask = 0xFF;

        public enum AdcChannel
        {
            Adc1 = 0,
            Adc2 = 1,
            VoltageAtVbus = Adc1,
            VoltageAtPowerConnector = Adc2,
        }

        public class AdcReadFailedException : Exception
        {
            public AdcReadFailedException(string message) : base(message)
            {
            }
        }

        private const byte FpgaI2cAddress = 0x76;
        private const byte UsbControllerI2cAddress = 0x38;
        private const uint I2cTimeoutMs = 1000;

        // PD controller 4CC command register and its data register (first byte: result code).
        private const byte CommandRegister = 0x08;
        private const byte CommandDataRegister = 0x09;
        private const int CommandTimeoutMs = 1000;

        // ADC readings sit in FPGA registers 0x10 + channel, 12 bits each; the inputs are divided
        // by 10 in front of a 3.3 V reference.
        private const byte AdcFirstRegister = 0x10;
        private const uint AdcMaxCount = 0xFFF;
        private const double AdcVoltsAtMaxCount = 3.3 * 10;

        // The PD controller's flash: its images are between 1 KiB and 256 KiB.
        private const long MinTiImageSize = 1024;
        private const long MaxTiImageSize = 262144;
        private const uint FlashSectorSize = 4096;

        private readonly CypressDriver mCypress;
        private readonly Action<string> mLog;
        private bool mIsConnected;

        public N7018ADriver() : this(null)
        {
        }

        public N7018ADriver(Action<string> log)
        {
            mLog = log;
            mCypress = new CypressDriver((message, isReport, newLine) => mLog?.Invoke(message), false);
        }

        public bool Connect()
        {
            mIsConnected = mCypress.Connect() == (int)CypressDriver.CY_RETURN_STATUS.CY_SUCCESS;
            return mIsConnected;
        }

        public bool Disconnect()
        {
            mIsConnected = false;
            return mCypress.Disconnect() == (int)CypressDriver.CY_RETURN_STATUS.CY_SUCCESS;
        }

        public bool IsConnected()
        {
            return mIsConnected;
        }

        #region FPGA registers

        public uint Read32FpgaRegister(byte address)
        {
            return Read32FpgaRegister(address, out bool success);
        }

        /// <summary>
        /// Registers are 4 bytes, least significant first. A failed read gives 0.
        /// </summary>
        public uint Read32FpgaRegister(byte address, out bool success)
        {
            byte[] data = I2cRead(FpgaI2cAddress, address, 4, I2cTimeoutMs);
            success = data != null;
            return success ? BitConverter.ToUInt32(data, 0) : 0;
        }

        public bool Write32FpgaRegister(byte address, uint value)
        {
            return WriteRegister(FpgaI2cAddress, address, BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Read-modify-write: only the bits set in mask take their value from data.
        /// </summary>
        public bool Write32FpgaRegisterMasked(byte address, uint data, uint mask)
        {
            uint value = Read32FpgaRegister(address, out bool success);
            if (!success)
            {
                return false;
            }
            return Write32FpgaRegister(address, (value & ~mask) | (data & mask));
        }

        #endregion

        #region USB PD controller registers and commands

        /// <summary>
        /// The controller sends the register's byte count before its data; the count is dropped
        /// and the length bytes after it are returned, or null if the read fails.
        /// </summary>
        public byte[] ReadUsbControllerRegisterWithBytePrefix(byte register, int length)
        {
            byte[] data = I2cRead(UsbControllerI2cAddress, register, (uint)length + 1, I2cTimeoutMs);
            return data?.Skip(1).ToArray();
        }

        /// <summary>
        /// The data goes out behind its byte count.
        /// </summary>
        public bool WriteUsbControllerRegisterWithBytePrefix(byte register, byte[] data)
        {
            byte[] prefixed = new byte[data.Length + 1];
            prefixed[0] = (byte)data.Length;
            Array.Copy(data, 0, prefixed, 1, data.Length);
            return WriteRegister(UsbControllerI2cAddress, register, prefixed);
        }

        /// <summary>
        /// Writes the 4-character command, then polls the command register until the controller
        /// clears it (done) or answers "!CMD" (unknown command). The command succeeded when the
        /// low nibble of the first data byte, the result code, is 0.
        /// </summary>
        public bool IssueCommandAndLookForCompletion(string command)
        {
            if (!WriteUsbControllerRegisterWithBytePrefix(CommandRegister, Encoding.ASCII.GetBytes(command)))
            {
                return false;
            }

            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                byte[] state = ReadUsbControllerRegisterWithBytePrefix(CommandRegister, 4);
                if (state == null)
                {
                    return false;
                }
                if (Encoding.ASCII.GetString(state) == "!CMD")
                {
                    mLog?.Invoke($"PD controller does not know command {command}");
                    return false;
                }
                if (state.All(b => b == 0))
                {
                    break;
                }
                if (watch.ElapsedMilliseconds > CommandTimeoutMs)
                {
                    mLog?.Invoke($"PD controller command {command} did not complete");
                    return false;
                }
                Thread.Sleep(10);
            }

            byte[] result = ReadUsbControllerRegisterWithBytePrefix(CommandDataRegister, 1);
            return result != null && (result[0] & 0x0F) == 0;
        }

        #endregion

        #region Images

        /// <summary>
        /// A PD controller image is a file that fits the controller's flash: 1 KiB to 256 KiB.
        /// </summary>
        public static bool IsValidTiImageFile(string path)
        {
            FileInfo file = new FileInfo(path);
            return file.Exists && file.Length >= MinTiImageSize && file.Length <= MaxTiImageSize;
        }

        /// <summary>
        /// Holds the FPGA in configuration and streams the file to it; the FPGA starts with the
        /// new image when it is released.
        /// </summary>
        public bool ProgramFpgaFromFile(string path, uint timeoutMs = 1000)
        {
            if (!File.Exists(path))
            {
                mLog?.Invoke($"FPGA image {path} not found");
                return false;
            }

            bool success = SetControlLines(ControlLineOperation.FpgaProgramming);
            if (success)
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    success = mCypress.SpiWrite(new CypressDriver.SpiWriteFpgaFromFileRequest(stream, timeoutMs));
                }
            }
            return SetControlLines(ControlLineOperation.CypressDefaultConfig) && success;
        }

        /// <summary>
        /// Writes the whole image into the PD controller's flash from address 0.
        /// </summary>
        public bool ProgramUsbControllerFromFile(string path, uint timeoutMs = 1000)
        {
            if (!IsValidTiImageFile(path))
            {
                mLog?.Invoke($"{path} is no PD controller image");
                return false;
            }

            bool success = SetControlLines(ControlLineOperation.UsbControllerFlashAccess);
            if (success)
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    success = mCypress.SpiWrite(new CypressDriver.SpiWriteFlashFromFileRequest(0, stream, timeoutMs));
                }
            }
            return SetControlLines(ControlLineOperation.CypressDefaultConfig) && success;
        }

        /// <summary>
        /// Writes only the flash sectors whose content differs from the image.
        /// </summary>
        public bool PartialProgramUsbControllerFromFile(string path, uint timeoutMs = 1000)
        {
            if (!IsValidTiImageFile(path))
            {
                mLog?.Invoke($"{path} is no PD controller image");
                return false;
            }

            byte[] image = File.ReadAllBytes(path);
            bool success = SetControlLines(ControlLineOperation.UsbControllerFlashAccess);
            for (uint address = 0; success && address < image.Length; address += FlashSectorSize)
            {
                byte[] sector = image.Skip((int)address).Take((int)FlashSectorSize).ToArray();
                byte[] current = mCypress.SpiRead(new CypressDriver.SpiReadFlashRequest(address, (uint)sector.Length, timeoutMs));
                success = current != null;
                if (success && !current.SequenceEqual(sector))
                {
                    success = mCypress.SpiWrite(new CypressDriver.SpiWriteFlashRequest(address, sector, timeoutMs));
                }
            }
            return SetControlLines(ControlLineOperation.CypressDefaultConfig) && success;
        }

        /// <summary>
        /// Copies size bytes of the PD controller's flash, from offset, into the stream.
        /// </summary>
        public bool ReadUsbControllerImage(Stream stream, uint offset, uint size, uint timeoutMs = 1000)
        {
            byte[] data = null;
            if (SetControlLines(ControlLineOperation.UsbControllerFlashAccess))
            {
                data = mCypress.SpiRead(new CypressDriver.SpiReadFlashRequest(offset, size, timeoutMs));
            }
            bool released = SetControlLines(ControlLineOperation.CypressDefaultConfig);
            if (data == null)
            {
                return false;
            }
            stream.Write(data, 0, data.Length);
            return released;
        }

        private bool SetControlLines(ControlLineOperation operation)
        {
            mCypress.WriteSettingsToCache(mCypress.OperationModelContainer.GetModel(operation));
            return mCypress.WriteCacheToBoard() == (int)CypressDriver.CY_RETURN_STATUS.CY_SUCCESS;
        }

        #endregion

        #region ADC

        public ushort ReadRawAdcValue(AdcChannel channel)
        {
            return ReadRawAdcValue((byte)channel);
        }

        /// <exception cref="AdcReadFailedException">The FPGA did not answer.</exception>
        public ushort ReadRawAdcValue(byte channelNumber)
        {
            uint value = Read32FpgaRegister((byte)(AdcFirstRegister + channelNumber), out bool success);
            if (!success)
            {
                throw new AdcReadFailedException($"Reading ADC channel {channelNumber} failed");
            }
            return (ushort)(value & AdcMaxCount);
        }

        /// <summary>
        /// The reading in volts at the fixture's input.
        /// </summary>
        public double ReadConvertedAdcValue(AdcChannel channel)
        {
            return ReadRawAdcValue(channel) * AdcVoltsAtMaxCount / AdcMaxCount;
        }

        #endregion

        #region I2C

        /// <summary>
        /// Reads from a register-addressed target; null if the read fails.
        /// </summary>
        public byte[] I2cRead(byte deviceAddress, byte readAddress, uint numBytesToRead, uint timeoutMs)
        {
            return mCypress.I2cRead(new CypressDriver.I2cReadRequest(deviceAddress, readAddress, 1, numBytesToRead, timeoutMs));
        }

        public bool I2cWrite(byte deviceAddress, byte writeAddress, byte[] data, uint timeoutMs)
        {
            return mCypress.I2cWrite(new CypressDriver.I2cWriteRequest(deviceAddress, writeAddress, 1, data, timeoutMs));
        }

        /// <summary>
        /// The register byte is sent as the first data byte, so the whole register goes in one
        /// transfer (CypressDriver splits addressed writes at 64-byte address boundaries).
        /// </summary>
        private bool WriteRegister(byte deviceAddress, byte register, byte[] data)
        {
            byte[] transfer = new byte[data.Length + 1];
            transfer[0] = register;
            Array.Copy(data, 0, transfer, 1, data.Length);
            return mCypress.I2cWrite(new CypressDriver.I2cWriteRequest(deviceAddress, 0, 0, transfer, I2cTimeoutMs));
        }

        #endregion
    }
}
