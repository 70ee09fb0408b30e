/*
 * Builds SCPI command strings for an oscilloscope's measurement, clock-recovery, jitter-analysis
 * and voltage functions, sends them, and parses the comma-separated replies into result objects.
 * Reading one measurement goes through the string overload of GetResult, which builds the label
 * the instrument uses in its results list from a measurement name and source names, then reads the
 * statistics in the fields after that label. Separated-jitter runs parse the instrument's result
 * list with SplitJitterStringIntoSepartedValues and keep it in the shared m_SeparatedJitterData
 * field, which GetSeparatedJitterData later returns, so a measure call has to come first.
 * Clock-method commands use one of two command roots, depending on the scope family and firmware
 * revision. The voltage methods set parameters, start the measurement, wait the integration time
 * and read the value, while most Repeated variants skip setup and clear the display before
 * waiting.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope, IVFOscilloscope,
        IVFInstrument, IVFTimeBase, IVFTrigger, IVFScopeWaveform, IVFHistogram, IVFMaskTest, IVFMarker,

        IVFMeasurement, IVFEzjitPlus, IVFPatternSearch, IVFEqualizer
    {
        #region Instrument control

        /// <summary>
        /// Defines the top/base threshold method as one ":MEAS:DEF TOPB" command with a suffix
        /// chosen by the setup's ThresholdMethod. A method not listed in the switch sends the bare
        /// prefix with no suffix.
        /// </summary>
        private void SetMeasurementThresholdTopBaseMethodLegacy(VFScopeMeasurementSetup measurementSetup)
        {
            StringBuilder build = new StringBuilder();
            build.Append(":MEAS:DEF TOPB");
            switch (measurementSetup.ThresholdMethod)
            {
                case ThresholdMethodE.Standard:
                    build.Append(", STAN");
                    break;

                case ThresholdMethodE.Histogram:
                    build.Append((", HISTONLY"));
                    break;

                case ThresholdMethodE.MinMax:
                    build.Append(", MINM");
                    break;

                // Custom thresholds put the upper voltage first and then the lower, both in
                // invariant culture so the decimal separator is always a dot; for example upper
                // 0.8 and lower 0.2 give ":MEAS:DEF TOPB, 0.8, 0.2".
                case ThresholdMethodE.Custom:
                    build.Append((", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture)));
                    build.Append((", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture)));
                    break;
            }


            SendCommand(build.ToString());
        }
        #endregion

        #region Query

        /// <summary>
        /// Switches whether the instrument adds a result-state field to each entry of its results
        /// list. GetResult reads this state back on every call and shifts its field offsets by one
        /// when it is on, so both methods must agree on the layout.
        /// </summary>
        public void SetResultSendState(bool state)
        {
            if (state == true)
            {
                SendCommand(":MEAS:SEND 1");
            }
            else
            {
                SendCommand(":MEAS:SEND 0");
            }
        }

        /// <summary>
        /// Finds one measurement in the instrument's whole results list by exact label match and
        /// copies its statistics into a ScopeMeasResult. If no field matches, the result is
        /// returned as newly constructed, with nothing parsed.
        /// </summary>
        public ScopeMeasResult GetResult(string measurement, ScopeSourceE source1, ScopeSourceE source2)
        {
            // The results are read after this command and the send-state query, so the send state
            // seen here decides how the fields after the label are laid out.
            SendCommand(":ACQ:COMP:STAT 1");
            bool sendValid = QueryBool("Send Valid", ":MEAS:SEND? ");

            // The reply is one flat comma-separated list in which each measurement's label is
            // followed by its numbers, so the label's position is what ties the values to it.
            string[] fields = QueryString(":MEAS:RESULTS? ").Split(',');

            string label = measurement;
            string Source1 = "";
            string Source2 = "";
            ScopeMeasResult result = new ScopeMeasResult();

            Source1 = GetMeasurementSourceName(source1);
            Source2 = GetMeasurementSourceName(source2);

            // Builds the label in the same form as the instrument's results list: two sources give
            // "name(a-b)", one gives "name(a)". For example "V max" on a non-differential channel
            // 1 with no real-edge input and source2 None becomes "V max(1)".
            if ((Source1 != "") && (Source2 != ""))
            {
                label = label + "(" + Source1 + "-" + Source2 + ")";
            }
            else if (Source1 != "")
            {
                label = label + "(" + Source1 + ")";
            }
            else if (Source2 != "")
            {
                label = label + "(" + Source2 + ")";
            }

            for (int i = 0; i < fields.Length; i++)
            {
                // The length check is made on the label's index before any shift, and asks for at
                // least six fields after it.
                if (fields[i] == label && fields.Length > i + 6)
                {
                    result.Current = ParseDouble(fields[i + 1]);

                    // With result state on, the field after the current value is the state and i
                    // is moved by one, so Min to NoOfMeas are read one place later. Example: ["V
                    // max(1)","0.5","0","0.4","0.6","0.5","0.01","100"] gives Current 0.5, state
                    // 0, Min 0.4, Max 0.6, Mean 0.5, StdDev 0.01 and 100 measurements.
                    if (sendValid)
                    {
                        result.ResultState = ParseInt(fields[i + 2]);
                        i++;
                    }
                    else
                    {
                        // With result state off, -1 marks the state as not reported.
                        result.ResultState = -1;
                    }
                    result.Min = ParseDouble(fields[i + 2]);
                    result.Max = ParseDouble(fields[i + 3]);
                    result.Mean = ParseDouble(fields[i + 4]);
                    result.StdDev = ParseDouble(fields[i + 5]);
                    result.NoOfMeas = ParseInt(fields[i + 6]);
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Parses as a double and truncates toward zero, so numbers the instrument reports in
        /// exponent form such as "1.5E+2" become 150. Any unparseable text gives -1.
        /// </summary>
        private int ParseInt(string stringToParse)
        {
            double Value;
            if (double.TryParse(stringToParse, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Value))
                return (int)Value;

            return -1;
        }
        /// <summary>
        /// Returns NaN instead of throwing on unparseable text, so a missing or malformed field
        /// shows up as NaN in the result.
        /// </summary>
        private double ParseDouble(string stringToParse)
        {
            double Value;
            if (!double.TryParse(stringToParse, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Value))
                Value = double.NaN;
            return Value;
        }

        /// <summary>
        /// Maps a source to the short name the instrument uses inside result labels. Channels 1 to
        /// 4 first ask the channel object whether it is differential, and channels 1 and 3 add "R"
        /// when real-edge input is enabled. Any source not listed, including None, gives "", which
        /// GetResult takes to mean no source in the label.
        /// </summary>
        private string GetMeasurementSourceName(ScopeSourceE source2)
        {
            switch (source2)
            {
                case ScopeSourceE.CHANnel1:
                    if (((IVFScopeInputChannel)GetSource(source2)).GetDifferential())
                    {
                        // The differential name depends on the channel count: with two channels,
                        // channel 1 is named "1-2" and channel 2 "1+2"; otherwise channel 1 is
                        // named "1-3" and channel 2 "2-4".
                        if (m_NumberOfChannels == 2)
                        {
                            return "1-2";
                        }
                        else
                        {
                            return "1-3";
                        }
                    }

                    else if (IsRealEdgeInputEnabled())
                        return "1R";              

                    return "1";                   

                case ScopeSourceE.CHANnel2:
                    if (((IVFScopeInputChannel)GetSource(source2)).GetDifferential())
                    {
                        if (m_NumberOfChannels == 2)
                        {
                            return "1+2";
                        }
                        else
                        {
                            return "2-4";
                        }                       

                    }
                    return "2";

                case ScopeSourceE.CHANnel3:
                    if (((IVFScopeInputChannel)GetSource(source2)).GetDifferential())
                    {
                        return "1+3";
                    }
                    else if (IsRealEdgeInputEnabled())
                        return "3R";  

                    return "3";
                case ScopeSourceE.CHANnel4:
                    if (((IVFScopeInputChannel)GetSource(source2)).GetDifferential())
                    {
                        return "2+4";
                    }
                    return "4";
                case ScopeSourceE.FUNCtion1:
                    return "f1";
                case ScopeSourceE.FUNCtion2:
                    return "f2";
                case ScopeSourceE.FUNCtion3:
                    return "f3";
                case ScopeSourceE.FUNCtion4:
                    return "f4";
                case ScopeSourceE.FUNCtion5:
                    return "f5";
                case ScopeSourceE.FUNCtion6:
                    return "f6";
                case ScopeSourceE.MTRend:
                    return "mt";

            }

            return "";
        }

        /// <summary>
        /// Turns a measurement type into the label text the instrument shows and passes it on.
        /// Types not listed keep "unknown", which finds a result only if the instrument reports a
        /// field with exactly that text; otherwise a newly constructed result is returned.
        /// </summary>
        public ScopeMeasResult GetResult(DsoMeasE measType, ScopeSourceE source1, ScopeSourceE source2)
        {
            string strMeasure = "unknown";

            switch (measType)
            {
                case DsoMeasE.DataTIE:
                    strMeasure = "Data TIE";
                    break;
                case DsoMeasE.RiseTime:
                    strMeasure = "Rise time";
                    break;
                case DsoMeasE.FallTime:
                    strMeasure = "Fall time";
                    break;
                case DsoMeasE.DeltaTime:
                    strMeasure = "Time";
                    break;
                case DsoMeasE.V_middle:
                    strMeasure = "V middle";
                    break;
                case DsoMeasE.V_amptd:
                    strMeasure = "V amptd";
                    break;
                case DsoMeasE.Vp_p:
                    strMeasure = "V p-p";
                    break;
                case DsoMeasE.DDPWS:
                    strMeasure = "DDPWS";
                    break;
                default:
                    break;
            }

            return GetResult(strMeasure, source1, source2);
        }

        /// <summary>
        /// Single-source overload: None as the second source makes GetMeasurementSourceName return
        /// "", so the label carries only the first source.
        /// </summary>
        public ScopeMeasResult GetResult(DsoMeasE measType, ScopeSourceE source)
        {
            return GetResult(measType, source, ScopeSourceE.None);
        }
        #endregion

        #region EZJIT
        /// <summary>
        /// Clears all measurements. An instrument error whose message contains the specific
        /// invalid-selection text is only logged, while every other exception is rethrown with its
        /// stack trace intact.
        /// </summary>
        public void ClearMeasurements()
        {

            try
            {
                SendCommand(":MEAS:CLEar");
            }
            catch (Exception e)
            {
                if (e.Message.Contains("'25,\"This entry isn't a valid selection."))
                    Log.Internal(e.Message);
                else
                    throw;
            }
        }

        [InstrumentOption(OptionName = "E2688A High-Speed Serial Data Analysis or N5400A/N5401A EZJIT+")]
        public void SetClockMethodWaveformSource(ScopeSourceE source)
        {
            // Joins the clock-method root chosen by firmware with ":SOUR " and the enum name of
            // the source.
            StringBuilder builder = new StringBuilder();
            builder.Append(GetClockMethodCommand());
            builder.Append(":SOUR ");
            builder.Append(source);
            SendCommand(builder.ToScpiString());
        }

        /// <summary>
        /// Sends one clock-recovery command. EXPlicit adds source, edge transitions and clock
        /// multiplier, while FIXed adds AUTO, SEMI with a start frequency, or a manual frequency.
        /// For example, an older scope with FIXed and MAN at 2.5e9 gets ":MEAS:CLOC:METH FIXed,
        /// 2500000000".
        /// </summary>
        [InstrumentOption(OptionName = "E2688A High-Speed Serial Data Analysis or N5400A/N5401A EZJIT+")]
        public void SetClockMethod(DsoClockMethodE clockMethodType, VFScopeClockMethodSetup clockSetup)
        {
            string baseCommand = GetClockMethodCommand();

            StringBuilder completeCommand = new StringBuilder();
            completeCommand.Append(baseCommand);

            switch (clockMethodType)
            {
                case DsoClockMethodE.EXPlicit:
                    completeCommand.Append(" EXPlicit, ");
                    completeCommand.Append(clockSetup.Source);
                    completeCommand.Append(", ");
                    completeCommand.Append(clockSetup.GetSCPIforTransitions(clockSetup.ClockEdges));
                    completeCommand.Append(", ");
                    completeCommand.Append(clockSetup.ClockMultiplier);

                    SendCommand(completeCommand.ToString());

                    break;

                case DsoClockMethodE.FIXed:
                    switch (clockSetup.FixedMode)
                    {
                        case FixedModeE.AUTO:
                            completeCommand.Append(" FIXed, AUTO");
                            SendCommand(completeCommand.ToString());
                            break;

                        case FixedModeE.SEMI:
                            completeCommand.Append(" FIXed, SEMI, ");
                            completeCommand.Append(clockSetup.Frequency.ToString(CultureInfo.InvariantCulture));
                            SendCommand(completeCommand.ToString());
                            break;

                        case FixedModeE.MAN:
                            completeCommand.Append(" FIXed, ");
                            completeCommand.Append(clockSetup.Frequency.ToString(CultureInfo.InvariantCulture));
                            SendCommand(completeCommand.ToString());
                            break;
                        // A FixedMode not listed here sends nothing and returns without error.
                        default:
                            break;
                    }

                    break;

                // Clock methods other than EXPlicit and FIXed throw NotImplementedException before
                // anything is sent.
                default:
                    throw new NotImplementedException(clockMethodType.ToString());

            }
        }

        string GetClockMethodCommand()
        {
            if (ScpiUsesNewClockMethodCommands())
            {
                return ":ANAL:CLOC:METH";
            }
            return ":MEAS:CLOC:METH";
        }

        /// <summary>
        /// True only for a scope with Is90kScope set whose revision compares strictly greater than
        /// Version(5, 30). Version compares major and then minor as integers, so 5.4 counts as
        /// minor 4 and stays on the old commands, while 5.31 moves to the new ":ANAL" root.
        /// </summary>
        bool ScpiUsesNewClockMethodCommands()
        {
            if (Is90kScope)
            {
                if (InstrumentRevisionObject > new Version(5, 30))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Always uses the ":MEASure" root, whatever the firmware revision.
        /// </summary>
        [InstrumentOption(OptionName = "E2688A High-Speed Serial Data Analysis or N5400A/N5401A EZJIT+")]
        public void SetClockRecoveryEdgeDirection(ClockRecoveryEdgeDirectionE edgeDirection)
        {
            SendCommand(":MEASure:CLOCk:METHod:EDGE " + edgeDirection);
        }

        [InstrumentOption(OptionName = "E2688A High-Speed Serial Data Analysis or N5400A/N5401A EZJIT+")]
        public void SetClockMethodOjtf(DsoClockMethodJtfE clockMethodType, VFScopeClockMethodSetup clockSetup)
        {

            // The old command set has no separate OJTF root, so the loop-filter methods share
            // ":MEAS:CLOC:METH" with SetClockMethod there.
            string baseCommand = GetClockMethodOjtfCommand();
            
            switch (clockMethodType)
            {
                // Sends, in order: source, edge transitions, multiplier, data rate and loop
                // bandwidth, with the numbers in invariant culture.
                case DsoClockMethodJtfE.ExplicitFirstOrderPhaseLockedLoop:
                    SendCommand(baseCommand + " EXPFOPLL, " + clockSetup.Source + ", "
                                  + clockSetup.GetSCPIforTransitions(clockSetup.ClockEdges) + ", "
                                  + clockSetup.ClockMultiplier + ", " + clockSetup.Frequency.ToString(CultureInfo.InvariantCulture) + ", "
                                  + clockSetup.LoopBandwidth.ToString(CultureInfo.InvariantCulture));
                    break;

                case DsoClockMethodJtfE.ExplicitSecondOrderPhaseLockedLoop:
                    SendCommand(GetExplicitSecondOrderPhaseLockedLoopCommand(clockSetup, baseCommand));
                    break;

                case DsoClockMethodJtfE.FirstOrderPhaseLockedLoop:
                    SendCommand(baseCommand + " FOPLL, "
                                + clockSetup.Frequency.ToString(CultureInfo.InvariantCulture) + ", " + clockSetup.LoopBandwidth.ToString(CultureInfo.InvariantCulture));
                    break;

                case DsoClockMethodJtfE.SecondOrderPhaseLockedLoop:
                    SendCommand(GetSecondOrderPhaseLockedLoopCommand(clockSetup, baseCommand));
                    break;

                // Unlisted loop-filter types throw NotImplementedException, and nothing is sent.
                default:
                    throw new NotImplementedException(clockMethodType.ToString());
            }
        }

        string GetClockMethodOjtfCommand()
        {
            if (ScpiUsesNewClockMethodCommands())
            {
                return ":ANAL:CLOC:METH:OJTF";
            }
            return ":MEAS:CLOC:METH";
        }

        /// <summary>
        /// Builds the explicit second-order PLL command with the same fields as the first-order
        /// one. Peaking is added as a sixth field only on the new command set, so the old root gets
        /// five fields.
        /// </summary>
        string GetExplicitSecondOrderPhaseLockedLoopCommand(VFScopeClockMethodSetup clockSetup, string clockMethodJtfCommand)
        {
            StringBuilder command = new StringBuilder();
            command.Append(clockMethodJtfCommand);
            command.Append(" EXPSOPLL, ");

            command.Append(clockSetup.Source + ", ");
            command.Append(clockSetup.GetSCPIforTransitions(clockSetup.ClockEdges) + ", ");
            command.Append(clockSetup.ClockMultiplier + ", ");
            command.Append(clockSetup.Frequency.ToString(CultureInfo.InvariantCulture) + ", ");
            command.Append(clockSetup.LoopBandwidth.ToString(CultureInfo.InvariantCulture));

            if (ScpiUsesNewClockMethodCommands())
            {
                command.Append(", ");
                command.Append(clockSetup.Peaking.ToString(CultureInfo.InvariantCulture));
            }
            return command.ToString();
        }

        /// <summary>
        /// Second-order PLL without an explicit clock: frequency and loop bandwidth, with peaking
        /// added only on the new command set, the same rule as the explicit variant.
        /// </summary>
        string GetSecondOrderPhaseLockedLoopCommand(VFScopeClockMethodSetup clockSetup, string clockMethodJtfCommand)
        {
            StringBuilder command = new StringBuilder();
            command.Append(clockMethodJtfCommand);
            command.Append(" SOPLL, ");
            command.Append(clockSetup.Frequency.ToString(CultureInfo.InvariantCulture) + ", ");
            command.Append(clockSetup.LoopBandwidth.ToString(CultureInfo.InvariantCulture));

            if (ScpiUsesNewClockMethodCommands())
            {
                command.Append(", ");
                command.Append(clockSetup.Peaking.ToString(CultureInfo.InvariantCulture));
            }
            return command.ToString();
        }

        /// <summary>
        /// Sends start and stop frequency and filter type first, and the on/off state last, so
        /// enabling happens after the filter is fully configured. The four commands are always
        /// sent, even when the filter is switched off.
        /// </summary>
        public void SetTieFilter(VFScopeTieFilterSetup setup)
        {
            SendCommand(":MEASure:TIEFilter:STARt " + setup.StartFrequency.ToString(CultureInfo.InvariantCulture));
            SendCommand(":MEASure:TIEFilter:STOP " + setup.StopFrequency.ToString(CultureInfo.InvariantCulture));
            SendCommand(":MEASure:TIEFilter:TYPE " + setup.FilterType);
            if (setup.State)
                SendCommand(":MEASure:TIEFilter:STATe 1");
            else
                SendCommand(":MEASure:TIEFilter:STATe 0");
        }

        [InstrumentOption("E2681A Jitter Analysis Software or N5400A/N5401A EZJIT+")]
        public void SetJitterTrend(VFScopeJitterTrendSetup setup)
        {
            // The point count is sent before smoothing is switched on, so the smoothing uses the
            // new point count from the start.
            if (setup.Smoothing)
            {
                SendCommand(":MEASure:JITTer:TRENd:SMOoth:POINts " + setup.SmoothingPoints);
                SendCommand(":MEASure:JITTer:TRENd:SMOoth 1");
            }
            else
                SendCommand(":MEASure:JITTer:TRENd:SMOoth 0");

            // Offset and range are sent only after the vertical scale is set to MANual. In AUTO
            // mode the offset and range in the setup are not sent.
            if (setup.ManualScaling)
            {
                SendCommand(":MEASure:JITTer:TRENd:VERTical MANual");
                SendCommand(":MEASure:JITTer:TRENd:VERTical:OFFSet " + setup.Offset.ToString(CultureInfo.InvariantCulture));
                SendCommand(":MEASure:JITTer:TRENd:VERTical:RANGe " + setup.Range.ToString(CultureInfo.InvariantCulture));
            }
            else
                SendCommand(":MEASure:JITTer:TRENd:VERTical AUTO");
            if (setup.State)
                SendCommand(":MEASure:JITTer:TRENd 1");
            else
                SendCommand(":MEASure:JITTer:TRENd 0");
        }
        /// <summary>
        /// Runs separated jitter with one digitize.
        /// </summary>
        public bool MeasureSeparatedJitter()
        {
            return MeasureSeparatedJitter(1);
        }
        // measure separated jitter values for the combined data pattern of all measured channels
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool MeasureSeparatedJitter(int averages)
        {
            // The stored data is reset to NaN first, so after a failed read the shared field holds
            // this NaN data and not the previous run's values.
            m_SeparatedJitterData = new VFSeparatedJitterData(double.NaN);

            // With no instrument connected, the field is filled with data built from the fixed 5
            // ps figure and marked as measured, and the method reports success without sending
            // anything.
            if (!this.Connected)
            {
                m_SeparatedJitterData = new VFSeparatedJitterData(0.000000000005); // 5ps
                m_SeparatedJitterData.ContainsMeasuredValues = true;
                return true;
            }

            string[] resultString = new string[] { "" };

            try
            {
                this.ClearDisplay();

                // wait some time
                Thread.Sleep(100);

                // turn on measurement
                SendCommand(":MEASure:RJDJ:STATe ON");

                //digitize a few times to accelerate measurement of separated jitter values
                for (int i = averages; i > 0; i--)
                {
                    // Digitizes once per average; zero or a negative count skips digitizing and
                    // reads whatever results the instrument already holds.
                    this.Digitize();
                    Thread.Sleep(50);
                }

                // get results
                resultString = QueryString(":MEASure:RJDJ:ALL?").Split(',');

                // Only a fully parsed reply replaces the NaN data stored above, and any exception
                // in this block turns into a false return.
                m_SeparatedJitterData = SplitJitterStringIntoSepartedValues(resultString);
            }
            catch
            {
                // could not read result
                return false;
            }

            return true;
        }

        // measure separated jitter until enough transitions measured
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool MeasureSeparatedJitterT(int transitions, int maxRun)
        {
            // Repeats digitize-and-read until the reported transition count reaches the target,
            // stops increasing, or the retry budget in maxRun runs out. It returns true whenever
            // the loop ends, whether or not the target was reached; the count reached is read back
            // through GetSeparatedJitterData.
            int lastTransitions = 0;
            if (!this.Connected)
            {
                m_SeparatedJitterData = new VFSeparatedJitterData(double.NaN);
                return true;
            }

            // Clearing the flag keeps the first pass from taking a stale count as lastTransitions,
            // so the first comparison is made against 0.
            m_SeparatedJitterData.ContainsMeasuredValues = false;
            try
            {
                this.ClearDisplay();

                // turn on measurement
                SendCommand(":MEASure:RJDJ:STATe ON");

                // get results
                do
                {
                    // lastTransitions is updated only from a pass that parsed something, so a pass
                    // with no recognized fields leaves the earlier baseline in place.
                    if (m_SeparatedJitterData.ContainsMeasuredValues)
                    {
                        lastTransitions = m_SeparatedJitterData.Transitions;
                    }
                    this.Digitize();
                    Thread.Sleep(10);
                    string[] resultString = QueryString(":MEASure:RJDJ:ALL?").Split(',');

                    m_SeparatedJitterData = SplitJitterStringIntoSepartedValues(resultString);

                    // check if something has changed - avoids loop
                    if (m_SeparatedJitterData.Transitions == lastTransitions)
                    {
                        // An unchanged count uses up the budget, and faster when the instrument
                        // reports too few points or an incomplete result. Example: maxRun 10 with
                        // Too_Few_Points gives 10 / 2 = 5, then 4; without that error it gives 9.
                        // Integer division makes maxRun 1 or 2 fall to 0 at once.
                        if (m_SeparatedJitterData.ErrorCode == VFSeparatedJitterErrorCodeE.Too_Few_Points || m_SeparatedJitterData.ErrorCode == VFSeparatedJitterErrorCodeE.Incomplete) // not enough data			                            
                        {
                            maxRun = maxRun / 2;
                        }
                        maxRun = maxRun - 1;
                    }

                } while (m_SeparatedJitterData.Transitions < transitions              // enough data ?	      
                          && (m_SeparatedJitterData.Transitions >= lastTransitions &&  // if there are some results, than they should increase over time and (new)
                              maxRun > 0));                                            // prevent endless loop here  
            }
            catch
            {
                // Any failure in the loop, including a failed send or query, is replaced by an
                // ApplicationException with a fixed message.
                throw new ApplicationException("Could not measure jitter!");
            }

            return true;
        }

        /// <summary>
        /// Parses the flat list from the all-results jitter query into a VFSeparatedJitterData that
        /// starts as all NaN. The loop moves one field at a time, so every position is tried as a
        /// label with the next field as value and the one after as flag; a field counts only if it
        /// contains one of the keys below, and all matching is case-sensitive.
        /// </summary>
        public VFSeparatedJitterData SplitJitterStringIntoSepartedValues(string[] results)
        {
            VFSeparatedJitterData separatedJitterData = new VFSeparatedJitterData(double.NaN);

            for (int i = 0; i < results.Length - 2; i++)
            {
                // s = source, req=requirement; val=value
                // results are in groups if three:
                // e.g.: (@2)RJ+SCOPErms,RJ_(@2)_w_scope 2.36151e-13,1
                // (@2)DJd-dRjFreeJitter (@2)DJd-dRjFreeJitter 2.189122e-12, 0

                string s = results[i];
                string val = results[i + 1];
                // An unparseable flag gives NaN, and since NaN > 1 is false such an entry is still
                // treated as a value to read.
                double req = ParseValue(results[i + 2]);

                // A flag above 1 marks the entry as free of a bit error rate level, and such
                // entries are skipped except for the TJ error code below.
                bool free = req > 1;

                // Every label containing "TJ" writes its flag, truncated to int, as the error
                // code, free or not, so the last such match in the list wins.
                if (s.Contains("TJ"))
                {
                    // mark if something goes wrong during measurement
                    separatedJitterData.ErrorCode = (VFSeparatedJitterErrorCodeE)(int)req;
                }

                if (free == false)
                {
                    if (s.Contains("TJ"))
                    {
                        // Total Jitter with targeted bit error rate e.g.: TJ(1e-12) 2.180395e-12, 0
                        string tjBitErrorRate = s;
                        // Takes the text after the first '(' and drops closing parentheses:
                        // "TJ(1e-12)", "2.180395e-12", "0" gives a bit error rate of 1e-12 and
                        // total jitter 2.180395e-12. A label with no '(' keeps its full text,
                        // which then parses to NaN.
                        tjBitErrorRate = tjBitErrorRate.Substring(tjBitErrorRate.IndexOf('(') + 1); // cope with "E1-12" as bit error rate
                        tjBitErrorRate = tjBitErrorRate.TrimEnd(')');

                        separatedJitterData.TotalJitterBitErrorRate = ParseValue(tjBitErrorRate);
                        separatedJitterData.TotalJitter = ParseValue(val);
                        separatedJitterData.ContainsMeasuredValues = true;
                    }
                    // The case-sensitive "Scope" test keeps "Scope RJrms" out of this branch, and
                    // that label is stored in ScopeRJrms further down.
                    if (s.Contains("RJ") && s.Contains("Scope") == false && s.Contains("rms"))
                    {
                        // RJrms
                        // RJrms E2E0, 4.484841e-13
                        separatedJitterData.RandomJitterRootMeanSquare = ParseValue(val);
                        separatedJitterData.ContainsMeasuredValues = true;
                    }
                    // "d-d" and "dd" are lowercase, so the uppercase "DD" in a "DDJ" label does
                    // not match here, and data-dependent jitter is handled only by its own branch.
                    if (s.Contains("DJ"))
                    {
                        if (s.Contains("d-d") || s.Contains("dd"))
                        {
                            // DJd-d, DJdd, DJdd_Sparam 
                            // DJd-d (@2), 4.399764e-12, 0
                            separatedJitterData.DeterministicJitterDualDiracDelta = ParseValue(val);
                            separatedJitterData.ContainsMeasuredValues = true;
                        }
                    }
                    if (s.Contains("PJ") && s.Contains("rms"))
                    {
                        // PJrms
                        // PJrms , 2.031530e-13
                        separatedJitterData.PeriodicJitterRootMeanSquare = ParseValue(val);
                        separatedJitterData.ContainsMeasuredValues = true;
                    }
                    if (s.Contains("PJ"))
                    {
                        if (s.Contains("d-d") || s.Contains("dd"))
                        {
                            // PJd-d, PJ  
                            // PJd-d (@4), 5.759341e-12, 1
                            separatedJitterData.PeriodicJitterDualDiracDelta = ParseValue(val);
                            separatedJitterData.ContainsMeasuredValues = true;
                        }
                    }
                    if (s.Contains("BUJ"))
                    {
                        if (s.Contains("d-d") || s.Contains("dd"))
                        {
                            // BUJd-d, BUJdd
                            // BUJd-d (@4), 4.526894e-12, 1
                            separatedJitterData.BoundedUncorrelatedJitterDualDiracDelta = ParseValue(val);
                            separatedJitterData.ContainsMeasuredValues = true;
                        }
                    }
                    if (s.Contains("DDJ"))
                    {
                        if (s.Contains("p-p") || s.Contains("pp"))
                        {
                            // DDJp-p, DDJpp
                            // DDJp-p (@2, @4), 8.948687e-13, 0	
                            separatedJitterData.DataDependentJitterPeakToPeak = ParseValue(val);
                            separatedJitterData.ContainsMeasuredValues = true;
                        }
                    }
                    if (s.Contains("DCD"))
                    {
                        // DCD
                        // DCD (@2, @4) , 1.261704e-12, 1
                        separatedJitterData.DutyCycleDistortion = ParseValue(val);
                        separatedJitterData.ContainsMeasuredValues = true;
                    }
                    if (s.Contains("ISI"))
                    {
                        if (s.Contains("p-p") || s.Contains("pp"))
                        {
                            // ISIp-p, ISIpp
                            // ISIp-p (@2, @4), 3.322085e-13, 0
                            separatedJitterData.InterSymbolInterferencePeakToPeak = ParseValue(val);
                            separatedJitterData.ContainsMeasuredValues = true;
                        }
                    }
                    // The count is truncated to int; this is the value MeasureSeparatedJitterT
                    // compares against its target.
                    if (s.Contains("Transitions"))
                    {
                        // Transitions
                        // Transitions (@2, @4), 314, 0
                        separatedJitterData.Transitions = (int)ParseValue(val);
                        separatedJitterData.ContainsMeasuredValues = true;
                    }
                    // This and the F/2 value do not set ContainsMeasuredValues, so a reply with
                    // only these two entries still counts as having no measured values.
                    if (s.Contains("Scope RJrms"))
                    {
                        // Has nothing to do with BER level
                        separatedJitterData.ScopeRJrms = ParseValue(val);
                    }
                    if (s.Contains("F/2"))
                    {
                        // Has nothing to do with BER level
                        separatedJitterData.F2_Jitter = ParseValue(val);
                    }
                }
            }
            return separatedJitterData;
        }

        /// <summary>
        /// Invariant-culture parse that accepts exponents and thousands separators, with NaN
        /// instead of an exception for bad text.
        /// </summary>
        private double ParseValue(string sVal)
        {
            double dVal;

            if (Double.TryParse(sVal, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dVal))
                return dVal;

            return double.NaN;
        }

        /// <summary>
        /// Always returns true. The stored data is handed out only if it holds measured values;
        /// otherwise the caller gets fresh NaN data that carries the stored error code when that
        /// code is not Result_Correct.
        /// </summary>
        public bool GetSeparatedJitterData(out VFSeparatedJitterData separatedJitterData)
        {
            if (m_SeparatedJitterData.ContainsMeasuredValues)
            {
                separatedJitterData = m_SeparatedJitterData;
            }
            else
            {
                separatedJitterData = new VFSeparatedJitterData(double.NaN);
                if (m_SeparatedJitterData.ErrorCode != VFSeparatedJitterErrorCodeE.Result_Correct)
                {
                    separatedJitterData.ErrorCode = m_SeparatedJitterData.ErrorCode;
                }
            }

            return true;
        }

        /// <summary>
        /// Like the other setters here, sends only when connected and returns true either way, so
        /// the return value does not show whether the command went out.
        /// </summary>
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool SetBER(EzJitBerE ber)
        {
            if (this.Connected)
            {
                SendCommand(":MEASure:RJDJ:BER " + ber.ToString());
            }
            return true;
        }
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool SetDataLength(EzJitDataLengthModeE mode, int isiLead, int isiLag, int numberOfBits)
        {
            if (this.Connected)
            {
                // Each mode uses only its own arguments: Arbitrary sends ISI lead and lag,
                // FixedLength sends the bit count, and Auto ignores all three. A mode not listed
                // sends nothing.
                switch (mode)
                {
                    case EzJitDataLengthModeE.Auto:
                        {
                            SendCommand(":MEAS:RJDJ:PLEN AUTO");
                            break;
                        }
                    case EzJitDataLengthModeE.Arbitrary:
                        {
                            SendCommand(":MEAS:RJDJ:PLEN ARB, " + (isiLead).ToString() + ", " + (isiLag).ToString());
                            break;
                        }
                    case EzJitDataLengthModeE.FixedLength:
                        {
                            SendCommand(":MEAS:RJDJ:PLEN " + numberOfBits.ToString());
                            break;
                        }
                }
            }
            return true;
        }

        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public IInstrumentParameter<EzJitDisplayUnitE> DisplayUnit
        {
            // A new parameter object is created on every get, bound to the units command, with
            // SECond as its default.
            get { return new ScpiParameter<EzJitDisplayUnitE>(this, ":MEASure:RJDJ:UNITs", EzJitDisplayUnitE.SECond); }
        }

        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public EzJitDisplayUnitE GetDisplayUnit()
        {
            EzJitDisplayUnitE displayUnit = EzJitDisplayUnitE.SECond;
            if (this.Connected)
            {
                // Any reply containing "UNIT" after upper-casing counts as unit interval, and
                // every other reply as seconds. Without a connection nothing is queried and SECond
                // is returned.
                if (this.QueryString(":MEASure:RJDJ:UNITs?").ToUpper().Contains("UNIT"))
                {
                    displayUnit = EzJitDisplayUnitE.UNITinterval;
                }
                else
                {
                    displayUnit = EzJitDisplayUnitE.SECond;
                }
            }
            return displayUnit;
        }

        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public void SetDisplayUnit(EzJitDisplayUnitE displayUnit)
        {
            if (this.Connected)
            {
                SendCommand(":MEASure:RJDJ:UNITs " + displayUnit);
            }
        }
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool SetRjDjBandwidth(EzJitRjDjBandwidthE rjDjBandwidthMode)
        {
            if (this.Connected)
            {
                SendCommand(":MEASure:RJDJ:BANDwidth " + rjDjBandwidthMode.ToString());
            }
            return true;
        }
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool SetRjDjMethod(EzJitRjDjMethodE rjDjMethod)
        {
            if (this.Connected)
            {
                // TAILfit is set by selecting both methods and then reporting the tail-fit result.
                // A method not listed sends nothing, but true is still returned.
                switch (rjDjMethod)
                {
                    case EzJitRjDjMethodE.SPECtral:
                        {
                            SendCommand(":MEASure:RJDJ:METHod SPECtral");
                            break;
                        }
                    case EzJitRjDjMethodE.TAILfit:
                    {
                            SendCommand(":MEASure:RJDJ:METHod BOTH");
                            SendCommand(":MEASure:RJDJ:REPort TAILfit");
                            break;
                        }
                }
            }
            return true;
        }
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool SetRjDjSource(ScopeSourceE source)
        {
            if (this.Connected)
            {
                SendCommand(":MEASure:RJDJ:SOURce " + source);
            }
            return true;
        }
         
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool GetRemoveScopeRandomJitter(out double rmsRJ)
        {
            string response = QueryString(":MEASure:RJDJ:SCOP:RJ?");

            // An empty reply or "OFF" means no removal and gives 0 with false. Any other reply is
            // read as the number after its first comma, for example "ON,2E-13" gives 2e-13 and
            // true.
            switch (response)
            {
                case "":
                case "OFF":
                    rmsRJ = 0.0d;
                    return false;
                default:
                    rmsRJ = double.Parse(response.Split(new char[] { ',' })[1], CultureInfo.InvariantCulture);
                    return true;
            }
        }

        /// <summary>
        /// ON sends the given RMS value in invariant culture, so the default 0.0000000000002 goes
        /// out as "2E-13". AUTO and OFF send no value, and any other enum value throws before
        /// sending.
        /// </summary>
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public void SetRemoveScopeRandomJitter(EzRemoveScopeRjStateE state, double rmsRJ = 0.0000000000002)
        {
            switch (state)
            {
                case EzRemoveScopeRjStateE.ON:
                    SendCommand(":MEASure:RJDJ:SCOP:RJ ON," + rmsRJ.ToString(CultureInfo.InvariantCulture));
                    break;
                case EzRemoveScopeRjStateE.AUTO:
                    SendCommand(":MEASure:RJDJ:SCOP:RJ AUTO");
                    break;
                case EzRemoveScopeRjStateE.OFF:
                    SendCommand(":MEASure:RJDJ:SCOP:RJ OFF");
                    break;
                default:
                    throw new NotSupportedException($"Unsupported EzRemoveScopeRjStateE '{state}'");
            }
        }

        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public double GetRandomJitterSpecified()
        {
            string response = QueryString(":MEASure:RJDJ:RJ?");

            // -1 marks the specified random jitter as off, and any other reply is read as the
            // number after its first comma, the same layout as the scope-RJ query.
            switch (response)
            {
                case "":
                case "OFF":
                    return -1.0d;
                default:
                    return double.Parse(response.Split(new char[] { ',' })[1], CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Switching on sends the RMS value in invariant culture, so the default goes out as
        /// "2E-13". Switching off sends no value.
        /// </summary>
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public void SetRandomJitterSpecified(bool switchOn, double rmsRJ = 0.0000000000002)
        {
            if (switchOn)
            {
                SendCommand(":MEASure:RJDJ:RJ ON," + rmsRJ.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                SendCommand(":MEASure:RJDJ:RJ OFF");
            }
        }

        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public void SetRJDJMeasureState(bool switchOn)
        {
            SendCommand(":MEASure:RJDJ:STATe " + switchOn.ToScpiString());
        }

        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool GetRJDJMeasureState()
        {
            return QueryBool("Query RJDJ measurement state", ":MEASure:RJDJ:STATe?");
        }
        #endregion

        #region Meausrement

        /// <summary>
        /// Sets parameters, starts the average measurement, waits the whole integration time and
        /// then queries with the same arguments. The reply is read directly rather than from the
        /// results table.
        /// </summary>
        public double MeasureVAverage(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, AvergaeMeasE averageSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);

            SendCommand(":MEASure:VAVerage " + averageSetup.ToString() + "," + source);
            Thread.Sleep(TimeSpan.FromSeconds(integrationTimeInSeconds));
            return QueryDouble("Voltage Average", ":MEASure:VAVerage? " + averageSetup.ToString() + "," + source);
        }
        
        /// <summary>
        /// Sends no setup, so it reads the measurement left by an earlier MeasureVAverage; the
        /// display is cleared before the wait.
        /// </summary>
        public double MeasureVAverageRepeated(ScopeSourceE source, AvergaeMeasE averageSetup, double integrationTimeInSeconds)
        {            
            this.ClearDisplay();

            Thread.Sleep(TimeSpan.FromSeconds(integrationTimeInSeconds));
            return QueryDouble("Voltage Average", ":MEASure:VAVerage? " + averageSetup.ToString() + "," + source);
        }

        /// <summary>
        /// The base, lower and matching Repeated measurements are passed to the channel object that
        /// GetSource returns for the source.
        /// </summary>
        public double MeasureVBase(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            return GetSource(source).MeasureVBase(measurementSetup, integrationTimeInSeconds);
        }

        public double MeasureVBaseRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            return GetSource(source).MeasureVBaseRepeated(integrationTimeInSeconds);
        }

        public double MeasureVLower(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            return GetSource(source).MeasureVLower(measurementSetup, integrationTimeInSeconds);
        }

        public double MeasureVLowerRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            return GetSource(source).MeasureVLowerRepeated(integrationTimeInSeconds);
        }

        /// <summary>
        /// Starts the V max measurement and reads its mean from the results table. A mean above
        /// LargestExpectedNumber gets one more read after 5 s, and a second failure is logged and
        /// raised as ApplicationException.
        /// </summary>
        public double MeasureVMax(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VMAX " + source);
            // The wait is converted to whole milliseconds by truncation, so 0.25 s waits 250 ms.
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));

            double value = 0.0d;
            value = GetResult("V max", source, ScopeSourceE.None).Mean;

            if (value > VFAgDsoConst.LargestExpectedNumber)
            {
                Thread.Sleep(5000);

                value = GetResult("V max", source, ScopeSourceE.None).Mean;
                if (value > VFAgDsoConst.LargestExpectedNumber)
                {
                    Log.Critical("V max measurement failed. No valid signals were found.");
                    throw new ApplicationException("V max measurement failed. No valid signals were found.");
                }
            }

            return value;
        }

        /// <summary>
        /// Does the same check as MeasureVMax without the 5 s retry: a single mean above
        /// LargestExpectedNumber throws at once.
        /// </summary>
        public double MeasureVMaxRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));

            double value = GetResult("V max", source, ScopeSourceE.None).Mean;
            if (value > VFAgDsoConst.LargestExpectedNumber)
            {
                Log.Critical("V max measurement failed. No valid signals were found.");
                throw new ApplicationException("V max measurement failed. No valid signals were found.");
            }
            return value;
        }

        public double MeasureVMiddle(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VMID " + source);
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            return GetResult("V middle", source, ScopeSourceE.None).Mean;
        }

        /// <summary>
        /// Reads V middle with a direct query rather than from the results table, unlike
        /// MeasureVMiddle, so no label has to match.
        /// </summary>
        public double MeasureVMiddleRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            return QueryDouble("Voltage Middle", ":MEAS:VMID? " + source);
        }

        /// <summary>
        /// Same flow as MeasureVMax: start, wait, read the mean from the results table, retry once
        /// after 5 s if the mean is above LargestExpectedNumber, then log and throw.
        /// </summary>
        public double MeasureVMin(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VMIN " + source);
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));

            double value = 0.0d;
            value = GetResult("V min", source, ScopeSourceE.None).Mean;

            if (value > VFAgDsoConst.LargestExpectedNumber)
            { 
                Thread.Sleep(5000);

                value = GetResult("V min", source, ScopeSourceE.None).Mean;
                if (value > VFAgDsoConst.LargestExpectedNumber)
                {
                    Log.Critical("V min measurement failed. No valid signals were found.");
                    throw new ApplicationException("V min measurement failed. No valid signals were found.");
                }
            }

            return value;
        }

        /// <summary>
        /// Reads the V min mean from the results table after the clear and wait, with no
        /// LargestExpectedNumber check.
        /// </summary>
        public double MeasureVMinRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();
            Thread.Sleep((int)(integrationTimeInSeconds * 1000));          
            return GetResult("V min", source, ScopeSourceE.None).Mean;
        }

        /// <summary>
        /// Sets parameters and starts the peak-to-peak measurement, then hands the integration time
        /// to GetVPP.
        /// </summary>
        public double MeasureVPP(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VPP " + source);
            return GetVPP(source, integrationTimeInSeconds);
        }

        /// <summary>
        /// Clears the display and then reads through GetVPP with the same integration time, sending
        /// no setup.
        /// </summary>
        public double MeasureVPPRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();
            return GetVPP(source, integrationTimeInSeconds);
        }
        #endregion
    }
}
