/*
 * Drives a USB bridge device through a native DLL: it finds and opens exactly one matching device,
 * keeps a cache of GPIO control-line values, and moves data over I2C and SPI. Control-line changes
 * are staged in a next-write cache held by a hardware model; WriteCacheToBoard pushes that cache
 * to the output pins, and ReadFromHardware records what the pins read back. SPI flash methods
 * build command frames and run each erase or page program after a ready poll and a write-enable
 * command. Callers must run Connect or Initialize before the GPIO methods, because the model
 * fields stay null until Initialize creates them. Progress and errors go to an optional message
 * callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A
{
    /// <summary>
    /// Every native call goes through NativeMethods, and status codes are returned to callers as
    /// ints cast from CY_RETURN_STATUS.
    /// </summary>
    internal class CypressDriver
    {
        #region Constructors

        /// <summary>
        /// Leaves mPostMessage null and mIsSimulatedDevice false, so every message is dropped and
        /// Connect takes the hardware path.
        /// </summary>
        internal CypressDriver() // Constructor for simulatedConnection
        {
        }

        /// <summary>
        /// postMessage receives the text, a flag that is true for Report and false for WriteToLog,
        /// and a newline flag; isCypressSim makes Connect, Initialize and Disconnect skip the
        /// native device calls.
        /// </summary>
        internal CypressDriver(Action<string, bool, bool> postMessage, // Constructor for real connection,
                             bool isCypressSim)                          //isCypressSim arg is to indicate if simulated connection.
            : this()
        {
            mPostMessage = postMessage;
            mIsSimulatedDevice = isCypressSim;

        }

        #endregion

        #region Classes

        /// <summary>
        /// Immutable parameters for I2cWrite; data is a private copy, so later changes to the
        /// caller's array do not change what is written.
        /// </summary>
        internal class I2cWriteRequest
        {
            public readonly uint deviceAddress;
            public readonly uint address;
            public readonly uint numAddressBytes;
            public readonly byte[] data;
            public readonly uint timeoutMs;

            public I2cWriteRequest(uint deviceAddress, uint address,
                                   uint numAddressBytes, byte[] writeData,
                                   uint timeoutMs)
            {
                this.deviceAddress = deviceAddress;
                this.address = address;
                this.numAddressBytes = numAddressBytes;
                // A null writeData throws here on .Length; an empty array gives a request that
                // I2cWrite completes without any transfer.
                this.data = new byte[writeData.Length];
                Array.Copy(writeData, data, writeData.Length);
                this.timeoutMs = timeoutMs;
            }
        }

        /// <summary>
        /// Parameters for I2cRead; bytesToRead sets the size of the array returned, and
        /// numAddressBytes is passed unchanged to the native read.
        /// </summary>
        internal class I2cReadRequest
        {
            public readonly uint deviceAddress;
            public readonly uint address;
            public readonly uint numAddressBytes;
            public readonly uint bytesToRead;
            public readonly uint timeoutMs;

            public I2cReadRequest(uint deviceAddress,
                                  uint address, uint numAddressBytes,
                                  uint bytesToRead, uint timeoutMs)
            {
                this.deviceAddress = deviceAddress;
                this.numAddressBytes = numAddressBytes;
                this.address = address;
                this.bytesToRead = bytesToRead;
                this.timeoutMs = timeoutMs;
            }

        }

        /// <summary>
        /// Raw bytes for SpiWrite to send with no command header, copied so the caller's array can
        /// be reused at once.
        /// </summary>
        internal class SpiWriteFpgaRequest
        {
            public readonly byte[] data;
            public readonly uint timeoutMs;

            public SpiWriteFpgaRequest(byte[] writeData, uint timeoutMs)
            {
                this.data = new byte[writeData.Length];
                Array.Copy(writeData, data, writeData.Length);
                this.timeoutMs = timeoutMs;
            }
        }

        /// <summary>
        /// Holds a reference to the caller's stream, not a copy; SpiWrite reads it from its current
        /// position to the end and does not close it.
        /// </summary>
        internal class SpiWriteFpgaFromFileRequest
        {
            public readonly FileStream fileStream;
            public readonly uint timeoutMs;

            public SpiWriteFpgaFromFileRequest(FileStream fileStreamToWrite,
                                               uint timeoutMs)
            {
                this.fileStream = fileStreamToWrite;
                this.timeoutMs = timeoutMs;
            }
        }

        /// <summary>
        /// Flash address and a private copy of the bytes to program; SpiWrite erases the covered
        /// sectors before it programs them.
        /// </summary>
        internal class SpiWriteFlashRequest
        {
            public readonly uint address;
            public readonly byte[] data;
            public readonly uint timeoutMs;

            public SpiWriteFlashRequest(uint address, byte[] writeData,
                                        uint timeoutMs)
            {
                this.address = address;
                this.data = new byte[writeData.Length];
                Array.Copy(writeData, data, writeData.Length);
                this.timeoutMs = timeoutMs;
            }
        }

        /// <summary>
        /// The stream is read from its current position and is left open; the caller owns and
        /// disposes it.
        /// </summary>
        internal class SpiWriteFlashFromFileRequest
        {
            public readonly uint address;
            public readonly FileStream fileStream;
            public readonly uint timeoutMs;

            public SpiWriteFlashFromFileRequest(uint address,
                                                FileStream fileStreamToWrite,
                                                uint timeoutMs)
            {
                this.address = address;
                this.fileStream = fileStreamToWrite;
                this.timeoutMs = timeoutMs;
            }
        }

        /// <summary>
        /// Start address and length for a flash read; a length of zero makes SpiRead return an
        /// empty array.
        /// </summary>
        internal class SpiReadFlashRequest
        {
            public readonly uint address;
            public readonly uint bytesToRead;
            public readonly uint timeoutMs;

            public SpiReadFlashRequest(uint address, uint bytesToRead,
                                       uint timeoutMs)
            {
                this.address = address;
                this.bytesToRead = bytesToRead;
                this.timeoutMs = timeoutMs;
            }
        }

        /// <summary>
        /// The bytes read are written at the stream's current position, and only after the whole
        /// read succeeds.
        /// </summary>
        internal class SpiReadFlashToFileRequest
        {
            public readonly uint address;
            public readonly uint bytesToRead;
            public readonly FileStream fileStream;
            public readonly uint timeoutMs;

            public SpiReadFlashToFileRequest(uint address,
                                             uint bytesToRead,
                                             FileStream fileStreamToRead,
                                             uint timeoutMs)
            {
                this.address = address;
                this.bytesToRead = bytesToRead;
                this.fileStream = fileStreamToRead;
                this.timeoutMs = timeoutMs;
            }
        }

        #endregion

        #region Constants

        private const ushort VID = 0x4B4;    // The VID of the connected device
        private const ushort PID = 0x0a;    // The PID of the connected device

        private const string InProgress = "...";

        /// <summary>
        /// Flash command frames are one command byte followed by a 24-bit big-endian address, which
        /// is why the *_COMMAND_SIZE values are 4.
        /// </summary>
        private const byte PAGE_PROGRAM_COMMAND = 0x02;
        private const uint PAGE_PROGRAM_COMMAND_SIZE = 4;
        private const byte FLASH_READ_COMMAND = 0x03;
        private const uint FLASH_READ_COMMAND_SIZE = 4;
        private const byte READ_STATUS1_COMMAND = 0x05;
        private const byte WRITE_ENABLE_COMMAND = 0x06;
        private const byte SECTOR_ERASE_COMMAND = 0x20;
        private const byte BLOCK_ERASE_COMMAND = 0xD8;
        private const uint FLASH_ERASE_COMMAND_SIZE = 4;
        /// <summary>
        /// A sector of 4096 bytes holds 16 pages of 256, and a block of 65536 holds 16 sectors; the
        /// erase and program loops keep every transfer inside these boundaries.
        /// </summary>
        private const uint FLASH_PAGE_SIZE = 256;
        private const uint FLASH_SECTOR_SIZE = 4096;
        private const uint FLASH_BLOCK_SIZE = 65536;

        /// <summary>
        /// Length of the placeholder arrays and lists returned before Initialize has created
        /// mHardwareModel.
        /// </summary>
        private const int MaxNumberOfPins = 13;

        #endregion

        #region Fields

        /// <summary>
        /// Both models are null until Initialize; the properties and GetNext/GetLastWriteValues
        /// check for null, but the toggle and GPIO lookup methods dereference mHardwareModel
        /// directly.
        /// </summary>
        private OperationModelContainer mOperationModelContainer;
        private HardwareModel mHardwareModel;
        private readonly bool mIsSimulatedDevice;
        private readonly Action<string, bool, bool> mPostMessage;
        /// <summary>
        /// Set by ReadFromHardware and WriteCacheToBoard to explain a failed return code; it is
        /// never cleared on success.
        /// </summary>
        private string mLastExceptionMessage = string.Empty;

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns CY_SUCCESS only after exactly one matching device is found and opened (or the
        /// simulated path runs), then loads the default settings through Initialize.
        /// </summary>
        internal int Connect()
        {
            Report("Searching for device...");

            CY_RETURN_STATUS returnStatus = CY_RETURN_STATUS.CY_SUCCESS;

            if (!IsSimulatedDevice)
            {
                byte numDevices = 0;
                // A failed count, including an exception caught inside GetNumDevices, is reported
                // and returned as the result of Connect.
                returnStatus = GetNumDevices(ref numDevices, VID, PID);

                if (!ReportIfFailed(returnStatus, "Command CypressDriver_GetNumDevices"))
                    return (int)returnStatus;

                // Zero or several matches both stop before OpenDevices, so the device is only
                // opened when it can be identified uniquely.
                if (numDevices > 1)
                {
                    Report("multiple devices found; aborting", false);
                    return (int)CY_RETURN_STATUS.CY_ERROR_MULTIPLE_DEVICES_FOUND;
                }
                else if (numDevices < 1)
                {
                    Report("no devices found; aborting", false);
                    return (int)CY_RETURN_STATUS.CY_ERROR_DEVICE_NOT_FOUND;
                }

            }

            else //Simulated Device
            {
                Thread.Sleep(1000); // Sim "Delay" to mimic real search.
                Report("found simulated device", false);
            }
            Report("Opening device...");

            if (!IsSimulatedDevice)
            {
                // Opens the device matching VID/PID on interface 0; nothing is opened on the
                // simulated path.
                returnStatus = NativeMethods.OpenDevices(VID, PID, 0);

                if (!ReportIfFailed(returnStatus, "Command OpenDevices()"))
                    return (int)returnStatus;
            }

            Report("success", false);

            // Runs only after a successful open, because for real hardware Initialize immediately
            // writes and reads the GPIO pins.
            Initialize();

            return (int)CY_RETURN_STATUS.CY_SUCCESS;
        }

        /// <summary>
        /// Replaces both models with new instances, so any staged or last-written values from
        /// earlier calls are discarded.
        /// </summary>
        internal void Initialize()
        {
            mOperationModelContainer = new OperationModelContainer();
            mHardwareModel = new HardwareModel(WriteToLog);

            // The default configuration is placed in the next-write cache, which is what
            // WriteCacheToBoard sends to the board.
            OperationModel operationModel = this.OperationModelContainer.GetModel(ControlLineOperation.CypressDefaultConfig);

            this.WriteSettingsToCache(operationModel);

            // On the simulated path the cache holds the defaults but no native GPIO call is made.
            if (IsSimulatedDevice)
                return;

            // Write comes before read so the last-read values reflect the default configuration;
            // the int results of both are not checked here, and a failure leaves its reason in
            // LastExceptionMessage.
            this.WriteCacheToBoard();
            this.ReadFromHardware();
        }

        /// <summary>
        /// The simulated path returns success without calling the DLL; otherwise CloseDevices'
        /// status is reported on failure and returned.
        /// </summary>
        internal int Disconnect()
        {
            if (IsSimulatedDevice) //Simulated Code
                return (int)CY_RETURN_STATUS.CY_SUCCESS;
            CY_RETURN_STATUS returnStatus = NativeMethods.CloseDevices();

            ReportIfFailed(returnStatus, "Disconnect");

            return (int)returnStatus;
        }

        /// <summary>
        /// Stores the count in numDevices and converts any exception from the native call, such as
        /// the DLL failing to load, into CY_ERROR_NUMDEVICES_REQUEST_FAILED.
        /// </summary>
        private CY_RETURN_STATUS GetNumDevices(ref byte numDevices, ushort vid, ushort pid)
        {
            try
            {
                CY_RETURN_STATUS returnStatus = NativeMethods.GetNumberOfMfgDevices(
                    ref numDevices, vid, pid);

                if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
                    return returnStatus;

                // The interpolated string turns {{0:X4}} into {0:X4}, which string.Format then
                // fills with vid and pid as four hex digits, so a vid of 0x12 prints as 0x0012;
                // the count 1 prints "device", any other count "devices".
                Report(
                    string.Format(
                    $"found {numDevices} device{(numDevices == 1 ? string.Empty : "s")} matching VID=0x{{0:X4}}, PID=0x{{1:X4}}",
                    vid, pid), false);

                return CY_RETURN_STATUS.CY_SUCCESS;

            }

            catch (Exception exception)
            {
                // This path writes to the console rather than the message callback, so the user
                // sees only the error code that Connect reports.
                Console.WriteLine("GetNumDevices threw exception: " + exception.Message);

                return CY_RETURN_STATUS.CY_ERROR_NUMDEVICES_REQUEST_FAILED;
            }
        }


        /// <summary>
        /// Discards staged changes by copying the last-written values back over the next-write
        /// cache.
        /// </summary>
        internal void CancelNextWrite()
        {
            mHardwareModel.RestoreNextWriteCacheToLastWriteCache();
        }

        /// <summary>
        /// lineNumber is an index into the hardware model's control-line arrays, not a GPIO number;
        /// ToggleNextGpioWriteValue does the translation.
        /// </summary>
        internal void ToggleNextWriteValue(int lineNumber)
        {
            mHardwareModel.ToggleNextWriteValue(lineNumber);
        }

        /// <summary>
        /// Maps the GPIO number to its control-line index and toggles the staged value there;
        /// nothing reaches the pin until WriteCacheToBoard.
        /// </summary>
        internal void ToggleNextGpioWriteValue(int gpioNum)
        {
            int lineNum = mHardwareModel.GpioNumToLineNum[gpioNum];
            mHardwareModel.ToggleNextWriteValue(lineNum);
        }

        internal int GetLineNumForGpioNum(int gpioNum)
        {
            return this.mHardwareModel.GpioNumToLineNum[gpioNum];
        }

        /// <summary>
        /// Returns the staged value for the pin, which may differ from GetLastGpioWriteValue until
        /// the next successful WriteCacheToBoard.
        /// </summary>
        internal int GetNextGpioWriteValue(int gpioNum)
        {
            int lineNum = mHardwareModel.GpioNumToLineNum[gpioNum];
            return mHardwareModel.ValuesNextWrite[lineNum];
        }

        internal int GetLastGpioWriteValue(int gpioNum)
        {
            int lineNum = mHardwareModel.GpioNumToLineNum[gpioNum];
            return mHardwareModel.ValuesLastWrite[lineNum];
        }

        /// <summary>
        /// Pulses a pin directly through the DLL, bypassing the write caches and the
        /// simulated-device flag, so the cached values no longer match the pin afterwards.
        /// </summary>
        internal void ToggleFastestRate(int gpio, int numOfTimes)
        {
            // The pin is matched by its decimal text against ControlLineDisplayableIds, so gpio 7
            // must appear there as "7".
            if (ControlLineDisplayableIds.Contains(gpio.ToString()))
            {
                // Driving the pin low first checks that it accepts writes; a failure stops before
                // any pulse.
                CY_RETURN_STATUS returnStatus = NativeMethods.SetGpioValue((byte)gpio, 0);

                if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
                {
                    Report("Toggling of GPIO pin " +
                        $"\"{gpio}\" failed. The pin must be an input!");

                    return;
                }

                Report($"Toggling GPIO pin \"{gpio}\" {numOfTimes} times...");
                
                // Each pass drives the pin high then low, so the pin ends low; the statuses inside
                // the loop are ignored, and a numOfTimes of 0 or less still reports success after
                // the first low write.
                for (int count = 0; count < numOfTimes; ++count)
                {
                    NativeMethods.SetGpioValue((byte)gpio, 1);
                    NativeMethods.SetGpioValue((byte)gpio, 0);
                }
                Report("success", false);

                return;
            }

            else
                Report("Unable to toggle. GPIO pin " +
                    $"\"{gpio}\" not found");
        }

        /// <summary>
        /// Only stages the operation's settings in the next-write cache and logs it; the board
        /// changes when WriteCacheToBoard runs.
        /// </summary>
        internal void WriteSettingsToCache(OperationModel operationModel)
        {
            WriteToLog($"Operation cached: {operationModel.DisplayableID}");

            mHardwareModel.UpdateNextWriteCache(operationModel);
        }

        /// <summary>
        /// Polls every control line listed in the model and stores each value by its index; an
        /// exception, such as a non-numeric ID or a null model before Initialize, returns
        /// CY_ERROR_REQUEST_FAILED with its message saved.
        /// </summary>
        internal int ReadFromHardware()
        {
            try
            {
                for (int index = 0; index < mHardwareModel.ControlLineDisplayableIds.Count; index++)
                {
                    // The displayable ID is the GPIO number as text; byte.Parse throws for text
                    // that is not 0 to 255, which lands in the catch below.
                    byte gpioNumber = byte.Parse(mHardwareModel.ControlLineDisplayableIds[index]);
                    byte gpioValue = 0;

                    CY_RETURN_STATUS returnStatus = CY_RETURN_STATUS.CY_SUCCESS;

                    returnStatus = NativeMethods.GetGpioValue(gpioNumber, ref gpioValue);

                    // The value is stored before the status is checked, so a failed read still
                    // updates the model with whatever gpioValue holds.
                    mHardwareModel.UpdateLastReadValue(index, gpioValue);

                    if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
                    {
                        Report($"Error reading GPIO pin {gpioNumber}");
                    }
                }
            }

            catch (Exception exception)
            {
                this.LastExceptionMessage = exception.Message;
                return (int)CY_RETURN_STATUS.CY_ERROR_REQUEST_FAILED;
            }

            return (int)CY_RETURN_STATUS.CY_SUCCESS;
        }

        /// <summary>
        /// Validates the staged values, drives each output pin, reads it back, and finally marks
        /// the staged values as last written.
        /// </summary>
        internal int WriteCacheToBoard()
        {
            // The out argument writes the validation message straight into mLastExceptionMessage,
            // so it is available through LastExceptionMessage when CY_ERROR_SETTINGS_NOT_VALID is
            // returned.
            bool isValid = ValidateNextWriteCache(out mLastExceptionMessage);

            if (!isValid)
            {
                return (int)CY_RETURN_STATUS.CY_ERROR_SETTINGS_NOT_VALID;
            }

            try
            {
                // ValuesNextWrite, ControlLineDisplayableIds and IsPinOutput are indexed together,
                // so the model must keep them the same length and order.
                for (int index = 0; index < mHardwareModel.ValuesNextWrite.Length; index++)
                {
                    byte gpioNumber = byte.Parse(mHardwareModel.ControlLineDisplayableIds[index]);
                    byte gpioValue = (byte)mHardwareModel.ValuesNextWrite[index];

                    CY_RETURN_STATUS returnStatus = CY_RETURN_STATUS.CY_SUCCESS;

                    // Input pins are skipped; their staged values are never sent.
                    if (mHardwareModel.IsPinOutput[index])
                    {
                        returnStatus = NativeMethods.SetGpioValue(gpioNumber, gpioValue);

                        if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
                        {
                            Report($"Error writing to GPIO pin {gpioNumber}. It may be an input");
                        }

                        // Read the value back from the GPIO, and make sure 
                        // it matches what was written to it
                        int originalValue = gpioValue;
                        // gpioValue is overwritten by the read, so originalValue keeps the written
                        // value for the comparison; the read's own status is not checked.
                        NativeMethods.GetGpioValue(gpioNumber, ref gpioValue);

                        if (originalValue != gpioValue)
                        {
                            Report($"Error writing to GPIO pin {gpioNumber}. " +
                                $"A {originalValue} was written, but a {gpioValue} was read back");
                        }
                    }
                }
            }

            catch (Exception exception)
            {
                this.LastExceptionMessage = exception.Message;
                return (int)CY_RETURN_STATUS.CY_ERROR_REQUEST_FAILED;
            }

            // Per-pin write and readback errors are only reported, so the last-write cache is
            // updated even when some pins did not take their value.
            mHardwareModel.UpdateLastWriteCache();

            return (int)CY_RETURN_STATUS.CY_SUCCESS;
        }

        /// <summary>
        /// Returns the first model that is valid for the board's line count, is a Cypress
        /// configuration, and matches the staged values from GetNextWriteValues; if none matches,
        /// the None operation's model is returned.
        /// </summary>
        internal OperationModel GetCypressOperationModel(int[] values)
        {
            foreach (OperationModel opModel in this.OperationModelContainer.OperationModels)
            {
                if (opModel.IsValid(this.NumControlLinesForConnectedBoard) &&
                    opModel.IsCypressConfiguration &&
                    opModel.HasSettings(GetNextWriteValues()))
                {
                    return opModel;
                }
            }

            return this.OperationModelContainer.GetModel(ControlLineOperation.None);
        }

        /// <summary>
        /// Returns the model's array itself when initialized; before that a new array of 13 zeros,
        /// so writes to the fallback are lost.
        /// </summary>
        internal int[] GetNextWriteValues()
        {
            return mHardwareModel != null ?
                mHardwareModel.ValuesNextWrite :
                     new int[MaxNumberOfPins];
        }

        internal int[] GetLastWriteValues()
        {
            return mHardwareModel != null ?
                mHardwareModel.ValuesLastWrite :
                     new int[MaxNumberOfPins];
        }

        /// <summary>
        /// Before Initialize this returns false with an initializing message instead of throwing,
        /// which lets callers check the cache at any time.
        /// </summary>
        internal bool ValidateNextWriteCache(out string errorMessage)
        {
            if (mHardwareModel != null)
            {
                bool validated = mHardwareModel.ValidateNextWriteCache(out errorMessage);

                return validated;
            }
            else
            {
                errorMessage = "Application is initializing";
                return false;
            }
        }

        /// <summary>
        /// Reads bytesToRead bytes from the given register address in one native call; on failure
        /// it reports the status and returns null rather than partial data.
        /// </summary>
        internal byte[] I2cRead(I2cReadRequest request)
        {
            // bytesToRead must be at least 1, because the native call is handed a reference to
            // dataRead[0], which does not exist in an empty array.
            byte[] dataRead = new byte[request.bytesToRead];

            // Read the data from I2C
            CY_RETURN_STATUS returnStatus =
                NativeMethods.I2cRead(ref dataRead[0], request.deviceAddress,
                                      request.address, request.numAddressBytes,
                                      request.bytesToRead, request.timeoutMs);

            // If it fails, tell the user why
            if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
            {
                Report(
                    "Error reading from I2C. Return status: " + returnStatus);
                return null;
            }

            return dataRead;
        }

        /// <summary>
        /// Splits the data at 64-byte address boundaries; for example, 5 bytes at address 0x3E go
        /// as 2 bytes at 0x3E and 3 bytes at 0x40.
        /// </summary>
        internal bool I2cWrite(I2cWriteRequest request)
        {
            uint currentAddress = request.address;
            uint bytesRemaining = (uint)request.data.Length;
            uint currentIndex = 0;

            // We can't write more than 64 bytes at a time due to chip limitations.
            // This loop writes chunks until the user's requested data is finished
            while (bytesRemaining > 0)
            {
                // 64 bytes is the max write size to I2C. It's always a 64-byte-aligned chunk, e.g.
                // if the user wants to write to addresses 0x10 - 0x5F, then we'll make 2 writes,
                // one from 0x10 - 0x3F, and a second from 0x40 - 0x5F.
                uint bytesUntilChunkEnd = 0x40 - (currentAddress % 0x40);

                // Now we want to find out whether this will be the last chunk of data, or an
                // intermediate chunk. If the user wants us to write 1 byte, then this will be
                // the last chunk, since 1 byte < the chunk size of 64 bytes. Otherwise, we'll have to
                // write more chunks to finish what the user wants us to.
                uint actualBytesToWrite = Math.Min(bytesUntilChunkEnd, bytesRemaining);

                // The native side reads actualBytesToWrite bytes starting at the referenced
                // element, which is how each chunk is picked out of the one array without copying.
                CY_RETURN_STATUS returnStatus =
                    NativeMethods.I2cWrite(ref request.data[currentIndex], request.deviceAddress,
                                           currentAddress, request.numAddressBytes,
                                           actualBytesToWrite, request.timeoutMs);

                // The counters move before the status is checked, but a failure returns at once,
                // so earlier chunks stay written and later ones are never sent.
                currentAddress += actualBytesToWrite;
                currentIndex += actualBytesToWrite;
                bytesRemaining -= actualBytesToWrite;

                // If anything failed, report failure and stop doing any more writes.
                if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
                {
                    this.Report(
                        "Error writing to I2C. Return status: " + returnStatus);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads flash in transfers of at most 10000 data bytes, each preceded by a read command
        /// and a ready poll; any failure returns null and drops the bytes already read.
        /// </summary>
        internal byte[] SpiRead(SpiReadFlashRequest request)
        {
            // A bytesToRead of 0 leaves this empty and skips the loop, so an empty array is
            // returned without touching the bus.
            byte[] dataRead = new byte[request.bytesToRead];

            // Arbitrary max size for write buffer.
            uint bufferSize = FLASH_READ_COMMAND_SIZE + Math.Min(request.bytesToRead, 10000);
            // Both buffers hold one command header plus one transfer, because the read runs
            // full-duplex and the received bytes line up with the sent ones.
            byte[] writeBuffer = new byte[bufferSize];
            byte[] readBuffer = new byte[bufferSize];

            uint writeAddress = request.address;
            uint bytesRead = 0;

            // For 25000 bytes at address A the loop makes transfers of 10000, 10000 and 5000 bytes
            // at A, A+10000 and A+20000.
            while (bytesRead < request.bytesToRead)
            {
                uint bytesToRead = Math.Min(10000, request.bytesToRead - bytesRead);

                // Set up write request for this loop iteration
                writeBuffer[0] = FLASH_READ_COMMAND;
                // Only the low 24 bits of the address are sent, highest byte first, so address
                // bits above 23 are dropped.
                writeBuffer[1] = (byte)((writeAddress >> 16) & 0xFF);
                writeBuffer[2] = (byte)((writeAddress >> 8) & 0xFF);
                writeBuffer[3] = (byte)((writeAddress) & 0xFF);

                // Wait for SPI to be ready
                bool isSpiReady = WaitForSpiFlashReady(request.timeoutMs);
                CY_RETURN_STATUS returnStatus = CY_RETURN_STATUS.CY_ERROR_IO_TIMEOUT;

                // Read SPI
                if (isSpiReady)
                {
                    // The first four bytes clocked in arrive while the command and address are
                    // being sent, so the data starts at readBuffer[4].
                    returnStatus = NativeMethods.SpiRead(ref readBuffer[0], ref writeBuffer[0],
                                                         FLASH_READ_COMMAND_SIZE + bytesToRead,
                                                         request.timeoutMs);
                }

                // Copy SPI data we just read over to the data array we're returning
                if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
                {
                    Report(
                        "Error reading from SPI. Return status: " + returnStatus);

                    return null;
                }

                // Skipping FLASH_READ_COMMAND_SIZE bytes drops those four header-time bytes before
                // copying into the result.
                Array.Copy(readBuffer, FLASH_READ_COMMAND_SIZE,
                           dataRead, bytesRead, bytesToRead);

                // Update counters for next iteration
                bytesRead += bytesToRead;
                writeAddress += bytesToRead;
            }

            return dataRead;
        }

        /// <summary>
        /// Reuses the in-memory SpiRead and writes the whole result in one call, so the file is not
        /// touched when the read fails.
        /// </summary>
        internal bool SpiRead(SpiReadFlashToFileRequest request)
        {
            SpiReadFlashRequest readFlashRequest = new SpiReadFlashRequest(request.address,
                                                                           request.bytesToRead,
                                                                           request.timeoutMs);
            byte[] dataRead = SpiRead(readFlashRequest);

            if (dataRead != null)
            {
                // Writes at the stream's current position and advances it; flushing and closing
                // are left to the caller.
                request.fileStream.Write(dataRead, 0, dataRead.Length);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Streams raw bytes to the FPGA with no command header and no flash ready polling; an
        /// empty array returns true without any transfer.
        /// </summary>
        internal bool SpiWrite(SpiWriteFpgaRequest request)
        {
            uint bytesRemaining = (uint)request.data.Length;
            uint dataOffset = 0;

            // Arbitrary max size for write buffer.
            uint bufferSize = Math.Min(10000, bytesRemaining);
            // The buffer is only as large as the first chunk needs, at most 10000 bytes, and is
            // reused for every chunk.
            byte[] dataToWrite = new byte[bufferSize];


            // 25000 bytes go out as 10000, 10000 and 5000; a failed chunk stops the loop and
            // returns false with the earlier chunks already sent.
            while (bytesRemaining > 0)
            {
                uint bytesToWrite = Math.Min(bufferSize, bytesRemaining);

                Array.Copy(request.data, dataOffset, dataToWrite, 0, bytesToWrite);

                CY_RETURN_STATUS returnStatus =
                    NativeMethods.SpiWrite(ref dataToWrite[0], bytesToWrite,
                                           request.timeoutMs);
                dataOffset += bytesToWrite;
                bytesRemaining -= bytesToWrite;

                // If anything failed, report failure and stop doing any more writes.
                if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
                {
                    this.Report(
                        "Error programming FPGA over SPI. Return status: " + returnStatus);

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same transfer as the array overload but fed from the stream, so a large file never has
        /// to be held in memory at once.
        /// </summary>
        internal bool SpiWrite(SpiWriteFpgaFromFileRequest request)
        {
            // Arbitrary max size for write buffer.
            uint bufferSize = 0x2710;
            // 0x2710 is 10000, matching the chunk limit used by the array overload.
            byte[] dataToWrite = new byte[bufferSize];

            uint bytesToWrite = (uint)request.fileStream.Read(dataToWrite, 0, (int)bufferSize);

            // Read returns 0 only at the end of the stream, which ends the loop; a short read
            // sends only the bytes actually read.
            while (bytesToWrite > 0)
            {
                CY_RETURN_STATUS returnStatus =
                    NativeMethods.SpiWrite(ref dataToWrite[0],
                                           bytesToWrite, request.timeoutMs);

                // If anything failed, report failure and stop doing any more writes.
                if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
                {
                    this.Report(
                        "Error programming FPGA over SPI. Return status: " + returnStatus);

                    return false;
                }

                bytesToWrite = (uint)request.fileStream.Read(dataToWrite, 0, (int)bufferSize);
            }

            return true;
        }

        /// <summary>
        /// Erases every sector the range touches, then programs it page by page; each page goes
        /// through wait, write enable, wait, then page program.
        /// </summary>
        internal bool SpiWrite(SpiWriteFlashRequest request)
        {
            uint writeAddress = request.address;
            uint bytesRemaining = (uint)request.data.Length;
            uint currentIndex = 0;

            // This buffer will fit 1 data page, plus the number of bytes needed
            // for a page program command.
            uint bufferSize = Math.Min(PAGE_PROGRAM_COMMAND_SIZE + FLASH_PAGE_SIZE,
                                       PAGE_PROGRAM_COMMAND_SIZE + bytesRemaining);
            // Sized for one page plus the command header, or smaller when the whole request is
            // under a page.
            byte[] dataToWrite = new byte[bufferSize];

            // The flash has to have data erased before its new data can be written,
            // so do that first
            bool isErased = SpiFlashEraseSectors(request.address, bytesRemaining,
                                                 request.timeoutMs);

            // Erasing works on whole sectors or blocks, so bytes outside the requested range that
            // share a sector with it are erased too.
            if (!isErased)
            {
                Report("Could not erase SPI flash sectors, cancelling write");
                return false;
            }

            // We can only write to the flash one page at a time, so this loop extracts
            // 1 page's worth of data from the user's data, then programs that page to the flash.
            // It keeps doing this until all the user's data is programmed.
            while (bytesRemaining > 0)
            {
                // A page program must not cross a 256-byte page boundary; for example, 40 bytes at
                // 0x1F0 are sent as 16 bytes at 0x1F0 and 24 bytes at 0x200.
                uint bytesUntilPageEnd = FLASH_PAGE_SIZE - (writeAddress % FLASH_PAGE_SIZE);

                // Now we want to find out whether this will be the last page of data to write,
                // or an intermediate page. If the user wants us to write 10 bytes, then this will be
                // the last page, since 10 bytes < the page size of 256 bytes. Otherwise, we'll have to
                // write more pages to finish what the user wants us to.
                uint thisChunkBytes = Math.Min(bytesUntilPageEnd, bytesRemaining);

                // Flash chips need a "Write enable" command before making changes.
                bool isReady = WaitForSpiFlashReady(request.timeoutMs);

                // Each step runs only if the one before succeeded; a failed step leaves
                // returnStatus at CY_ERROR_IO_TIMEOUT so the loop reports it and stops.
                if (isReady)
                {
                    isReady = SpiFlashEnableWrite();
                }

                if (isReady)
                {
                    isReady = WaitForSpiFlashReady(request.timeoutMs);
                }

                CY_RETURN_STATUS returnStatus = CY_RETURN_STATUS.CY_ERROR_IO_TIMEOUT;

                if (isReady)
                {
                    // Now we can write this page to the flash.
                    dataToWrite[0] = PAGE_PROGRAM_COMMAND;
                    // The header matches the read frame: command byte, then the 24-bit address
                    // highest byte first.
                    dataToWrite[1] = (byte)((writeAddress >> 16) & 0xFF);
                    dataToWrite[2] = (byte)((writeAddress >> 8) & 0xFF);
                    dataToWrite[3] = (byte)((writeAddress) & 0xFF);

                    // Data starts after the four header bytes, so one SpiWrite call sends both the
                    // command and the page data.
                    Array.Copy(request.data, currentIndex, dataToWrite, PAGE_PROGRAM_COMMAND_SIZE, thisChunkBytes);

                    returnStatus =
                        NativeMethods.SpiWrite(ref dataToWrite[0], PAGE_PROGRAM_COMMAND_SIZE + thisChunkBytes,
                                               request.timeoutMs);
                }

                // Advanced before the status check; on failure the method returns, so the new
                // values are not used.
                writeAddress += thisChunkBytes;
                currentIndex += thisChunkBytes;
                bytesRemaining -= thisChunkBytes;

                if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
                {
                    this.Report(
                        "Error writing to SPI. Return status: " + returnStatus);

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the file in pieces that never cross a 64KB block boundary, erases the flash under
        /// each piece, then programs it a page at a time.
        /// </summary>
        internal bool SpiWrite(SpiWriteFlashFromFileRequest request)
        {
            // This buffer will fit 1 data page, plus the number of bytes needed
            // for a page program command.
            uint bufferSize = PAGE_PROGRAM_COMMAND_SIZE + FLASH_PAGE_SIZE;
            byte[] dataToWrite = new byte[bufferSize];
            uint writeAddress = request.address;

            uint inputBufferSize = FLASH_BLOCK_SIZE;

            // One block's worth of input buffer, which always fits a piece since no read asks for
            // more than the bytes left in the current block.
            byte[] inBuf = new byte[inputBufferSize];
            // For a start address of 0x1F000 this is 4096, so the first read takes at most 4096
            // bytes and later reads start on block boundaries.
            uint bytesUntilBlockEnd = FLASH_BLOCK_SIZE - (writeAddress % FLASH_BLOCK_SIZE);

            // A read shorter than requested is handled, because the next read length is recomputed
            // from the new write address.
            uint numFileBytesRead = (uint)request.fileStream.Read(inBuf, 0, (int)bytesUntilBlockEnd);

            // The flash has to have data erased before its new data can be written,
            // so do that first
            while (numFileBytesRead > 0)
            {
                // Erases only the range just read from the file, so the flash is erased piece by
                // piece as the file is consumed rather than all up front.
                bool isErased = SpiFlashEraseSectors(writeAddress, numFileBytesRead,
                                                     request.timeoutMs);

                if (!isErased)
                {
                    Report("Could not erase SPI flash sectors, cancelling write");
                    return false;
                }

                uint fileDataCount = 0;

                // We can only write to the flash one page at a time, so this loop extracts
                // 1 page's worth of data from the user's data, then programs that page to the flash.
                // It keeps doing this until all the user's data is programmed.
                while (fileDataCount < numFileBytesRead)
                {
                    // Same page-boundary split as the array overload, applied within the current
                    // piece of the file.
                    uint bytesUntilPageEnd = FLASH_PAGE_SIZE - (writeAddress % FLASH_PAGE_SIZE);

                    // Now we want to find out whether this will be the last page of data to write,
                    // or an intermediate page. If the user wants us to write 10 bytes, then this will be
                    // the last page, since 10 bytes < the page size of 256 bytes. Otherwise, we'll have to
                    // write more pages to finish what the user wants us to.
                    uint thisChunkBytes = Math.Min(bytesUntilPageEnd,
                                                   numFileBytesRead - fileDataCount);

                    // Flash chips need a "Write enable" command before making changes.
                    bool isReady = WaitForSpiFlashReady(request.timeoutMs);

                    if (isReady)
                    {
                        isReady = SpiFlashEnableWrite();
                    }

                    if (isReady)
                    {
                        isReady = WaitForSpiFlashReady(request.timeoutMs);
                    }

                    CY_RETURN_STATUS returnStatus = CY_RETURN_STATUS.CY_ERROR_IO_TIMEOUT;

                    if (isReady)
                    {
                        // Now we can write this page to the flash.
                        dataToWrite[0] = PAGE_PROGRAM_COMMAND;
                        dataToWrite[1] = (byte)((writeAddress >> 16) & 0xFF);
                        dataToWrite[2] = (byte)((writeAddress >> 8) & 0xFF);
                        dataToWrite[3] = (byte)((writeAddress) & 0xFF);

                        // Copies from the block buffer at fileDataCount, the offset reached within
                        // the current piece.
                        Array.Copy(inBuf, fileDataCount, dataToWrite, PAGE_PROGRAM_COMMAND_SIZE, thisChunkBytes);

                        returnStatus =
                            NativeMethods.SpiWrite(ref dataToWrite[0], PAGE_PROGRAM_COMMAND_SIZE + thisChunkBytes,
                                                   request.timeoutMs);
                    }

                    writeAddress += thisChunkBytes;
                    fileDataCount += thisChunkBytes;

                    if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
                    {
                        this.Report(
                            "Error writing to SPI. Return status: " + returnStatus);

                        return false;
                    }
                }

                // Recomputed after the piece is programmed, so the next read stops at the next
                // block boundary.
                bytesUntilBlockEnd = FLASH_BLOCK_SIZE - (writeAddress % FLASH_BLOCK_SIZE);

                numFileBytesRead = (uint)request.fileStream.Read(inBuf, 0, (int)bytesUntilBlockEnd);
            }

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reports 13 lines until Initialize creates the hardware model, matching the length of the
        /// fallback lists.
        /// </summary>
        internal int NumControlLinesForConnectedBoard => mHardwareModel?.NumControlLines ?? MaxNumberOfPins;

        /// <summary>
        /// Polls the flash busy bit until it clears or timeoutMs passes; it returns true when the
        /// flash is ready and false on timeout.
        /// </summary>
        private bool WaitForSpiFlashReady(uint timeoutMs = 1000)
        {
            bool isStillBusy = true;

            // Keep the sleep time small
            uint sleepTime = Math.Min(timeoutMs, 30);

            // Status read timeout should be small
            uint statusReadTimeoutMs = timeoutMs / 5;

            // Integer division gives 0 for timeouts below 5 ms, so the status read gets at least 1
            // ms; with timeoutMs 1000 the sleep is 30 ms and each status read may take 200 ms.
            if (statusReadTimeoutMs == 0 && timeoutMs > 0)
                statusReadTimeoutMs = 1;

            Stopwatch watch = Stopwatch.StartNew();

            // Check for busy bit
            isStillBusy = SpiFlashIsBusy(statusReadTimeoutMs);

            // The time is checked only between polls, so the total wait can exceed timeoutMs by up
            // to one sleep plus one status read; with timeoutMs 0 only the first poll runs.
            while (isStillBusy && watch.ElapsedMilliseconds < (long)timeoutMs)
            {
                Thread.Sleep((int)sleepTime);

                isStillBusy = SpiFlashIsBusy(statusReadTimeoutMs);
            }

            // Return opposite of busy, so still being busy here indicates a timeout
            return !isStillBusy;
        }

        /// <summary>
        /// Returns true when the status read fails as well as when the flash reports busy, so a
        /// failing bus makes WaitForSpiFlashReady run to its timeout.
        /// </summary>
        private bool SpiFlashIsBusy(uint timeoutMs = 500)
        {
            // Assume bad in case the following fails
            bool isBusy = true;

            // Two bytes are exchanged: the command goes out in byte 0 and the status register
            // comes back in byte 1 while a zero is clocked out.
            byte[] writeBuffer = new byte[2];
            byte[] readBuffer = new byte[2];

            // Read the status register
            writeBuffer[0] = READ_STATUS1_COMMAND;

            CY_RETURN_STATUS status =
            NativeMethods.SpiRead(ref readBuffer[0], ref writeBuffer[0], 2, timeoutMs);

            // Check LSB to see it's busy
            if (status == CY_RETURN_STATUS.CY_SUCCESS)
            {
                // Bit 0 of the returned status byte is the busy flag tested here.
                isBusy = ((readBuffer[1] & 0x01) != 0);
            }

            return isBusy;
        }

        /// <summary>
        /// Sends the one-byte write-enable command and reports only whether that transfer
        /// succeeded; the callers wait for ready around it themselves.
        /// </summary>
        private bool SpiFlashEnableWrite(uint timeoutMs = 500)
        {
            byte[] writeBuffer = new byte[1];

            // Send the write enable command, no need to check complete bit, 
            // since this function returns right away.
            writeBuffer[0] = WRITE_ENABLE_COMMAND;
            CY_RETURN_STATUS status = NativeMethods.SpiWrite(ref writeBuffer[0], 1, timeoutMs);

            return status == CY_RETURN_STATUS.CY_SUCCESS;
        }

        /// <summary>
        /// Erases the range in block or sector steps, waiting for ready and sending write enable
        /// before each; it returns true at once for zero bytes.
        /// </summary>
        private bool SpiFlashEraseSectors(uint startAddress, uint numBytes, uint timeoutMs = 5000)
        {
            uint currentAddress = startAddress;

            // We can only erase 1 block or sector at a time, so this loop extracts
            // 1 block's or sector's worth of data, then erases it.
            // It keeps doing this until the full requested address range is erased.
            while (numBytes > 0)
            {
                // 4KB is 1 sector.  This also works when not on 4KB boundary because the 
                // chip automatically 'rounds down' to nearest 4KB boundary when erasing.
                uint bytesInSector = FLASH_SECTOR_SIZE - (currentAddress % FLASH_SECTOR_SIZE);

                // 64KB is 1 block.
                uint bytesInBlock = FLASH_BLOCK_SIZE - (currentAddress % FLASH_BLOCK_SIZE);

                // Four bytes: the erase command chosen below, then the 24-bit address filled in
                // after the ready check.
                byte[] writeBuffer = new byte[FLASH_ERASE_COMMAND_SIZE];
                uint currentChunkSize;

                // If there's at least a block's worth of data left to erase and the address
                // lies within the block's first sector, then erase a block.
                if ((numBytes >= bytesInBlock) && (bytesInBlock > 0xF000))
                {
                    // bytesInBlock > 0xF000 means the address is in the block's first 4096 bytes;
                    // for example, 0x12000 bytes from 0x10000 are erased as one block at 0x10000
                    // and then sectors at 0x20000 and 0x21000.
                    currentChunkSize = Math.Min(bytesInBlock, numBytes);
                    writeBuffer[0] = BLOCK_ERASE_COMMAND;
                }

                // Otherwise, the chunk being erased is 1 sector
                else
                {
                    // A sector step from a mid-sector address still counts only the bytes up to
                    // the next sector boundary, so the next step starts on that boundary.
                    currentChunkSize = Math.Min(bytesInSector, numBytes);
                    writeBuffer[0] = SECTOR_ERASE_COMMAND;
                }

                // The same timeoutMs bounds both the ready poll and the erase command transfer;
                // callers pass their request timeout rather than the 5000 default.
                bool isReady = WaitForSpiFlashReady(timeoutMs);

                // Flash chips need a "Write enable" command before making changes.
                if (isReady)
                {
                    isReady = SpiFlashEnableWrite();
                }

                CY_RETURN_STATUS returnStatus = CY_RETURN_STATUS.CY_ERROR_IO_TIMEOUT;

                // Now we can erase the chunk
                if (isReady)
                {
                    // The address is the current position, which after the first step is always on
                    // a sector or block boundary.
                    writeBuffer[1] = (byte)((currentAddress >> 16) & 0xFF);
                    writeBuffer[2] = (byte)((currentAddress >> 8) & 0xFF);
                    writeBuffer[3] = (byte)((currentAddress) & 0xFF);

                    returnStatus = NativeMethods.SpiWrite(ref writeBuffer[0],
                                                          FLASH_ERASE_COMMAND_SIZE,
                                                          timeoutMs);
                }

                // The chunk sizes follow the boundaries, so the address advances to the next
                // sector or block boundary each pass until numBytes reaches zero.
                currentAddress += currentChunkSize;
                numBytes -= currentChunkSize;

                if (returnStatus != CY_RETURN_STATUS.CY_SUCCESS)
                {

                    this.Report(
                        "Error erasing SPI flash. Return status: " + returnStatus);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sends a log-only message, marked by false in the callback's second argument; with no
        /// callback it is dropped.
        /// </summary>
        private void WriteToLog(string message, bool newLine = true)
        {
            if (mPostMessage != null)
            {
                mPostMessage(message, false, newLine);
            }
        }

        /// <summary>
        /// Same as WriteToLog but passes true in the second argument; callers use it for progress
        /// and errors meant for the user.
        /// </summary>
        private void Report(string message, bool newLine = true)
        {
            if (mPostMessage != null)
            {
                mPostMessage(message, true, newLine);
            }
        }

        /// <summary>
        /// Reports "method failed" with the status and returns false for any non-success status,
        /// letting callers return at once.
        /// </summary>
        private bool ReportIfFailed(CY_RETURN_STATUS status, string method)
        {
            if (status != CY_RETURN_STATUS.CY_SUCCESS)
            {
                Report(
                    method + " failed, return value = " + status);

                return false;
            }

            return true;
        }

        #endregion

        #region DrillDown Properties

        /// <summary>
        /// Null until Initialize runs, so GetCypressOperationModel throws if called before then.
        /// </summary>
        internal OperationModelContainer OperationModelContainer
        {
            get { return mOperationModelContainer; }
        }

        /// <summary>
        /// Before Initialize this builds a new list of 13 empty names on each call, so changes to
        /// it are not kept.
        /// </summary>
        internal List<string> ControlLineDisplayableNames
        {
            get
            {
                if (mHardwareModel != null)
                    return mHardwareModel.ControlLineDisplayableNames;

                var list = new List<string>();
                for (int index = 0; index < MaxNumberOfPins; index++)
                {
                    list.Add(string.Empty);
                }

                return list;

            }
        }

        /// <summary>
        /// The fallback IDs are empty strings, so ToggleFastestRate finds no GPIO number in them
        /// before Initialize.
        /// </summary>
        internal List<string> ControlLineDisplayableIds
        {
            get
            {
                if (mHardwareModel != null)
                    return mHardwareModel.ControlLineDisplayableIds;

                var list = new List<string>();

                for (int index = 0; index < MaxNumberOfPins; index++)
                {
                    list.Add(string.Empty);
                }

                return list;
            }
        }

        /// <summary>
        /// The fallback marks all 13 lines as non-outputs.
        /// </summary>
        internal List<bool> IsPinOutput
        {
            get
            {
                if (mHardwareModel != null)
                    return mHardwareModel.IsPinOutput;

                var list = new List<bool>();

                for (int index = 0; index < MaxNumberOfPins; index++)
                {
                    list.Add(false);
                }

                return list;
            }
        }

        /// <summary>
        /// Holds the message from the most recent failure in ReadFromHardware or WriteCacheToBoard,
        /// or the validation message from WriteCacheToBoard.
        /// </summary>
        internal string LastExceptionMessage
        {
            get { return mLastExceptionMessage; }
            set { mLastExceptionMessage = value; }
        }

        internal bool IsSimulatedDevice => mIsSimulatedDevice;

        #endregion

        #region DLL

        /// <summary>
        /// The native functions return this enum, so members take sequential values from 0 and
        /// their order must match the codes the DLL returns; the methods above also return some
        /// members, such as CY_ERROR_SETTINGS_NOT_VALID and CY_ERROR_MULTIPLE_DEVICES_FOUND,
        /// themselves.
        /// </summary>
        internal enum CY_RETURN_STATUS
        {
            CY_SUCCESS = 0,
            CY_ERROR_ACCESS_DENIED,
            CY_ERROR_DRIVER_INIT_FAILED,
            CY_ERROR_DEVICE_INFO_FETCH_FAILED,
            CY_ERROR_DRIVER_OPEN_FAILED,
            CY_ERROR_INVALID_PARAMETER,
            CY_ERROR_REQUEST_FAILED,
            CY_ERROR_DOWNLOAD_FAILED,
            CY_ERROR_FIRMWARE_INVALID_SIGNATURE,
            CY_ERROR_INVALID_FIRMWARE,
            CY_ERROR_DEVICE_NOT_FOUND,
            CY_ERROR_IO_TIMEOUT,
            CY_ERROR_PIPE_HALTED,
            CY_ERROR_BUFFER_OVERFLOW,
            CY_ERROR_INVALID_HANDLE,
            CY_ERROR_ALLOCATION_FAILED,
            CY_ERROR_I2C_DEVICE_BUSY,
            CY_ERROR_I2C_NAK_ERROR,
            CY_ERROR_I2C_ARBITRATION_ERROR,
            CY_ERROR_I2C_BUS_ERROR,
            CY_ERROR_I2C_BUS_BUSY,
            CY_ERROR_I2C_STOP_BIT_SET,
            CY_ERROR_STATUS_MONITOR_EXIST,
            CY_ERROR_MULTIPLE_DEVICES_FOUND,
            CY_ERROR_NUMDEVICES_REQUEST_FAILED,
            CY_ERROR_SETTINGS_NOT_VALID,
            CY_ERROR_I2C_READ_PARAMS_INVALID,
            CY_ERROR_I2C_WRITE_PARAMS_INVALID,
            CY_ERROR_SPI_READ_PARAMS_INVALID,
            CY_ERROR_SPI_WRITE_PARAMS_INVALID
        }

        /// <summary>
        /// P/Invoke declarations for the native driver DLL, all using the cdecl calling convention.
        /// </summary>
        private class NativeMethods
        {
            /// <summary>
            /// The count is written through the ref byte argument, so more than 255 matching
            /// devices cannot be represented.
            /// </summary>
            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS GetNumberOfMfgDevices(
                ref byte numMfgDevices,
                ushort vid, ushort pid);

            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS OpenDevices(
                ushort vid, ushort pid, byte interfaceNum);

            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS CloseDevices();

            /// <summary>
            /// A ref byte buffer argument passes the address of one array element, and the native
            /// code reads or writes length bytes from there, so the array must hold that many bytes
            /// from that element on.
            /// </summary>
            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS I2cRead(
                ref byte bufferRead, uint deviceAddr,
                uint readAddr, uint numAddrBytes,
                uint length, uint timeoutMs);

            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS I2cWrite(
                ref byte bufferWrite, uint deviceAddr, uint writeAddr,
                uint numAddrBytes, uint length, uint timeoutMs);

            /// <summary>
            /// One full-duplex transfer: length bytes are sent from bufferWrite while length bytes
            /// are received into bufferRead.
            /// </summary>
            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS SpiRead(
                ref byte bufferRead, ref byte bufferWrite, uint length, uint timeoutMs);

            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS SpiWrite(
                ref byte bufferWrite, uint length, uint timeoutMs);

            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS GetNumberOfDevices(ref byte numDevices);

            /// <summary>
            /// GPIO numbers are bytes, so the values parsed from the control-line IDs must fit in 0
            /// to 255.
            /// </summary>
            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS SetGpioValue(byte gpioNumber, byte value);

            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS GetGpioValue(byte gpioNumber, ref byte value);

            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS ResetMfgDevice();

            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS ResetI2cDevice();

            [DllImport("N7018ANativeDriver.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern CY_RETURN_STATUS ResetSpiDevice();
        }

        #endregion

    }// End of Cypress functions
}
