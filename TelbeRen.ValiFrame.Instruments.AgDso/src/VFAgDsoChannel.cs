using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments {
    /// <summary>
    /// Wraps one scope input channel or math function and drives it by text commands built on the
    /// ":CHANn" or ":FUNCn" prefix; instances come only from VFAgDso.
    /// </summary>
    public class VFAgDsoChannel : VFVisaInstrumentChannel, IVFAgDsoChannel, IVFInstrument, IVFScopeInputChannel, IInfSimEmbedding, IVFScopeFunction {
        private VFAgDso m_Parent;
        private string m_Chan;
        private ScopeSourceE m_Source;
        private int m_Index;

        /// <summary>
        /// True only for sources in the FUNC1 to FUNC16 block, which relies on those enum members
        /// being declared in one contiguous ascending run.
        /// </summary>
        private bool IsFunction => m_Source >= ScopeSourceE.FUNCtion1 && m_Source <= ScopeSourceE.FUNCtion16;


        // keep constructor internal, so that only VFAgDso can create instances
        internal VFAgDsoChannel(VFAgDso parent, ScopeSourceE source, int channel, bool isFunction = false) : base(parent, channel) {
            m_Parent = parent;
            if (isFunction) {
                // The prefix is fixed here once, and every command below is built on it, so a
                // function instance never sends ":CHAN" commands through m_Chan.
                m_Chan = ":FUNC" + Channel;
            } else {
                m_Chan = ":CHAN" + Channel;
            }
            m_Source = source;
            m_Index = channel;
        }


        /// <summary>
        /// On a differential channel the display offset is the adjustable one, otherwise the
        /// channel offset is, so callers need not know the mode.
        /// </summary>
        public void SetDisplayOffsetAutomatic(double offset) {
            if (GetDifferential())
                SetDisplayOffset(offset);
            else
                SetOffset(offset);
        }


        /// <summary>
        /// Reads whichever offset SetDisplayOffsetAutomatic would have written, so a value read
        /// back matches the mode it was set in.
        /// </summary>
        public double GetDisplayOffsetAutomatic() {
            if (GetDifferential())
                return GetDisplayOffset();
            else
                return GetOffset();
        }

        public double GetOffset() {
            return QueryDouble("Offset", m_Chan + ":OFFS?");
        }

        public void SetOffset(double offset) {
            // The number is formatted with the invariant culture, so 0.5 is always sent as "0.5"
            // and never with a decimal comma, which the instrument would read as two values.
            SendCommand(m_Chan + ":OFFS " + offset.ToString(CultureInfo.InvariantCulture));
        }

        public double GetSkew() {
            return QueryDouble("Skew", m_Chan + ":PROB:SKEW?");
        }

        public void SetSkew(double skew) {
            SendCommand(m_Chan + ":PROB:SKEW " + skew.ToString(CultureInfo.InvariantCulture));
        }


        public double GetRange() {
            return QueryDouble("Range", m_Chan + ":RANG?");
        }

        public void SetRange(double range) {
            SendCommand(m_Chan + ":RANG " + range.ToString(CultureInfo.InvariantCulture));
        }



        public double GetScale() {
            return QueryDouble("Scale", m_Chan + ":SCAL?");
        }

        public void SetScale(double scale) {
            // A math function takes a full-scale range instead, so the per-division scale is
            // multiplied by eight divisions, for example 0.1 V per division sends a range of 0.8
            // V.
            if (m_Chan.StartsWith(":FUNC"))  // for math functions, seting the scale does not work
                SendCommand(m_Chan + ":RANG " + (scale * 8).ToString(CultureInfo.InvariantCulture));
            else
                SendCommand(m_Chan + ":SCAL " + scale.ToString(CultureInfo.InvariantCulture));
        }

        public bool GetDisplay() {
            return QueryBool("Display", m_Chan + ":DISP?");
        }

        public void SetDisplay(bool display) {
            if (display)
                SendCommand(m_Chan + ":DISP 1");
            else
                SendCommand(m_Chan + ":DISP 0");
        }

        public double GetDisplayOffset() {
            return QueryDouble("Display Offset", m_Chan + ":DISP:OFFS?");
        }

        public void SetDisplayOffset(double offset) {
            SendCommand(m_Chan + ":DISP:OFFS " + offset.ToString(CultureInfo.InvariantCulture));
        }

        public double GetDisplayRange() {
            return QueryDouble("Display Range", m_Chan + ":DISP:RANG?");
        }

        /// <summary>
        /// Mirrors SetDisplayRangeAutomatic, with the display range in differential mode and the
        /// channel range otherwise.
        /// </summary>
        public double GetDisplayRangeAutomatic() {
            if (GetDifferential())
                return GetDisplayRange();
            else
                return GetRange();
        }

        public void SetDisplayRange(double range) {
            SendCommand(m_Chan + ":DISP:RANG " + range.ToString(CultureInfo.InvariantCulture));
        }

        public void SetDisplayRangeAutomatic(double range) {
            if (GetDifferential())
                SetDisplayRange(range);
            else
                SetRange(range);
        }

        public double GetDisplayScale() {
            return QueryDouble("Display Scale", m_Chan + ":DISP:SCAL?");
        }

        public void SetDisplayScale(double scale) {
            SendCommand(m_Chan + ":DISP:SCAL " + scale.ToString(CultureInfo.InvariantCulture));
        }

        /// <param name="differential" > Set the differential channel ON or OFF.</param>
        /// <remarks>
        /// <para>Cells 56 and 59 of the 90000 X-Series oscilloscopes allow you to enable or disable a differential channel. 
        /// When a differential channel is enabled, that channel and its complement channel are subtracted to create a new
        /// differential channel signal.When a differential channel is disabled, the new differential signal is no longer 
        /// generated for display.Sending this command to the oscilloscope has an equivalent function to pressing Channel > 
        /// Differential Channel on the front panel of the instrument.</para>
        /// 
        /// <para>Example: 
        /// if differential is set to 1, the 90000 X-Series oscilloscope will generate the signal(+1 - (-1)), which is 
        /// doubled voltage of the original differential signal.Otherwise, cells are invisible on the front panel of the
        /// oscilloscope.</para>
        /// </remarks>
        public void SetDifferential(bool differential) {
            // Only 90000-series scopes are treated as having differential channels by
            // GetDifferential, but this setter sends the command to any model.
            if (differential)
                SendCommand(m_Chan + ":DIFF ON");
            else
                SendCommand(m_Chan + ":DIFF OFF");
        }

        public bool GetDifferential() {
            // Other series and math functions report false without a query, so the Automatic
            // methods there always fall back to the plain offset and range.
            if (!m_Parent.Is90kScope)
                return false;
            if (IsFunction)
                return false;
            // This is a round trip to the instrument, and every Automatic getter or setter makes
            // it once before its own command.
            return QueryBool("Differential Channel", m_Chan + ":DIFF?");
        }

        /// <param name="auto" > Set the display autoscale subsystem, ON or OFF.</param>
        /// <remarks>
        /// <para>Cells 56 and 59 of the 90000 X-Series oscilloscopes allow you to enable or disable the display autoscale 
        /// subsystem. When the display autoscale subsystem is enabled,any new values for display offset(:DISPlay:OFFSet)
        /// and range(:DISPlay:RANGe)are ignored.On X-Series oscilloscopes,the autoscale subsystem automatically adjusts the 
        /// display scaling to provide the best split of measuring resolution to offset capability.The side effect to employing 
        /// the autoscale subsystem is that valid display scale values outside a particular range will be rejected.</para>
        /// 
        /// <para>Example: 
        /// if the display autoscale subsystem is set to 1 (ON), and the display range is set to be a maximum the 
        /// oscilloscope can handle, then the minimum display scale when viewing a channel is displayable, instead of nothing 
        /// below that minimum display scale.Calling :DIGitize will employ the display autoscale algorithm.Cells are invisible 
        /// on the front panel of the oscilloscope.</para>
        /// </remarks>
        public void SetDisplayAuto(bool auto) {
            // While auto is on, the scope ignores new values for the display offset and display
            // range, so turn it off before setting them.
            if (auto)
                SendCommand(m_Chan + ":DISP:AUTO ON");
            else
                SendCommand(m_Chan + ":DISP:AUTO OFF");
        }

        public bool GetDisplayAuto() {
            return QueryBool("Display Auto", m_Chan + ":DISP:AUTO?");
        }

        #region IVFScopeInputChannel Methods

        public ScopeSourceE Source => m_Source;
        public int Index => m_Index;

        public bool CheckReadyState() {
            // Always true: the channel has no readiness check of its own.
            return true;
        }

        public void DisableExternalScaling() {
            SendCommand(m_Chan + ":PROB:EXT OFF");
        }

        /// <param name="offset" > -1000 to +1000,0 is default</param>
        /// <param name="gain" > -500 to +500,1 is default</param>
        /// <param name="unit" > V=volt\nA=amp\nW=watt\n</param>
        /// <param name="gainRatio" > ratio=10 times decimal=20 times</param>
        /// <remarks>
        /// It works for 6000 and 9000,but not for 8000,90000
        /// </remarks>
        public void SetExternalScaling(double gain, bool gainRatio, double offset, string unit) {
            // The gain is sent in one of two forms, a plain ratio or a decibel value, as chosen by
            // gainRatio.
            if (gainRatio)
                SendCommand(m_Chan + ":PROB:EXT:GAIN " + gain.ToString(CultureInfo.InvariantCulture) + ", RATIO");
            else
                SendCommand(m_Chan + ":PROB:EXT:GAIN " + gain.ToString(CultureInfo.InvariantCulture) + ", DEC");
            // Gain, offset and unit are all sent before external scaling is switched on, so the
            // scaling takes effect with its final values together.
            SendCommand(m_Chan + ":PROB:EXT:OFFS " + offset.ToString(CultureInfo.InvariantCulture));
            SendCommand(m_Chan + ":PROB:EXT:UNIT " + unit);
            SendCommand(m_Chan + ":PROB:EXT ON");
        }
        #endregion






        #region Probe Settings

        public void SetSignalTypeDifferential(bool differential) {
            if (differential)
                SendCommand(m_Chan + ":PROBe:STYPe DIFF");
            else
                SendCommand(m_Chan + ":PROBe:STYPe SING");
        }

        public void SetProbeSignalType(ProbeTypeE type) {
            SendCommand(m_Chan + ":PROBe:STYPe " + type);
        }

        public ProbeTypeE GetProbeSignalType() {
            // When not connected, Unknown is returned and no query is sent.
            if (!Connected)
                return ProbeTypeE.Unknown;

            return QueryString(m_Chan + ":PROBe:STYPe?").ParseScpiStringToEnum<ProbeTypeE>();
        }



        public VFDsoProbeAmplifierE GetProbeAmplifierType() {
            // When not connected, Unknown is returned and no query is sent.
            if (!Connected)
                return VFDsoProbeAmplifierE.Unknown;

            // Built from ":CHAN" and not m_Chan, so on a function instance this asks about the
            // input channel with the same number.
            string channelProbeIdQueryString = ":CHAN" + base.Channel + ":PROBE:ID?";
            return QueryString(channelProbeIdQueryString).ParseScpiStringToEnum<VFDsoProbeAmplifierE>();
        }

        public string GetProbeHeadType() {
            // Like the probe ID query, this always addresses ":CHAN" whatever the instance type.
            return this.QueryString(":CHAN" + this.Channel + ":PROB:HEAD:SEL? MOD");
        }

        /// <summary>
        /// Defines the voltage termination setting on the probe head - if intergrated in the probe
        /// </summary>
        /// <param name="terminationType">Termination mode that shall be used</param>
        /// <param name="voltageForInternalTermination">Only relevant for Internal - voltage at which to terminate</param>
        public void SetProbeHeadTermination(VFDsoProbeHeadTerminationE terminationType, double voltageForInternalTermination) {
            // Only Internal termination takes a voltage argument, so the other modes send the type
            // alone.
            if (terminationType != VFDsoProbeHeadTerminationE.INT)
                SendCommand(m_Chan + ":PROBe:HEAD:VTERm " + terminationType);
            else
                SendCommand(m_Chan + ":PROBe:HEAD:VTERm " + terminationType + "," + voltageForInternalTermination.ToString(CultureInfo.InvariantCulture));
        }

        public void SetProbeMode(ProbeModeE mode) {
            SendCommand(m_Chan + ":PROBe:MODE " + mode);
        }

        public ProbeModeE GetProbeMode() {
            return QueryString(m_Chan + ":PROBE:MODE?").ParseScpiStringToEnum<ProbeModeE>();
        }

        #endregion
        #region Measurements

        /// <summary>
        /// The measurement is added and then the method waits for the integration time so that the
        /// scope can build statistics before the result is read.
        /// </summary>
        public double MeasureVBase(VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds) {
            // setup
            m_Parent.SetMeasurementParameter(measurementSetup);
            // get measurement
            SendCommand(":MEAS:VBAS " + m_Source);
            // This blocks the calling thread for the whole integration time, which is given in
            // seconds and may be fractional.
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(integrationTimeInSeconds));
            return QueryDouble("Voltage Base", ":MEAS:VBAS? " + m_Source);
        }
        /// <summary>
        /// This reuses the measurement that is already set up: clearing the display starts a fresh
        /// accumulation, and the result is read after the wait.
        /// </summary>
        public double MeasureVBaseRepeated(double integrationTimeInSeconds) {
            // clear display of oscilloscope
            m_Parent.ClearDisplay();
            // get measurement
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(integrationTimeInSeconds));
            return QueryDouble("Voltage Base", ":MEAS:VBAS? " + m_Source);
        }

        public double MeasureVLower(VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds) {
            // setup
            m_Parent.SetMeasurementParameter(measurementSetup);
            // get measurement
            SendCommand(":MEAS:VLOW " + m_Source);
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(integrationTimeInSeconds));
            return QueryDouble("Voltage Lower", ":MEAS:VLOW? " + m_Source);
        }
        public double MeasureVLowerRepeated(double integrationTimeInSeconds) {
            // clear display of oscilloscope
            m_Parent.ClearDisplay();
            // get measurement
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(integrationTimeInSeconds));
            return QueryDouble("Voltage Lower", ":MEAS:VLOW? " + m_Source);
        }

        #endregion


        #region Infinisim

        /// <summary>
        /// This command loads a native-format s - parameter file or a simulation from a native - format transfer function.
        /// </summary>
        /// <param name="transferFunction" > This is the name of the simulation file or filter on the oscilloscope to apply.Filter files on
        /// an oscilloscope saved in the native format will have a file extension of * .txt and must be located in the default location
        /// <oscilloscope_storage>\<filename>.</param>
        [InstrumentOption("N5465A InfiniiSim")]
        public void InfSimApplyTransferFunction(string transferFunction) {
            // The file name is sent in quotes, so a name that contains a double quote would break
            // the command.
            SendCommand(":CHAN" + Channel + ":ISIM:APPLy \"" + transferFunction + "\"");
        }



        /// <returns> The name of the filter in the :CHANnel<N>:ISIM:APPLy command, or"", if no filter is loaded</returns>
        [InstrumentOption("N5465A InfiniiSim")]
        public string InfSimGetTransferFunction() {
            return QueryString(":CHAN" + Channel + ":ISIM:APPLy?");
        }

        /// <summary>
        /// This command sets the InfiniiSim embedded bandwidth limit to the desired value.
        /// </summary>
        /// <param name="bandwidth" > This is the InfiniiSim embedded bandwidth limit in Hz.</param>
        [InstrumentOption("N5465A InfiniiSim")]
        public void InfSimSetBandwidthLimit(double bandwidth) {

            SendCommand(":CHAN" + Channel + ":ISIM:BANDwidth " + bandwidth.ToString(CultureInfo.InvariantCulture));
        }



        /// <summary>
        /// This command enables or disables the InfiniiSim embedded bandwidth limit.
        /// </summary>
        /// <param name="state" > true ON the InfiniiSim embedded bandwidth limit, false OFF the InfiniiSim embedded bandwidth limit.
        /// Shuts OFF the bandwidth limit if true.</param>
        [InstrumentOption("N5465A InfiniiSim")]
        public void InfSimSetBandwithLimitState(bool state) {

            // True sends ON and false sends OFF; the trailing empty string adds nothing to the
            // command.
            SendCommand(":CHAN" + Channel + ":ISIM:BWLimit " + ((state) ? "ON" : "OFF") + "");
        }

        /// <summary>
        /// This command causes the InfiniiSim engine to perform convolution using the specified s - parameter file.
        /// </summary>
        /// <param name="sParameterFile" > This parameter must be a string in quotation marks that contains the file path.
        ///.S32P.</param>
        [InstrumentOption("N5465A InfiniiSim")]
        public void InfSimConvolve(string sParameterFile) {

            // The double space before the quoted path is part of the sent command text.
            SendCommand(":CHAN" + Channel + ":ISIM:CONVolve  \"" + sParameterFile + "\"");
        }


        /// <summary>
        /// This command causes the InfiniiSim engine to perform deconvolution using the specified s - parameter file.
        /// </summary>
        /// <param name="sParameterFile" > This parameter must be a string in quotation marks that contains the file path.
        ///.S32P.</param>
        [InstrumentOption("N5465A InfiniiSim")]
        public void InfSimDeConvolve(string sParameterFile) {

            SendCommand(":CHAN" + Channel + ":ISIM:DEConvolve  \"" + sParameterFile + "\"");
        }

        /// <summary>
        /// This command selects the behavior of the InfiniiSim embedding filter regarding the filter delay(i.e.how the filter
        /// handles the CAUSAL property of the impulse response).
        /// </summary>
        /// <param name="state" > The filter will be Minimum Phase CAUSAL(no delay due to filter), Non Minimum Phase CAUSAL, or NON
        /// CAUSAL(not the same as Non - Minimum Phase CAUSAL).InfiniiSim will adjust the available maximum and minimum time
        /// spans(range of the scope) depending on the filter delay.See InfiniiSim help for more information.</param>
        [InstrumentOption("N5465A InfiniiSim")]
        public void InfSimSetDelayState(InfSimFilterDelayE state) {

            SendCommand(":CHAN" + Channel + ":ISIM:DELay " + state);
        }




        /// <summary>
        /// This command sets the maximum time span of the recorded channel waveform and V2 filter data
        /// before it's embedded.
        /// </summary>
        /// <param name="maxtime" >  This is the max time span of the V2 features in seconds (min/max are 20 divisions)</param>
        [InstrumentOption("N5465A InfiniiSim")]
        public void InfSimSetMaxTimeSpan(double maxtime) {

            SendCommand(":CHAN" + Channel + ":ISIM:SPAN " + maxtime.ToString(CultureInfo.InvariantCulture));
        }



        /// <summary>
        /// Set InfiniiSim to be Off or Embed
        /// </summary>
        /// <param name="state" >  OFF: InfiniiSim is off; PORT2, PORT4, or PORT41: embedding is on, applying the selected
        /// single - ended or differential embedding filter or s - parameter correction, with the specified extraction port
        /// </param>
        [InstrumentOption("N5465A InfiniiSim")]
        public void InfSimSetState(InfSimEmbeddingStateE state) {
            // Left empty for a state this switch does not list, in which case the command is sent
            // with no argument.
            string set = "";
            switch (state) {
                case InfSimEmbeddingStateE.Off: set = "OFF"; break;
                case InfSimEmbeddingStateE.Port2: set = "PORT2"; break;
                case InfSimEmbeddingStateE.Port4: set = "PORT4"; break;
                case InfSimEmbeddingStateE.Port41: set = "PORT41"; break;
            }

            SendCommand(":CHAN" + Channel + ":ISIM:STATe " + set);
        }




        /// <summary>
        /// This command sets the extraction port for InfiniiSim embedding
        /// </summary>
        /// <param name="extractionPort" >  PORT1, PORT2, PORT3, or PORT4: When selected, the embedding extraction
        /// port applies the channel / port assignments from the current s - parameter file to the normal port extraction filters.</param>
        [InstrumentOption("N5465A InfiniiSim")]
        public void InfSimSetPortExtraction(InfSimPortExtractionE extractionPort) {

            // The port goes through ToScpiString instead of the enum name, so the sent text can
            // differ from the member name.
            SendCommand(":CHAN" + Channel + ":ISIM:PEXTraction " + extractionPort.ToScpiString());
        }



        /// <summary>
        /// This command enables or disables gain normalization of embedded results.
        /// </summary>
        /// <param name="normalizeGain" >  OFF or ON, 0, or 1: This indicates whether or not gain normalization is used.When gain
        /// normalization is used, flat gain responses are not preserved when applying embedding.</param>
        [InstrumentOption("N5465A InfiniiSim")]
        public void InfSimSetGainNormalization(bool normalizeGain) {

            SendCommand(":CHAN" + Channel + ":ISIM:NORMalize " + normalizeGain.ToScpiString());
        }



        #endregion

        #region fft

        /// <summary>
        /// FFT Resolution = Hz per point = Span / (number of FFT points – 1)
        /// </summary>
        /// <param name="resolution" >  resolution to set</param>
        public void SetFftResolution(double resolution) {
            // Span divided by (points minus one), so for example a 1 GHz span over 1001 points
            // gives a resolution of 1 MHz.
            string command = m_Chan + ":FFT:RES " + resolution.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        /// <summary>
        /// FFT Vertical Units
        /// </summary>
        /// <param name="unit" >  FftUnitTypeE enum</param>
        public void SetFftUnit(FftUnitTypeE unit) {
            // Sent as the enum member name, so the member names must match the unit words the
            // instrument accepts.
            string command = m_Chan + ":FFT:VUN " + unit;
            SendCommand(command);
        }

        /// <summary>
        /// FFT Center Frequency for zoomed display. Sets FFT center frequency in Hz.
        /// </summary>
        /// <param name="frequency" >  frequency to set</param>
        public void SetFftCenterFrequency(double frequency) {
            string command = m_Chan + ":FFT:FREQ " + frequency.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        /// <summary>
        /// FFT Horizontal span for zoomed display. Sets FFT span in Hz.
        /// </summary>
        /// <param name="span" >  span to set</param>
        public void SetFftSpan(double span) {
            string command = m_Chan + ":FFT:SPAN " + span.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        #endregion
    }
}
