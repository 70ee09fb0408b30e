using TelbeRen.ValiFrame.Base;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Class that implements an Agilent DSO instrument
    /// </summary>
    public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope
    {
        private static readonly double m_InvalidValue = 9.99999e+37;

        public static readonly object m_ConnectLocker = new object();

        private static readonly char[] m_Digits = "0123456789".ToCharArray();

        /// <summary>
        /// The number at the end of a reply such as "CHAN3" or "FUNC12".
        /// </summary>
        private static int TrailingNumber(string reply)
        {
            return int.Parse(reply.Substring(reply.TrimEnd(m_Digits).Length));
        }

        #region equalizer
        /// <summary>
        ///     Sets the CTLE state, as well as the tap calc state to ON (if operating on E-series)
        /// </summary>
        /// <param name="ctleState"> bool true/false </param>
        /// <param name="equalizationTapState"> bool true/false </param>
        /// <param name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </param>
        public void SetCtleState(bool ctleState, bool equalizationTapState, EqualizerSourceE eqSource = EqualizerSourceE.Undefined)
        {
            // Firmware older than MiniumVersionForMultiLaneEqualization has one global equalizer,
            // so this path ignores eqSource and equalizationTapState and only switches the CTLE
            // display.
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPR:CTL:DISP " + ctleState.ToScpiString());
                return;
            }

            var lane = GetLaneIdentifier(eqSource);

            var value = ctleState.ToScpiString();
            var command = $"{lane}:EQUalizer:CTLE:STAT {value}";
            SendCommand(command);

            // The tap state is sent after the CTLE state on the same lane, so both apply to the
            // lane that GetLaneIdentifier resolved.
            SetEqualizationTapState(equalizationTapState, eqSource);

        }

        /// <summary>
        /// Gets the channel equalization CTLE display state
        /// </summary>
        /// <param name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </param>
        /// <returns> Display state, true = on, false = off</returns>
        public bool GetEqualCtleDisplay(EqualizerSourceE eqSource = EqualizerSourceE.Undefined)
        {
            // Older firmware has only the global CTLE display setting, so eqSource is ignored
            // there.
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                return QueryBool("Get CTLE Display", ":SPR:CTL:DISP?");
            }

            var command = GetLaneIdentifier(eqSource) + ":EQUalizer:CTLE:STATe? ";
            return QueryBool("Get CTLE Display", command);
        }

        /// <summary>
        /// Reads the DFE on/off state. eqSource only selects a lane on firmware with multi-lane
        /// equalization.
        /// </summary>
        public bool GetDfeState(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                return QueryBool("DFE State", ":SPRocessing:DFEQualizer:STATe?");
            }

            var lane = GetLaneIdentifier(eqSource);
            var command = $"{lane}:EQUalizer:DFE:STATe?";
            return QueryBool($"DFE State {lane}", command);
        }

        /// <summary>
        ///     Set the DFE state, as well as the tap calc state for the sequence
        /// </summary>
        /// <param name="dfeState"> The DFE state (on/off) </param>
        public void SetDfeState(bool dfeState)
        {
            // The single flag drives both the DFE state and the tap calculation state, with the
            // default location and lane.
            SetDfeState(dfeState, dfeState);
        }

        /// <summary>
        ///     Set the DFE state, as well as the tap calc state for the sequence
        /// </summary>
        /// <param name="dfeState"> The DFE state (on/off) </param>
        /// <param name="equalizationTapState"> bool true/false </param>
        /// <param name="equalizerLocation"></param>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public void SetDfeState(bool dfeState, bool equalizationTapState, EqualizerLocationE equalizerLocation = EqualizerLocationE.INPLace, 
            EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            // On older firmware only the DFE state is sent. equalizationTapState,
            // equalizerLocation and eqSource have no effect.
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:STATe " + dfeState.ToScpiString());
                return;
            }

            var lane = GetLaneIdentifier(eqSource);
            var value = dfeState.ToScpiString();
            var command = $"{lane}:EQUalizer:DFE:STATe {value}";
            SendCommand(command);

            // Tap state and location are sent only after the DFE is enabled or disabled on this
            // lane.
            SetEqualizationTapState(equalizationTapState, eqSource);
            SetEqualizerLocation(equalizerLocation, eqSource);
        }

        /// <summary>
        /// Sets which signal feeds the DFE. channel is appended to the source keyword, so Channel
        /// with channel 2 gives "CHANnel2".
        /// </summary>
        public void SetDfeSource(DFEQualizerSourceE mode, int channel = 0, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            string definition;
            switch (mode)
            {
                case DFEQualizerSourceE.Channel:
                    definition = $"CHANnel{channel}"; break;
                case DFEQualizerSourceE.Diff:
                    definition = $"DIFF{channel}"; break;
                case DFEQualizerSourceE.CommonMode:
                    definition = $"COMMonmode{channel}"; break;
                case DFEQualizerSourceE.Function:
                    definition = $"FUNCtion{channel}"; break;
                case DFEQualizerSourceE.WMemory:
                    definition = $"WMEMory{channel}"; break;
                // Any other mode selects the equalized signal, and channel is not used.
                default:
                    definition = "EQUalized"; break;
            }

            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:SOURce " + definition);
                return;
            }

            // Unlike the other lane commands, this one has no ":EQUalizer" part after the lane
            // identifier.
            var command = $"{GetLaneIdentifier(eqSource)}:SOURce {definition}";
            SendCommand(command);
        }

        /// <summary>
        /// Get the DFE equalization source
        /// <para name="eqSource"></para>
        /// </summary>
        /// <returns>Description of DFE source</returns>
        public string GetDfeSource(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            // Returns the instrument's reply text as it is, with no parsing into
            // DFEQualizerSourceE.
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                return QueryString(":SPRocessing:DFEQualizer:SOURce?");
            }

            var command = GetLaneIdentifier(eqSource) + ":SOURce?";
            return QueryString(command);
        }

        /// <summary>
        /// Retrieves number of DFE taps
        /// </summary>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        /// <returns>Number of DFE taps</returns>        
        public int GetDfeNTaps(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                return QueryInt("Number of TAPs", ":SPRocessing:DFEQualizer:NTAPs?");
            }

            var command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:NTAPs?";
            return QueryInt("Number of TAPs", command);
        }

        /// <summary>
        /// Set the number of taps in DFE
        /// </summary>
        /// <param name="nTaps"></param>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public void SetDfeNTaps(int nTaps, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:NTAPs " + nTaps);
                return;
            }

            var lane = GetLaneIdentifier(eqSource);
            var command = $"{lane}:EQUalizer:DFE:NTAPs {nTaps.ToScpiString()}";
            SendCommand(command);
        }

        /// <summary>
        /// Sets the value of the specific tap
        /// </summary>
        /// <param name="tap"></param>
        /// <param name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.ma_pEqParamHandles[xx] in the VAPIs code.
        /// </param>
        public void SetDfeTapValue(int tap, double value, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Tap index and value are sent as "tap,value", with the value in the invariant
                // culture's number format.
                SendCommand(":SPRocessing:DFEQualizer:TAP " + tap + "," + value.ToString(CultureInfo.InvariantCulture));
                return;
            }

            var lane = GetLaneIdentifier(eqSource);

            // target tap value
            string command = lane + ":EQUalizer:DFE:TAP " + tap + "," + value.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        /// <summary>
        /// Gets the value of the requested tap
        /// </summary>
        /// <param name="tap"></param>
        /// <param name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.ma_pEqParamHandles[xx] in the VAPIs code.
        /// </param>
        /// <returns>The value of the requested tap</returns>
        public double GetDfeTapValue(int tap, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                return QueryDouble("DFE taps", ":SPRocessing:DFEQualizer:TAP? " + tap);
            }

            var lane = GetLaneIdentifier(eqSource);
            string command = lane + ":EQUalizer:DFE:TAP? " + tap;
            return QueryDouble("DFE taps", command);
        }

        /// <summary>
        /// Sets the DFE "eye width"
        /// </summary>
        /// <param name="eyeWidth"></param>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public void SetDfeEyeWidth(double eyeWidth, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:TAP:WIDTh " + eyeWidth.ToString(CultureInfo.InvariantCulture));
                return;
            }

            var lane = GetLaneIdentifier(eqSource);
            string command = lane + ":EQUalizer:DFE:TAP:WIDTh " + eyeWidth.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        /// <summary>
        /// Sets the maximum tap value allowed for voltage equalization (DFE taps onlyptate in the range from -maximum to +maximum).
        /// </summary>
        /// <param name="maxTapValue"></param>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public void SetDfeMaxTapValue(double maxTapValue, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:TAP:MAX " + maxTapValue.ToString(CultureInfo.InvariantCulture));
                return;
            }

            string command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:MAXV " + maxTapValue.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        /// <summary>
        /// Sets the miniumum tap value allowed for voltage equalization (DFE taps only operate in the range from -maximum to +maximum).
        /// </summary>
        /// <param name="minTapValue"></param>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public void SetDfeMinTapValue(double minTapValue, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:TAP:MIN " + minTapValue.ToString(CultureInfo.InvariantCulture));
                return;
            }

            string command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:MINV " + minTapValue.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        /// <summary>
        /// Sets the the Normalize feature, which is used to determine where in the BER scale to show results (for example, 1.0e-20 means show from 19 decades below the middle of the UI to 1 decade above)
        /// </summary>
        /// <param name="setting"></param>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public void SetDfeNormalizeGain(double setting, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:TAP:NORMalize " + setting.ToString(CultureInfo.InvariantCulture));
                return;
            }

            var command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:NORMalize " + setting.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        /// <summary>
        /// Set delay of the DFE relutive to the waveform
        /// </summary>
        /// <param name="delay">Delay in seconds</param>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public void SetDfeDelay(double delay, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:TAP:DELay " + delay.ToString(CultureInfo.InvariantCulture));
                return;
            }

            string command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:DELay " + delay.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        public double GetDfeDelay(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                return QueryDouble("DFE Delay", ":SPRocessing:DFEQualizer:TAP:DELay?");
            }

            var command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:DELay?";
            return QueryDouble("DFE Delay", command);
        }

        /// <summary>
        /// Gets the DFE gain
        /// </summary>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public double GetDfeGain(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                return QueryDouble("DFE gain", ":SPRocessing:DFEQualizer:TAP:GAIN?");
            }

            var command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:GAIN?";
            return QueryDouble("DFE gain", command);
        }

        public void SetDfeGain(double gain, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:TAP:GAIN " + gain.ToString(CultureInfo.InvariantCulture));
                return;
            }

            var command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:GAIN " + gain.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        /// <summary>
        /// Set upper target BER for optimalization of DFE taps
        /// </summary>
        /// <param name="uTarget">Upper target BER for optimalization of DFE taps</param>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.ma_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public void SetDfeUpperTarget(double uTarget, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:TAP:UTARget " + uTarget.ToString(CultureInfo.InvariantCulture));
                return;
            }

            var command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:UTARget " + uTarget.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        /// <summary>
        /// Get upper target BER for optimalization of DFE taps
        /// </summary>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.ma_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public double GetDfeUpperTarget(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                return QueryDouble("DFE Upper Target", ":SPRocessing:DFEQualizer:TAP:UTARget?");
            }

            var command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:UTARget? ";
            return QueryDouble("DFE Upper Target", command);
        }

        /// <summary>
        /// Upper set lower target BER for optimalization of DFE taps
        /// </summary>
        /// <param name="lTarget">Lower target BER for optimalization of DFE taps</param>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public void SetDfeLowerTarget(double lTarget, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:TAP:LTARget " + lTarget.ToString(CultureInfo.InvariantCulture));
                return;
            }

            var command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:LTARget " + lTarget.ToString(CultureInfo.InvariantCulture);
            SendCommand(command);
        }

        /// <summary>
        /// Get lower target BER for optimalization of DFE taps
        /// </summary>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public double GetDfeLowerTarget(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                return QueryDouble("DFE Lower Target", ":SPRocessing:DFEQualizer:TAP:LTARget?");
            }

            var command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:LTARget? ";
            return QueryDouble("DFE Lower Target", command);
        }

        /// <summary>
        /// Invokes automatic tap optimization for the dynamic equalizer
        /// </summary>
        /// <para name="eqSource">
        ///     Lane number, 1-4, to identify the handle for the filter(s) to operate on. Refer to 
        ///     filtersLaneMgr.m_pEqParamHandles[xx] in the VAPIs code.
        /// </para>
        public void SetDfeAutomatic(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPRocessing:DFEQualizer:TAP:AUTomatic");
                return;
            }

            var command = GetLaneIdentifier(eqSource) + ":EQUalizer:DFE:TAP:AUTomatic";
            SendCommand(command);
        }

        #endregion equalizer

        /// <summary>
        /// Loads waveform from file to one of the WMemory
        /// </summary>
        /// <param name="path">Path to file on filesystem of equipment</param>
        /// <param name="waveformMemory">Defines (channel) number of WMemory that will be used to load the waveform, where 1 = "WMEMory1"</param>
        public void LoadWaveFormFile(string path, int waveformMemory)
        {
            // All file, display and auto-scale calls below return silently when not connected.
            // Nothing is sent and no error is raised.
            if (!Connected) return;
            // The path is quoted for the instrument, so it names a file on the scope, not on this
            // computer.
            SendCommand(":WMEMory" + waveformMemory + ":LOAD \"" + path + "\"");
        }

        /// <summary>
        /// Set display of loaded waveform
        /// </summary>
        /// <param name="state">State of waveform display (on/off)</param>
        /// <param name="waveformMemory">Defines (channel) number of WMemory that will be used to load the waveform, where 1 = "WMEMory1"</param>
        public void SetWaveFormDisplayState(bool state, int waveformMemory)
        {
            if (!Connected) return;
            SendCommand(":WMEMory" + waveformMemory + ":DISPlay " + (state ? "1" : "0"));
        }

        /// <summary>
        /// Autoscale the DSO to get to a good vertical scaling and offset
        /// This method will enforce and re-acquire, so it can be used to ensure a good expected eye EBHT in the first place
        /// </summary>
        /// <param name="source">The input channel to auto-scale to, also known as probe</param>
        /// <param name="expectedSwing">The known swing on the signal</param>
        /// <param name="expectedOffset">The known voltage offset at observed node</param>
        /// <param name="desiredHeight">The fraction of the scope graticule that the amplitude will be set to half of - should be between 0.5 and 1</param>
        /// <param name="completeHwDiffChannel">True if hardware differential channels(1/2 & 3/4) are both connected to differential signal</param>
        public void AutoScale(ScopeSourceE source, double expectedSwing, double expectedOffset = 0, double desiredHeight = 0.9, bool completeHwDiffChannel = false)
        {
            if (!Connected) return;
            // Checked once so the CTLE display can be saved and restored around the auto-scale.
            var CtleInstalled = IsEqualizationOptionInstalled();

            var numChannels = m_NumberOfChannels;
            // In complete differential mode each hardware channel of the pair is first scaled
            // single-ended. Then differential is turned back on and the swing doubled, because a
            // differential signal swings twice as far as each leg.
            if (completeHwDiffChannel)
            {
                GetChannel(source).SetDifferential(false);

                // On a two-channel scope channels 1 and 2 make up the pair. On larger scopes
                // channels 1/3 and 2/4 are paired.
                if (m_NumberOfChannels == 2 && (source == ScopeSourceE.CHANnel1 || source == ScopeSourceE.CHANnel2))
                {
                    AutoScale(ScopeSourceE.CHANnel1, expectedSwing, expectedOffset, desiredHeight, false);
                    AutoScale(ScopeSourceE.CHANnel2, expectedSwing, expectedOffset, desiredHeight, false);
                }
                else if (source == ScopeSourceE.CHANnel1 || source == ScopeSourceE.CHANnel3)
                {
                    AutoScale(ScopeSourceE.CHANnel1, expectedSwing, expectedOffset, desiredHeight, false);
                    AutoScale(ScopeSourceE.CHANnel3, expectedSwing, expectedOffset, desiredHeight, false);
                }
                else
                {
                    AutoScale(ScopeSourceE.CHANnel2, expectedSwing, expectedOffset, desiredHeight, false);
                    AutoScale(ScopeSourceE.CHANnel4, expectedSwing, expectedOffset, desiredHeight, false);
                }
                GetChannel(source).SetDifferential(true);
                // Example: legs of 0.4 V each give an expected differential swing of 0.8 V for the
                // scaling below.
                expectedSwing = expectedSwing * 2;
            }
            // Layout: indices 0..numChannels-1 hold channel display states, 4..7 hold
            // Func1..Func4, and 8 holds the CTLE display.
            bool[] displayAll = new bool[9];
            try
            {
                // temporary store the display state
                for (int i = 0; i < numChannels; i++)
                    displayAll[i] = GetChannel(i + 1).GetDisplay();
                for (int i = 0; i < 4; i++)
                    displayAll[i + 4] = GetFunction(i + 1).GetDisplay();
                if (CtleInstalled)
                    displayAll[8] = GetEqualCtleDisplay();
                // display only the desired one
                GetChannel(ScopeSourceE.CHANnel1).SetDisplay(source == ScopeSourceE.CHANnel1);
                GetChannel(ScopeSourceE.CHANnel2).SetDisplay(source == ScopeSourceE.CHANnel2);
                if (numChannels > 2)
                    GetChannel(ScopeSourceE.CHANnel3).SetDisplay(source == ScopeSourceE.CHANnel3);
                if (numChannels > 3)
                    GetChannel(ScopeSourceE.CHANnel4).SetDisplay(source == ScopeSourceE.CHANnel4);
                GetFunction(ScopeSourceE.FUNCtion1).SetDisplay(source == ScopeSourceE.FUNCtion1);
                GetFunction(ScopeSourceE.FUNCtion2).SetDisplay(source == ScopeSourceE.FUNCtion2);
                GetFunction(ScopeSourceE.FUNCtion3).SetDisplay(source == ScopeSourceE.FUNCtion3);
                GetFunction(ScopeSourceE.FUNCtion4).SetDisplay(source == ScopeSourceE.FUNCtion4);
                // Only the auto-scaled source stays visible, so the histogram measures that trace
                // alone.
                if (CtleInstalled)
                    SetCtleState(source == ScopeSourceE.EQUalized);
                // minScale is the upper limit for volts per division. It is 1 V/div by default and
                // 1.5 V/div for channels with an N2418A probe amplifier.
                double minScale = 1;
                if (source >= ScopeSourceE.CHANnel1 && source <= ScopeSourceE.CHANnel4 && GetChannel(source).GetProbeAmplifierType() == VFDsoProbeAmplifierE.N2418A)
                    minScale = 1.5;

                double voltsPerDiv = expectedSwing;
                double offset = expectedOffset;
                bool isFirstTry = true;
                double measuredAmplitude = 0, measuredOffset = 0;
                int minNumberOfTries = 2;
                // A large offset relative to the swing needs more rounds to settle. Example: swing
                // 0.1 V with offset 1.5 V forces at least four tries.
                if (Math.Abs(expectedOffset) > 10 * Math.Abs(expectedSwing))
                    minNumberOfTries = 4;
                // Up to ten rounds of set, measure and rescale.
                for (int i = 0; i < 10; i++)
                {
                    double previousAmplitude = measuredAmplitude;
                    SetScaleAndOffset(source, voltsPerDiv, offset);
                    bool measureOK = MeasureAmplitudeAndOffset(source, true, out measuredAmplitude, out measuredOffset);
                    // If the very first measurement fails, restart from the widest scale at zero
                    // offset instead of trusting the expected values.
                    if (!measureOK && isFirstTry)
                    {
                        voltsPerDiv = minScale;
                        offset = 0;
                    }
                    isFirstTry = false;
                    // No hits at all: widen the scale and try again.
                    if (measuredAmplitude <= 0)
                        voltsPerDiv *= 2;
                    else if (measuredAmplitude <= 0.5 * voltsPerDiv)
                        voltsPerDiv = measuredAmplitude * 4 / 8.0;
                    else
                        voltsPerDiv = measuredAmplitude * 2 / 8.0;

                    // Clamps volts per division to the range 0.01 V..minScale.
                    voltsPerDiv = Math.Max(Math.Min(voltsPerDiv, minScale), 0.01);
                    offset = measuredOffset;
                    // Stops once enough tries have run, the signal lies inside the graticule, and
                    // the amplitude has not dropped below 75% of the last reading. A sharp drop
                    // means the previous reading was not yet stable.
                    if (i + 1 >= minNumberOfTries && measureOK && measuredAmplitude >= 0.75 * previousAmplitude) break;
                }
                // Final scale makes the signal fill desiredHeight of the 8 divisions. Example: 0.8
                // V with desiredHeight 0.9 gives about 0.111 V/div.
                voltsPerDiv = measuredAmplitude / 8.0 / desiredHeight;
                offset = measuredOffset;
                voltsPerDiv = Math.Max(Math.Min(voltsPerDiv, minScale), 0.01);
                ClearDisplay();
                SetScaleAndOffset(source, voltsPerDiv, offset);

                SetHistogramDisplay(false);
                // restore the display state
                for (int i = 0; i < numChannels; i++)
                    GetChannel(i + 1).SetDisplay(displayAll[i]);
                for (int i = 0; i < 4; i++)
                    GetFunction(i + 1).SetDisplay(displayAll[i + 4]);
                if (CtleInstalled)
                    SetCtleState(displayAll[8]);
                // A fresh acquisition shows the signal at the new scale.
                AcquireOnce();
            }
            catch (Exception ex)
            {
                Log.Internal(ex);
                // Any failure in the sequence is logged and rethrown as an instrument exception
                // with the original as inner exception.
                throw new VFInstrumentException("Auto-scaling failed; probably the signal connection is wrong or the signal amplitude is too low", ex);
            }
        }



        /// <summary>
        /// Autoscale the waveform (such as a clock, or data+/-) for two sources, for instance CHANnel1 and CHANnel2 (or "data+/-" 'waveform memories')
        /// This method will enforce and re-acquire, so it can be used to ensure a good expected eye EBHT in the first place
        /// </summary>
        /// <param name="sourceA">The main input channel to auto-scale to (such as a clock, or data+/- "waveform memory 1")</param>
        /// <param name="sourceB">The "related input channel to auto-scale to, also known as probe (or data+/- "waveform memory 2")</param>
        /// <param name="margin">Ideally, we want a bit past the height of the bounds per grid level "half way", to ensure we don't miss some of the UI or eye</param>
        public void AutoScaleTwoWaveforms(ScopeSourceE sourceA, ScopeSourceE sourceB, double margin = 0.05)
        {
            // Each source in turn is shown alone, measured, scaled and offset. The other source is
            // hidden during its measurement.
            ScopeSourceE[] sources = new ScopeSourceE[] { sourceA, sourceB };

            for (var counter = 0; counter < 2; ++counter)
            {
                DisplaySource(sources[counter], true);
                DisplaySource(sources[(counter + 1) % 2], false);

                double amplitude, offset;
                // Measures without re-acquiring, so the reading comes from the data already on
                // screen. The range result is ignored.
                MeasureAmplitudeAndOffset(sources[counter], false, out amplitude, out offset);

                // The amplitude covers 4/(1+margin) divisions. Example: 0.4 V with margin 0.05
                // gives 0.105 V/div.
                SetScale(sources[counter], (1 + margin) * amplitude / 4.0);

                // Set offset for each source so that they will not roof
                double offsetToSet;
                if (counter == 0)
                {
                    // The center voltage is set half an amplitude below the signal's middle, so
                    // sourceA sits in the upper half of the screen. sourceB gets the mirror offset
                    // and sits in the lower half.
                    offsetToSet = offset - (amplitude / 2);
                }
                else
                {
                    offsetToSet = offset + (amplitude / 2);
                }

                SetOffset(sources[counter], offsetToSet);
            }

            SetHistogramDisplay(false);
            // Only sourceA is left visible. sourceB stays hidden from the loop.
            DisplaySource(sourceA, true);
        }

        /// <summary>
        /// Returns false when no histogram hits arrive, or when the signal reaches past ±3.9
        /// divisions from the current offset. In the second case amplitude and offset are still
        /// filled in, so callers can rescale from them.
        /// </summary>
        protected bool MeasureAmplitudeAndOffset(ScopeSourceE source, bool reAcquire, out double measuredAmplitude, out double measuredOffset)
        {
            double timeBasePosition = GetTimeBasePosition();
            double timeBaseScale = GetTimeBaseScale();
            double scopeOffset = GetOffset(source);
            double scopeScale = GetScale(source);
            const double maxNumberOfVerticalDivisions = 5;
            const double maxNumberOfHorizontalDivisions = 5;
            const double extraVerticalDivisionToInclude = 3.9;
            const int maxTries = 5;
            // The histogram window covers ±5 divisions vertically and horizontally around the
            // current setting, which is the visible screen.
            SetHistogramVerticalLimits(scopeOffset + scopeScale * maxNumberOfVerticalDivisions, scopeOffset - scopeScale * maxNumberOfVerticalDivisions);
            SetHistogramHorizontalLimits(timeBasePosition - maxNumberOfHorizontalDivisions * timeBaseScale, timeBasePosition + maxNumberOfHorizontalDivisions * timeBaseScale);
            SetHistogramAxis(HistogramAxisE.VERTical);
            SetHistogramDisplay(true);
            int triedCount = 0;
            bool hasHits;
            do
            {
                triedCount++;
                // Without reAcquire the loop only re-reads the hit count on the existing data, up
                // to maxTries times.
                if (reAcquire)
                {
                    StopAcquiring();
                    ClearDisplay();
                    // Clearing and the pauses keep hits from the old signal out of the new
                    // histogram.
                    Thread.Sleep(400);  // There seem to be residual values from the old signal left around.
                    AcquireOnce();
                    Thread.Sleep(500);  // There seem to be residual values from the old signal left around.
                }
                hasHits = GetHistogramHits() > 0;
            } while (!hasHits && triedCount < maxTries);
            if (!hasHits)
            {
                measuredAmplitude = 0;
                measuredOffset = 0;
                return false;
            }
            double min = GetHistogramMin();
            double max = GetHistogramMax();
            measuredAmplitude = max - min;
            measuredOffset = (min + max) / 2;
            // Example: offset 0 V at 0.1 V/div accepts min and max within ±0.39 V. Beyond that the
            // trace is near the screen edge and may be clipped.
            bool extendsExistingRangeAtBottom = min < scopeOffset - extraVerticalDivisionToInclude * scopeScale;
            bool extendsExistingRangeAtTop = max > scopeOffset + extraVerticalDivisionToInclude * scopeScale;
            bool okRange = !extendsExistingRangeAtBottom && !extendsExistingRangeAtTop;
            return okRange;
        }

        protected void SetScaleAndOffset(ScopeSourceE source, double voltsPerDiv, double offset)
        {
            try
            {
                // The widest scale used while setting the offset is 0.5 V/div on UXR-senior
                // models, 1 V/div otherwise, and 1.5 V/div with an N2418A probe amplifier.
                double maxVPerDiv = IsUxrSenior ? 0.5 : 1;
                if (source >= ScopeSourceE.CHANnel1 && source <= ScopeSourceE.CHANnel4 && GetChannel(source).GetProbeAmplifierType() == VFDsoProbeAmplifierE.N2418A)
                    maxVPerDiv = 1.5;
                for (int x = 0; x < 10; x++)
                {
                    try
                    {
                        // The offset is applied at the widest scale and the requested scale is set
                        // afterwards. The read-back below checks what the instrument actually
                        // accepted.
                        SetScale(source, maxVPerDiv);
                        SetOffset(source, offset);
                        SetScale(source, voltsPerDiv);
                        var readBackOffset = GetOffset(source);
                        var readBackVoltsPerDiv = GetScale(source);
                        bool OK = true;
                        // Allowed relative error is 25% below 0.025 V/div and 10% otherwise.
                        double voltTolerance = voltsPerDiv < 0.025 ? 0.25 : 0.1;
                        double offsetTolerance = offset < 0.025 ? 0.25 : 0.1;
                        if (Math.Abs((readBackVoltsPerDiv - voltsPerDiv) / voltsPerDiv) > voltTolerance)
                            OK = false;
                        // The offset is checked only when it exceeds a quarter division, so an
                        // offset near zero does not blow up the relative error. Example: 0.02 V at
                        // 0.1 V/div is not checked.
                        if (Math.Abs(offset) > voltsPerDiv / 4 && Math.Abs((readBackOffset - offset) / offset) > offsetTolerance)
                            OK = false;
                        if (OK == true)
                            break;
                    }
                    catch
                    {
                    }
                    // Each failed round doubles the scale up to the maximum. Example: 0.1 V/div
                    // becomes 0.2, then 0.4 V/div.
                    voltsPerDiv = Math.Min(voltsPerDiv * 2, maxVPerDiv);

                    SetScale(source, voltsPerDiv);
                }
            }
            catch (Exception ex)
            {
                // Reports the scale reached so far, not necessarily the one first requested.
                throw new System.Exception("Cannot set channel to scale=" + voltsPerDiv + "V and offset=" + offset + "V", ex);
            }
        }

        protected void SetScale(ScopeSourceE scopeSource, double scale)
        {
            if (scopeSource == ScopeSourceE.EQUalized)
            {
                // The equalizer trace takes a full vertical range, so per-division scale is
                // multiplied by the 8 grid divisions.
                SetEqualCtleVerticalRange(scale * 8); // 8 = Grid size
                return;
            }

            IVFAgDsoChannel channel = GetSource(scopeSource);
            // Differential channels are scaled through their display scale, and other channels
            // through the channel scale.
            if (channel.GetDifferential())
                channel.SetDisplayScale(scale);
            else
                channel.SetScale(scale);
        }

        protected void SetOffset(ScopeSourceE scopeSource, double offset)
        {
            if (scopeSource == ScopeSourceE.EQUalized)
            {
                SetEqualCtleVerticalOffset(offset);
                return;
            }

            IVFAgDsoChannel channel = GetSource(scopeSource);
            if (channel.GetDifferential())
                channel.SetDisplayOffset(offset);
            else
                channel.SetOffset(offset);
        }

        protected double GetScale(ScopeSourceE scopeSource)
        {
            if (scopeSource == ScopeSourceE.EQUalized)
            {
                // Converts the equalizer's full range back to per-division scale.
                return GetEqualCtleVerticalRange() / 8.0; // 8 = Grid size
            }

            IVFAgDsoChannel channel = GetSource(scopeSource);
            if (channel.GetDifferential())
                return channel.GetDisplayScale();

            return channel.GetScale();
        }

        public double GetOffset(ScopeSourceE scopeSource)
        {
            if (scopeSource == ScopeSourceE.EQUalized)
            {
                return GetEqualCtleVerticalOffset();
            }

            IVFAgDsoChannel channel = GetSource(scopeSource);
            // Differential channels report the display offset, which is the value SetOffset writes
            // for them.
            if (channel.GetDifferential())
                return channel.GetDisplayOffset();

            return channel.GetOffset();
        }

        public void SetHorizontalScale(double scale)
        {
            // The scale goes to each view that is currently shown: the main time base, the
            // real-time eye, or both. If neither is shown, nothing is sent.
            if (QueryBool("Display main waveform", ":DISP:MAIN?"))
                SetTimeBaseScale(scale);
            if (QueryBool("Display real-time eye", ":MTES:FOLD?"))
                SetMaskEyeHorizontalScaleInternal(scale);
        }

        internal void CreateDirectory(string dirName)
        {
            // Directory and file names are quoted for the instrument and refer to paths on the
            // scope's own disk.
            SendCommand(string.Format(":DISK:MDIRectory \"{0}\"", dirName));
        }

        internal void DeleteFile(string fileName)
        {
            SendCommand(string.Format(":DISK:DELete \"{0}\"", fileName));
        }

        internal string ListDirectory(string dirName)
        {
            return QueryString(string.Format(":DISK:DIRectory? \"{0}\"", dirName));
        }

        public void SaveScreen(string fileName)
        {
            // The image is saved on the scope's disk under the given name. It is not copied to
            // this computer.
            SendCommand(string.Format(":DISK:SAVE:IMAGE \"{0}\"", fileName));
        }
    }
}
