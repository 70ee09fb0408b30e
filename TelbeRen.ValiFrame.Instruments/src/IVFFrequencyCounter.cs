using System.Linq;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
     /// <summary>
     /// IVFFrequencyCounter interface for all instruments derived from VFAgBase with function JMETER.
     /// </summary>
     public interface IVFFrequencyCounter : IVFInstrument
    {

        #region Function declarations

        /// <summary>Measures the input frequency.</summary>
        double MeasFrequency();

        /// <summary>Measures the input frequency per input reference frequency ratio.</summary>
        double MeasFrequencyRatio();

        /// <summary>Measure the time interval between the trigger input</summary>
        double MeasureTimeInterval(int averages = 1);
        #endregion
    }
}
