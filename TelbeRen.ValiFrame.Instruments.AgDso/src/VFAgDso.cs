/*
 * Drives an oscilloscope over VISA with SCPI text. It works out the model family from the model
 * string, sizes its channel and function tables, and sets acquisition, display and run state by
 * sending commands and reading replies back. Connect takes a lock, reconnects, clears the cached
 * firmware version, and reads the options and channel count before rebuilding the channel tables,
 * so later lookups match the attached instrument. Most setters return quietly when not connected,
 * and most getters then return fixed fallback values instead of querying. Sample rate and
 * bandwidth limits come from TESTLIMITS replies, whose "min:max" text is cut out of the response
 * before parsing.
 */
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope, IVFOscilloscope, IVFInstrument, IVFTimeBase, IVFTrigger, IVFScopeWaveform, IVFHistogram, IVFMaskTest, IVFMarker, IVFMeasurement, IVFEzjitPlus, IVFPatternSearch, IVFEqualizer
    {
        /// <summary>
        /// Starts at 4 and is replaced by a queried count only on UXR scopes, through
        /// GetNumberOfChannels. InitChannels accepts only 2 or 4 and throws for any other value.
        /// </summary>
        private int m_NumberOfChannels = 4;
        public readonly int NumberOfHorizontalDivisions = 10;
        public readonly int NumberOfVerticalDivisions = 8;
        private const double Infinite = 9.99999E+37;

        /// <summary>
        /// Each read builds a fresh action wrapping ":DIG". AcquireOnce invokes it.
        /// </summary>
        private System.Action Digitize { get { return ScpiCommand.Create(this, ":DIG"); } }

        private VFSeparatedJitterData m_SeparatedJitterData;

        /// <summary>
        /// Indexed by channel number minus one. InitChannels rebuilds it whenever the channel count
        /// may have changed.
        /// </summary>
        private IVFAgDsoChannel[] m_Channels;
        /// <summary>
        /// Holds 16 function sources, FUNCtion1 to FUNCtion16, in order.
        /// </summary>
        private IVFAgDsoChannel[] m_Functions;
        private bool m_Abort;
        /// <summary>
        /// Cache behind InstrumentRevisionObject. Connect sets it to null so that the revision of a
        /// newly connected instrument is parsed again.
        /// </summary>
        private System.Version m_Version;

        private HistogramAxisE m_HistogramAxis;
        private HistogramModeE m_HistogramMode;
        private HistogramSourceE m_HistogramSource;
        private int m_HistogramSourceNumber = 1;
        /// <summary>
        /// Each read builds a new parameter wrapping ":MEAS:SEND", with false as its default value.
        /// </summary>
        private ScpiParameter<bool> MeasureSendValid { get { return new ScpiParameter<bool>(this, ":MEAS:SEND", false); } }

        /// <summary>
        /// The channel tables are built here with the default count of 4, before any instrument is
        /// known. Connect rebuilds them once the real count has been read. Error queries use
        /// "SYST:ERR? STR".
        /// </summary>
        public VFAgDso()
            : base("Keysight DSO")
        {
            m_DoNotConnect.Value = false;
            InitChannels();

            m_model.Value = "DSO Velmevio Series";
            m_company.Value = "Keysight Technologies";
            m_Options = QueryString("*OPT?");
            ErrorQueryString = "SYST:ERR? STR";
        }

        /// <summary>
        /// Write-only. It only stores the flag in m_Abort.
        /// </summary>
        public bool Abort
        {
            set
            {
                m_Abort = value;
            }
        }

        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            // Records whether TryEnter succeeded, so the finally block releases only a lock this
            // call holds. Calling Monitor.Exit without holding the lock would throw
            // SynchronizationLockException.
            bool isLockAcquired = false;
            try
            {
                // Waits at most timeOut for the lock. If another connect holds it longer, the call
                // fails with TimeoutException and never reaches the base connect.
                isLockAcquired = System.Threading.Monitor.TryEnter(m_ConnectLocker, timeOut);
                if (!isLockAcquired)
                {
                    throw new TimeoutException("DSO: Timeout while waiting for scope connection lock.");
                }

                base.Connect(address, timeOut, queryIdentity, performReset);
                if (m_Connected)
                {
                    // Order matters here. The version cache is dropped first because the family
                    // checks below can reach InstrumentRevisionObject through
                    // GetMaxInstrumentBandwidth. The channel count must be known before
                    // InitChannels, which sizes m_Channels from it.
                    m_Version = null;
                    m_Options = QueryString("*OPT?");
                    // A model outside the 90k class only logs a critical message. The connection
                    // is kept and setup continues.
                    if (!Is90kScope)
                    {
                        Log.Critical("The connected oscilloscope is no longer supported. If a supported oscilloscope (90000 series or better) is available, please start the Station Configuration and set it up to use that one!");
                    }
                    // Only UXR models replace the count. Every other model keeps the current
                    // value.
                    GetNumberOfChannels();
                    SetUxrDifferentialChannelPartner();
                    InitChannels();
                    // Asks for the ADC clip warning to be off. EnableAdcClipWarning sends this
                    // only to firmware above 10.0.
                    EnableAdcClipWarning(false);
                }
            }
            finally
            {
                if (isLockAcquired)
                {
                    System.Threading.Monitor.Exit(m_ConnectLocker);
                }
            }
        }

        /// <summary>
        /// Does nothing when DoNotConnect is set. The error queue is cleared before the base reset.
        /// The UXR differential partner is sent again afterwards, so the choice made in Connect is
        /// applied once more.
        /// </summary>
        public override void Reset()
        {
            if (DoNotConnect)
            {
                return;
            }

            ClearErrorQueue();
            base.Reset();
            SetUxrDifferentialChannelPartner();
        }

        public void ResetAllChannels()
        {
            // The foreach casts each entry to the concrete VFAgDsoChannel. An exception from one
            // channel is swallowed, so the remaining channels still get zero skew and external
            // scaling turned off.
            foreach (VFAgDsoChannel channel in m_Channels)
            {
                try
                {
                    channel.SetSkew(0);
                    channel.DisableExternalScaling();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Parsed once from InstrumentRevision and cached in m_Version. A revision containing
        /// "Unknown" is taken as 5.50. Any other text goes to the System.Version constructor, which
        /// throws when the text is not a dotted number such as "6.40".
        /// </summary>
        public System.Version InstrumentRevisionObject 
        { 
            get
            {
                if (m_Version == null)
                { 
                    if (InstrumentRevision.Contains("Unknown"))
                    {
                        // This is a work-a-round for a bug in the fw revision which is returned by offline on 90k scopes
                        m_Version = new System.Version(5, 50);
                    }
                    else
                    {
                        m_Version = new System.Version(InstrumentRevision);
                    }
                }
                return m_Version;
            }
        }

        /// <summary>
        /// Firmware floor for multi-lane equalization: 10.20 on UXR models and 6.40 on every other
        /// model.
        /// </summary>
        private System.Version MiniumVersionForMultiLaneEqualization
        {
            get
            {
                if (IsUxr)
                {
                    return new System.Version(10, 20);
                }
                else
                {
                   return new System.Version(6, 40);
                }
            }
        }

        /// <summary>
        /// Recomputed from Model on each read. For UXR models this can query the instrument through
        /// GetUxrModel, so frequent reads of it or of the Is* properties may cause bus traffic.
        /// </summary>
        public VFDsoSeriesE DsoSeries { get { return GetDsoSeries(Model); } }

        /// <summary>
        /// The patterns are unanchored substring searches tried in order, and the first match wins,
        /// so narrower patterns must stay ahead of broader ones. For example, "X91234Q" matches the
        /// Q pattern, the X pattern and the plain 9-plus-four-digits pattern, and it is classed as
        /// Q90000 only because that check comes first. In the same way, the four-digit 9 pattern
        /// must precede the three-digit one, which matches any string the four-digit one does. A
        /// string that matches nothing yields unknown.
        /// </summary>
        internal VFDsoSeriesE GetDsoSeries(string model)
        {

            // Checked before every pattern, so this identifier is recognised whatever else the
            // model string contains.
            if (model.Contains("N8900A"))
            {
                return VFDsoSeriesE.OfflineFirmware;
            }
            if (Regex.IsMatch(model, @"\w*DSO[5]{1}\d{3}\w*"))
            {
                return VFDsoSeriesE._50000_Series;
            }
            if (Regex.IsMatch(model, @"\w*[8]{1}\d{4}\w*"))
            {
                return VFDsoSeriesE._80000_Series;
            }
            if (Regex.IsMatch(model, @"\w*[X]{1}[9]{1}\d{4}Q\w*"))
            {
                return VFDsoSeriesE._Q90000_Series;
            }
            if (Regex.IsMatch(model, @"\w*[X]{1}[9]{1}\d{4}\w*"))
            {
                return VFDsoSeriesE._X90000_Series;
            }
            if (Regex.IsMatch(model, @"\w*[V]{1}\d{3}\w*"))
            {
                return VFDsoSeriesE._V_Series;
            }
            if (Regex.IsMatch(model, @"\w*[Z]{1}\d{3}\w*"))
            {
                return VFDsoSeriesE._Z_Series;
            }
            if (Regex.IsMatch(model, @"\w*[9]{1}\d{4}\w*"))
            {
                return VFDsoSeriesE._90000_Series;
            }
            if (Regex.IsMatch(model, @"\w*[9]{1}\d{3}\w*"))
            {
                return VFDsoSeriesE._9000_Series;
            }
            if (Regex.IsMatch(model, @"\w*[S]{1}\d{3}\w*"))
            {
                return VFDsoSeriesE._S_Series;
            }
            // UXR is tested last. The split into junior and senior is made by bandwidth, not by
            // any name pattern.
            if (Regex.IsMatch(model, @"\w*UXR\d{4}\w*"))
            {
                return GetUxrModel(model);
            }
            return VFDsoSeriesE.unknown;
        }

        /// <summary>
        /// When connected, the bandwidth comes from the instrument. Otherwise it is read as GHz
        /// from the three digits after "UXR". Example: "UXR1104A" gives "110", so 1.1E11 Hz, which
        /// is above 3.3E10 and yields senior. "UXR0334A" gives "033", so exactly 3.3E10, which is
        /// not above the limit and yields junior.
        /// </summary>
        private VFDsoSeriesE GetUxrModel(string model)
        {
            double bandwidth;
            if (Connected)
            {
                bandwidth = GetMaxInstrumentBandwidth();
            }
            else
            {
                bandwidth = GetBandwidth(model, "UXR", 3);
            }

            if (bandwidth > MinBandwidthUxrSenior)
            {
                return VFDsoSeriesE._UXR_Senior_Series;
            }
            else
            {
                return VFDsoSeriesE._UXR_Junior_Series;
            }
        }

        /// <summary>
        /// 33 GHz in Hz. GetUxrModel compares strictly, so a bandwidth of exactly this value counts
        /// as junior.
        /// </summary>
        internal static double MinBandwidthUxrSenior
        {
            get
            {
                return 3.3E10;
            }
        }

        /// <summary>
        /// Builds a pattern such as "UXR\d{3}" from seriesName and the digit count, keeps the
        /// matched text and strips the series name, then reads the digits as GHz. Example: "Z63A"
        /// with "Z" and 2 gives "Z63", then "63", then 6.3E10. When the pattern is absent,
        /// Match.Value is empty and int.Parse throws FormatException. seriesName is inserted as
        /// regex text without escaping.
        /// </summary>
        internal static double GetBandwidth(string model, string seriesName, int expectedNumberOfBandwidthDigits)
        {
            string bandwidthGHz = Regex.Match(model, $"{seriesName}\\d{{{expectedNumberOfBandwidthDigits}}}").Value.Replace(seriesName, "");
            int bandwidthValue = int.Parse(bandwidthGHz);
            return bandwidthValue * 1E9;
        }

        public bool HasRealEdge()
        {
            return HasRealEdge(Model);
        }

        /// <summary>
        /// Only Z and Q90000 models can report true. Every other series returns false without
        /// querying. Offline, the Z bandwidth is the two digits after "Z" and the Q90000 bandwidth
        /// the two digits after "X9". For example, "X93304Q" gives "33", so 3.3E10, which is not
        /// above the limit and yields false.
        /// </summary>
        internal bool HasRealEdge(string model)
        {
            VFDsoSeriesE dsoSeries = GetDsoSeries(model);
            double bandwidth;
            if (dsoSeries == VFDsoSeriesE._Z_Series)
            {
                if (Connected)
                {
                    bandwidth = GetMaxInstrumentBandwidth();
                }
                else
                {
                    bandwidth = GetBandwidth(model, "Z", 2);
                }
            }
            else if (dsoSeries == VFDsoSeriesE._Q90000_Series)
            {
                if (Connected)
                {
                    bandwidth = GetMaxInstrumentBandwidth();
                }
                else
                {
                    bandwidth = GetBandwidth(model, "X9", 2);
                }
            }
            else
            {
                return false;
            }
            return bandwidth > MinBandwidthForRealEdge;
        }

        /// <summary>
        /// The same 33 GHz figure as MinBandwidthUxrSenior, held in its own property. HasRealEdge
        /// requires a bandwidth strictly above it.
        /// </summary>
        internal static double MinBandwidthForRealEdge 
        { 
            get
            {
                return 3.3E10;
            }
        }

        /// <summary>
        /// True for the listed families, for UXR and for offline firmware. It is false for series
        /// such as 50000, 80000, 9000 and unknown. Each DsoSeries read inside it repeats the
        /// pattern matching.
        /// </summary>
        public bool Is90kScope
        {
            get { return DsoSeries == VFDsoSeriesE._90000_Series || DsoSeries == VFDsoSeriesE._X90000_Series || DsoSeries == VFDsoSeriesE._Q90000_Series || DsoSeries == VFDsoSeriesE._V_Series || DsoSeries == VFDsoSeriesE._Z_Series || DsoSeries == VFDsoSeriesE._S_Series || IsUxr || DsoSeries == VFDsoSeriesE.OfflineFirmware; }
        }

        public bool IsUxr
        {
            get
            {
                return IsUxrJunior || IsUxrSenior;
            }
        }

        public bool IsUxrJunior
        {
            get { return DsoSeries == VFDsoSeriesE._UXR_Junior_Series; }
        }

        public bool IsUxrSenior
        {
            get { return DsoSeries == VFDsoSeriesE._UXR_Senior_Series; }
        }

        public int NumberOfChannels
        {
            get
            {
                return m_NumberOfChannels;
            }
        }
        
        /// <summary>
        /// The UXR reply is a quoted number, so the quotes are trimmed before int.Parse, and a
        /// reply that is not an integer throws. Non-UXR scopes return the stored value without a
        /// query.
        /// </summary>
        private int GetNumberOfChannels()
        {
            if (IsUxr)
            {
                m_NumberOfChannels = int.Parse(QueryString(":SYSTem:CAPability:CHANnel? COUNT").Trim('"'));
            }
            return m_NumberOfChannels;
        }

        /// <summary>
        /// 90k-class scopes get ":DISK:SAVE:SET" and other scopes ":DISK:STOR SET,". The file name
        /// is sent inside double quotes exactly as given.
        /// </summary>
        public void SaveSetting(string filename)
        {
            if (Is90kScope)
            {
                SendCommand(":DISK:SAVE:SET \"" + filename + "\"");
            }
            else
            {
                SendCommand(":DISK:STOR SET, \"" + filename + "\"");
            }
        }

        public void SaveWaveformBin(ScopeSourceE source, string fileName)
        {
            SaveWaveform(source, fileName, WaveformFileFormatE.BIN,true);
        }
        
        /// <summary>
        /// Source and format go into the command through their enum names, so each member name has
        /// to be a token the instrument accepts. headerOn is rendered by ToScpiString.
        /// </summary>
        public void SaveWaveform(ScopeSourceE source, string fileName, WaveformFileFormatE fileFormat, bool headerOn = true)
        {
            string headerOnOffString = headerOn.ToScpiString();
            SendCommand($":DISK:SAVE:WAVeform {source}, \"{fileName}\",{fileFormat},{headerOnOffString}");
        }

        public void SetWaveformViewRange(WaveformViewRangeE waveformViewRange)
        {
            SendCommand($":WAV:VIEW {waveformViewRange}");
        }

        /// <summary>
        /// The ".set" check ignores case, so "A.SET" is sent unchanged while "a" is sent as
        /// "a.set".
        /// </summary>
        public void LoadSetting(string filename)
        {
            if (filename.ToLower().EndsWith(".set"))
            {
                SendCommand(":DISK:LOAD \"" + filename + "\"");
            }
            else
            {
                SendCommand(":DISK:LOAD \"" + filename + ".set\"");
            }
        }


        /// <summary>
        /// Channel and function objects are numbered from 1, and the function entries pass true as
        /// their last argument. Any count other than 2 or 4 throws NotSupportedException, which
        /// also stops Connect before the ADC clip step. Both arrays are replaced, so references
        /// handed out earlier still point at the previous objects.
        /// </summary>
        private void InitChannels()
        {
            if (m_NumberOfChannels == 2)
            {
                m_Channels = new IVFAgDsoChannel[]
                {
                    new VFAgDsoChannel(this, ScopeSourceE.CHANnel1, 1),
                    new VFAgDsoChannel(this, ScopeSourceE.CHANnel2, 2),
                };
            }
            else if (m_NumberOfChannels == 4)
            {
                m_Channels = new IVFAgDsoChannel[]
                {
                    new VFAgDsoChannel(this, ScopeSourceE.CHANnel1, 1),
                    new VFAgDsoChannel(this, ScopeSourceE.CHANnel2, 2),
                    new VFAgDsoChannel(this, ScopeSourceE.CHANnel3, 3),
                    new VFAgDsoChannel(this, ScopeSourceE.CHANnel4, 4),
                };
            }
            else
            {
                throw new NotSupportedException($"{m_NumberOfChannels} Channel Scope not supported. Only 2 and 4 Channel Scope are support");
            }

            m_Functions = new IVFAgDsoChannel[]
            {
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion1, 1, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion2, 2, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion3, 3, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion4, 4, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion5, 5, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion6, 6, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion7, 7, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion8, 8, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion9, 9, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion10, 10, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion11, 11, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion12, 12, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion13, 13, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion14, 14, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion15, 15, true),
                new VFAgDsoChannel(this, ScopeSourceE.FUNCtion16, 16, true),
            };
        }

        /// <summary>
        /// Acts only on UXR models and queries the channel count again here. Two-channel models get
        /// "ADJacent" and every other count gets "EOTHer".
        /// </summary>
        private void SetUxrDifferentialChannelPartner()
        {
            if (IsUxr)
            {
                if (GetNumberOfChannels() == 2)
                {
                    SendCommand($":ACQuire:DIFFerential:PARTner ADJacent");
                }
                else
                {
                    SendCommand($":ACQuire:DIFFerential:PARTner EOTHer");
                }
            }
        }

        /// <summary>
        /// Channel numbers are 1-based: 1 to NumberOfChannels map to indices 0 to count-1. Any
        /// other number, including 0, throws ApplicationException.
        /// </summary>
        public IVFAgDsoChannel GetChannel(int channelNo)
        {
            if (channelNo > 0 && channelNo <= m_NumberOfChannels)
            {
                return m_Channels[channelNo - 1];
            }
            else
            {
                throw new ApplicationException("DSO Channel " + channelNo + " not existing.");
            }
        }

        /// <summary>
        /// Accepts only 1 to 4. FUNCtion5 and above are reached through GetFunction(ScopeSourceE)
        /// or GetSource.
        /// </summary>
        public IVFAgDsoChannel GetFunction(int functionNo)
        {
            if (functionNo > 0 && functionNo <= 4)
            {
                return m_Functions[functionNo - 1];
            }
            else
            {
                throw new ApplicationException("DSO Function " + functionNo + " not existing.");
            }
        }

        public IVFAgDsoChannel GetChannel(ScopeSourceE channel)
        {
            return GetSource(channel);
        }

        public IVFAgDsoChannel GetFunction(ScopeSourceE function)
        {
            return GetSource(function);
        }

        /// <summary>
        /// Searches the channels first, then the functions. SingleOrDefault throws
        /// InvalidOperationException if two entries share a source. A source found in neither array
        /// ends in ApplicationException.
        /// </summary>
        public IVFAgDsoChannel GetSource(ScopeSourceE source)
        {
            IVFAgDsoChannel channel = m_Channels.SingleOrDefault(_channel => _channel.Source == source);
            if (channel != null)
            {
                return channel;
            }

            IVFAgDsoChannel function = m_Functions.SingleOrDefault(_function => _function.Source == source);
            if (function != null)
            {
                return function;
            }

            throw new ApplicationException($"DSO source {source} does not exist.");
        }

        /// <summary>
        /// Converts by enum member name, so it works only for sources whose name also exists in
        /// DsoTriggerSourceE.
        /// </summary>
        public DsoTriggerSourceE ToTriggerSource(ScopeSourceE scopeSource)
        {
            return VFUtilities.ParseEnum<DsoTriggerSourceE>(scopeSource.ToString());
        }

        #region Acquisition

        /// <summary>
        /// A request to turn the input off is skipped on models without RealEdge, so callers may
        /// disable it without checking first. A request to enable it is always sent.
        /// </summary>
        public void EnableRealEdgeInput(bool enable)
        {
            if (!HasRealEdge() && !enable)
            {
                return;
            }
            UseRealEdgeInput.Set(enable);
        }

        /// <summary>
        /// Returns false on models without RealEdge without querying the instrument.
        /// </summary>
        public bool IsRealEdgeInputEnabled()
        {
            if (!HasRealEdge())
            {
                return false;
            }
            return UseRealEdgeInput.Get();
        }

        /// <summary>
        /// Each read builds a new parameter for ":ACQ:REDG", with false as its default.
        /// </summary>
        private IInstrumentParameter<bool> UseRealEdgeInput { get { return new ScpiParameter<bool>(this, ":ACQ:REDG", false); } }

        [InstrumentOption("Enhanced Bandwidth or Noise Reduction options")]
        public void SetBandwidth(double bandwidth)
        {
            // Offline the call is ignored. Invariant culture keeps a decimal point in the number
            // whatever the local culture is. For example, 3.3E10 is sent as "33000000000".
            if (!Connected)
            {
                return;
            }

            SendCommand(":ACQuire:BANDwidth " + bandwidth.ToString(CultureInfo.InvariantCulture));
        }

        public double GetCurrentBandwidth()
        {
            // Offline value. Without a connection this fixed 3.2E10 is returned instead of a
            // queried value.
            double bandwidth = 3.2E10;
            if (Connected)
            {
                bandwidth = QueryDouble("Get current bandwidth", ":ACQuire:BANDwidth?");
            }
            return bandwidth;
        }

        public double GetMaxInstrumentBandwidth()
        {
            // Firmware 5.20 and later report the maximum directly through ":ACQ:BAND:FRAM". Older
            // firmware falls back to the upper TESTLIMITS value from GetMaxBandwidth.
            if (InstrumentRevisionObject >= MinVersionForMaxInstrumentBandwidth)
            {
                return MaxInstrumentBandwidth.Get();
            }
            return GetMaxBandwidth();
        }

        private System.Version MinVersionForMaxInstrumentBandwidth 
        {
            get { return new System.Version(5, 20); }
        }

        private IInstrumentParameter<double> MaxInstrumentBandwidth { get { return new ScpiParameter<double>(this, ":ACQ:BAND:FRAM", 0); } }

        /// <summary>
        /// Takes the text after ':' in the "min:max" part and parses it with invariant culture.
        /// Offline trace: "1,&lt;numeric&gt;1.00E+09:110E+9" becomes "1.00E+09:110E+9", then
        /// "110E+9", then 1.1E11.
        /// </summary>
        public double GetMaxBandwidth()
        {
            return System.Double.Parse(GetMinMaxBandwidth().Split(':')[1].Trim('\n'), CultureInfo.InvariantCulture);
        }

        private string GetMinMaxBandwidth()
        {
            return GetMinMaxString(":ACQ:BAND:TESTLIMITS", "1,<numeric>1.00E+09:110E+9");
        }

        /// <summary>
        /// Keeps the second comma-separated field and then the text after '&gt;'. A reply without a
        /// comma or without '&gt;' makes the array indexing throw IndexOutOfRangeException.
        /// offlineValue is passed to ScpiQuery as its default reply.
        /// </summary>
        private string GetMinMaxString(string command, string offlineValue = "")
        {
            return ScpiQuery.Create<string>(this, command, offlineValue).Invoke().Split(',')[1].Split('>')[1];
        }

        /// <summary>
        /// Sets the DSO ready for the desired measurement
        /// </summary>
        /// <param name="preferredSettings">Setting to try in the priority in which they are passed in</param>
        public void SetAcquisition(params AcquisitionSettings[] preferredSettings)
        {
            // Returns without error when not connected, so nothing is checked or set offline.
            if(!Connected)
            {
                return;
            }
            // Both limits are queried once, before the loop, and apply to every entry.
            double maxBandwith = GetMaxBandwidth();
            double maxSampleRate = GetMaximumSampleRate();
            bool success = false;
            // Entries are tried in the given order. An entry above either limit is skipped. An
            // entry whose setting throws is passed over by continue. The first entry that sets
            // both values ends the loop. An empty array, or one with no workable entry, ends in
            // NotSupportedException. Bandwidth is sent before sampling, so an entry whose
            // SetSampling throws has already changed the bandwidth until a later entry sets its
            // own.
            for (int i = 0; i < preferredSettings.Length; i++)
            {
                if (preferredSettings[i].Bandwidth <= maxBandwith && preferredSettings[i].SampleRate <= maxSampleRate)
                {
                    try
                    {
                        SetBandwidth(preferredSettings[i].Bandwidth);
                        SetSampling(preferredSettings[i].NumberOfSamples, preferredSettings[i].SampleRate);
                        success = true;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    break;
                }
            }
            if(!success)
            {
                throw new NotSupportedException("SetPreferedScopeAcquireSettings failed! No combination of sampling rate, number of samples and bandwidth can be set with the current DSO.");
            }
        }

        public AcquisitionSettings GetCurrentAcquisitionSettings()
        {
            // Three separate queries. Offline the bandwidth is 3.2E10 and the point count 0.
            return new AcquisitionSettings()
            {
                Bandwidth = GetCurrentBandwidth(),
                NumberOfSamples = GetPoints(),
                SampleRate = GetSampleRate()
            };
        }

        public System.Action ClearDisplay { get { return ScpiCommand.Create(this, ":CDIS"); } }

        /// <summary>
        /// Reports true when not connected. Reports false when sending ":RUN" throws, instead of
        /// letting the exception out.
        /// </summary>
        public bool Run()
        {
            if (!Connected)
            {
                return true;
            }
            try
            {
                SendCommand(":RUN");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets number of sampling points and samplingrate.
        /// If sampling rate is not available with the scope it will be set to the to the closest avialable sampling rate
        /// and the number of sampling points will be adjusted so the sampling interval will stay constant.
        /// </summary>
        /// <param name="noOfPoints">Numer of points to capture.</param>
        /// <param name="samplingRate">Target sampling rate, maybe adapted by the scope.</param>
        public void SetSamplingAndCorrectForScope(double noOfPoints, double samplingRate)
        {
            // Offline the call is ignored. Otherwise the rate is snapped to the family's candidate
            // list, which is already narrowed to the scope's TESTLIMITS range, and an empty list
            // throws.
            if (!Connected)
            {
                return;
            }
            List<double> availableSamplingRates = GetAvailableSamplingRates(DsoSeries);
            if (availableSamplingRates.IsNullOrEmpty())
            {
                throw new Exception(string.Format("No available sampling rates defined for {0}", DsoSeries));
            }
            double possibleSamplingRate = samplingRate;
            double possibleNumberOfSamples = noOfPoints;
            if (availableSamplingRates.Where((sr) => sr >= samplingRate).Count() > 0) // Need to try to get at least the requested sampling rate to be able to resolve high frequent instrumets
            {
                possibleSamplingRate = availableSamplingRates.Where((sr) => sr >= samplingRate).Min();
            }
            else // If the requested sampling rate is higher than the highest available sampling rate use the highest possible sampling rate.
            {
                // This branch runs only when every remaining candidate is below the request, so it
                // picks the highest rate within the scope's maximum.
                possibleSamplingRate = availableSamplingRates.Where((sr) => sr <= samplingRate).Max();
            }
            if (possibleSamplingRate != samplingRate)
            {
                Log.DebugWarning(string.Format("Sampling rate {0} is not available with {1}. Changed it to sampling rate {2}.", 
                    new VFValue(samplingRate, UnitType.SampleRate).StringValue, DsoSeries, new VFValue(possibleSamplingRate, UnitType.SampleRate).StringValue));
                // Scales the points by the same ratio as the rate, so the capture time, points
                // divided by rate, stays the same. Example: 1e6 points at 3e9 Sa/s on a non-UXR
                // model picks 4e9, the smallest listed rate at or above the request, if it lies
                // within the scope's limits. That gives 1333333.33 points, which SetSampling
                // rounds up to 1333334. Both settings cover about 333.3 µs.
                possibleNumberOfSamples = noOfPoints * (possibleSamplingRate / samplingRate);
                Log.DebugWarning("Changed number of sampling points from " + new VFValue(noOfPoints, UnitType.Points).StringValue
                    + " to " + new VFValue(possibleNumberOfSamples, UnitType.Points).StringValue + " to keep sample interval constant.");
            }
            SetSampling(possibleNumberOfSamples, possibleSamplingRate);
        }

        /// <summary>
        /// The candidate list is narrowed to the TESTLIMITS range. Each RemoveAll lambda calls its
        /// limit getter once per element, so every candidate triggers its own TESTLIMITS query.
        /// </summary>
        private List<double> GetAvailableSamplingRates(VFDsoSeriesE dsoSeries)
        {
            List<double> samplingRates;

            if (IsUxr)
            {
                samplingRates = GetUxrAvailableSamplingRates();
            }
            else
            {
                samplingRates = GetNonUxrSamplingRates();
            }
            samplingRates.RemoveAll(samplingRate => samplingRate < GetMinimumSampleRate());
            samplingRates.RemoveAll(samplingRate => samplingRate > GetMaximumSampleRate());
            return samplingRates;
        }

        private List<double> GetUxrAvailableSamplingRates()
        {
            // Each of the ten base values is taken at 1, 1e3, 1e6 and 1e9, giving 40 rates from 1
            // to 5e11.
            List<double> prefixSequenceBase = new List<double> { 1, 2, 4, 8, 16, 32, 64, 128, 256, 500 };
            List<double> prefixSequences = new List<double>();
            prefixSequences.AddRange(prefixSequenceBase);
            prefixSequences.AddRange(prefixSequenceBase.Select(i => i * 1e3));
            prefixSequences.AddRange(prefixSequenceBase.Select(i => i * 1e6));
            prefixSequences.AddRange(prefixSequenceBase.Select(i => i * 1e9));
            return prefixSequences;
        }

        private List<double> GetNonUxrSamplingRates()
        {
            // Fifteen values at three decades, three fixed rates below 1e9, and eleven values in
            // the 1e9 decade, giving 59 rates up to 1.6e11.
            List<double> smallPrefixSequence = new List<double> { 1, 2, 2.5, 4, 5, 10, 20, 25, 40, 50, 100, 200, 250, 400, 500 };
            List<double> largePrefixSequence = new List<double> { 1, 1.25, 2, 2.5, 4, 5, 10, 20, 40, 80, 160 };
            List<double> samplingRates = new List<double>();
            samplingRates.AddRange(smallPrefixSequence);
            samplingRates.AddRange(smallPrefixSequence.Select(i => i * 1e3));
            samplingRates.AddRange(smallPrefixSequence.Select(i => i * 1e6));
            samplingRates.Add(1.25E8);
            samplingRates.Add(3.125E8);
            samplingRates.Add(6.25E8);
            samplingRates.AddRange(largePrefixSequence.Select(i => i * 1e9));
            return samplingRates;
        }

        /// <summary>
        /// Offline the call is ignored. Points are rounded up, and both values go in one message
        /// with points first. Both are then read back. A mismatch beyond VFMath.AlmostEqual throws,
        /// and the message names which value failed, or both.
        /// </summary>
        public void SetSampling(double noOfPoints, double sampleRate)
        {
            if (!Connected)
            {
                return;
            }
            noOfPoints = Math.Ceiling(noOfPoints);

            SendCommand(":ACQ:POIN " + noOfPoints.ToString(CultureInfo.InvariantCulture) + ";:ACQ:SRAT "+ sampleRate.ToString(CultureInfo.InvariantCulture));

            double setPoints = GetPoints();
            double setSampleRate = GetSampleRate();

            bool setPointsError = false;
            if (!VFMath.AlmostEqual(noOfPoints, setPoints))
            {
                setPointsError = true;
            }
            bool setSamplingRateError = false;
            if (!VFMath.AlmostEqual(sampleRate, setSampleRate))
            {
                setSamplingRateError = true;
            }

            if (setPointsError && setSamplingRateError)
            {
                throw new Exception($"Setting the memory depth and the sample rate on the scope did not work. Tried to set memory depth: {noOfPoints}; currently active: {setPoints}; tried to set sample rate: {sampleRate}; currently active: {setSampleRate}");
            }
            else if (setPointsError)
            {
                throw new Exception($"Setting the memory depth on the scope did not work. Tried to set: {noOfPoints}; currently active: {setPoints}");
            }
            else if (setSamplingRateError)
            {
                throw new Exception($"Setting the sample rate on the scope did not work. Tried to set: {sampleRate}; currently active: {setSampleRate}");
            }
        }
        /// <summary>
        /// Sends both auto commands even when not connected, unlike the other setters here.
        /// </summary>
        public void SetAutoSampling()
        {
            SendCommand("ACQ:POIN:AUTO ON");
            SendCommand("ACQ:SRAT:AUTO ON");
        }

        public double GetSampleRate()
        {
            return QueryDouble("Get Sample Rate", ":ACQ:SRAT?");
        }

        public double GetMaximumSampleRate()
        {
            double minSampleRate;
            double maxSampleRate;
            GetMinMaxSampleRate(out minSampleRate, out maxSampleRate);
            return maxSampleRate;
        }

        public double GetMinimumSampleRate()
        {
            double minSampleRate;
            double maxSampleRate;
            GetMinMaxSampleRate(out minSampleRate, out maxSampleRate);
            return minSampleRate;
        }

        private void GetMinMaxSampleRate(out double minValue, out double maxValue)
        {
            // Splits the "min:max" text at ':' after stripping newlines. Offline:
            // "1,<numeric>1.0E+01:8.00E+10" gives 10 and 8e10.
            string[] minMaxStrings = GetMinMaxString(":ACQ:SRAT:TESTLIMITS", "1,<numeric>1.0E+01:8.00E+10").Trim('\n').Split(':');
            string minMaxString1;
            string minMaxString2;
            if (Is90kScope)
            {
                minMaxString1 = minMaxStrings[0];
                minMaxString2 = minMaxStrings[1];
            }
            else // 80k need to be fixed. The response "+1.00E+10+1.00E+01" is missing "e" in between the numbers
            {
                minMaxString1 = Fix80kScientificFormatString(minMaxStrings[0]);
                minMaxString2 = Fix80kScientificFormatString(minMaxStrings[1]);
            }
            minValue = double.Parse(minMaxString1, CultureInfo.InvariantCulture);
            maxValue = double.Parse(minMaxString2, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Inserts "e" between a mantissa and a signed exponent that follows it directly, so
        /// "+1.00+10" becomes "+1.00e+10". Text that already contains E, such as "+1.00E+10", has
        /// no digit run followed by a sign, so it is returned unchanged.
        /// </summary>
        private static string Fix80kScientificFormatString(string str)
        {
            Match match = Regex.Match(str, @"([+-]?[0-9.]+)([+-][0-9.]+)");
            if (match.Success)
            {
                string number = match.Groups[1].Value;
                string exponent = match.Groups[2].Value;
                return number + "e" + exponent;
            }
            return str;
        }

        /// <summary>
        /// Offline the call is ignored. A count above 1 sets the count and switches averaging on in
        /// one message. A count of 1, 0 or less switches averaging off.
        /// </summary>
        public void SetAveraging(int averageCount)
        {
            if (!Connected)
            {
                return;
            }
            if (averageCount > 1)
            {
                SendCommand(":ACQuire:AVERage:COUNt " + averageCount + ";:ACQuire:AVERage ON");
            }
            else
            {
                SendCommand(":ACQuire:AVERage OFF");
            }
        }


        /// <summary>
        /// Returns 0 when not connected, without querying.
        /// </summary>
        public int GetPoints()
        {
            if (!Connected)
            {
                return 0;
            }

            return QueryInt("No of Sample Points", ":ACQ:POIN?");
        }

        public void SetPoints(int numberOfPoints)
        {
            if (!Connected)
            {
                return;
            }

            SendCommand(":ACQ:POIN " + numberOfPoints);
        }

        /// <summary>
        /// Returns true offline. Otherwise any ratio other than OFF counts as interpolation on.
        /// </summary>
        public bool GetInterpolate()
        {
            if (!Connected)
            {
                return true;
            }
            if (GetInterpolateEnum() == InterpolationRatiosE.OFF)
            {
                return false;
            }
            return true;
        }

        public InterpolationRatiosE GetInterpolateEnum()
        {
            return Interpolate.Get();
        }

        /// <summary>
        /// This bool overload checks the connection. The enum overload it calls does not.
        /// </summary>
        public void SetInterpolate(bool interpolate)
        {
            if (!Connected)
            {
                return;
            }

            if (interpolate)
                SetInterpolate(InterpolationRatiosE.ON);
            else
                SetInterpolate(InterpolationRatiosE.OFF);
        }

        /// <summary>
        /// Firmware below 3.10 accepts only ON and OFF. Any other ratio throws
        /// NotSupportedException before anything is sent.
        /// </summary>
        public void SetInterpolate(InterpolationRatiosE interpolationRatios)
        {
            System.Version version3p10 = new System.Version(3, 10);
            if (InstrumentRevisionObject < version3p10)
            {
                if (interpolationRatios != InterpolationRatiosE.ON && interpolationRatios != InterpolationRatiosE.OFF)
                {
                    throw new NotSupportedException($"Sinx/x interpolation ratio {interpolationRatios} is only supported starting with DSO FW reb {version3p10} but Version {InstrumentRevisionObject} is installed.");
                }
            }

            Interpolate.Set(interpolationRatios);
        }

        /// <summary>
        /// Each read builds a new parameter for ":ACQ:INT", with OFF as its default.
        /// </summary>
        private IInstrumentParameter<InterpolationRatiosE> Interpolate { get { return new ScpiParameter<InterpolationRatiosE>(this, ":ACQ:INT", InterpolationRatiosE.OFF); } }

        #endregion

        #region Display

        /// <summary>
        /// Substring tests on the options string read in Connect, so a code matches wherever it
        /// appears in that string.
        /// </summary>
        public bool IsInfiniisimOptionInstalled()
        {
            if (Options.Contains("DEA") || Options.Contains("DEB") || Options.Contains("D9010DMBA") || Options.Contains("D9020ASIA"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same substring matching on the options string as IsInfiniisimOptionInstalled.
        /// </summary>
        public bool IsEqualizationOptionInstalled()
        {
            if (Options.Contains("DEQ") || Options.Contains("D9020ASIA"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Display Measurement, Serdes, Rjdj and/or Pj graph.
        /// </summary>
        /// <param name="display">True to display the graphs.</param>
        public void DisplayInfiniisimGraphs(bool display)
        {
            // Only UXR models receive the command. Other models ignore the call.
            if (IsUxr)
            {
                SendCommand(":DISP:ISIM:DGR " + (display ? "1" : "0"));
            }
        }

        public bool GetColorGrade()
        {
            // Offline this reports color grade as on.
            if (!Connected)
            {
                return true;
            }

            return QueryBool("ColorGrade", ":DISP:CGRade?");
        }

        /// <summary>
        /// A given source is appended after a comma. For example, CHANnel1 gives ":DISP:CGRade 1
        /// ,CHANnel1", while None sends the bare command.
        /// </summary>
        public void SetColorGrade(bool colorGrade, ScopeSourceE channel = ScopeSourceE.None)
        {
            if (!Connected)
            {
                return;
            }

            string channelStr = "";
            if (channel != ScopeSourceE.None)
            {
                channelStr = " ," + channel.ToString();
            }

            if (colorGrade)
            {
                SendCommand(":DISP:CGRade 1" + channelStr);
            }
            else SendCommand(":DISP:CGRade 0" + channelStr);

            // Work around for bug in FW before 5.50
            if (InstrumentRevisionObject.Major >= 5 && Is90kScope)
            {
                // The main display is set to the opposite of color grade: off while color grade is
                // on, and on when it is off.
                if (colorGrade)
                {
                    SendCommand(":DISP:MAIN OFF");
                }
                else
                {
                    SendCommand(":DISP:MAIN ON");
                }
                // Errors from the graticule step are swallowed, so the color grade and main
                // display commands already sent stay in effect.
                try
                {
                    // 5147A ColorGrade. After restoring a config with color grade enabled and Main off 
                    // the DSO is not perfectly restored. Removinging one graticule from the display seems resetting something 
                    // so that the DSO get displayed properly.
                    // This workaround has no effect if the were already zero graticules before removing one
                    int numberOfGraticules = GetNumberOfGraticule() - 1;
                    // Example: 3 graticules become 2. With 1 graticule the result is 0 and nothing
                    // is sent.
                    if (numberOfGraticules > 0)
                    {
                        SetNumberOfGraticule(numberOfGraticules);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns true offline. Otherwise any reply containing "INF" counts as infinite
        /// persistence.
        /// </summary>
        public bool GetInfinitePersistence()
        {
            if (!Connected)
            {
                return true;
            }

            if (QueryString(":DISP:PERSistence?").Contains("INF"))
            {
                return true;
            }
            return false;
        }

        public void SetNumberOfGraticule(int numberOfGraticule)
        {
            if (!Connected)
            {
                return;
            }

            SendCommand(":DISPlay:GRATicule:NUMBer " + numberOfGraticule);
        }

        public int GetNumberOfGraticule()
        {
            // Returns 1 when not connected, which keeps the graticule step in SetColorGrade from
            // sending anything.
            if (!Connected)
            {
                return 1;
            }

            return QueryInt("Number of graticule", ":DISPlay:GRATicule:NUMBer?");
        }

        /// <summary>
        /// Offline the call is ignored. Turning infinite persistence off selects MINimum.
        /// </summary>
        public void SetInfinitePersistence(bool state)
        {
            if (!Connected)
            {
                return;
            }

            if (state)
            {
                SendCommand(":DISP:PERSistence INFinite");
            }
            else
            {
                SendCommand(":DISP:PERSistence MINimum");
            }
        }

        /// <summary>
        /// Enable ADC clipping warning on the instrument.
        /// If an ADC clipping is detected the acquire is aborted
        /// and an error is generated.
        /// </summary>
        /// <param name="enable">True to enable, False to disable</param>
        public void EnableAdcClipWarning(bool enable)
        {
            // Only firmware strictly above 10.0 gets the command. Version 10.0 and older send
            // nothing, while 10.20 sends the setting.
            System.Version mostRecentClipSupported = new System.Version(10, 0);
            if (InstrumentRevisionObject > mostRecentClipSupported)
            {
                EnableAdcClipWarningParameter.Set(enable);
            }
        }
        /// <summary>
        /// Each read builds a new parameter for ":DISP:CLIP", with false as its default.
        /// </summary>
        private IInstrumentParameter<bool> EnableAdcClipWarningParameter { get { return new ScpiParameter<bool>(this, ":DISP:CLIP", false); } }

        #endregion

        #region Run

        /// <summary>
        /// Sends ":STOP" only when connected. Offline the call is ignored.
        /// </summary>
        public void StopAcquiring()
        {
            if (!Connected)
            {
                return;
            }

            SendCommand(":STOP");
        }

        /// <summary>
        /// Sends ":RUN" like Run, but returns nothing and lets a send failure propagate.
        /// </summary>
        public void StartAcquiring()
        {
            if (!Connected)
            {
                return;
            }

            SendCommand(":RUN");
        }

        /// <summary>
        /// Invokes the Digitize action, which wraps ":DIG". Offline nothing is sent.
        /// </summary>
        public void AcquireOnce()
        {
            if (!Connected)
            {
                return;
            }

            Digitize();
        }

        /// <summary>
        /// Sends the same ":DIG" through SendCommandWithoutErrorQuery rather than through the
        /// Digitize action. Offline nothing is sent.
        /// </summary>
        public void AcquireOnceNoWait()
        {
            if (!Connected)
            {
                return;
            }

            SendCommandWithoutErrorQuery(":DIG");
        }

        #endregion

    }
}
