using System;
using System.Collections.Generic;
using System.Linq;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A
{
    /// <summary>
    /// Settings of the adapter's control lines (GPIOs) that CypressDriver can apply as a whole.
    /// </summary>
    internal enum ControlLineOperation
    {
        None,
        CypressDefaultConfig,
        FpgaProgramming,
        UsbControllerFlashAccess,
    }

    /// <summary>
    /// One named setting of every control line, in line order.
    /// </summary>
    internal class OperationModel
    {
        private readonly int[] mSettings;

        internal OperationModel(ControlLineOperation operation, params int[] settings)
        {
            Operation = operation;
            mSettings = settings;
        }

        internal ControlLineOperation Operation { get; }

        internal string DisplayableID => Operation.ToString();

        internal IReadOnlyList<int> Settings => mSettings;

        /// <summary>
        /// None sets no line, so it is no Cypress configuration and matches no board.
        /// </summary>
        internal bool IsCypressConfiguration => Operation != ControlLineOperation.None;

        internal bool IsValid(int numControlLines) => mSettings.Length == numControlLines;

        internal bool HasSettings(int[] values) => values.SequenceEqual(mSettings);
    }

    internal class OperationModelContainer
    {
        /// <summary>
        /// Lines: 0 = FPGA_PROG (1 holds the FPGA in configuration, SPI routed to it),
        /// 1 = PD_HOLD (1 holds the USB PD controller in reset, SPI routed to its flash).
        /// </summary>
        internal List<OperationModel> OperationModels { get; } = new List<OperationModel>
        {
            new OperationModel(ControlLineOperation.None),
            new OperationModel(ControlLineOperation.CypressDefaultConfig, 0, 0),
            new OperationModel(ControlLineOperation.FpgaProgramming, 1, 0),
            new OperationModel(ControlLineOperation.UsbControllerFlashAccess, 0, 1),
        };

        internal OperationModel GetModel(ControlLineOperation operation)
        {
            return OperationModels.First(model => model.Operation == operation);
        }
    }

    /// <summary>
    /// The N7018A's control lines on the USB adapter, with the values to write next, the values
    /// last written and the values last read.
    /// </summary>
    internal class HardwareModel
    {
        private readonly Action<string, bool> mWriteToLog;

        internal HardwareModel(Action<string, bool> writeToLog)
        {
            mWriteToLog = writeToLog;
            ValuesNextWrite = new int[NumControlLines];
            ValuesLastWrite = new int[NumControlLines];
            ValuesLastRead = new int[NumControlLines];
        }

        internal int NumControlLines => ControlLineDisplayableIds.Count;

        /// <summary>
        /// The GPIO number of each line, as text.
        /// </summary>
        internal List<string> ControlLineDisplayableIds { get; } = new List<string> { "0", "1" };

        internal List<string> ControlLineDisplayableNames { get; } = new List<string> { "FPGA_PROG", "PD_HOLD" };

        internal List<bool> IsPinOutput { get; } = new List<bool> { true, true };

        internal Dictionary<int, int> GpioNumToLineNum { get; } = new Dictionary<int, int> { [0] = 0, [1] = 1 };

        internal int[] ValuesNextWrite { get; }

        internal int[] ValuesLastWrite { get; }

        internal int[] ValuesLastRead { get; }

        internal void UpdateNextWriteCache(OperationModel operationModel)
        {
            for (int line = 0; line < operationModel.Settings.Count && line < NumControlLines; line++)
            {
                ValuesNextWrite[line] = operationModel.Settings[line];
            }
        }

        internal void UpdateLastWriteCache()
        {
            Array.Copy(ValuesNextWrite, ValuesLastWrite, NumControlLines);
        }

        internal void RestoreNextWriteCacheToLastWriteCache()
        {
            Array.Copy(ValuesLastWrite, ValuesNextWrite, NumControlLines);
        }

        internal void ToggleNextWriteValue(int lineNumber)
        {
            ValuesNextWrite[lineNumber] ^= 1;
        }

        internal void UpdateLastReadValue(int lineNumber, int value)
        {
            ValuesLastRead[lineNumber] = value;
        }

        /// <summary>
        /// The SPI bus reaches one target at a time, so the FPGA and the PD controller's flash
        /// cannot both be selected.
        /// </summary>
        internal bool ValidateNextWriteCache(out string errorMessage)
        {
            if (ValuesNextWrite[0] != 0 && ValuesNextWrite[1] != 0)
            {
                errorMessage = "FPGA_PROG and PD_HOLD cannot both be set: the SPI bus has one target at a time";
                mWriteToLog(errorMessage, true);
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }
    }
}
