/*
 * Runs an Octave function through the Octave command-line interpreter to compute the SAS3 eye
 * opening, logging the interpreter's standard output until it exits. Before each run, the previous
 * output file and its .dat companion are deleted. CompileArguments turns the parameters into an
 * Octave function call. EscapeOctaveString escapes each string argument for an Octave
 * double-quoted literal, and QuoteCommandLineArgument then quotes the whole call as one Windows
 * command-line argument for --eval. Initialize does nothing.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript
{
    internal class Sas3EyeOpeningExecuterOctave : ISas3EyeOpeningExecuter
    {
        private string octavePath = @"C:\Octave\Octave-4.2.1\bin\octave-cli-4.2.1.exe";
        private string m_WorkingDirectoryPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "TelbeRen", "Remote Instruments Server", "SAS");

        public void ExecuteSasEyeOpeningAndWaitForTerminate(Sas3EyeOpeningParameters parameters)
        {
            // Deleting OutputFile and OutputFile.dat first keeps a file left over from an earlier
            // run from being taken as this run's result.
            DeleteGeneratedFiles(parameters);
            var process = GenerateEyeOpeningProcess(parameters);
            process.Start();

            // Do not wait for the child process to exit before reading to the end of its redirected stream.
            while (!process.WaitForExit(1))
                while (!process.StandardOutput.EndOfStream)
                {
                    var output = process.StandardOutput.ReadLine();
                    VFLogger.Instance.Info("Script Outputs: " + output);
                }
        }

        private void DeleteGeneratedFiles(Sas3EyeOpeningParameters parameters)
        {
            DeleteFile(parameters.OutputFile);
            DeleteFile(parameters.OutputFile + ".dat");
        }

        private static void DeleteFile(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        private Process GenerateEyeOpeningProcess(Sas3EyeOpeningParameters parameters)
        {
            return new Process
            {
                StartInfo =
                {
                    FileName = octavePath,
                    Arguments = CompileArguments(parameters),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    WorkingDirectory = m_WorkingDirectoryPath
                }
            };
        }

        /// <summary>
        /// The array order fixes the positional parameters of the Octave function. With usage model
        /// Stressed_Rx_Host_to_Drive, the call starts
        /// VFSas3EyeOpeningScript("Stressed_Rx_Host_to_Drive",... and numbers are written with the
        /// invariant culture, so decimals use '.'.
        /// </summary>
        private string CompileArguments(Sas3EyeOpeningParameters parameters)
        {
            string argumentOptions = "--no-history";
            string functionCall = "VFSas3EyeOpeningScript";
            var parametersArr = new[]
            {
                WrapWithQutoes(parameters.UsageModel.ToString()),
                WrapWithQutoes(ReplaceSingleBackslashesWithDoubled(parameters.MeasuredData)),
                parameters.OverSampleRatio.ToString(CultureInfo.InvariantCulture),
                WrapWithQutoes(parameters.TransferFiles),
                WrapWithQutoes(parameters.CrosstalkFiles),
                WrapWithQutoes(ReplaceSingleBackslashesWithDoubled(parameters.OutputFile)),
                WrapWithQutoes(parameters.TxAmplitudePeakPeak),
                parameters.CrosstalkAmplitudePeakPeak.ToString(CultureInfo.InvariantCulture)
            };

            string arguments = functionCall + "(" + string.Join(",", parametersArr) + ")";

            // Octave runs your commands string while '\' and '"' are writes as '\\' and '\"'.
            // This is a fix for that
            return argumentOptions + " --eval " + QuoteCommandLineArgument(arguments);
        }

        private static string WrapWithQutoes(string parameter)
        {
            return "\"" + EscapeOctaveString(parameter) + "\"";
        }

        /// <summary>
        /// Tracks the run of backslashes before each character. A quote after an even run
        /// (including none) gets a backslash so it is escaped; after an odd run it is already
        /// escaped, so a"b becomes a\"b while a\"b stays the same. Newline and carriage return
        /// become the two-character escapes \n and \r, with one backslash added to pair off an odd
        /// run. An odd run at the end is made even so it cannot escape the closing quote. A null
        /// value gives an empty string.
        /// </summary>
        private static string EscapeOctaveString(string value)
        {
            if (value == null)
                return string.Empty;

            var builder = new StringBuilder();
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    builder.Append(c);
                    continue;
                }

                switch (c)
                {
                    case '"':
                        if (backslashes % 2 == 0)
                            builder.Append('\\');
                        builder.Append('"');
                        break;
                    case '\n':
                    case '\r':
                        if (backslashes % 2 != 0)
                            builder.Append('\\');
                        builder.Append(c == '\n' ? "\\n" : "\\r");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
                backslashes = 0;
            }

            if (backslashes % 2 != 0)
                builder.Append('\\');

            return builder.ToString();
        }

        /// <summary>
        /// Follows the Windows argument-parsing rules, where backslashes are literal unless they
        /// come before a quote. Before a quote, a run of n backslashes becomes 2n+1 (for n=1, \"
        /// becomes \\\"), and a trailing run is doubled before the closing quote. For example,
        /// f("a") becomes "f(\"a\")".
        /// </summary>
        private static string QuoteCommandLineArgument(string argument)
        {
            var builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in argument)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (c == '"')
                    builder.Append('\\', backslashes * 2 + 1);
                else
                    builder.Append('\\', backslashes);
                builder.Append(c);
                backslashes = 0;
            }

            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }

        /// <summary>
        /// Doubles every backslash only when the text has single backslashes and no doubled pair
        /// anywhere, so C:\data\m.csv becomes C:\\data\\m.csv while C:\\data stays the same. A mix
        /// of single and doubled backslashes is left unchanged.
        /// </summary>
        private static string ReplaceSingleBackslashesWithDoubled(string input)
        {
            if (ContainsSingleBackslashesAndNoDoubledBackslashes(input))
                return input.Replace(@"\", @"\\");

            return input;
        }

        private static bool ContainsSingleBackslashesAndNoDoubledBackslashes(string input)
        {
            return !input.Contains(@"\\") && input.Contains(@"\");
        }

        public void Initialize()
        {
        }
    }
}
