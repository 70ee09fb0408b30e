/*
 * Carries the oscilloscope address, the source to read and the connect timeout that the server
 * uses when acquiring a waveform.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript
{
    [Serializable]
    public class Sas3EyeOpeningDsoParameters
    {
        public string DsoAddress;
        public ScopeSourceE MeasurmentSource;
        public TimeSpan Timeout;
    }
}
