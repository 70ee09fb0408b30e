/*
 * Sets up and reads back the oscilloscope's advanced trigger modes by sending and querying command
 * strings. The modes are pattern, state, delay, standard TV, user-defined TV, pulse-width
 * violation and setup/hold violation. Each Set method first selects trigger mode ADV and the
 * advanced sub-mode, then sends the parameters, mostly joined with semicolons into one command.
 * Each Get method gives its out struct defaults, then queries fields one at a time, mapping
 * replies by their leading letters to enum values and reading channel replies through
 * TrailingNumber and GetChannelByNumber. An empty reply to most string queries ends the Get with
 * false, and fields not yet read keep their defaults.
 */
namespace TelbeRen.ValiFrame.Instruments
{
  using System;
  using System.Globalization;
  using TelbeRen.ValiFrame;
  using TelbeRen.ValiFrame.Instruments;

  public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope, IVFOscilloscope, IVFInstrument, IVFTimeBase, IVFTrigger, IVFScopeWaveform, IVFHistogram, IVFMaskTest, IVFMarker, IVFMeasurement, IVFEzjitPlus, IVFPatternSearch, IVFEqualizer
  {
    /// <summary>
    /// Reads the pattern condition, the pattern logic of one channel and the threshold of one
    /// channel. channelLogic and channelThreshold choose which channels are queried and are copied
    /// into the result. Returns false if the condition or logic reply is empty; numbers in the
    /// condition reply go through double.Parse, which throws on text it cannot read.
    /// </summary>
    public bool GetTriggerAdvancedPatternMode(out VFTriggerAdvancedPatternSetup patternSetup, int channelLogic, int channelThreshold)
    {
      // The out struct must be fully assigned before any return, so every field gets a default
      // first; on a false return, the fields not yet read keep these values.
      patternSetup.Time = 0.0;
      patternSetup.ThresholdLevel = 0.0;
      patternSetup.LtTime = 5E-08;
      patternSetup.GtTime = 2E-08;
      patternSetup.PatternLogic = DsoPatternE.DONT;
      patternSetup.PatternCondition = DsoTriggerPatternCondition.ENTered;
      patternSetup.GtMode = DsoPatternGTModeE.PEXits;
      patternSetup.ChannelPatternLogic = channelLogic;
      patternSetup.ChannelThreshold = channelThreshold;
      string line = this.QueryString(":TRIGger:ADVanced:PATTern:CONDition?");
      if (line.Equals(""))
        return false;
      // The number of comma-separated fields picks the case: one field means entered or exited,
      // two mean less-than or greater-than with one time, and three or more mean greater-than with
      // a time and a mode, or a range with two times.
      string[] fields = line.Split(',');
      if (fields.Length == 1)
      {
        // With one field, any reply not starting with "EN" is read as EXITed.
        if (fields[0].StartsWith("EN"))
          patternSetup.PatternCondition = DsoTriggerPatternCondition.ENTered;
        else
          patternSetup.PatternCondition = DsoTriggerPatternCondition.EXITed;
      }
      else if (fields.Length == 2)
      {
        // Example: "LT,5E-08" splits into two fields, so the condition becomes LT and Time becomes
        // 5E-08; any first field not starting with "L" is read as GT.
        if (fields[0].StartsWith("L"))
          patternSetup.PatternCondition = DsoTriggerPatternCondition.LT;
        else
          patternSetup.PatternCondition = DsoTriggerPatternCondition.GT;
        // double.Parse uses the invariant culture, so a reply with a "." decimal separator is read
        // correctly even under a culture that uses ",".
        patternSetup.Time = double.Parse(fields[1], CultureInfo.InvariantCulture);
      }
      else if (fields[0].StartsWith("G"))
      {
        // Example: "GT,2E-08,PEX" splits into three fields and starts with "G", so Time is 2E-08
        // and GtMode is PEXits; a third field not starting with "P" gives TIMeout.
        patternSetup.PatternCondition = DsoTriggerPatternCondition.GT;
        patternSetup.Time = double.Parse(fields[1], CultureInfo.InvariantCulture);
        if (fields[2].StartsWith("P"))
          patternSetup.GtMode = DsoPatternGTModeE.PEXits;
        else
          patternSetup.GtMode = DsoPatternGTModeE.TIMeout;
      }
      else
      {
        // Three or more fields not starting with "G" are read as a range. The second field goes to
        // GtTime and the third to LtTime, while Time stays 0.0.
        patternSetup.PatternCondition = DsoTriggerPatternCondition.RANGe;
        patternSetup.GtTime = double.Parse(fields[1], CultureInfo.InvariantCulture);
        patternSetup.LtTime = double.Parse(fields[2], CultureInfo.InvariantCulture);
      }
      // The channel number is appended as decimal digits, e.g. ChannelPatternLogic 2 gives
      // "...LOGic? CHANnel2".
      string command = ":TRIGger:ADVanced:PATTern:LOGic? CHANnel" + patternSetup.ChannelPatternLogic;
      line = this.QueryString(command);
      if (line.Equals(""))
        return false;
      // Indexing line[0] cannot fail here because the empty reply was rejected just above; only
      // the first letter decides the logic value.
      patternSetup.PatternLogic = this.GetPatternLogicByFirstLetter(line[0]);
      string name = "Pattern threshold level";
      string thresholdQuery = ":TRIGger:ADVanced:PATTern:THReshold:LEVel? CHANnel" + patternSetup.ChannelThreshold;
      // The threshold is read last, so a false return from an earlier step leaves ThresholdLevel
      // at 0.0.
      patternSetup.ThresholdLevel = this.QueryDouble(name, thresholdQuery);
      return true;
    }

    /// <summary>
    /// Maps the first letter of a pattern-logic reply to a value. Any letter not listed, including
    /// an unexpected one, becomes FALL rather than an error.
    /// </summary>
    private DsoPatternE GetPatternLogicByFirstLetter(char firstLetter)
    {
      // Both the pattern and the state getters use this mapping, so a change here alters both
      // results.
      switch (firstLetter)
      {
        case 'H':
          return DsoPatternE.HIGH;
        case 'L':
          return DsoPatternE.LOW;
        case 'R':
          return DsoPatternE.RIS;
        case 'D':
          return DsoPatternE.DONT;
        default:
          return DsoPatternE.FALL;
      }
    }

    /// <summary>
    /// Sends three commands in order: trigger mode ADV, advanced mode STATe, then one
    /// semicolon-joined string with clock, logic, logic type, slope and threshold. Enum fields are
    /// sent as their member names through ToString.
    /// </summary>
    public void SetTriggerAdvancedStateMode(VFTriggerAdvancedStateSetup stateSetup)
    {
      this.SetTriggerMode(DsoTriggerModeE.ADV);
      this.SendCommand(":TRIGger:ADVanced:MODE STATe");
      string clockCommand = "";
      // When DontCare is set, ClockSource is not sent at all.
      if (stateSetup.DontCare)
        clockCommand = ":TRIGger:ADVanced:STATe:CLOCk DONTcare";
      else
        clockCommand = ":TRIGger:ADVanced:STATe:CLOCk " + stateSetup.ClockSource.ToString();
      // Example: ChannelPatternLogic 1, PatternLogic HIGH, LogicType AND, Slope POSitive,
      // ChannelThreshold 1 and ThresholdLevel 0.5 give "...LOGic
      // CHANnel1,HIGH;:TRIGger:ADVanced:STATe:LTYPe AND;...SLOPe POSitive;...LEVel CHANnel1,0.5"
      // after the clock part. Only the double needs the invariant culture, so that 0.5 is never
      // written as "0,5".
      string stateCommand = string.Concat(new object[13]{ clockCommand, ";:TRIGger:ADVanced:STATe:LOGic CHANnel", stateSetup.ChannelPatternLogic, ",", stateSetup.PatternLogic.ToString(), ";:TRIGger:ADVanced:STATe:LTYPe ", stateSetup.LogicType.ToString(), ";:TRIGger:ADVanced:STATe:SLOPe ", stateSetup.Slope.ToString(), ";:TRIGger:ADVanced:STATe:THReshold:LEVel CHANnel", stateSetup.ChannelThreshold, ",", stateSetup.ThresholdLevel.ToString(CultureInfo.InvariantCulture) });
      this.SendCommand(stateCommand);
    }

    /// <summary>
    /// Queries in the order clock, logic, logic type, slope, threshold, stopping with false at the
    /// first empty string reply. channelLogic and channelThreshold choose which channel's logic and
    /// threshold are asked.
    /// </summary>
    public bool GetTriggerAdvancedStateMode(out VFTriggerAdvancedStateSetup stateSetup, int channelLogic, int channelThreshold)
    {
      stateSetup.ThresholdLevel = 0.0;
      stateSetup.DontCare = false;
      stateSetup.ClockSource = DsoTriggerSourceE.None;
      stateSetup.ChannelThreshold = channelThreshold;
      stateSetup.ChannelPatternLogic = channelLogic;
      stateSetup.LogicType = DsoTriggerStateLTypeE.AND;
      stateSetup.PatternLogic = DsoPatternE.DONT;
      stateSetup.Slope = DsoTriggerSlopeE.POSitive;
      string line = this.QueryString(":TRIGger:ADVanced:STATe:CLOCk?");
      if (line.Equals(""))
        return false;
      // A reply that is neither a channel nor don't-care leaves ClockSource at None and DontCare
      // false.
      if (line.StartsWith("CHAN"))
      {
        // The channel number is the digits at the end of the reply, such as "CHAN1" or "CHAN12".
        int clockChannel = TrailingNumber(line);
        stateSetup.ClockSource = this.GetChannelByNumber(clockChannel);
      }
      else if (line.StartsWith("DONT"))
        stateSetup.DontCare = true;
      // Same channel-suffix form as the pattern query, built from the channelLogic argument copied
      // above.
      string logicQuery = ":TRIGger:ADVanced:STATe:LOGic? CHANnel" + stateSetup.ChannelPatternLogic;
      line = this.QueryString(logicQuery);
      if (line.Equals(""))
        return false;
      stateSetup.PatternLogic = this.GetPatternLogicByFirstLetter(line[0]);
      line = this.QueryString(":TRIGger:ADVanced:STATe:LTYPe?");
      if (line.Equals(""))
        return false;
      // Any reply not starting with "A" is read as NAND.
      if (line.StartsWith("A"))
        stateSetup.LogicType = DsoTriggerStateLTypeE.AND;
      else
        stateSetup.LogicType = DsoTriggerStateLTypeE.NAND;
      line = this.QueryString(":TRIGger:ADVanced:STATe:SLOPe?");
      if (line.Equals(""))
        return false;
      // A reply starting with "RIS" gives POSitive; anything else gives NEGative.
      if (line.StartsWith("RIS"))
        stateSetup.Slope = DsoTriggerSlopeE.POSitive;
      else
        stateSetup.Slope = DsoTriggerSlopeE.NEGative;
      string thresholdQuery = ":TRIGger:ADVanced:STATe:THReshold:LEVel? CHANnel" + stateSetup.ChannelThreshold;
      // The threshold is read through QueryDouble with no empty check in this method.
      stateSetup.ThresholdLevel = this.QueryDouble("Trigger State Threshold", thresholdQuery);
      return true;
    }

    /// <summary>
    /// delayByTime picks the TDLY or the EDLY command subtree. Fields that the chosen branch does
    /// not use, such as EventNoOfEdges and EventSource in the TDLY branch or TimeDelay in the EDLY
    /// branch, are not sent.
    /// </summary>
    public void SetTriggerAdvancedDelayMode(VFTriggerAdvancedDelaySetup delaySetup, bool delayByTime)
    {
      // The trigger mode, the advanced mode and the delay sub-mode each go out as separate
      // commands before the parameter string.
      this.SetTriggerMode(DsoTriggerModeE.ADV);
      this.SendCommand(":TRIGger:ADVanced:MODE DELay");
      if (delayByTime)
      {
        this.SendCommand(":TRIGger:ADVanced:DELay:MODE TDLY");
        // Joins five commands with ";" (arm source, arm slope, delay, trigger source, trigger
        // slope). For example, TimeDelay 1E-06 is written as "1E-06" with the invariant culture.
        this.SendCommand(string.Concat(new object[10]{ ":TRIGger:ADVanced:DELay:TDLY:ARM:SOURce ", delaySetup.ArmSource.ToString(), ";" + ":TRIGger:ADVanced:DELay:TDLY:ARM:SLOPe ", delaySetup.ArmSlope.ToString(), ";" + ":TRIGger:ADVanced:DELay:TDLY:DELay ", delaySetup.TimeDelay.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:DELay:TDLY:TRIGger:SOURce ", delaySetup.TriggerSource.ToString(), ";" + ":TRIGger:ADVanced:DELay:TDLY:TRIGger:SLOPe ", delaySetup.TriggerSlope.ToString() }));
      }
      else
      {
        this.SendCommand(":TRIGger:ADVanced:DELay:MODE EDLY");
        // Joins seven commands; EventNoOfEdges is an int and is appended as plain digits, e.g. 3
        // gives "...EVENt:DELay 3".
        this.SendCommand(string.Concat(new object[14]{ ":TRIGger:ADVanced:DELay:EDLY:ARM:SOURce ", delaySetup.ArmSource.ToString(), ";" + ":TRIGger:ADVanced:DELay:EDLY:ARM:SLOPe ", delaySetup.ArmSlope.ToString(), ";" + ":TRIGger:ADVanced:DELay:EDLY:EVENt:DELay ", delaySetup.EventNoOfEdges, ";" + ":TRIGger:ADVanced:DELay:EDLY:EVENt:SOURce ", delaySetup.EventSource.ToString(), ";" + ":TRIGger:ADVanced:DELay:EDLY:EVENt:SLOPe ", delaySetup.EventSlope.ToString(), ";" + ":TRIGger:ADVanced:DELay:EDLY:TRIGger:SOURce ", delaySetup.TriggerSource.ToString(), ";" + ":TRIGger:ADVanced:DELay:EDLY:TRIGger:SLOPe ", delaySetup.TriggerSlope.ToString() }));
      }
    }

    /// <summary>
    /// The delay mode is read first because it decides which subtree the remaining queries use.
    /// Fields of the other branch keep their defaults, e.g. in the TDLY branch EventNoOfEdges stays
    /// 0 and EventSource stays None.
    /// </summary>
    public bool GetTriggerAdvancedDelayMode(out VFTriggerAdvancedDelaySetup delaySetup, out bool delayByTime)
    {
      // This reply has no empty check: an empty reply does not start with "T", so it leads to the
      // EDLY branch.
      delayByTime = this.QueryString(":TRIGger:ADVanced:DELay:MODE?").StartsWith("T");
      delaySetup.TriggerSource = DsoTriggerSourceE.None;
      delaySetup.TriggerSlope = DsoTriggerSlopeE.POSitive;
      delaySetup.TimeDelay = 0.0;
      delaySetup.EventSource = DsoTriggerSourceE.None;
      delaySetup.EventSlope = DsoTriggerSlopeE.POSitive;
      delaySetup.EventNoOfEdges = 0;
      delaySetup.ArmSource = DsoTriggerSourceE.None;
      delaySetup.ArmSlope = DsoTriggerSlopeE.POSitive;
      if (delayByTime)
      {
        string line = this.QueryString(":TRIGger:ADVanced:DELay:TDLY:ARM:SOURce?");
        if (line.Equals(""))
          return false;
        // The channel number is the digits at the end of the reply.
        int armChannel = TrailingNumber(line);
        delaySetup.ArmSource = this.GetChannelByNumber(armChannel);
        line = this.QueryString(":TRIGger:ADVanced:DELay:TDLY:ARM:SLOPe?");
        if (line.Equals(""))
          return false;
        // A slope reply starting with "P" gives POSitive; any other gives NEGative, the same rule
        // as every slope below.
        if (line.StartsWith("P"))
          delaySetup.ArmSlope = DsoTriggerSlopeE.POSitive;
        else
          delaySetup.ArmSlope = DsoTriggerSlopeE.NEGative;
        // The delay is read through QueryDouble between the arm slope and the trigger source, with
        // no empty check in this method.
        delaySetup.TimeDelay = this.QueryDouble("Delay for Delay by Time Trigger", ":TRIGger:ADVanced:DELay:TDLY:DELay?");
        line = this.QueryString(":TRIGger:ADVanced:DELay:TDLY:TRIGger:SOURce?");
        if (line.Equals(""))
          return false;
        int triggerChannel = TrailingNumber(line);
        delaySetup.TriggerSource = this.GetChannelByNumber(triggerChannel);
        line = this.QueryString(":TRIGger:ADVanced:DELay:TDLY:TRIGger:SLOPe?");
        if (line.Equals(""))
          return false;
        if (line.StartsWith("P"))
          delaySetup.TriggerSlope = DsoTriggerSlopeE.POSitive;
        else
          delaySetup.TriggerSlope = DsoTriggerSlopeE.NEGative;
      }
      else
      {
        string line = this.QueryString(":TRIGger:ADVanced:DELay:EDLY:ARM:SOURce?");
        if (line.Equals(""))
          return false;
        int armChannel = TrailingNumber(line);
        delaySetup.ArmSource = this.GetChannelByNumber(armChannel);
        line = this.QueryString(":TRIGger:ADVanced:DELay:EDLY:ARM:SLOPe?");
        if (line.Equals(""))
          return false;
        if (line.StartsWith("P"))
          delaySetup.ArmSlope = DsoTriggerSlopeE.POSitive;
        else
          delaySetup.ArmSlope = DsoTriggerSlopeE.NEGative;
        // The edge count is read as an int through QueryInt; it stays 0 only if the method returns
        // before this line.
        delaySetup.EventNoOfEdges = this.QueryInt("Event Delay for Delay by Event Trigger", ":TRIGger:ADVanced:DELay:EDLY:EVENt:DELay?");
        line = this.QueryString(":TRIGger:ADVanced:DELay:EDLY:EVENt:SOURce?");
        if (line.Equals(""))
          return false;
        int eventChannel = TrailingNumber(line);
        delaySetup.EventSource = this.GetChannelByNumber(eventChannel);
        line = this.QueryString(":TRIGger:ADVanced:DELay:EDLY:EVENt:SLOPe?");
        if (line.Equals(""))
          return false;
        if (line.StartsWith("P"))
          delaySetup.EventSlope = DsoTriggerSlopeE.POSitive;
        else
          delaySetup.EventSlope = DsoTriggerSlopeE.NEGative;
        line = this.QueryString(":TRIGger:ADVanced:DELay:EDLY:TRIGger:SOURce?");
        if (line.Equals(""))
          return false;
        int triggerChannel = TrailingNumber(line);
        delaySetup.TriggerSource = this.GetChannelByNumber(triggerChannel);
        line = this.QueryString(":TRIGger:ADVanced:DELay:EDLY:TRIGger:SLOPe?");
        if (line.Equals(""))
          return false;
        if (line.StartsWith("P"))
          delaySetup.TriggerSlope = DsoTriggerSlopeE.POSitive;
        else
          delaySetup.TriggerSlope = DsoTriggerSlopeE.NEGative;
      }
      return true;
    }

    /// <summary>
    /// Sends trigger mode ADV, advanced mode TV and the line mode as separate commands, then field,
    /// line, source and polarity joined in one string.
    /// </summary>
    public void SetTriggerAdvancedStandardTVMode(VFTriggerAdvancedStandardTVSetup stvSetup)
    {
      this.SetTriggerMode(DsoTriggerModeE.ADV);
      this.SendCommand(":TRIGger:ADVanced:MODE TV");
      // Any mode other than L525 sends the 625-line setting.
      if (stvSetup.Mode == DsoTriggerSTVModedE.L525)
        this.SendCommand(":TRIGger:ADVanced:TV:MODE L525");
      else
        this.SendCommand(":TRIGger:ADVanced:TV:MODE L625");
      // Only DsoTriggerSTVFieldE.one sends field 1; every other value sends field 2.
      string fieldCommand = !(stvSetup.Field == DsoTriggerSTVFieldE.one) ? ":TRIGger:ADVanced:TV:STV:FIELd 2" : ":TRIGger:ADVanced:TV:STV:FIELd 1";
      this.SendCommand(string.Concat(new object[6]{ fieldCommand + ";:TRIGger:ADVanced:TV:STV:LINE ", stvSetup.LineNumber, ";:TRIGger:ADVanced:TV:STV:SOURce ", stvSetup.Source.ToString(), ";:TRIGger:ADVanced:TV:STV:SPOLarity ", stvSetup.Polarity.ToString() }));
    }

    /// <summary>
    /// Reads mode, field, line number, source and polarity in that order. It returns false on an
    /// empty field, source or polarity reply.
    /// </summary>
    public bool GetTriggerAdvancedStandardTVMode(out VFTriggerAdvancedStandardTVSetup stvSetup)
    {
      // The mode reply is compared with the member name "L525" before any empty check; any other
      // reply, an empty one included, gives L626.
      stvSetup.Mode = !this.QueryString(":TRIGger:ADVanced:TV:MODE?").StartsWith(DsoTriggerSTVModedE.L525.ToString()) ? DsoTriggerSTVModedE.L626 : DsoTriggerSTVModedE.L525;
      stvSetup.Source = DsoTriggerSourceE.None;
      stvSetup.Polarity = DsoTriggerSlopeE.POSitive;
      stvSetup.Field = DsoTriggerSTVFieldE.one;
      stvSetup.LineNumber = 0;
      string fieldReply = this.QueryString(":TRIGger:ADVanced:TV:STV:FIELd?");
      if (fieldReply.Equals(""))
        return false;
      // Only a reply starting with "1" gives field one; any other gives field two.
      stvSetup.Field = !fieldReply.StartsWith("1") ? DsoTriggerSTVFieldE.two : DsoTriggerSTVFieldE.one;
      // The line number is read through QueryInt with no empty check in this method.
      stvSetup.LineNumber = this.QueryInt("Trigger TV standard line number", ":TRIGger:ADVanced:TV:STV:LINE?");
      string sourceReply = this.QueryString(":TRIGger:ADVanced:TV:STV:SOURce?");
      if (sourceReply.Equals(""))
        return false;
      // The source channel number is the digits at the end of the reply, as in the other getters.
      int sourceChannel = TrailingNumber(sourceReply);
      stvSetup.Source = this.GetChannelByNumber(sourceChannel);
      string polarityReply = this.QueryString(":TRIGger:ADVanced:TV:STV:SPOLarity?");
      if (polarityReply.Equals(""))
        return false;
      stvSetup.Polarity = !polarityReply.StartsWith("P") ? DsoTriggerSlopeE.NEGative : DsoTriggerSlopeE.POSitive;
      return true;
    }

    /// <summary>
    /// Sends trigger mode ADV, advanced mode TV and TV mode UDTV as separate commands. It then
    /// sends the event count, the minimum pulse width (invariant culture), the polarity and the
    /// source in one string.
    /// </summary>
    public void SetTriggerAdvancedUserDefinedTVMode(VFTriggerAdvancedUserDefinedTVSetup udtvSetup)
    {
      this.SetTriggerMode(DsoTriggerModeE.ADV);
      this.SendCommand(":TRIGger:ADVanced:MODE TV");
      this.SendCommand(":TRIGger:ADVanced:TV:MODE UDTV");
      this.SendCommand(string.Concat(new object[8]{ ":TRIGger:ADVanced:TV:UDTV:ENUMber ", udtvSetup.NumberOfEvents, ";" + ":TRIGger:ADVanced:TV:UDTV:PGTHan ", udtvSetup.MinPulseWidth.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:TV:UDTV:POLarity ", udtvSetup.Polarity.ToString(), ";:TRIGger:ADVanced:TV:UDTV:SOURce ", udtvSetup.Source.ToString() }));
    }

    /// <summary>
    /// The event count and minimum pulse width are queried first through QueryInt and QueryDouble.
    /// After them come the polarity and source, and an empty reply to either returns false, leaving
    /// the rest at their defaults.
    /// </summary>
    public bool GetTriggerAdvancedUserDefinedTVMode(out VFTriggerAdvancedUserDefinedTVSetup udtvSetup)
    {
      udtvSetup.MinPulseWidth = 0.0;
      udtvSetup.NumberOfEvents = 0;
      udtvSetup.Polarity = DsoTriggerSlopeE.POSitive;
      udtvSetup.Source = DsoTriggerSourceE.None;
      udtvSetup.NumberOfEvents = this.QueryInt("TV User Trigger Event Number", ":TRIGger:ADVanced:TV:UDTV:ENUMber?");
      udtvSetup.MinPulseWidth = this.QueryDouble("Trigger TV User Min Pulse Width", ":TRIGger:ADVanced:TV:UDTV:PGTHan?");
      string polarityReply = this.QueryString(":TRIGger:ADVanced:TV:UDTV:POLarity?");
      if (polarityReply.Equals(""))
        return false;
      udtvSetup.Polarity = !polarityReply.StartsWith("P") ? DsoTriggerSlopeE.NEGative : DsoTriggerSlopeE.POSitive;
      string sourceReply = this.QueryString(":TRIGger:ADVanced:TV:UDTV:SOURce?");
      if (sourceReply.Equals(""))
        return false;
      int sourceChannel = TrailingNumber(sourceReply);
      udtvSetup.Source = this.GetChannelByNumber(sourceChannel);
      return true;
    }

    /// <summary>
    /// Sends trigger mode ADV, advanced mode VIOLation and violation mode PWIDth, then direction,
    /// polarity, source and width in one string. The trigger point follows as its own command.
    /// </summary>
    public void SetTriggerAdvancedViolationPWidthMode(VFTriggerAdvancedViolationPWidthSetup pwSetup)
    {
      this.SetTriggerMode(DsoTriggerModeE.ADV);
      this.SendCommand(":TRIGger:ADVanced:MODE VIOLation");
      this.SendCommand(":TRIGger:ADVanced:VIOLation:MODE PWIDth");
      this.SendCommand(string.Concat(new object[8]{ ":TRIGger:ADVanced:VIOLation:PWIDth:DIRection ", pwSetup.Direction.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:PWIDth:POLarity ", pwSetup.Polarity.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:PWIDth:SOURce ", pwSetup.Source.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:PWIDth:WIDTh ", pwSetup.Width.ToString(CultureInfo.InvariantCulture) }));
      // The trigger point goes under :TRIGger:PWIDth, outside the :TRIGger:ADVanced subtree, and
      // the getter reads it back from the same place.
      this.SendCommand(":TRIGger:PWIDth:TPOint " + pwSetup.TriggerPoint.ToString());
    }

    /// <summary>
    /// Default Width is 1.5E-09 and TriggerPoint EPULse. The queries run in the order direction,
    /// polarity, source, width, trigger point, and the first empty string reply returns false.
    /// </summary>
    public bool GetTriggerAdvancedViolationPWidthMode(out VFTriggerAdvancedViolationPWidthSetup pwSetup)
    {
      pwSetup.Width = 1.5E-09;
      pwSetup.Source = DsoTriggerSourceE.None;
      pwSetup.Polarity = DsoTriggerSlopeE.POSitive;
      pwSetup.Direction = DsoTriggerPWViolationDirE.LTHan;
      pwSetup.TriggerPoint = DsoTriggerPointE.EPULse;
      string directionReply = this.QueryString(":TRIGger:ADVanced:VIOLation:PWIDth:DIRection?");
      if (directionReply.Equals(""))
        return false;
      // Only a reply starting with "G" is GTHan; anything else is read as LTHan.
      pwSetup.Direction = !directionReply.StartsWith("G") ? DsoTriggerPWViolationDirE.LTHan : DsoTriggerPWViolationDirE.GTHan;
      string polarityReply = this.QueryString(":TRIGger:ADVanced:VIOLation:PWIDth:POLarity?");
      if (polarityReply.Equals(""))
        return false;
      pwSetup.Polarity = !polarityReply.StartsWith("P") ? DsoTriggerSlopeE.NEGative : DsoTriggerSlopeE.POSitive;
      string sourceReply = this.QueryString(":TRIGger:ADVanced:VIOLation:PWIDth:SOURce?");
      if (sourceReply.Equals(""))
        return false;
      int sourceChannel = TrailingNumber(sourceReply);
      pwSetup.Source = this.GetChannelByNumber(sourceChannel);
      // The width is read through QueryDouble with no empty check, between the source and the
      // trigger point.
      pwSetup.Width = this.QueryDouble("Trigger Violation PW width", ":TRIGger:ADVanced:VIOLation:PWIDth:WIDTh?");
      string triggerPointReply = this.QueryString(":TRIGger:PWIDth:TPOint?");
      if (triggerPointReply.Equals(""))
        return false;
      // A reply starting with "E" is EPULse, any other is TIMeout.
      pwSetup.TriggerPoint = !triggerPointReply.StartsWith("E") ? DsoTriggerPointE.TIMeout : DsoTriggerPointE.EPULse;
      return true;
    }

    /// <summary>
    /// The mode itself is sent first; the switch then picks the matching subtree (SETup, HOLD or
    /// SHOLd) for the parameters. A Mode outside these three cases sends only the mode command.
    /// </summary>
    public void SetTriggerAdvancedViolationSetupMode(VFTriggerAdvancedViolationSetupSetup setupModeSetup)
    {
      this.SetTriggerMode(DsoTriggerModeE.ADV);
      this.SendCommand(":TRIGger:ADVanced:MODE VIOLation");
      this.SendCommand(":TRIGger:ADVanced:VIOLation:MODE SETup");
      this.SendCommand(":TRIGger:ADVanced:VIOLation:SETup:MODE " + setupModeSetup.Mode.ToString());
      switch (setupModeSetup.Mode)
      {
        case DsoTriggerSetupViolationModeE.SETup:
          // The SETup branch sends SetupTime under TIME and does not send HoldTime. Example:
          // ChannelClockSourceLevel 1 and ClockSourceLevel 0.25 give "...SETup:CSOurce:LEVel
          // CHANnel1,0.25", and the high and low thresholds follow the same "CHANnel<n>,<level>"
          // form.
          this.SendCommand(string.Concat(new object[20]{ ":TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce ", setupModeSetup.ClockSource.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce:EDGE ", setupModeSetup.ClockEdge.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SETup:CSOurce:LEVel CHANnel", setupModeSetup.ChannelClockSourceLevel, ",", setupModeSetup.ClockSourceLevel.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce ", setupModeSetup.DataSource.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce:HTHReshold CHANnel", setupModeSetup.ChannelHighThreshold, ",", setupModeSetup.HighThreshold.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SETup:DSOurce:LTHReshold CHANnel", setupModeSetup.ChannelLowThreshold, ",", setupModeSetup.LowThreshold.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SETup:TIME ", setupModeSetup.SetupTime.ToString(CultureInfo.InvariantCulture) }));
          break;
        case DsoTriggerSetupViolationModeE.HOLD:
          // The HOLD branch sends HoldTime under TIME and does not send SetupTime; every other
          // part matches the SETup branch apart from the subtree name.
          this.SendCommand(string.Concat(new object[20]{ ":TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce ", setupModeSetup.ClockSource.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce:EDGE ", setupModeSetup.ClockEdge.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:SETup:HOLD:CSOurce:LEVel CHANnel", setupModeSetup.ChannelClockSourceLevel, ",", setupModeSetup.ClockSourceLevel.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce ", setupModeSetup.DataSource.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce:HTHReshold CHANnel", setupModeSetup.ChannelHighThreshold, ",", setupModeSetup.HighThreshold.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:VIOLation:SETup:HOLD:DSOurce:LTHReshold CHANnel", setupModeSetup.ChannelLowThreshold, ",", setupModeSetup.LowThreshold.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:VIOLation:SETup:HOLD:TIME ", setupModeSetup.HoldTime.ToString(CultureInfo.InvariantCulture) }));
          break;
        case DsoTriggerSetupViolationModeE.SHOLd:
          // The SHOLd branch sends both times, under HoldTIMe and SetupTIMe, which is why its
          // array has 22 elements instead of 20.
          this.SendCommand(string.Concat(new object[22]{ ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce ", setupModeSetup.ClockSource.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce:EDGE ", setupModeSetup.ClockEdge.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:CSOurce:LEVel CHANnel", setupModeSetup.ChannelClockSourceLevel, ",", setupModeSetup.ClockSourceLevel.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce ", setupModeSetup.DataSource.ToString(), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce:HTHReshold CHANnel", setupModeSetup.ChannelHighThreshold, ",", setupModeSetup.HighThreshold.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:DSOurce:LTHReshold CHANnel", setupModeSetup.ChannelLowThreshold, ",", setupModeSetup.LowThreshold.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:HoldTIMe ", setupModeSetup.HoldTime.ToString(CultureInfo.InvariantCulture), ";" + ":TRIGger:ADVanced:VIOLation:SETup:SHOLd:SetupTIMe ", setupModeSetup.SetupTime.ToString(CultureInfo.InvariantCulture) }));
          break;
      }
    }
  }
}
