/*
 * Runs on the instrument host as a remoting object. AcquireWaveform reads one trace from the
 * oscilloscope into a text file in a temp folder and keeps the scope's sample rate.
 * CalculateResult points the script parameters at that file, derives the oversampling ratio and
 * runs the script. GetResults parses the script's output file. The calls must come in that order,
 * because each step uses the file or the sample rate that the step before it left. The file names
 * are fixed, so each run overwrites the previous run's files.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Threading;
using System.IO;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// EyeOpeningScript server
    /// </summary>
    public class Sas3EyeOpeningScriptServer : MarshalByRefObject, ISas3EyeOpeningScriptRemote, IDisposable
    {
        /// <summary>
        /// The folder sits under the common application data folder; the constructor creates it so
        /// the writers below can open files in it.
        /// </summary>
        private static readonly string m_WorkingDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TelbeRen", "Remote Instruments Server", "Temp");
        private static readonly string m_MeasureData = "VFWaveformData.txt";
        private static readonly string m_ResultsFileName = "VFOutput.txt";

        private TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.ISas3EyeOpeningExecuter m_ScriptExecuter;
        private TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningResultReader m_ResultReader;
        private IVFRealTimeOscilloscope m_Dso;
        private double m_SampleRate;

        public Sas3EyeOpeningScriptServer()
        {
            Directory.CreateDirectory(m_WorkingDirectory);
            m_ScriptExecuter = new TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningExecuterMatlab();
            m_ResultReader = new TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningResultReader();
            m_Dso = new VFAgDso();
        }

        #region ISas3EyeOpeningScriptRemote Members
        public void Ping()
        {
            m_ScriptExecuter.Initialize();
        }

        public void AcquireWaveform(TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningDsoParameters parameters)
        {
            // Connects on demand with the caller's address and timeout. The scope is disconnected
            // at the end of this method, so every call reconnects.
            if (!m_Dso.Connected)
            {
                m_Dso.Connect(parameters.DsoAddress, parameters.Timeout, false, false);
            }

            m_Dso.StopAcquiring();
            Thread.Sleep(20);
            double[] waveformData = ((VFAgDso)m_Dso).GetWaveformYData(parameters.MeasurmentSource, true).ToArray();
            m_Dso.StartAcquiring();

            VFFileSystem.DeleteFile(new FileInfo(Path.Combine(m_WorkingDirectory, m_MeasureData)));
            Thread.Sleep(TimeSpan.FromMilliseconds(500));
            using (StreamWriter sw = new StreamWriter(Path.Combine(m_WorkingDirectory, m_MeasureData)))
            {
                // Lines end in a bare line feed instead of the Windows default CR LF.
                sw.NewLine = "\n";
                foreach (double dataPoint in waveformData)
                {
                    string positiveOffsetSpace;
                    // Negative values get two leading spaces and others get three, so the numbers
                    // stay aligned with the minus sign in the third column, for example "   0.25"
                    // and "  -0.25".
                    if (dataPoint < 0)
                    {
                        positiveOffsetSpace = "  ";
                    }
                    else
                    {
                        positiveOffsetSpace = "   ";
                    }

                    sw.WriteLine(positiveOffsetSpace + dataPoint.ToString(CultureInfo.InvariantCulture));
                }
                sw.Flush();
            }

            // The sample rate is read before disconnecting and kept for CalculateResult. Without a
            // prior AcquireWaveform it stays 0, and the ratio comes out as 0 for a nonzero data
            // rate.
            m_SampleRate = m_Dso.GetSampleRate();
            m_Dso.Disconnect();
        }

        public void CalculateResult(TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningParameters parameters)
        {
            // The ratio is samples per bit rounded to five decimals; for example, 80e9 samples/s
            // over 12e9 bit/s gives 6.66667. These assignments overwrite whatever the caller set
            // in these three fields.
            parameters.OverSampleRatio = Math.Round(m_SampleRate / parameters.DataRate, 5);
            parameters.OutputFile = Path.Combine(m_WorkingDirectory, m_ResultsFileName);
            parameters.MeasuredData = Path.Combine(m_WorkingDirectory, m_MeasureData);

            m_ScriptExecuter.ExecuteSasEyeOpeningAndWaitForTerminate(parameters);
        }

        public TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningResults GetResults()
        {
            // Reads the output file at the fixed path. If the script wrote no file, the results
            // come back as all NaN.
            return m_ResultReader.GetResults(Path.Combine(m_WorkingDirectory, m_ResultsFileName));
        }
        #endregion

        public void Dispose()
        {
        }
    }
}
