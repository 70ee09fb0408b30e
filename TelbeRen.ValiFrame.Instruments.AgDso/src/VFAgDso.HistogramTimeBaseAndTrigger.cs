using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class VFAgDso : VFVisaInstrument,
                           IVFRealTimeOscilloscope,
                           IVFOscilloscope,
                           IVFInstrument,
                           IVFTimeBase,
                           IVFTrigger,
                           IVFScopeWaveform,
                           IVFHistogram,
                           IVFMaskTest,
                           IVFMarker,
                           IVFMeasurement,
                           IVFEzjitPlus,
                           IVFPatternSearch,
                           IVFEqualizer
    {
        // measurements

        private double GetVPP(ScopeSourceE source, double integrationTimeInSeconds)
        {
            // The instrument reports an unmeasurable result as this sentinel rather than a number;
            // the loop below compares against it with a tolerance of 1E-8.
            const double infinite = 9.99999e+37;

            // If measurement is infinite wait a few 100 ms till we take the next measurement, until the value is measurable
            
            double measuredVpp;
            // Polls every 250 ms for at most the instrument's timeout, then gives up with a
            // TimeoutException.
            DateTime giveUp = DateTime.Now + TimeOut;
            do
            {
                if (DateTime.Now > giveUp)
                    throw new TimeoutException("DSO: V p-p stayed unmeasurable for the instrument timeout.");
                Thread.Sleep(250);
                measuredVpp = GetResult("V p-p", source, ScopeSourceE.WMEMory1).Mean;
            } while ( Math.Abs(measuredVpp - infinite) < 1E-8 ) ;  
                        
            // The first finite reading only shows the measurement has started; the integration
            // wait lets statistics accumulate before the value that is returned. For example, 0.5
            // s becomes a 500 ms sleep; a negative value makes Thread.Sleep throw.
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));

            // Re-read after integrating so the mean covers the whole integration time, not just
            // the first valid sample.
            measuredVpp = GetResult("V p-p", source, ScopeSourceE.WMEMory1).Mean;
            return measuredVpp;
        }

        public double MeasureVRMS(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, AvergaeMeasE averageSetup, VRMSOptionE option, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);
            // The enum names are concatenated as-is into the command, so their ToString text must
            // match the instrument's keywords.
            SendCommand(":MEAS:VRMS " + averageSetup + "," + option + "," + source );
            return GetVRMS(source, averageSetup, option, integrationTimeInSeconds);
        }

        public double MeasureVRMSRepeated(ScopeSourceE source, AvergaeMeasE averageSetup, VRMSOptionE option, double integrationTimeInSeconds)
        {
            // The Repeated variants reuse the measurement already on screen and only clear
            // accumulated results, so the measurement must have been added by the non-repeated
            // call first.
            ClearDisplay();
            return GetVRMS(source, averageSetup, option, integrationTimeInSeconds);
        }

        private double GetVRMS(ScopeSourceE source, AvergaeMeasE averageSetup, VRMSOptionE option, double integrationTimeInSeconds)
        {

            // Starting at the sentinel guarantees the loop body runs at least once; the do-while
            // would do so anyway.
            double vrms = Infinite;

            var queryText = ":MEAS:VRMS? " + averageSetup + "," + option + "," + source;
            // Same poll-until-finite pattern as GetVPP, but using the shared Infinite member and a
            // direct VRMS query instead of GetResult.
            DateTime giveUp = DateTime.Now + TimeOut;
            do
            {
                if (DateTime.Now > giveUp)
                    throw new TimeoutException("DSO: Voltage RMS stayed unmeasurable for the instrument timeout.");
                Thread.Sleep(250);
                vrms = QueryDouble("Voltage RMS", queryText);
            } while ( Math.Abs(vrms - Infinite) < 1E-8 ) ;
            
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            vrms = QueryDouble("Voltage RMS", queryText);
            return vrms;
        }

        public double MeasureVTime(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double time, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);
            // The double is formatted with the invariant culture, so a locale using a comma decimal
            // separator does not change the text sent to the instrument.
            SendCommand(":MEAS:VTIM " + time.ToString(CultureInfo.InvariantCulture) + "," + source);
            return GetVTime(source, time, integrationTimeInSeconds);
        }

        public double MeasureVTimeRepeated(ScopeSourceE source, double time, double integrationTimeInSeconds)
        {
            ClearDisplay();
            return GetVTime(source, time, integrationTimeInSeconds);
        }

        private double GetVTime(ScopeSourceE source, double time, double integrationTimeInSeconds)
        {
            // Unlike VRMS and Vpp there is no wait for a finite value here, so an unmeasurable
            // result can be returned as the sentinel.
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            return QueryDouble("Voltage Time", ":MEAS:VTIM? " + time.ToString(CultureInfo.InvariantCulture) + "," + source);
        }

        /// <summary>
        /// Vtop: "Calculates the value of the waveform located at the maximum of a histogram of all 
        /// samples acquired. The top of the waveform is the area outside of the switching regions."
        /// </summary>
        /// <param name = "source"></param>
        /// <returns></returns>
        public double MeasureVTop(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VTOP " + source);
            return GetVTop(source, integrationTimeInSeconds);
        }

        public double MeasureVTopRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();
            return GetVTop(source, integrationTimeInSeconds);
        }

        private double GetVTop(ScopeSourceE source, double integrationTimeInSeconds)
        {
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            return QueryDouble("Voltage Top", ":MEAS:VTOP? " + source);
        }

        /// <summary>
        /// In AgDso methode: "This is the lower state voltage of a pulse that goes from the 
        /// upper-limit state voltage to the lower-limit state voltage."
        /// </summary>
        /// <param name = "source"></param>
        /// <returns></returns>
        public double MeasureVUpper(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VUPP " + source);
            return GetVUpper(source, integrationTimeInSeconds);
        }

        public double MeasureVUpperRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();
            return GetVUpper(source, integrationTimeInSeconds);
        }
        private double GetVUpper(ScopeSourceE source, double integrationTimeInSeconds)
        {
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            return QueryDouble("Voltage Upper", ":MEAS:VUPP? " + source);
        }

        public double MeasureDDPWS(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEASure:DDPWS " + source);
            // Sleep after enabling the measurement so the queried value reflects the full
            // integration time.
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            return QueryDouble("DDPWS", ":MEASure:DDPWS? " + source);
        }

        public double MeasureDDPWSRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double measureMean = GetResult("DDPWS", source, ScopeSourceE.WMEMory1).Mean;

            // Values above 1E9 are treated as the instrument's no-result marker; the threshold
            // catches the infinite sentinel without comparing exactly.
            if (measureMean>VFAgDsoConst.LargestExpectedNumber)
            {
                Log.Critical("DDPWS measurement failed. No valid signals were found.");
                throw new ApplicationException("DDPWS measurement failed. No valid signals were found."); 
            }
            else
            {
                return measureMean;
            }
        }

        public void SetUpEyeHeightMeasurement(ScopeSourceE source, EHMeasurementAlgorithmTypeE algorithm, EHMeasurementLocationTypeE locationType, int measurementStartingPoint, int measurementStoppingPoint)
        {
            switch (algorithm)
            {
                case EHMeasurementAlgorithmTypeE.MEASured:
                    // The location type is set before the window, and the window before the height
                    // measurement is enabled; the window only applies to CLOCk.
                    SetEyeHeightMeasurementLocationType(source, locationType);
                    AdaptEyeWindow(locationType, measurementStartingPoint, measurementStoppingPoint);
                    SendCommand(":MEASure:CGRade:EHEight " + algorithm + ", " + source);
                    break;
                // EXTRapolated skips location and window setup, so starting and stopping points are
                // ignored for it.
                case EHMeasurementAlgorithmTypeE.EXTRapolated:
                    SendCommand(":MEASure:CGRade:EHEight " + algorithm + ", " + source);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }

        private void AdaptEyeWindow(EHMeasurementLocationTypeE locationType, int measurementStartingPoint, int measurementStoppingPoint)
        {
            var measurementSetup = new VFScopeMeasurementSetup("Eye Height Measurement Location Window",
                new[] { DsoMeasParTypeE.EWINdow });

            switch (locationType)
            {
                case EHMeasurementLocationTypeE.CLOCk:
                    // Time Symbol: size of window
                    // delay: position of window
                    measurementSetup.SetHorizontalWindow(measurementStartingPoint, measurementStoppingPoint);
                    // EWINdow: the window size and delay come from the starting and stopping
                    // points.
                    SetMeasurementParameter(measurementSetup); 
			        break;
                case EHMeasurementLocationTypeE.FIND:
                    // FIND passes SetEyeHeightMeasurementLocationType but always throws here, so
                    // SetUpEyeHeightMeasurement with MEASured and FIND sends the location command
                    // before failing.
                    throw new NotImplementedException("We recommend to use the FIND algorithm and to adapt the Window width using starting and stopping point, as long as remote setting of "+@"""Eye Window Width""" +" is not supported");
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }

        private void SetEyeHeightMeasurementLocationType(ScopeSourceE source, EHMeasurementLocationTypeE locationType)
        {
            switch (locationType)
            {
                case EHMeasurementLocationTypeE.CLOCk:
                case EHMeasurementLocationTypeE.FIND:
                    SendCommand(":MEASure:CGRade:ELOCation " + locationType + ", " + source);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public double MeasureEyeHeight()
        {
            return QueryDouble("Eye Height", ":MEASure:CGRade:EHEight?");
        }

        public void AddTieOnDataMeasurent(ScopeSourceE source, MeasurementTimeUnitE unit)
        {
            SendCommand(":MEAS:TIED "+source+"," + unit + ",AUTO");
        }

        public void AddVRmsMeasurement(ScopeSourceE source, bool includeDcComponent)
        {
            var commandText = ":MEAS:VRMS DISP," + (includeDcComponent ? "DC" : "AC") + "," + source;
            SendCommand(commandText);
        }


        #region IVFHistogram

        /// <summary>
        /// Gets the histogram axis last set.
        /// </summary>
        /// <returns></returns>
        public HistogramAxisE GetHistogramAxis()
        {
            return m_HistogramAxis;
        }

        /// <summary>
        /// SetHistogramAxis(HistogramAxisE axis)
        /// Axis(0 = Vertical, 1 = Horizontal)
        /// </summary>
        /// <param name="axis">0 = Vertical, 1 = Horizontal</param>
        public void SetHistogramAxis(HistogramAxisE axis)
        {
            // When disconnected nothing is sent and the cached axis is left unchanged.
            if (!Connected)
                return;
            if (axis == HistogramAxisE.VERTical)
                SendCommand(":HISTOGRAM:AXIS VERT");
            else
                SendCommand(":HISTOGRAM:AXIS HOR");
            // Cached only after the command succeeds; GetHistogramAxis returns this cache without
            // querying the instrument.
            m_HistogramAxis = axis;
        }

        /// <summary>
        /// SetHistogramVerticalLimits(double highValue, double lowValue)
        /// </summary>
        /// <param name="highValue"></param>
        /// <param name="lowValue"></param>
        public void SetHistogramVerticalLimits(double highValue, double lowValue)
        {
            if (!Connected)
                return;
            // Y1 takes the low value and Y2 the high value, matching the order that
            // GetHistogramVerticalLimits returns: [0] is Y1, [1] is Y2.
            SendCommand(":HIST:WIND:Y1P " + lowValue.ToString(CultureInfo.InvariantCulture));
            SendCommand(":HIST:WIND:Y2P " + highValue.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// GetHistogramVerticalLimits
        /// </summary>
        /// <returns></returns>
        public double[] GetHistogramVerticalLimits()
        {
            var limits = new double[2];
            limits[0] = QueryDouble("Histogram Vertical Limit 1", ":HISTogram:WINDow:Y1Position?");
            limits[1] = QueryDouble("Histogram Vertical Limit 2", ":HISTogram:WINDow:Y2Position?");
            return limits;
        }

        /// <summary>
        /// SetHistogramHorizontalLimits
        /// </summary>
        /// <param name="startValue"></param>
        /// <param name="endValue"></param>
        public void SetHistogramHorizontalLimits(double startValue, double endValue)
        {
            if (!Connected)
                return;
            // Failures here are logged and swallowed, unlike the vertical limits, so callers
            // cannot tell that the window was not set.
            try
            {
                SendCommand(":HIST:WIND:X1P " + startValue.ToString(CultureInfo.InvariantCulture));
                SendCommand(":HIST:WIND:X2P " + endValue.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception m)
            {
                Log.Internal(m);
            }
        }

        /// <summary>
        /// GetHistogramHorizontalLimits
        /// </summary>
        /// <returns></returns>
        public double[] GetHistogramHorizontalLimits()
        {
            var limits = new double[2];
            limits[0] = QueryDouble("Histogram Horizontal Limit 1", ":HISTogram:WINDow:X1Position?");
            limits[1] = QueryDouble("Histogram Horizontal Limit 2", ":HISTogram:WINDow:X2Position?");
            return limits;
        }

        /// <summary>
        /// Gets the histogram's peak hits. Acquisition is stopped while reading
        /// and started again afterwards.
        /// </summary>
        /// <returns></returns>
        public int GetHistogramPeakHits()
        {
            // 10000 is returned unchanged when disconnected, so callers see a plausible count
            // rather than an error.
            int peakHits = VFAgDsoConst.OfflineHitsNumber;
            if (!Connected)
                return peakHits;
            MeasureSendValid.Set(false);
            try
            {
                // Acquisition is stopped so the peak is read from a stable histogram. It is only
                // restarted on success; if the query throws, acquisition stays stopped.
                StopAcquiring();
                // The result is truncated to int, so fractional replies are floored toward zero.
                peakHits = (int) QueryDouble("Histogram Peak Hits", ":MEAS:HIST:PEAK? HIST");
            }
            catch (Exception m)
            {
                Log.Critical("Could not read number of histogram hits: not read");
                throw m;
            }
            StartAcquiring();
            return peakHits;
        }

        /// <summary>
        /// Gets the total number of histogram hits.
        /// </summary>
        /// <returns></returns>
        public int GetHistogramHits()
        {
            const int hits = VFAgDsoConst.OfflineHitsNumber;
            if (!Connected)
                return hits;
            MeasureSendValid.Set(false);
            try
            {
                // No stop/start around this read, unlike GetHistogramPeakHits, so the count may
                // change while acquisition runs.
                return (int) QueryDouble("Histogram Hits", ":MEAS:HIST:HITS?");
            }
            catch (Exception m)
            {
                Log.Warning("Could not read number of histogram hits: not read");
                throw m;
            }
        }

        /// <summary>
        /// Gets the width peak to peak of the histogram.
        /// </summary>
        /// <returns></returns>
        public double GetHistogramWidthPP()
        {
            return GetHistogramStatistics("Width PP", ":MEAS:HIST:PP?");
        }

        /// <summary>
        /// Gets the minimum value of the histogram
        /// </summary>
        /// <returns></returns>
        public double GetHistogramMin()
        {
            return GetHistogramStatistics("Min", ":MEAS:HIST:MIN?");
        }

        /// <summary>
        /// Gets the maximum value of the histogram
        /// </summary>
        /// <returns></returns>
        public double GetHistogramMax()
        {
            return GetHistogramStatistics("Max", ":MEAS:HIST:MAX?");
        }

        /// <summary>
        /// Gets the mean value of the histogram
        /// </summary>
        /// <returns></returns>
        public double GetHistogramMean()
        {
            return GetHistogramStatistics("Mean", ":MEAS:HIST:MEAN?");
        }

        /// <summary>
        /// Gets the median value of the histogram
        /// </summary>
        /// <returns></returns>
        public double GetHistogramMedian()
        {
            return GetHistogramStatistics("Median", ":MEAS:HIST:MED?");
        }

        /// <summary>
        /// Gets the standard deviation value of the histogram
        /// </summary>
        /// <returns></returns>
        public double GetHistogramStandardDeviation()
        {
            return GetHistogramStatistics("Standard Deviation", ":MEAS:HIST:STDD?");
        }

        /// <summary>
        /// Gets the specified histogram statistics value of the histogram
        /// </summary>
        /// <returns></returns>
        private double GetHistogramStatistics(string statisticsName, string queryText)
        {
            // Returns 0 when disconnected, which cannot be told apart from a real zero statistic.
            double statisticsValue = 0;
            var statisticsNameSmall = statisticsName.ToLower();
            if (!Connected)
                return statisticsValue;
            MeasureSendValid.Set(false);
            try
            {
                statisticsValue = QueryDouble("Histogram " + statisticsName, queryText);
            }
            catch (Exception m)
            {
                Log.Critical("Could not read " + statisticsNameSmall + " of histogram hits: not read");
                throw m;
            }
            return statisticsValue;
        }

        /// <summary>
        /// Gets the most frequently value of the histogram
        /// </summary>
        /// <returns></returns>
        public double GetHistogramMostFrequentlyValue()
        {
            if (!Connected)
                return 0;
            return QueryDouble("Histogram Mode", ":MEAS:HIST:MODE?");
        }

        /// <summary>
        /// SetHistogramSource(HistogramSourceE source, int  number)
        /// </summary>
        /// <param name="source"></param>
        /// <param name="number"></param>
        public void SetHistogramSource(HistogramSourceE source, int number)
        {
            if (!Connected)
                return;
            // An enum value not listed leaves this empty, and only the number is sent as the
            // source.
            string stSource = "";
            switch (source)
            {
                case HistogramSourceE.CHANnel:
                    stSource = "CHAN";
                    break;
                case HistogramSourceE.FUNCtion:
                    stSource = "FUNC";
                    break;
                case HistogramSourceE.WMEMory:
                    stSource = "WMEM";
                    break;
            }
            // For example, Channel with 2 sends ":HIST:WIND:SOUR CHAN2".
            SendCommand(":HIST:WIND:SOUR " + stSource + number);
            m_HistogramSource = source;
            m_HistogramSourceNumber = number;
        }

        public ScopeSourceE GetHistogramSource()
        {
            return HistogramSource.Get();
        }

        /// <summary>
        /// A new parameter object is created on every access; the default of Channel1 is supplied
        /// to ScpiParameter.
        /// </summary>
        private IInstrumentParameter<ScopeSourceE> HistogramSource => new ScpiParameter<ScopeSourceE>(this, ":HIST:WIND:SOUR", ScopeSourceE.CHANnel1); 

        /// <summary>
        /// GetHistogramMode()
        /// Gets the histogram mode last set.
        /// </summary>
        /// <returns></returns>
        public HistogramModeE GetHistogramMode()
        {
            // Returns the last mode set through SetHistogramMode, not the instrument's current
            // state.
            return m_HistogramMode;
        }

        /// <summary>
        /// GetHistogramResult(HistogramResultTypeE resultType)
        /// </summary>
        /// <returns></returns>
        public double GetHistogramResult(HistogramResultTypeE resultType)
        {
            double value;
            switch (resultType)
            {
                case HistogramResultTypeE.Min:
                    value = GetHistogramMin();
                    break;
                case HistogramResultTypeE.Max:
                    value = GetHistogramMax();
                    break;
                case HistogramResultTypeE.Mean:
                    value = GetHistogramMean();
                    break;
                case HistogramResultTypeE.Mode:
                    value = GetHistogramMostFrequentlyValue();
                    break;
                default:
                    throw new NotSupportedException();
            }
            return value;
        }

        /// <summary>
        /// SetHistogramMode(HistogramModeE mode)
        /// </summary>
        /// <param name="mode"></param>
        public void SetHistogramMode(HistogramModeE mode)
        {
            if (!Connected)
                return;
            // An unlisted mode sends ":HIST:MODE " with no argument, but the cache is still
            // updated.
            string stMode = "";
            switch (mode)
            {
                case HistogramModeE.OFF:
                    stMode = "OFF";
                    break;
                case HistogramModeE.MEASurement:
                    stMode = "MEAS";
                    break;
                case HistogramModeE.WAVeforms:
                    stMode = "WAV";
                    break;
            }
            SendCommand(":HIST:MODE " + stMode);
            m_HistogramMode = mode;
        }

        /// <summary>
        /// SetHistogramDisplay(bool isDisplayed)
        /// </summary>
        /// <param name="isDisplayed"></param>
        public void SetHistogramDisplay(bool isDisplayed)
        {
            if (!Connected)
                return;
            if (isDisplayed)
                SendCommand(":VIEW HIST");
            else
                SendCommand(":BLAN HIST");
        }

        #endregion IVFHistogram

        #region IVFTimeBase
        /// <inheritdoc />
        /// <summary>
        /// SetTimeBaseScale(double scale)
        /// scale is in seconds/div
        /// </summary>
        /// <param name="scale"></param>
        public void SetTimeBaseScale(double scale)
        {
            SendCommand(":TIMEBASE:SCALE " + scale.ToString(CultureInfo.InvariantCulture));
        }

        /// <inheritdoc />
        /// <summary>
        /// GetTimeBaseScale
        /// </summary>
        /// <returns></returns>
        public double GetTimeBaseScale()
        {
            if (!Connected)
                return 0;
            return QueryDouble("Timebase Scale", ":TIMEBASE:SCALE?");
        }

        /// <inheritdoc />
        /// <summary>
        /// SetTimeBasePosition(double position)
        /// position in seconds
        /// </summary>
        /// <param name="position"></param>
        public void SetTimeBasePosition(double position)
        {
            SendCommand(":TIMEBASE:POSITION " + position.ToString(CultureInfo.InvariantCulture));
        }

        /// <inheritdoc />
        /// <summary>
        /// GetTimeBasePosition
        /// </summary>
        /// <returns></returns>
        public double GetTimeBasePosition()
        {
            if (!Connected)
                return 0;
            return QueryDouble("Timebase Position", ":TIMEBASE:POSITION?");
        }

        /// <inheritdoc />
        /// <summary>
        /// SetTimeRange(double scaleRange)
        /// scaleRange is in seconds
        /// </summary>
        /// <param name="scaleRange"></param>
        public void SetTimeRange(double scaleRange)
        {
            if (!Connected)
                return;
            SendCommand(":TIMebase:RANGe " + scaleRange.ToString(CultureInfo.InvariantCulture));
        }

        /// <inheritdoc />
        /// <summary>
        /// GetTimeRange()
        /// </summary>
        /// <returns></returns>
        public double GetTimeRange()
        {
            if (!Connected)
                return 0;
            return QueryDouble("Time Range", ":TIMebase:RANGe?");
        }

        /// <summary>
        /// Sets whether reference clock is on or off
        /// </summary>
        /// <param name="enable"></param>
        public void SetReferenceClock(bool enable)
        {
            if (!Connected)
                return;
            if (enable)
                SendCommand(":TIMebase:REFClock ON");
            else
                SendCommand(":TIMebase:REFClock OFF");
        }

        /// <summary>
        /// Gets whether reference clock is on or off
        /// </summary>
        /// <returns></returns>
        public bool GetReferenceClock()
        {
            if (!Connected)
                return false;
            return QueryBool("Reference Clock", ":TIMebase:REFClock?");
        }

        /// <summary>
        /// Sets the current delay setting. Used for main, delayed, and peak-detect 
        /// time base modes to position the time interval referenced by ":TIMebase:REFerence" 
        /// relative to the trigger position.
        /// </summary>
        /// <param name="delayReference"></param>
        public void SetDelayReference(DelayReferenceE delayReference)
        {
            if (!Connected)
                return;
            SendCommand(":TIMebase:REFerence " + delayReference);
        }

        /// <summary>
        /// Gets the current delay setting.
        /// </summary>
        /// <param name="delayReference"></param>
        public bool GetDelayReference(out DelayReferenceE delayReference)
        {
            if (!Connected)
            {
                delayReference = DelayReferenceE.CENTer;
                return false;
            }
            string reference = QueryString(":TIMebase:REFerence?");
            // Only the first letter is checked; any reply not starting with L or C, including an
            // empty one, maps to Right.
            if (reference.StartsWith("L"))
                delayReference = DelayReferenceE.LEFT;
            else if (reference.StartsWith("C"))
                delayReference = DelayReferenceE.CENTer;
            else
                delayReference = DelayReferenceE.RIGHt;
            return true;
        }

        /// <summary>
        /// Sets whether Roll mode is enable/on or disable/off
        /// </summary>
        /// <param name="enable"></param>
        public void SetRollEnable(bool enable)
        {
            if (!Connected)
                return;
            if (enable)
                SendCommand(":TIMebase:ROLL:ENABLE ON");
            else
                SendCommand(":TIMebase:ROLL:ENABLE OFF");
        }

        /// <summary>
        /// Gets whether Roll mode is enable/on or disable/off
        /// </summary>
        /// <returns></returns>
        public bool GetRollEnable()
        {
            if (!Connected)
                return false;
            return QueryBool("Roll Enable", ":TIMebase:ROLL:ENABLE?");
        }

        /// <summary>
        /// Sets the view that is currently being displayed to "Main" or "Window" on the screen.
        /// </summary>
        /// <param name="view"></param>
        public void SetView(TimeViewE view)
        {
            if (!Connected)
                return;
            SendCommand(":TIMebase:VIEW " + view);
        }

        /// <summary>
        /// Gets the view that is currently being displayed on the screen.
        /// </summary>
        /// <param name="view"></param>
        public bool GetView(out TimeViewE view)
        {
            if (!Connected)
            {
                view = TimeViewE.MAIN;
                return false;
            }
            string reference = QueryString(":TIMebase:VIEW?");
            if (reference.StartsWith("W"))
                view = TimeViewE.WINDow;
            else
                view = TimeViewE.MAIN;
            return true;
        }

        /// <summary>
        /// Sets the horizontal position in the waveform data record to be displayed in 
        /// the delayed (Window) view.
        /// </summary>
        /// <param name="position"></param>
        public void SetWindowPosition(double position)
        {
            if (!Connected)
                return;
            SendCommand(":TIMebase:WINDow:POSition " + position.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the horizontal position in the waveform data record to be displayed in 
        /// the delayed (Window) view.
        /// </summary>
        /// <returns></returns>
        public double GetWindowPosition()
        {
            if (!Connected)
                return 0;
            return QueryDouble("Window Position", ":TIMebase:WINDow:POSition?");
        }

        /// <summary>
        /// Sets the full-scale horizontal time in the delayed (Window) view.
        /// </summary>
        /// <param name="range"></param>
        public void SetWindowRange(double range)
        {
            if (!Connected)
                return;
            SendCommand(":TIMebase:WINDow:RANGe " + range.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the full-scale horizontal time in the delayed (Window) view.
        /// </summary>
        /// <returns></returns>
        public double GetWindowRange()
        {
            if (!Connected)
                return 0;
            return QueryDouble("Window Range", ":TIMebase:WINDow:RANGe?");
        }

        /// <summary>
        /// Sets the scale in the delayed (Window) view for the main sweep
        /// </summary>
        /// <param name="scale"></param>
        public void SetWindowScale(double scale)
        {
            if (!Connected)
                return;
            SendCommand(":TIMebase:WINDow:SCALe " + scale.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the scale in the delayed (Window) view for the main sweep
        /// </summary>
        /// <returns></returns>
        public double GetWindowScale()
        {
            if (!Connected)
                return 0;
            return QueryDouble("Window Scale", ":TIMebase:WINDow:SCALe?");
        }
        #endregion IVFTimeBase


        #region IVFTrigger

        // mode

        /// <summary>
        /// Selects an advanced trigger mode.
        /// </summary>
        /// <param name="triggerMode"></param>
        public void SetTriggerMode(DsoTriggerModeE triggerMode)
        {
            SendCommand(":TRIGger:MODE " + triggerMode);
        }

        /// <summary>
        /// Gets the advanced trigger mode to just Edge, Glitch or Advanced
        /// </summary>
        /// <returns></returns>
        public DsoTriggerModeE GetTriggerMode()
        {
            var reference = "";
            reference = QueryString(":TRIGger:MODE?");
            // Matched by prefix; every reply other than EDGE or GLIT, including empty, is reported
            // as Advanced.
            if (reference.StartsWith("EDGE"))
                return DsoTriggerModeE.EDGE;
            if (reference.StartsWith("GLIT"))
                return DsoTriggerModeE.GLIT;
            return DsoTriggerModeE.ADV;
        }

        /// <summary>
        /// Sets the amount of time the trigger is held off following a trigger.
        /// </summary>
        /// <param name="holdOffTime"></param>
        public void SetHoldOffTime(double holdOffTime)
        {
            SendCommand(":TRIGger:HOLDoff " + holdOffTime.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the amount of time the trigger is held off following a trigger.
        /// </summary>
        /// <returns></returns>
        public double GetHoldOffTime()
        {
            return QueryDouble("Hold Off Time", ":TRIGger:HOLDoff?");
        }

        // threshold 

        /// <summary>
        /// Sets the upper threshold for a specific digital channel.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="channel"></param>
        public void SetHighThresHoldVoltage(int channel, double value)
        {
            SendCommand(":TRIGger:HTHReshold CHANnel" + channel + "," + value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the upper threshold for a specific digital channel.
        /// </summary>
        /// <param name="channel"></param>
        public double GetHighThresHoldVoltage(int channel)
        {
            return QueryDouble("HighThreshold Voltage", ":TRIGger:HTHReshold? CHANnel" + channel);
        }

        /// <summary>
        /// Allows setting of the sensitivity to glitches or noise in the trigger path.
        /// </summary>
        /// <param name="hysteresis"></param>
        public void SetTriggerHysteresis(DsoTriggerHysteresisE hysteresis)
        {
            SendCommand(":TRIGger:HYSTeresis " + hysteresis);
        }

        /// <summary>
        /// Gets the sensitivity to glitches or noise in the trigger path.
        /// </summary>
        /// <param name="hysteresis"></param>
        public bool GetTriggerHysteresis(out DsoTriggerHysteresisE hysteresis)
        {
            hysteresis = DsoTriggerHysteresisE.NORMal;
            string stHyst = QueryString(":TRIGger:HYSTeresis?");
            // An empty reply is the only failure signal; the default Normal stays in the out
            // value.
            if (stHyst.Equals(""))
                return false;
            if (stHyst.StartsWith("NORM"))
                hysteresis = DsoTriggerHysteresisE.NORMal;
            else
                hysteresis = DsoTriggerHysteresisE.HSENsitivity;
            return true;
        }

        /// <summary>
        /// Sets the system to run in High Bandwidth trigger mode. HP ony.
        /// </summary>
        /// <param name="enabled"></param>
        public void SetTriggerHighBandwidth(bool enabled)
        {
            SendCommand(":TRIGger:HIGH " + enabled.ToScpiString());
        }

        // threshold for source voltage level 

        /// <summary>
        /// Determines whether a source can be trigged on using
        /// a single level control, which an be set to a level
        /// ffrom (-4.5VDC into 50ohm, + 4.5VDC into 50ohm) in 1mV steps.
        /// The 500mV max scale setting implies an additional +/-2V offset range.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool CanTheSourceBeTriggeredOn(ScopeSourceE source)
        {
            var triggableSources = new System.Collections.Generic.List<ScopeSourceE>
            { ScopeSourceE.CHANnel1, ScopeSourceE.CHANnel2, ScopeSourceE.CHANnel3, ScopeSourceE.CHANnel4, ScopeSourceE.WMEMory1 };
            return triggableSources.Contains(source);
        }

        /// <summary>
        /// Sets the level at which the indicated trigger source will trigger.
        /// Note: *RST sets the level to 0 volts.
        /// A readback of this level indicates that it was adjusted.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="level"></param>
        public void SetTriggerLevel(ScopeSourceE source, double level)
        {
            SendCommand(":TRIGger:LEVel " + source + ", " + level.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the level at which the indicated trigger source will trigger.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public double GetTriggerLevel(ScopeSourceE source)
        {
            return QueryDouble("Trigger Level", ":TRIGger:LEVel? " + source);
        }

        /// <summary>
        /// Sets the lower threshold for a specific digital channel.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="channel"></param>
        public void SetLowThresHoldVoltage(int channel, double value)
        {
            SendCommand(":TRIGger:LTHReshold CHANnel" + channel + "," + value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the lower threshold for a specific digital channel.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public double GetLowThresHoldVoltage(int channel)
        {
            return QueryDouble("LowThreshold Voltage", ":TRIGger:LTHReshold? CHANnel" + channel);
        }

        // sweep

        /// <summary>
        /// Sets the sweep mode for the Trigger to Automatic, Triggered or Single.
        /// </summary>
        /// <param name="triggerSweep"></param>
        public void SetTriggerSweep(DsoTriggerSweepE triggerSweep)
        {
            SendCommand(":TRIGger:SWEep " + triggerSweep);
        }

        public DsoTriggerSweepE GetTriggerSweep()
        {
            DsoTriggerSweepE triggerSweep = DsoTriggerSweepE.AUTO;
            var sweep = "AUTO";
            sweep = QueryString(":TRIGger:SWEep?");
            // Exact match on the abbreviated reply; anything else, such as one with trailing
            // whitespace, falls back to Auto.
            switch (sweep)
            {
                case "AUTO":
                    triggerSweep = DsoTriggerSweepE.AUTO;
                    break;
                case "TRIG":
                    triggerSweep = DsoTriggerSweepE.TRIG;
                    break;
                case "SING":
                    triggerSweep = DsoTriggerSweepE.SING;
                    break;
            }
            return triggerSweep;
        }

        // mode setup

        public void SetTriggerEdgeMode(VFTriggerEdgeSetup triggerSetup)
        {
            SetTriggerMode(DsoTriggerModeE.EDGE);
            // Both settings go in one message separated by ";:", which restarts the path at the
            // root.
            SendCommand(":TRIGger:EDGE:SOURce " + triggerSetup.Source + ";:TRIGger:EDGE:SLOPe " + triggerSetup.Slope);
        }

        public bool GetTriggerEdgeMode(out VFTriggerEdgeSetup triggerSetup)
        {
            triggerSetup.Source = DsoTriggerSourceE.CHANnel1;
            triggerSetup.Slope = DsoTriggerSlopeE.POSitive;
            var source = QueryString(":TRIGger:EDGE:SOURce?");
            if (source.Equals(""))
                return false;
            // The channel number is the trailing digit of a reply like "CHAN1".
            if (source.StartsWith("CHAN"))
                triggerSetup.Source = GetChannelByNumber(int.Parse(source.Substring(source.Length - 1)));
            else if (source.StartsWith("AUX"))
                triggerSetup.Source = DsoTriggerSourceE.AUX;
            else
                triggerSetup.Source = DsoTriggerSourceE.CHANnel1;
            var slope = QueryString(":TRIGger:EDGE:SLOPe?");
            if (slope.Equals(""))
                return false;
            if (slope.StartsWith("POS"))
                triggerSetup.Slope = DsoTriggerSlopeE.POSitive;
            else
                triggerSetup.Slope = DsoTriggerSlopeE.NEGative;
            return true;
        }

        private DsoTriggerSourceE GetChannelByNumber(int number)
        {
            DsoTriggerSourceE dsoTriggerSourceE;
            switch (number)
            {
                case 1:
                    dsoTriggerSourceE = DsoTriggerSourceE.CHANnel1;
                    break;
                case 2:
                    dsoTriggerSourceE = DsoTriggerSourceE.CHANnel2;
                    break;
                case 3:
                    dsoTriggerSourceE = DsoTriggerSourceE.CHANnel3;
                    break;
                default:
                    // Any number other than 1 to 3 maps to CHANnel4.
                    dsoTriggerSourceE = DsoTriggerSourceE.CHANnel4;
                    break;
            }
            return dsoTriggerSourceE;
        }

        //GlitchMode

        public void SetTriggerGlitchMode(VFTriggerGlitchSetup glitchSetup)
        {
            SetTriggerMode(DsoTriggerModeE.GLIT);
            SendCommand(":TRIGger:GLITch:SOURce " + glitchSetup.Source + ";:TRIGger:GLITch:POLarity " + glitchSetup.Polarity + ";:TRIGger:GLITch:WIDTh " + glitchSetup.Width.ToString(CultureInfo.InvariantCulture));
        }

        public bool GetTriggerGlitchMode(out VFTriggerGlitchSetup glitchSetup)
        {
            glitchSetup.Source = DsoTriggerSourceE.CHANnel1;
            glitchSetup.Polarity = DsoTriggerSlopeE.POSitive;
            // This default width is returned with false only when the source or polarity reply is
            // empty.
            glitchSetup.Width = 1.5e-9;
            var source = QueryString(":TRIGger:GLITch:SOURce?");
            if (source.Equals(""))
                return false;
            var num = TrailingNumber(source);
            if (source.StartsWith("CHAN"))
                glitchSetup.Source = GetChannelByNumber(num);
            else if (source.StartsWith("AUX"))
                glitchSetup.Source = DsoTriggerSourceE.AUX;
            else
                glitchSetup.Source = DsoTriggerSourceE.CHANnel1;
            var polarity = QueryString(":TRIGger:GLITch:POLarity?");
            if (polarity.Equals(""))
                return false;
            if (polarity.StartsWith("POS"))
                glitchSetup.Polarity = DsoTriggerSlopeE.POSitive;
            else
                glitchSetup.Polarity = DsoTriggerSlopeE.NEGative;
            glitchSetup.Width = QueryDouble("Glitch Width", ":TRIGger:GLITch:WIDTh?");
            return true;
        }

        //AdvancedCommMode

        public void SetTriggerAdvancedCommMode(VFTriggerAdvancedCommSetup commSetup)
        {
            SetTriggerMode(DsoTriggerModeE.ADV);
            SendCommand(":TRIGger:ADVanced:MODE COMM");
            SendCommand(":TRIGger:ADVanced:COMM:BWIDth " + commSetup.BitWidth.ToString(CultureInfo.InvariantCulture) +
                        ";:TRIGger:ADVanced:COMM:ENCode " + commSetup.Encoding +
                        ";:TRIGger:ADVanced:COMM:LEVel CHANnel" + commSetup.ChannelNumber + "," + commSetup.Level.ToString(CultureInfo.InvariantCulture) +
                        ";:TRIGger:ADVanced:COMM:PATTern " + commSetup.Pattern +
                        ";:TRIGger:ADVanced:COMM:POLarity " + commSetup.Polarity +
                        ";:TRIGger:ADVanced:COMM:SOURce " + commSetup.Source);
        }

        public bool GetTriggerAdvancedCommMode(out VFTriggerAdvancedCommSetup commSetup, int channel)
        {
            commSetup.Source = DsoTriggerSourceE.CHANnel1;
            commSetup.Polarity = DsoTriggerSlopeE.POSitive;
            commSetup.Pattern = "";
            commSetup.Level = 0;
            commSetup.ChannelNumber = channel;
            commSetup.Encoding = DsoTriggerCommWaveFormEncodingE.NRZ;
            commSetup.BitWidth = 0;
            // Bit width is queried before the empty checks, so a false return may still carry the
            // real width.
            commSetup.BitWidth = QueryDouble("Comm bit Width", ":TRIGger:ADVanced:COMM:BWIDth?");
            var encode = QueryString(":TRIGger:ADVanced:COMM:ENCode?");
            if (encode.Equals(""))
                return false;
            if (encode.StartsWith("RZ"))
                commSetup.Encoding = DsoTriggerCommWaveFormEncodingE.RZ;
            else
                commSetup.Encoding = DsoTriggerCommWaveFormEncodingE.NRZ;
            var pattern = QueryString(":TRIGger:ADVanced:COMM:PATTern?");
            // Drops the last character of the reply; an empty reply makes Substring throw, since
            // there is no empty check before it.
            commSetup.Pattern = pattern.Substring(0, pattern.Length - 1);
            var polarity = QueryString(":TRIGger:ADVanced:COMM:POLarity?");
            if (polarity.Equals(""))
                return false;
            if (polarity.StartsWith("POS"))
                commSetup.Polarity = DsoTriggerSlopeE.POSitive;
            else
                commSetup.Polarity = DsoTriggerSlopeE.NEGative;
            var source = QueryString(":TRIGger:ADVanced:COMM:SOURce?");
            if (source.Equals(""))
                return false;
            var num = TrailingNumber(source);
            if (source.StartsWith("CHAN"))
                commSetup.Source = GetChannelByNumber(num);
            else if (source.StartsWith("AUX"))
                commSetup.Source = DsoTriggerSourceE.AUX;
            else
                commSetup.Source = DsoTriggerSourceE.CHANnel1;
            commSetup.Level = QueryDouble("Comm voltage level", ":TRIGger:ADVanced:COMM:LEVel? CHANnel" + channel);
            return true;
        }

        public void SetTriggerAdvancedPatternMode(VFTriggerAdvancedPatternSetup patternSetup)
        {
            SetTriggerMode(DsoTriggerModeE.ADV);
            SendCommand(":TRIGger:ADVanced:MODE PATTern");
            var sb = new StringBuilder();
            var condition = ":TRIGger:ADVanced:PATTern:CONDition " + patternSetup.PatternCondition;
            // Each condition takes a different argument list, for example GT adds Time and
            // GtMode. An unlisted condition appends nothing, so the string starts with ';'.
            switch (patternSetup.PatternCondition)
            {
                case DsoTriggerPatternCondition.EXITed:
                    sb.Append(condition);
                    break;
                case DsoTriggerPatternCondition.ENTered:
                    sb.Append(condition);
                    break;
                case DsoTriggerPatternCondition.GT:
                    sb.Append(condition + "," + patternSetup.Time.ToString(CultureInfo.InvariantCulture) + "," + patternSetup.GtMode);
                    break;
                case DsoTriggerPatternCondition.LT:
                    sb.Append(condition + "," + patternSetup.Time.ToString(CultureInfo.InvariantCulture));
                    break;
                case DsoTriggerPatternCondition.RANGe:
                    sb.Append(condition + "," + patternSetup.GtTime.ToString(CultureInfo.InvariantCulture) + "," + patternSetup.LtTime.ToString(CultureInfo.InvariantCulture));
                    break;
            }
            sb.Append(";:TRIGger:ADVanced:PATTern:LOGic CHANnel" + patternSetup.ChannelPatternLogic + "," +
                      patternSetup.PatternLogic +
                      ";:TRIGger:ADVanced:PATTern:THReshold:LEVel CHANnel" + patternSetup.ChannelThreshold + "," +
                      patternSetup.ThresholdLevel.ToString(CultureInfo.InvariantCulture));

            SendCommand(sb.ToString());
        }

        #endregion TriggerInformation



    }
}
