/*
 * Part of a scope driver class that reads and writes advanced violation triggers, sequence
 * triggers, markers and mask-test settings. It builds SCPI-style command strings, formats numbers
 * with the invariant culture, and sends them with SendCommand. It reads settings back with
 * QueryString, QueryDouble, QueryInt or QueryBool, and maps each reply to an enum by its prefix
 * and by the trailing number that TrailingNumber extracts. Most members do nothing, or return a
 * fixed value, when Connected is false. Several eye-folding members branch on
 * InstrumentRevisionObject and Is90kScope: they use fold-specific commands on newer firmware and
 * the time base otherwise.
 */
using System;
using System.Globalization;

namespace TelbeRen.ValiFrame.Instruments
{
    #region VFAgDso - Class for controlling Velmevio Scopes

    public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope, IVFOscilloscope, IVFInstrument, IVFTimeBase, IVFTrigger, IVFScopeWaveform,
      IVFHistogram, IVFMaskTest, IVFMarker, IVFMeasurement, IVFEzjitPlus, IVFPatternSearch, IVFEqualizer
    {
        /// <summary>
        /// Reads the setup/hold violation trigger into the out struct. The three channel numbers
        /// are not read from the instrument; they are stored in the struct and appended to the
        /// level and threshold queries. The mode reply chooses which of three command subtrees is
        /// queried. The method returns false as soon as a source or edge reply is empty, leaving
        /// every field not yet read at its default.
        /// </summary>
        public bool GetTriggerAdvancedViolationSetupMode(out VFTriggerAdvancedViolationSetupSetup setupModeSetup, Int32 channelHighThreshold, Int32 channelLowThreshold,
          Int32 channelClock)
        {
            // Every field gets a default before any query, because an out struct must be fully
            // assigned before any return, including the early false returns below.
            setupModeSetup.ChannelClockSourceLevel = channelClock;
            setupModeSetup.ChannelHighThreshold = channelHighThreshold;
            setupModeSetup.ChannelLowThreshold = channelLowThreshold;
            setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.RISing;
            setupModeSetup.ClockSource = DsoTriggerSourceE.CHANnel2;
            setupModeSetup.ClockSourceLevel = 0;
            setupModeSetup.DataSource = DsoTriggerSourceE.CHANnel1;
            setupModeSetup.HighThreshold = 0;
            setupModeSetup.HoldTime = 1.5E-9;
            setupModeSetup.LowThreshold = -0.2;
            setupModeSetup.SetupTime = 1.5E-9;

            string result = "";


            result = QueryString(":TRIGger:ADVanced:VIOLation:SETup:MODE?");

            // "H" is tested before "SH" without conflict, since a reply such as "SHOL" does not
            // start with "H". Any other reply, an empty one included, is taken as SETup.
            if (result.StartsWith("H"))
            {
                setupModeSetup.Mode = DsoTriggerSetupViolationModeE.HOLD;
            }
            else if (result.StartsWith("SH"))
            {
                setupModeSetup.Mode = DsoTriggerSetupViolationModeE.SHOLd;
            }
            else
            {
                setupModeSetup.Mode = DsoTriggerSetupViolationModeE.SETup;
            }

            if (setupModeSetup.Mode == DsoTriggerSetupViolationModeE.HOLD)
            {
                result = QueryString(":TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce?");
                if (result.Equals(""))
                {
                    return false;
                }
                // The channel number is the digits at the end of the reply, such as "CHAN2".
                Int32 x = TrailingNumber(result);
                setupModeSetup.ClockSource = GetChannelByNumber(x);

                result = QueryString(":TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce:EDGE?");
                if (result.Equals(""))
                {
                    return false;
                }
                // Any non-empty reply that does not start with "R" counts as falling.
                if (result.StartsWith("R"))
                {
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.RISing;
                }
                else
                {
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.FALLing;
                }

                // The level is queried for the caller's channel, not for the clock source just
                // read. With ChannelClockSourceLevel 2 the query ends in "LEVel? CHANnel2".
                setupModeSetup.ClockSourceLevel = QueryDouble(
                  "Trigger violation Setup Clock Source level",
                  ":TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce:LEVel? CHANnel" + setupModeSetup.ChannelClockSourceLevel);

                result = QueryString(":TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce?");
                if (result.Equals(""))
                {
                    return false;
                }
                x = TrailingNumber(result);
                setupModeSetup.DataSource = GetChannelByNumber(x);

                setupModeSetup.HighThreshold = QueryDouble(
                  "Trigger Violation Setup data source high threshold",
                  ":TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce:HTHReshold? CHANnel" + setupModeSetup.ChannelHighThreshold);

                setupModeSetup.LowThreshold = QueryDouble(
                  "Trigger Violation Setup data source low threshold",
                  ":TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce:LTHReshold? CHANnel" + setupModeSetup.ChannelLowThreshold);

                setupModeSetup.HoldTime = QueryDouble("Trigger Setup Violation Hold Time",
                  ":TRIGger:ADVanced:VIOLation:SETup:HOLD:TIME?");

                return true;
            }

            // Same sequence as the HOLD branch, but under the SETup subtree and ending with the
            // setup time instead of the hold time.
            if (setupModeSetup.Mode == DsoTriggerSetupViolationModeE.SETup)
            {
                result = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce?");
                if (result.Equals(""))
                {
                    return false;
                }
                Int32 x = TrailingNumber(result);
                setupModeSetup.ClockSource = GetChannelByNumber(x);

                result = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce:EDGE?");
                if (result.Equals(""))
                {
                    return false;
                }
                if (result.StartsWith("R"))
                {
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.RISing;
                }
                else
                {
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.FALLing;
                }

                setupModeSetup.ClockSourceLevel = QueryDouble(
                  "Trigger violation Setup Clock Source level",
                  ":TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce:LEVel? CHANnel" + setupModeSetup.ChannelClockSourceLevel);

                result = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce?");
                if (result.Equals(""))
                {
                    return false;
                }
                x = TrailingNumber(result);
                setupModeSetup.DataSource = GetChannelByNumber(x);

                setupModeSetup.HighThreshold = QueryDouble(
                  "Trigger Violation Setup data source high threshold",
                  ":TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce:HTHReshold? CHANnel" + setupModeSetup.ChannelHighThreshold);

                setupModeSetup.LowThreshold = QueryDouble(
                  "Trigger Violation Setup data source low threshold",
                  ":TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce:LTHReshold? CHANnel" + setupModeSetup.ChannelLowThreshold);

                setupModeSetup.SetupTime = QueryDouble("Trigger Setup Violation Setup Time",
                  ":TRIGger:ADVanced:VIOLation:SETup:SETup:TIME?");

                return true;
            }

            // The combined mode reads both times, so HoldTime and SetupTime are both overwritten
            // here. The other branches leave one of them at its 1.5E-9 default.
            if (setupModeSetup.Mode == DsoTriggerSetupViolationModeE.SHOLd)
            {
                result = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce?");
                if (result.Equals(""))
                {
                    return false;
                }
                Int32 x = TrailingNumber(result);
                setupModeSetup.ClockSource = GetChannelByNumber(x);

                result = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce:EDGE?");
                if (result.Equals(""))
                {
                    return false;
                }
                if (result.StartsWith("R"))
                {
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.RISing;
                }
                else
                {
                    setupModeSetup.ClockEdge = DsoTriggerViolationEdgeE.FALLing;
                }

                setupModeSetup.ClockSourceLevel = QueryDouble(
                  "Trigger violation Setup Clock Source level",
                  ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce:LEVel? CHANnel" + setupModeSetup.ChannelClockSourceLevel);

                result = QueryString(":TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce?");
                if (result.Equals(""))
                {
                    return false;
                }
                x = TrailingNumber(result);
                setupModeSetup.DataSource = GetChannelByNumber(x);

                setupModeSetup.HighThreshold = QueryDouble(
                  "Trigger Violation Setup data source high threshold",
                  ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce:HTHReshold? CHANnel" + setupModeSetup.ChannelHighThreshold);

                setupModeSetup.LowThreshold = QueryDouble(
                  "Trigger Violation Setup data source low threshold",
                  ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce:LTHReshold? CHANnel" + setupModeSetup.ChannelLowThreshold);

                setupModeSetup.HoldTime = QueryDouble("Trigger Setup Violation Hold Time", ":TRIGger:ADVanced:VIOLation:SETup:SHOLD:HoldTIMe?");

                setupModeSetup.SetupTime = QueryDouble("Trigger Setup Violation Setup Time", ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:SetupTIMe?");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Switches to the advanced trigger mode with violation and transition selected, as three
        /// separate writes, then sends all transition settings in one write.
        /// </summary>
        public void SetTriggerAdvancedViolationTransitionMode(VFTriggerAdvancedViolationTransitionSetup transitionSetup)
        {
            SetTriggerMode(DsoTriggerModeE.ADV);
            SendCommand(":TRIGger:ADVanced:MODE VIOLation");
            SendCommand(":TRIGger:ADVanced:VIOLation:MODE TRANsition");

            string lessGreatThan = "";

            // LessThan chooses between the LTHan and GTHan commands; only one of them is sent.
            // With Time 1.5E-9 and LessThan true the string is
            // ":TRIGger:ADVanced:VIOLation:TRANsition:LTHan 1.5E-09".
            if (transitionSetup.LessThan)
            {
                lessGreatThan = ":TRIGger:ADVanced:VIOLation:TRANsition:LTHan " + transitionSetup.Time.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                lessGreatThan = ":TRIGger:ADVanced:VIOLation:TRANsition:GTHan " + transitionSetup.Time.ToString(CultureInfo.InvariantCulture);
            }

            // The threshold, time, source and type settings are chained with ';' into a single
            // write. The doubles are formatted with the invariant culture and the enum values with
            // their default ToString formatting.
            SendCommand(":TRIGger:ADVanced:VIOLation:TRANsition:SOURce:HTHReshold CHANnel" + transitionSetup.ChannelHighThreshold + "," +
              transitionSetup.HighThreshold.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:VIOLation:TRANsition:SOURce:LTHReshold CHANnel" + transitionSetup.ChannelLowThreshold + "," + transitionSetup.LowThreshold.ToString(CultureInfo.InvariantCulture) + ";" +
              lessGreatThan + ";:TRIGger:ADVanced:VIOLation:TRANsition:SOURce " + transitionSetup.Source + ";:TRIGger:ADVanced:VIOLation:TRANsition:TYPE " +
              transitionSetup.Type.ToString());
        }

        /// <summary>
        /// Sets sequence trigger mode, then programs one term per trigger. Each setup's kind is
        /// recognized by the end of its runtime type name, and a setup of any other type sends
        /// nothing for its term. The term index comes from each trigger's source number, not from
        /// its A or B position: triggerA with source 1 writes TERM1, and triggerB with source 2
        /// writes TERM2.
        /// </summary>
        public void SetTriggerSequenceABMode(VFTriggerSetup triggerA, VFTriggerSetup triggerB)
        {
            SetTriggerMode(DsoTriggerModeE.SEQ);
            if (triggerA.GetType().ToString().EndsWith("VFTriggerEdgeSetupClass"))
            {
                SetTriggerSequenceTermEdge(triggerA);
            }
            else if (triggerA.GetType().ToString().EndsWith("VFTriggerGlitchSetupClass"))
            {
                SetTriggerSequenceTermGlitch(triggerA);
            }

            if (triggerB.GetType().ToString().EndsWith("VFTriggerEdgeSetupClass"))
            {
                SetTriggerSequenceTermEdge(triggerB);
                // This return only ends the method early; a type name ending in the edge class
                // name cannot also match the glitch test below.
                return;
            }

            if (triggerB.GetType().ToString().EndsWith("VFTriggerGlitchSetupClass"))
            {
                SetTriggerSequenceTermGlitch(triggerB);
            }
        }

        /// <summary>
        /// Writes one sequence term as an edge trigger, using the trigger's source number as the
        /// term index, the edge trigger index and the channel. For source 2 it sends
        /// ":TRIGger:SEQuence:TERM2 EDGE2", then the EDGE2 source and slope chained with ';', then
        /// ":TRIGger:LEVel CHANnel2, " followed by the level in invariant format.
        /// </summary>
        public void SetTriggerSequenceTermEdge(VFTriggerSetup trigger)
        {
            Int32 source = trigger.GetTriggerSource();
            SendCommand(":TRIGger:SEQuence:TERM" + source
              + " EDGE" + source);
            SendCommand(":TRIGger:EDGE" + source + ":SOURce CHANnel" + source + ";:TRIGger:EDGE" + source + ":SLOPe " + trigger.GetSlope());
            SendCommand(":TRIGger:LEVel CHANnel" + source + ", " + trigger.GetTriggerLevel().ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// As for the edge term, one number serves as the sequence term index, the glitch trigger
        /// index and the channel number.
        /// </summary>
        public void SetTriggerSequenceTermGlitch(VFTriggerSetup trigger)
        {
            Int32 source = trigger.GetTriggerSource();
            SendCommand(":TRIGger:SEQuence:TERM" + source
              + " GLITch" + source);
            // Source, polarity, width and level go out as four separate writes, unlike the edge
            // term, which chains source and slope. With source 1 and a width of 2E-9 the width
            // command is ":TRIGger:GLITch1:WIDTh 2E-09".
            SendCommand(":TRIGger:GLITch" + source + ":SOURce CHANnel" + source);
            SendCommand(":TRIGger:GLITch" + source + ":POLarity " + trigger.GetGlitchPolarity());
            SendCommand(":TRIGger:GLITch" + source + ":WIDTh " + trigger.GetGlitchWidth().ToString(CultureInfo.InvariantCulture));
            SendCommand(":TRIGger:LEVel CHANnel" + source + ", " + trigger.GetTriggerLevel().ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads the transition violation trigger. The caller's lessThan decides whether the LTHAN
        /// or the GTHAN time is read; the instrument's own choice between them is not queried. The
        /// threshold channels also come from the arguments and are used only to build the threshold
        /// queries.
        /// </summary>
        public bool GetTriggerAdvancedViolationTransitionMode(out VFTriggerAdvancedViolationTransitionSetup transitionSetup, bool lessThan,
          Int32 channelHighThreshold, Int32 channelLowThreshold)
        {
            // The struct is filled with defaults first, so it is fully assigned before the early
            // false returns.
            transitionSetup.LessThan = lessThan;
            transitionSetup.ChannelLowThreshold = channelLowThreshold;
            transitionSetup.ChannelHighThreshold = channelHighThreshold;
            transitionSetup.Source = DsoTriggerSourceE.CHANnel1;
            transitionSetup.HighThreshold = 0;
            transitionSetup.LowThreshold = -0.2;
            transitionSetup.Type = DsoTriggerTransitionviolationTypeE.RISetime;
            transitionSetup.Time = 1.5E-9;

            if (transitionSetup.LessThan)
            {
                transitionSetup.Time = QueryDouble(
                  "Trigger Transition Violation time",
                  ":TRIGger:ADVanced:VIOLation:TRANsition:LTHAN?");
            }
            else
            {
                transitionSetup.Time = QueryDouble(
                  "Trigger Transition Violation time",
                  ":TRIGger:ADVanced:VIOLation:TRANsition:GTHAN?");
            }

            string result = "";

            // An empty source reply returns false with Time already read, while the thresholds and
            // type keep their defaults.
            result = QueryString(":TRIGger:ADVanced:VIOLation:TRANsition:SOURce?");
            if (result.Equals(""))
            {
                return false;
            }
            // The source channel number is the digits at the end of the reply.
            Int32 x = TrailingNumber(result);
            transitionSetup.Source = GetChannelByNumber(x);

            transitionSetup.HighThreshold = QueryDouble(
              "Trigger Violation Transition high threshold",
              ":TRIGger:ADVanced:VIOLation:TRANsition:SOURce:HTHReshold? CHANnel" + transitionSetup.ChannelHighThreshold);

            transitionSetup.LowThreshold = QueryDouble(
              "Trigger Violation Transition low threshold",
              ":TRIGger:ADVanced:VIOLation:TRANsition:SOURce:LTHReshold? CHANnel" + transitionSetup.ChannelLowThreshold);

            result = QueryString(":TRIGger:ADVanced:VIOLation:TRANsition:TYPE?");

            if (result.Equals(""))
            {
                return false;
            }
            // Any non-empty type reply that does not start with "R" is taken as fall time.
            if (result.StartsWith("R"))
            {
                transitionSetup.Type = DsoTriggerTransitionviolationTypeE.RISetime;
            }
            else
            {
                transitionSetup.Type = DsoTriggerTransitionviolationTypeE.FALLtime;
            }

            return true;
        }

        /// <summary>
        /// GetMarkerAx and SetMarkerAx query and write the X1 position without testing Connected
        /// first, unlike the other marker members below.
        /// </summary>
        public double GetMarkerAx()
        {
            return (QueryDouble("Marker Ax", ":MARKer:X1Position?"));
        }

        public void SetMarkerAx(double markerAx)
        {
            SendCommand(":MARKer:X1Position " + markerAx.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// When disconnected, the B marker X position reads as 0 and no query is sent.
        /// </summary>
        public double GetMarkerBx()
        {
            if (!Connected)
            {
                return 0;
            }
            return (QueryDouble("Marker Bx", ":MARKer:X2Position?"));
        }

        public void SetMarkerBx(double markerBx)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MARKer:X2Position " + markerBx.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The enum name is sent as the argument, so MarkerModeE.MANual is written as ":MARKer:MODE
        /// MANual".
        /// </summary>
        public void SetMarkerMode(MarkerModeE markerMode)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MARKer:MODE " + markerMode.ToString());
        }

        /// <summary>
        /// Returns false with mode OFF when disconnected. When connected it always returns true,
        /// since every reply maps to some mode.
        /// </summary>
        public bool GetMarkerMode(out MarkerModeE mode)
        {
            if (!Connected)
            {
                mode = MarkerModeE.OFF;
                return false;
            }
            string result = QueryString(":MARKer:MODE?");

            // The prefixes are tested in order: "O" gives OFF, "MA" gives MANual, "W" gives WAVeform. Any
            // other reply, including an empty one, maps to MEASurement.
            if (result.StartsWith("O"))
            {
                mode = MarkerModeE.OFF;
            }
            else if (result.StartsWith("MA"))
            {
                mode = MarkerModeE.MANual;
            }
            else if (result.StartsWith("W"))
            {
                mode = MarkerModeE.WAVeform;
            }
            else
            {
                mode = MarkerModeE.MEASurement;
            }

            return true;
        }

        public void SetMarkerASource(MarkerSourceE markerSource)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MARKer:X1Y1source " + markerSource.ToString());
        }

        /// <summary>
        /// Returns false with CHANnel1 when disconnected.
        /// </summary>
        public bool GetMarkerASource(out MarkerSourceE source)
        {
            if (!Connected)
            {
                source = MarkerSourceE.CHANnel1;
                return false;
            }
            string result = QueryString(":MARKer:X1Y1source?");
            // The source number is the digits at the end of the reply. The prefix of the full
            // reply then chooses between channel, function and math.
            Int32 x = TrailingNumber(result);

            source = GetMarkerSourceByNumber(result, x);
            return true;
        }

        /// <summary>
        /// Maps a source reply and its trailing number to a marker source. A "CHAN" prefix selects
        /// the channel values, "FUNC" the function values, and any other prefix the WMEMory values.
        /// Numbers 1 to 3 map directly, and every other number, 0 included, maps to the fourth
        /// member: "FUNC2" gives FUNCtion2, while "WMEM7" gives WMEMory4.
        /// </summary>
        MarkerSourceE GetMarkerSourceByNumber(string result, Int32 number)
        {
            MarkerSourceE s;
            if (result.StartsWith("CHAN"))
            {
                switch (number)
                {
                    case 1:
                        s = MarkerSourceE.CHANnel1;
                        break;

                    case 2:
                        s = MarkerSourceE.CHANnel2;
                        break;

                    case 3:
                        s = MarkerSourceE.CHANnel3;
                        break;

                    default:
                        s = MarkerSourceE.CHANnel4;
                        break;
                }
            }
            else if (result.StartsWith("FUNC"))
            {
                switch (number)
                {
                    case 1:
                        s = MarkerSourceE.FUNCtion1;
                        break;

                    case 2:
                        s = MarkerSourceE.FUNCtion2;
                        break;

                    case 3:
                        s = MarkerSourceE.FUNCtion3;
                        break;

                    default:
                        s = MarkerSourceE.FUNCtion4;
                        break;
                }
            }
            else
            {
                switch (number)
                {
                    case 1:
                        s = MarkerSourceE.WMEMory1;
                        break;

                    case 2:
                        s = MarkerSourceE.WMEMory2;
                        break;

                    case 3:
                        s = MarkerSourceE.WMEMory3;
                        break;

                    default:
                        s = MarkerSourceE.WMEMory4;
                        break;
                }
            }
            return s;
        }

        public void SetMarkerBSource(MarkerSourceE markerSource)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MARKer:X2Y2source " + markerSource.ToString());
        }

        public bool GetMarkerBSource(out MarkerSourceE source)
        {
            if (!Connected)
            {
                source = MarkerSourceE.CHANnel1;
                return false;
            }
            // Marker B is parsed the same way as marker A, from the digits at the end of the
            // reply.
            string result = QueryString(":MARKer:X2Y2source?");
            Int32 x = TrailingNumber(result);

            source = GetMarkerSourceByNumber(result, x);
            return true;
        }

        /// <summary>
        /// Reads the X distance between the two markers as the instrument reports it; returns 0
        /// when disconnected.
        /// </summary>
        public double GetTimeDelta()
        {
            if (!Connected)
            {
                return 0;
            }
            return (QueryDouble("Markers Time Delta", ":MARKer:XDELta?"));
        }

        /// <summary>
        /// The Y counterpart of GetTimeDelta; it also returns 0 when disconnected.
        /// </summary>
        public double GetValueDelta()
        {
            if (!Connected)
            {
                return 0;
            }
            return (QueryDouble("Markers Value Delta", ":MARKer:YDELta?"));
        }

        /// <summary>
        /// The Y position setters and getters follow the same pattern as the B marker X ones:
        /// nothing is written when disconnected, and reads return 0.
        /// </summary>
        public void SetMarkerAy(double markerAy)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MARKer:Y1Position " + markerAy.ToString(CultureInfo.InvariantCulture));
        }

        public double GetMarkerAy()
        {
            if (!Connected)
            {
                return 0;
            }
            return (QueryDouble("Marker A y position", ":MARKer:Y1Position?"));
        }

        public void SetMarkerBy(double markerBy)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MARKer:Y2Position " + markerBy.ToString(CultureInfo.InvariantCulture));
        }

        public double GetMarkerBy()
        {
            if (!Connected)
            {
                return 0;
            }
            return (QueryDouble("Marker B y position", ":MARKer:Y2Position?"));
        }

        public void MaskAlign()
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MTES:ALIG");
        }

        /// <summary>
        /// Read with QueryInt, so the timeout is an integer; returns 0 when disconnected.
        /// </summary>
        public Int32 GetMaskAlignTimeout()
        {
            if (!Connected)
            {
                return 0;
            }
            return (QueryInt("Mask Align Timeout", ":MTES:STIM?"));
        }

        public void SetMaskAlignTimeout(Int32 timeout)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MTES:STIM " + timeout);
        }

        /// <summary>
        /// The file name is inserted as given, wrapped in double quotes, so eye.msk is sent as
        /// ':MTES:AMAS:SAVE "eye.msk"'.
        /// </summary>
        public void MaskSave(string filename)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MTES:AMAS:SAVE \"" + filename + "\"");
        }

        /// <summary>
        /// Loads a mask file. On a 90k scope at revision major 5 or later, it then turns the main
        /// display off and removes one graticule.
        /// </summary>
        public void MaskLoad(string filename)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MTES:LOAD \"" + filename + "\"");
            // The graticule count is lowered by one only when the result stays above 0: 3 becomes
            // 2, while 1 gives 0 and nothing is set. Any exception from reading or setting the
            // count is caught and ignored, so the load command already sent stands.
            if (InstrumentRevisionObject.Major >= 5 && Is90kScope)
            {
                SendCommand(":DISP:MAIN OFF");
                try
                {
                    Int32 graticule = GetNumberOfGraticule() - 1;
                    if (graticule > 0)
                    {
                        SetNumberOfGraticule(graticule);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns Current when disconnected. A reply starting with "CURR" gives Current; any other
        /// reply, an empty one included, gives Divisions.
        /// </summary>
        public MaskUnitE GetMaskUnit()
        {
            if (!Connected)
            {
                return MaskUnitE.Current;
            }
            string result = QueryString(":MTES:AMAS:UNIT?");
            if (result.StartsWith("CURR"))
            {
                return MaskUnitE.Current;
            }
            return MaskUnitE.Divisions;
        }

        public void SetMaskUnit(MaskUnitE unit)
        {
            if (!Connected)
            {
                return;
            }
            string unitStr;

            if (unit == MaskUnitE.Current)
            {
                unitStr = "CURR";
            }
            else
            {
                unitStr = "DIV";
            }
            SendCommand(":MTES:AMAS:UNIT " + unitStr);
        }

        /// <summary>
        /// Both tolerances go in one write, chained with ';', each in invariant format: deltaX 0.1
        /// and deltaY 0.05 give ":MTES:AMAS:XDEL 0.1;:MTES:AMAS:YDEL 0.05".
        /// </summary>
        public void SetMaskTolerance(double deltaX, double deltaY)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MTES:AMAS:XDEL " + deltaX.ToString(CultureInfo.InvariantCulture) + ";:MTES:AMAS:YDEL " + deltaY.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The count is sent only when averaging is enabled; disabling ignores it.
        /// </summary>
        public void SetMaskAverage(bool enable, Int32 count)
        {
            if (!Connected)
            {
                return;
            }
            if (enable == true)
            {
                SendCommand(":MTES:AVER ON;:MTES:AVER:COUN " + count);
            }
            else
                SendCommand(":MTES:AVER OFF");
        }

        /// <summary>
        /// Region numbers above 0 are used as given, and anything else falls back to region 1.
        /// Region 3 queries "REG3", while 0 or -2 query "REG1". The count comes back as a double.
        /// </summary>
        public double GetMaskFailureCount(Int32 region)
        {
            if (!Connected)
            {
                return 0;
            }
            double failureCount = 0;
            if (region > 0)
            {
                failureCount = (QueryDouble("Mask Failure Count", ":MTES:COUN:FAIL? REG" + region));
            }
            else
            {
                failureCount = (QueryDouble("Mask Failure Count", ":MTES:COUN:FAIL? REG1"));
            }
            return failureCount;
        }

        /// <summary>
        /// The reply is read as a double and cast, which drops any fractional part toward zero.
        /// </summary>
        public Int32 GetMaskFailureWaveformCount()
        {
            if (!Connected)
            {
                return 0;
            }
            return ((Int32)(QueryDouble("Mask Failure Waveform Count", ":MTES:COUN:FWAV?")));
        }

        /// <summary>
        /// Returns 16, not 0, when disconnected. When connected, an ApplicationException from the
        /// first query leads to a 500 ms pause and one retry. An exception from the retry is not
        /// caught and reaches the caller.
        /// </summary>
        public Int32 GetMaskWaveformCount()
        {
            if (!Connected)
            {
                return 16;
            }

            Int32 waveformCount = 0;

            try
            {
                waveformCount = (Int32)(QueryDouble("Mask Waveform Count", ":MTES:COUN:WAV?"));
            }
            catch (ApplicationException)
            {
                // workaround
                System.Threading.Thread.Sleep(500);
                waveformCount = (Int32)(QueryDouble("Mask Waveform Count", ":MTES:COUN:WAV?"));
            }
            return waveformCount;
        }

        public void MaskDelete()
        {
            if (!Connected)
            {
                return;
            }

            SendCommand(":MTES:DEL");
        }

        /// <summary>
        /// Returns true when disconnected, whereas the other boolean mask getters return false.
        /// </summary>
        public bool GetMaskEnable()
        {
            if (!Connected)
            {
                return true;
            }
            return QueryBool("Mask Enable", ":MTES:ENAB?");
        }

        public void SetMaskEnable(bool enable)
        {
            if (!Connected)
            {
                return;
            }
            if (enable)
            {
                SendCommand(":MTES:ENAB ON");
            }
            else
            {
                SendCommand(":MTES:ENAB OFF");
            }
        }

        [InstrumentOptionAttribute(OptionName="E2688A High-Speed Serial Data Analysis")]
        public bool GetMaskEyeFolding()
        {
            if (!Connected)
            {
                return false;
            }
            return (QueryBool("Mask Eye Folding", ":MTES:FOLD?"));
        }
        /// <summary>
        /// Switches eye folding on or off. On a 90k scope at revision major 5 or later, it also
        /// passes the source channel and changes the display layout.
        /// </summary>
        [InstrumentOptionAttribute(OptionName="E2688A High-Speed Serial Data Analysis")]
        public void SetMaskEyeFolding(bool enable, ScopeSourceE channel = ScopeSourceE.CHANnel1)
        {
            if (!Connected)
            {
                return;
            }
            // The channel is appended only for channels other than CHANnel1, and only on the newer
            // 90k revision. Elsewhere a warning is logged and folding is still switched, with no
            // channel argument. For a non-default channel on the newer revision the command is
            // ":MTES:FOLD ON ," followed by the enum name.
            string sourceExt = "";
            if (channel != ScopeSourceE.CHANnel1)
            {
                if (InstrumentRevisionObject.Major >= 5 && Is90kScope)
                {
                    sourceExt = " ," + channel;
                }
                else
                    Log.Warning("Can't enable Eye Folding for selected channels in this Velmevio version");
            }
            if (enable)
            {
                SendCommand(":MTES:FOLD ON" + sourceExt);
            }
            else
            {
                SendCommand(":MTES:FOLD OFF" + sourceExt);
            }

            // The main display is turned off when folding is enabled and back on when it is
            // disabled. In both cases one graticule is removed if the count stays above 0, and any
            // exception from that step is swallowed, as in MaskLoad.
            if (InstrumentRevisionObject.Major >= 5 && Is90kScope)
            {
                if (enable)
                {
                    SendCommand(":DISP:MAIN OFF");
                }
                else
                {
                    SendCommand(":DISP:MAIN ON");
                }
                try
                {
                    Int32 graticule = GetNumberOfGraticule() - 1;
                    if (graticule > 0)
                    {
                        SetNumberOfGraticule(graticule);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reads the fold time position on a 90k scope at revision 5.10 or later; otherwise the
        /// time base position is returned instead. Version compares the minor part as a number, so
        /// 5.9 is below 5.10 and uses the time base. Returns 0 when disconnected.
        /// </summary>
        public double GetMaskEyeHorizontalPosition()
        {
            if (!Connected) return 0;
            if (InstrumentRevisionObject >= new Version(5, 10) && Is90kScope)
                return GetMaskEyeHorizontalPositionInternal();
            return GetTimeBasePosition();
        }
        double GetMaskEyeHorizontalPositionInternal()
        {
            return (QueryDouble("Eye Diagram Position", ":MTES:FOLD:TPOS?"));
        }

        /// <summary>
        /// Makes the same revision choice as the position getter, between the fold time scale and
        /// the time base scale.
        /// </summary>
        public double GetMaskEyeHorizontalScale()
        {
            if (!Connected) return 0;
            if (InstrumentRevisionObject >= new Version(5, 10) && Is90kScope)
                return GetMaskEyeHorizontalScaleInternal();
            return GetTimeBaseScale();
        }
        double GetMaskEyeHorizontalScaleInternal()
        {
            return QueryDouble("Eye Diagram Position", ":MTES:FOLD:TSC?");
        }

        /// <summary>
        /// Makes the same revision choice as GetMaskEyeHorizontalPosition, with no Connected test
        /// before writing.
        /// </summary>
        public void SetMaskEyeHorizontalPosition(double position)
        {
            if (InstrumentRevisionObject >= new Version(5, 10) && Is90kScope)
            {
                SetMaskEyeHorizontalPositionInternal(position);
                return;
            }
            SetTimeBasePosition(position);
        }
        void SetMaskEyeHorizontalPositionInternal(double position)
        {
            SendCommand(":MTES:FOLD:TPOS " + position.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The fold waveform and UI counts are queried directly, with no Connected test and no
        /// revision check.
        /// </summary>
        public int GetMaskEyeNumberOfWaveforms()
        {
            return (QueryInt("Real Time Eye Waveforms", ":MTES:FOLD:COUN:WAV?"));
        }
        public double GetMaskEyeNumberOfUI()
        {
            return (QueryDouble("Real Time Eye UI", ":MTES:FOLD:COUN:UI?"));
        }
        /// <summary>
        /// Always writes the fold time scale: unlike GetMaskEyeHorizontalScale, there is no
        /// revision check and no fallback to the time base.
        /// </summary>
        public void SetMaskEyeHorizontalScale(double scale)
        {
            SetMaskEyeHorizontalScaleInternal(scale);
        }
        private void SetMaskEyeHorizontalScaleInternal(double scale)
        {
            SendCommand(":MTES:FOLD:TSC " + scale.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns 1 for the maximum amplitude when disconnected; the minimum amplitude getter
        /// returns 0.
        /// </summary>
        public double GetMaskMaxAmplitude()
        {
            if (!Connected)
            {
                return 1;
            }

            return (QueryDouble("Mask Max Amplitude", ":MTES:HAMP?"));
        }

        public void SetMaskMaxAmplitude(double maxAmplitude)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MTES:HAMP " + maxAmplitude.ToString(CultureInfo.InvariantCulture));
        }

        public double GetMaskMinAmplitude()
        {
            if (!Connected)
            {
                return 0;
            }

            return (QueryDouble("Mask Min Amplitude", ":MTES:LAMP?"));
        }

        public void SetMaskMinAmplitude(double minAmplitude)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MTES:LAMP " + minAmplitude.ToString(CultureInfo.InvariantCulture));
        }

        public bool GetMaskInvert()
        {
            if (!Connected)
            {
                return false;
            }

            return (QueryBool("Mask Invert", ":MTES:INV?"));
        }

        public void SetMaskInvert(bool invert)
        {
            if (!Connected)
            {
                return;
            }
            if (invert)
            {
                SendCommand(":MTES:INV ON");
            }
            else
            {
                SendCommand(":MTES:INV OFF");
            }
        }

        /// <summary>
        /// Reads the region count as an integer; returns 0 when disconnected.
        /// </summary>
        public Int32 GetMaskRegions()
        {
            if (!Connected)
            {
                return 0;
            }
            return (QueryInt("Mask Regions", ":MTES:NREG?"));
        }



        /// <summary>
        /// Forever ignores units. Time and every other mode send the units after a comma, and any
        /// mode other than Forever and Time is written as WAV. Time with 10 sends ":MTES:RUM  TIME,
        /// 10".
        /// </summary>
        public void SetMaskRunMode(MaskRunModeE runMode, double units)
        {
            if (!Connected)
            {
                return;
            }

            if (runMode == MaskRunModeE.Forever)
            {
                SendCommand(":MTES:RUM  FOR");
                return;
            }
            if (runMode == MaskRunModeE.Time)
            {
                SendCommand(":MTES:RUM  TIME, " + units.ToString(CultureInfo.InvariantCulture));
                return;
            }

            //Waveforms
            SendCommand(":MTES:RUM  WAV, " + units.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns false with Forever and 0 when disconnected.
        /// </summary>
        public bool GetMaskRunMode(out MaskRunModeE runMode, out double units)
        {
            if (!Connected)
            {
                runMode = MaskRunModeE.Forever;
                units = 0;
                return false;
            }
            units = 0;

            // The reply is split on commas: "FOR" gives Forever with units 0, "TIME,10" gives Time
            // and 10, and "WAV,1000" gives Waveforms and 1000. Any reply not starting with "F", an
            // empty one included, needs a second field; without a comma, result[1] throws
            // IndexOutOfRangeException.
            string[] result = QueryString(":MTESt:RUMode?").Split(',');

            if (result[0].StartsWith("F"))
            {
                runMode = MaskRunModeE.Forever;
            }
            else if (result[0].StartsWith("T"))
            {
                runMode = MaskRunModeE.Time;
                // Double.Parse uses the invariant culture, so the count is read with "." as the
                // decimal separator.
                units = Double.Parse(result[1], CultureInfo.InvariantCulture);
            }
            else
            {
                runMode = MaskRunModeE.Waveforms;
                units = Double.Parse(result[1], CultureInfo.InvariantCulture);
            }
            return true;
        }

        public void SetMaskStopOnFailure(bool stop)
        {
            if (!Connected)
            {
                return;
            }
            if (stop)
            {
                SendCommand(":MTES:RUM:SOF ON");
            }
            else
            {
                SendCommand(":MTES:RUM:SOF OFF");
            }
        }

        public bool GetMaskStopOnFailure()
        {
            if (!Connected)
            {
                return false;
            }
            return (QueryBool("Mask Stop on Failure", ":MTES:RUM:SOF?"));
        }

        public bool GetMaskScaleBind()
        {
            if (!Connected)
            {
                return false;
            }
            return (QueryBool("Mask Scale Bind", ":MTES:SCAL:BIND?"));
        }

        public void SetMaskScaleBind(bool scaleBind)
        {
            if (!Connected)
            {
                return;
            }
            if (scaleBind)
            {
                SendCommand(":MTES:SCAL:BIND ON");
            }
            else
            {
                SendCommand(":MTES:SCAL:BIND OFF");
            }
        }

        /// <summary>
        /// Each scale getter returns 0 when disconnected, and each setter sends its one value in
        /// invariant format.
        /// </summary>
        public double GetMaskScaleX1()
        {
            if (!Connected)
            {
                return 0;
            }
            return (QueryDouble("Mask Scale X1", ":MTES:SCAL:X1?"));
        }

        public void SetMaskScaleX1(double scaleX1)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MTES:SCAL:X1 " + scaleX1.ToString(CultureInfo.InvariantCulture));
        }

        public double GetMaskScaleXDelta()
        {
            if (!Connected)
            {
                return 0;
            }
            return (QueryDouble("Mask Scale X Delta", ":MTES:SCAL:XDEL?"));
        }

        public void SetMaskScaleXDelta(double scaleXDelta)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MTES:SCAL:XDEL " + scaleXDelta.ToString(CultureInfo.InvariantCulture));
        }

        public double GetMaskScaleY1()
        {
            if (!Connected)
            {
                return 0;
            }
            return (QueryDouble("Mask Scale Y1", ":MTES:SCAL:Y1?"));
        }

        public void SetMaskScaleY1(double scaleY1)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MTES:SCAL:Y1 " + scaleY1.ToString(CultureInfo.InvariantCulture));
        }

        public double GetMaskScaleY2()
        {
            if (!Connected)
            {
                return 0;
            }
            return (QueryDouble("Mask Scale Y2", ":MTES:SCAL:Y2?"));
        }

        public void SetMaskScaleY2(double scaleY2)
        {
            if (!Connected)
            {
                return;
            }
            SendCommand(":MTES:SCAL:Y2 " + scaleY2.ToString(CultureInfo.InvariantCulture));
        }

        public void SetMaskSource(MaskSourceE source, Int32 number)
        {
            if (!Connected)
            {
                return;
            }
            // Any source other than Channel is sent as a function source, using the same
            // number.
            if (source == MaskSourceE.Channel)
            {
                SendCommand(":MTES:SOUR CHAN" + number);
            }
            else
            {
                SendCommand(":MTES:SOUR FUNC" + number);
            }
        }

        /// <summary>
        /// Reads the mask source with no Connected test. A "CHAN" prefix gives Channel, and
        /// anything else, an empty reply included, gives Function; "FUNC2" gives Function and 2.
        /// </summary>
        public void GetMaskSource(out MaskSourceE source, out Int32 number)
        {
            string result = QueryString(":MTES:SOUR?");
            Int32 len = result.Length;
            if (result.StartsWith("CHAN"))
            {
                source = MaskSourceE.Channel;
            }
            else
            {
                source = MaskSourceE.Function;
            }
            // The number is the digits at the end of the reply.
            number = TrailingNumber(result);
        }
    }
    #endregion //VFAgDso - Class for controlling Velmevio Scopes
}
