/*
 * Takes six positional command-line arguments, converts them to typed values and passes them to a
 * compiled MATLAB receiver-calibration routine. Main checks the argument count, strips backslashes
 * from the path arguments, and parses the numbers and the flag. RunRxCalibration wraps each value
 * in a MATLAB array and calls RxCal. Any exception raised while parsing or during the MATLAB call
 * is printed as its message.
 */
using MathWorks.MATLAB.NET.Arrays;
using SAS3RxCalibration;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScriptStandalone
{
    class Program
    {
        static void Main(string[] args)
        {
            // A wrong count is thrown outside the try, so it ends the process as an unhandled
            // exception rather than a printed message.
            if (args.Length != 6)
            {
                Console.WriteLine($"Expected 6 arguments, got {args.Length}:");
                PrintArguments(args);
                throw new NotSupportedException($"{nameof(Sas3EyeOpeningScriptStandalone)} has to be called with the serialized parameters");
            }

            try
            {
                // Only the ends are trimmed, so "\C:\data\" becomes "C:\data" and the inner
                // separators stay.
                var WaveformFile = RemoveLeadingAndTrailingBackslashes(args[0]);
                // Invariant culture so "2.5" parses the same on every machine locale; NumberStyles.Float
                // allows no thousands separator, so a comma decimal ("2,5") throws and is reported
                // by the catch below instead of being read as 25.
                var OverSampleRatio = double.Parse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture);
                var CrosstalkPP = double.Parse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture);
                // The single path is wrapped in a list because RunRxCalibration builds a 1xN cell
                // array from it, with N = 1 here.
                var RxTransferFilePath = new List<string>() { RemoveLeadingAndTrailingBackslashes(args[3]) };
                var OutputFile = RemoveLeadingAndTrailingBackslashes(args[4]);
                // bool.Parse accepts "true" or "false" in any case; "1" or "yes" throws and
                // reaches the catch.
                var PlotResponse = bool.Parse(args[5]);
                Program.RunRxCalibration(WaveformFile, OverSampleRatio, CrosstalkPP, RxTransferFilePath, OutputFile, PlotResponse);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        static void PrintArguments(string[] arguments)
        {
            foreach (var argument in arguments)
            {
                Console.WriteLine($"\t{argument}");
            }
        }

        static string RemoveLeadingAndTrailingBackslashes(string input)
            => input.Trim('\\');

        public static bool RunRxCalibration(string WaveformFile, double OverSampleRatio, double CrosstalkPP, List<string> RxTransferFilePath, string OutputFile, bool PlotResponse)
        {

            MWCellArray WaveformFile_cellarray = new MWCellArray(1, 1);
            WaveformFile_cellarray[1, 1] = new MWCharArray(WaveformFile);

            MWNumericArray OverSampleRatio_array = new MWNumericArray(1, 1);
            OverSampleRatio_array[1, 1] = new MWNumericArray(OverSampleRatio);

            MWNumericArray CrosstalkPP_array = new MWNumericArray(1, 1);
            CrosstalkPP_array[1, 1] = new MWNumericArray(CrosstalkPP);

            MWCellArray RxTransferFilePath_cellarray = new MWCellArray(1, RxTransferFilePath.Count);
            // MATLAB arrays are 1-based, so cell {1,i} takes list element i-1.
            for (int i = 1; i <= RxTransferFilePath.Count; i++)
            {
                RxTransferFilePath_cellarray[1, i] = new MWCharArray(RxTransferFilePath[i - 1]);
            }

            MWCharArray OutputFile_array = new MWCharArray(OutputFile);

            MWNumericArray PlotResponse_array = new MWNumericArray(1, 1);
            PlotResponse_array[1, 1] = new MWNumericArray(PlotResponse ? 1 : 0);

            var matlabScript = new SAS3RxCal();
        
            // The leading 0 is the number of MATLAB outputs requested, so nothing is returned.
            matlabScript.RxCal(0, WaveformFile_cellarray, OverSampleRatio_array, CrosstalkPP_array, RxTransferFilePath_cellarray, OutputFile_array, PlotResponse_array);
            // The method always returns true, and failures surface only as exceptions.
            return true;
        }
    }
}
