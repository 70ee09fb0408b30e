/*
 * Runs a prebuilt standalone executable that sits beside this assembly to compute the SAS3 eye
 * opening, after checking that a Matlab Compiler Runtime DLL can be reached. Initialize checks for
 * the runtime. ExecuteSasEyeOpeningAndWaitForTerminate deletes the previous output file, builds
 * the process from the parameters and blocks until the process exits, logging its standard output.
 * CompileArguments builds the command line from the measured-data path, the numeric settings, a
 * transfer-model file chosen by usage model, and the output path.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using TelbeRen.ValiFrame.Logging;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript
{
    internal class Sas3EyeOpeningExecuterMatlab : ISas3EyeOpeningExecuter
    {
        private static string m_MatlabDllName = "MWArray.dll";
        // ProgramFilesx86 is null where its environment variable is not set (Mono on Linux).
        private static string m_ExpectedMatlabPath = Path.Combine(VFFileSystem.ProgramFilesx86 ?? "", "MATLAB",
            "MATLAB Compiler Runtime", "v715", "toolbox", "dotnetbuilder", "bin", "win32", "v2.0");
        private static string m_ExecutablePath = VFUtilities.GetExecutingAssemblyDirectory();

        private string m_sas3EyeOpeningStandalonePath = Path.Combine(m_ExecutablePath, "Sas3EyeOpeningScriptStandalone.exe");
        
        private string m_WorkingDirectoryPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "TelbeRen", "Remote Instruments Server", "SAS");

        /// <summary>
        /// Succeeds only when MWArray.dll is next to the executing assembly. If the DLL is missing
        /// there, the exception message says whether the runtime exists at the expected 32-bit
        /// v7.15 location (installed after this server) or is not installed at all.
        /// </summary>
        public void Initialize()
        {
            if (!File.Exists(Path.Combine(m_ExecutablePath, m_MatlabDllName)))
            {
                if (!File.Exists(Path.Combine(m_ExpectedMatlabPath, m_MatlabDllName)))
                    throw new FileNotFoundException("Could not find valid Matlab Compiler Runtime " +
                                                    "Installation. Please install version 7.15 in 32-bit and reinstall Remote Instruments Server.");

                throw new FileNotFoundException(@"Matlab Compiler Runtime has been installed after Remote Instrument Server. Please reinstall Remote Instruments Server.");
            }
            VFLogger.Instance.Info("Matlab version 7.15 is installed.");
        }

        public void ExecuteSasEyeOpeningAndWaitForTerminate(Sas3EyeOpeningParameters parameters)
        {
            DeleteGeneratedFiles(parameters);
            var process = GenerateEyeOpeningProcess(parameters);
            process.Start();

            // Waits in two-minute slices. After each slice that ends without the process exiting,
            // the redirected output is read to its end and logged.
            while (!process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds))
            {
                var output = process.StandardOutput.ReadToEnd();
                VFLogger.Instance.Info("Script Outputs: " + output);
            }
        }

        private Process GenerateEyeOpeningProcess(Sas3EyeOpeningParameters parameters)
        {
            // UseShellExecute must be false for RedirectStandardOutput to be allowed. The working
            // directory is the same SAS folder that CompileArguments joins the measured-data name
            // to.
            return new Process
            {
                StartInfo =
                {
                    FileName = m_sas3EyeOpeningStandalonePath,
                    Arguments = CompileArguments(parameters),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    WorkingDirectory = m_WorkingDirectoryPath
                }
            };
        }

        /// <summary>
        /// Builds six space-separated positional arguments. Numbers use the invariant culture so
        /// the decimal separator is always '.', for example 2.5 stays "2.5" on a German system. The
        /// last argument is the literal text "False".
        /// </summary>
        private string CompileArguments(Sas3EyeOpeningParameters parameters)
        {
            return WrapWithQutoes(Path.Combine(m_WorkingDirectoryPath, parameters.MeasuredData)) + " " + 
                   parameters.OverSampleRatio.ToString(CultureInfo.InvariantCulture) + " " + 
                   parameters.CrosstalkAmplitudePeakPeak.ToString(CultureInfo.InvariantCulture) + " " + 
                   WrapWithQutoes(GetTransferFilePath(parameters)) + " " +
                   WrapWithQutoes(parameters.OutputFile) + " " + 
                   false.ToString();
        }

        /// <summary>
        /// Puts two backslashes and a quote on each side of the value, so out.txt becomes
        /// \\"out.txt\\".
        /// </summary>
        private static string WrapWithQutoes(string parameter)
        {
            return @"\\""" + parameter + @"\\""";
        }

        /// <summary>
        /// Only the two stressed-Rx usage models map to an .s4p channel model file; any other value
        /// throws NotSupportedException.
        /// </summary>
        private string GetTransferFilePath(Sas3EyeOpeningParameters parameters)
        {
            switch (parameters.UsageModel)
            {
                case VFSas3UsageModelE.Stressed_Rx_Host_to_Drive:
                    return @"\standardModels\LongPassiveH2D_CR_RR.s4p";
                case VFSas3UsageModelE.Stressed_Rx_Drive_to_Host:
                    return @"\standardModels\LongPassiveD2H_CR_RR.s4p";
            }

            throw new NotSupportedException(
                "Unknown UsageModel: " + parameters.UsageModel);
        }

        private void DeleteGeneratedFiles(Sas3EyeOpeningParameters parameters)
        {
            DeleteFile(parameters.OutputFile);
        }

        private static void DeleteFile(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
    }
}
