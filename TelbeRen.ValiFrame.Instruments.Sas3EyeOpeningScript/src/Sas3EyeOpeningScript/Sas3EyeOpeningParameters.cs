/*
 * Defines the serializable settings for the analysis script. The server overwrites
 * OverSampleRatio, OutputFile and MeasuredData before it runs the script, so any values a caller
 * puts in those three fields are replaced.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript
{
    [Serializable]
    public enum VFSas3UsageModelE
    {
        Stressed_Rx_Host_to_Drive,
        Stressed_Rx_Drive_to_Host,
    }

    [Serializable]
    public class Sas3EyeOpeningParameters
    {
        public VFSas3UsageModelE UsageModel;
        public double OverSampleRatio;
        public double CrosstalkAmplitudePeakPeak;
        public double DataRate;
        public string MeasuredData = "";
        public string TransferFiles = "";
        public string CrosstalkFiles = "";
        public string OutputFile = "";
        public string TxAmplitudePeakPeak = "";
    }
}
