namespace TelbeRen.ValiFrame.Instruments
{
    using System;
    using System.Collections;
    using System.Text;
    using TelbeRen.ValiFrame.Base;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// VFAgDso.
    /// </summary>
    public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope
    {
        #region Mask

        public void MaskTestStart()
        {
            if (Connected == false)
            {
                return;
            }

            SendCommand(":MTES:STAR");
        }

        public void MaskTestStop()
        {
            if (Connected == false)
            {
                return;
            }

            SendCommand(":MTES:STOP");
        }

        public string GetMaskTitle()
        {
            if (Connected == false)
            {
                return null;
            }

            return QueryString(":MTES:TITL?");
        }

        public ScopeSourceE GetMaskTriggerSource()
        {
            ScopeSourceE source = ScopeSourceE.None;
            string name = QueryString(":MTES:TRIG:SOUR?");
            // The digits at the end of the reply are parsed as the channel number. A number that
            // is not 1 to 4 leaves None.
            int eid = TrailingNumber(name);
            switch (eid)
            {
                case 1:
                    source = ScopeSourceE.CHANnel1;
                    break;

                case 2:
                    source = ScopeSourceE.CHANnel2;
                    break;

                case 3:
                    source = ScopeSourceE.CHANnel3;
                    break;

                case 4:
                    source = ScopeSourceE.CHANnel4;
                    break;
            }

            return source;
        }

        public void SetMaskTriggerSource(ScopeSourceE source)
        {
            if (Connected == false)
            {
                return;
            }

            switch (source)
            {
                case ScopeSourceE.CHANnel1:
                    SendCommand(":MTES:TRIG:SOUR CHAN1");
                    break;

                case ScopeSourceE.CHANnel2:
                    SendCommand(":MTES:TRIG:SOUR CHAN2");
                    break;

                case ScopeSourceE.CHANnel3:
                    SendCommand(":MTES:TRIG:SOUR CHAN3");
                    break;

                case ScopeSourceE.CHANnel4:
                    SendCommand(":MTES:TRIG:SOUR CHAN4");
                    break;
            }
        }

        /// <summary>
        /// Finds the vertical mask margin by shifting the mask left and right in time until the
        /// front and back regions fail; returns the pass window width in seconds, or -1 if no
        /// passing position exists or the run is aborted.
        /// </summary>
        public double MeasureVerticalMaskMargin(bool center, int frontRegion, int backRegion)
        {
            // mask time per division in seconds
            double maskScaleXDelta = GetMaskScaleXDelta();

            // our step size in seconds
            double stepSize = maskScaleXDelta / 400;
            double oldTimeBaseSec = GetTimeBaseScale();
            double oldTimeBasePos = GetTimeBasePosition();

            // The mask spans one X delta, and the screen is ten divisions wide. If the screen is
            // narrower than the mask, the timebase is widened so the whole mask fits. The old
            // scale is read but not put back here.
            if ((oldTimeBaseSec * 10) < maskScaleXDelta)
            {
                // must temporary increase timebase
                SetTimeBaseScale(maskScaleXDelta / 10);
            }

            // move out to the edges of the mask to maximize the pulse for that edge
            if ((GetMaskFailureCount(frontRegion) != 0) || (GetMaskFailureCount(backRegion) != 0))
            {
                // If the mask already fails in its current position, it is recentred on the
                // timebase position, half a mask width to the left, before the search starts.
                SetMaskScaleX1(oldTimeBasePos - maskScaleXDelta / 2);
            }

            double x1Start = GetMaskScaleX1();
            double x1 = x1Start;

            // First the mask is walked left in steps of two step sizes until both regions pass.
            // The search may go at most half a mask width (200 steps of X delta / 400) left of the
            // start.
            while ((GetMaskFailureCount(frontRegion) != 0) || (GetMaskFailureCount(backRegion) != 0))
            {
                x1 -= stepSize * 2;

                // The left search ran out of room. The mask is recentred and the search walks
                // right from the same start point, up to half a mask width. If nothing passes
                // within that range, the method returns -1.
                if (x1 < (x1Start - (stepSize * 400) / 2))
                {
                    SetMaskScaleX1(oldTimeBasePos - maskScaleXDelta / 2);
                    x1 = GetMaskScaleX1();
                    // This overwrites the value just read back, so the right search always starts
                    // from x1Start and not from the recentred position.
                    x1 = x1Start;

                    while ((GetMaskFailureCount(backRegion) != 0) || (GetMaskFailureCount(frontRegion) != 0))
                    {
                        x1 += stepSize * 2;
                        SetMaskScaleX1(x1);

                        if (x1 > (x1Start + (stepSize * 400) / 2))
                        {
                            // no valid x1 value
                            return -1;
                        }

                        // The abort flag is cleared here so the next call starts clean. It is only
                        // checked in the right-search loop.
                        if (m_Abort == true)
                        {
                            m_Abort = false;
                            return -1;
                        }
                    }

                    break;
                }

                SetMaskScaleX1(x1);
            }

            // Both regions pass at x1. From here, x1Start tracks the right edge and x1 tracks the
            // left edge of the passing window.
            x1Start = x1;

            bool restart = true;

            while (restart)
            {
                restart = false;

                // The mask is moved right one step (X delta / 400) at a time until the back region
                // fails. Example: with a 1 ns X delta, the step is 2.5 ps.
                while (GetMaskFailureCount(backRegion) == 0)
                {
                    x1Start += stepSize;

                    // If the right edge would pass the right screen border (position + 5
                    // divisions, less half a mask), both edges are pulled back one mask width.
                    // This keeps the same window width, one pattern period earlier.
                    if (x1Start > oldTimeBasePos + 5 * oldTimeBaseSec - maskScaleXDelta / 2)
                    {
                        x1Start -= maskScaleXDelta;
                        x1 -= maskScaleXDelta;
                    }

                    SetMaskScaleX1(x1Start);
                }

                // Steps back to the last position that passed. The mask is then returned to the
                // left edge for the front-region search.
                x1Start -= stepSize;
                SetMaskScaleX1(x1);

                while (GetMaskFailureCount(frontRegion) == 0)
                {
                    x1 = x1 - stepSize;

                    // If the left search passes the left screen border, both edges are shifted
                    // right by one mask width and the right-edge search is restarted from there.
                    if (x1 < (oldTimeBasePos - 5 * oldTimeBaseSec))
                    {
                        x1 = x1 + maskScaleXDelta;
                        x1Start = x1Start + maskScaleXDelta;
                        SetMaskScaleX1(x1);
                        restart = true;
                        break;
                    }
                    else
                    {
                        SetMaskScaleX1(x1);
                    }
                }
            }

            // Undoes the last step, which failed, so x1 is the leftmost passing position.
            x1 = x1 + stepSize;

            if (center)
            {
                // Puts the mask at the midpoint of the passing window. Example: with x1 = 0 and
                // x1Start = 40 ps, the mask goes to 20 ps.
                SetMaskScaleX1(x1 + (x1Start - x1) / 2);
            }

            return x1Start - x1;
        }

        public void MaskCreate()
        {
            if (Connected == false)
            {
                return;
            }

            SendCommand(":MTESt:AMASk:CREate");
        }

        public void SetAMasksouce(MaskSourceE source, int number)
        {
            if (Connected == false)
            {
                return;
            }

            SendCommand(":MTESt:AMASk:SOURce " + source.ToString() + number);
        }

        public bool GetAMaskSource(out MaskSourceE source, out int number)
        {
            if (Connected == false)
            {
                source = MaskSourceE.Channel;
                number = 0;

                return false;
            }

            string name = QueryString(":MTESt:AMASk:SOURce?");
            if (name.StartsWith("CHAN"))
            {
                source = MaskSourceE.Channel;
            }
            else
            {
                source = MaskSourceE.Function;
            }

            // The digits at the end of the reply are parsed as the source number.
            number = TrailingNumber(name);

            return true;
        }

        public void SaveAMaskFile(string fileName)
        {
            if (Connected == false)
            {
                return;
            }

            // The file name is wrapped in quotes, with any embedded quote doubled. A null name is
            // sent as an empty quoted string.
            SendCommand(":MTESt:AMASk:SAVE \"" + (fileName ?? string.Empty).Replace("\"", "\"\"") + "\"");
        }

        public void SetAMaskXDelta(double xDelta)
        {
            if (Connected == false)
            {
                return;
            }

            SendCommand(":MTESt:AMASk:XDELta " + xDelta);
        }

        public double GetAMaskXDelta()
        {
            if (Connected == false)
            {
                return 0;
            }

            return QueryDouble("Automask X axis tolerance", ":MTESt:AMASk:XDELta?");
        }

        public void SetAMaskYDelta(double yDelta)
        {
            if (Connected == false)
            {
                return;
            }

            SendCommand(":MTESt:AMASk:YDELta " + yDelta);
        }

        public double GetAMaskYDelta()
        {
            if (Connected == false)
            {
                return 0;
            }

            return QueryDouble("Automask Y axis tolerance", ":MTESt:AMASk:YDELta?");
        }

        public void SetMaskAuto(bool enable)
        {
            if (Connected == false)
            {
                return;
            }

            string state;
            if (enable)
            {
                state = "ON";
            }
            else
            {
                state = "OFF";
            }

            SendCommand(":MTESt:AUTO " + state);
        }

        public bool GetMaskAuto()
        {
            if (Connected == false)
            {
                return false;
            }

            return QueryBool("Automask use file seupt option", ":MTESt:AUTO?");
        }

        [InstrumentOption(OptionName = "E2688A High-Speed Serial Data Analysis")]
        public void SetMaskFoldingBit(MaskFoldingTypeE foldingBit, ScopeSourceE source)
        {
            if (Connected == false)
            {
                return;
            }

            // From firmware major version 5 on, the command needs the source before the folding
            // type. Older firmware takes the folding type alone.
            if (InstrumentRevisionObject.Major >= 5)
            {
                // from velmevio firmware Ver 5.10 and higher, MaskFoldingBit requires source, folding parameters
                SendCommand(":MTESt:FOLDing:BITS " + source.ToString() + ", " + foldingBit.ToString());
            }
            else
            {
                SendCommand(":MTESt:FOLDing:BITS " + foldingBit.ToString());
            }
        }

        public bool GetMaskFoldingBit(out MaskFoldingTypeE foldingBit)
        {
            if (Connected == false)
            {
                foldingBit = MaskFoldingTypeE.BOTH;
                return false;
            }

            string folding = QueryString(":MTESt:FOLDing:BITS?");

            // Only the first letter of the reply is checked. Any reply not starting with B or T is
            // read as DEEMphasis.
            if (folding.StartsWith("B"))
            {
                foldingBit = MaskFoldingTypeE.BOTH;
            }
            else if (folding.StartsWith("T"))
            {
                foldingBit = MaskFoldingTypeE.TRANsition;
            }
            else
            {
                foldingBit = MaskFoldingTypeE.DEEMphasis;
            }

            return true;
        }

        public void SetMaskImpedance(MaskImpedanceE maskImpedance)
        {
            if (Connected == false)
            {
                return;
            }

            SendCommand(":MTESt:IMPedance " + maskImpedance.ToString());
        }

        public bool GetMaskImpedance(out MaskImpedanceE impedance)
        {
            if (Connected == false)
            {
                impedance = MaskImpedanceE.NONE;
                return false;
            }

            string imp = QueryString(":MTESt:IMPedance?");

            // A reply starting with N means no impedance. Any reply that does not match a known
            // value is read as IMP120.
            if (imp.StartsWith("N"))
            {
                impedance = MaskImpedanceE.NONE;
            }
            else if (imp.Equals("IMP75"))
            {
                impedance = MaskImpedanceE.IMP75;
            }
            else if (imp.Equals("IMP100"))
            {
                impedance = MaskImpedanceE.IMP100;
            }
            else if (imp.Equals("IMP110"))
            {
                impedance = MaskImpedanceE.IMP110;
            }
            else
            {
                impedance = MaskImpedanceE.IMP120;
            }

            return true;
        }

        #endregion Mask

        /// <summary>
        /// Captures one single-shot acquisition of setup.Source using a positive edge trigger and
        /// converts it into a bit string using WaveformToPattern.
        /// </summary>
        public string GetDigitizedPattern(VFScopeDigitizeSetup setup)
        {
            SetTriggerSweep(setup.TriggerSweep);
            SetTriggerMode(DsoTriggerModeE.EDGE);

            VFTriggerEdgeSetup triggerEdge;
            triggerEdge.Source = ToTriggerSource(setup.TriggerSource);
            triggerEdge.Slope = DsoTriggerSlopeE.POSitive;

            SetTriggerEdgeMode(triggerEdge);
            SetTriggerLevel(setup.TriggerSource, setup.TriggerLevel);

            SetSampling(setup.NrOfSamples, setup.SampleRate);
            SetTimeBasePosition(setup.TriggerOffset);
            // The timebase scale is set so that ten divisions cover exactly NrOfSamples at
            // SampleRate. Example: 100000 samples at 10 GS/s gives 1 µs per division.
            SetTimeBaseScale(setup.NrOfSamples / setup.SampleRate / 10);
            SetInterpolate(false);

            //Ensure that only Channel specified in setup is shown AS SOURCE OR REFERENCE!
            DisplaySource(ScopeSourceE.CHANnel1, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.CHANnel2, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.CHANnel3, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.CHANnel4, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.WMEMory1, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.WMEMory2, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.WMEMory3, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.WMEMory4, false, EqualizerSourceE.EQualizer);

            DisplaySource(setup.Source, true, EqualizerSourceE.EQualizer);

            // The display is cleared and there is a short wait before the single acquisition, so
            // that the waveform read back comes from this capture.
            ClearDisplay();
            System.Threading.Thread.Sleep(500);

            AcquireOnce();

            return WaveformToPattern(GetWaveformYData(setup.Source, false, 0, setup.NrOfSamples),
                setup.Threshold,
                setup.SampleRate, setup.DataRate);
        }

        /// <summary>
        /// Slices the waveform at the threshold and returns one character per bit interval. It
        /// returns an empty string if there is no transition. Samples exactly at the threshold
        /// count as 0.
        /// </summary>
        public static string WaveformToPattern(List<double> waveform, double threshold, double sampleRate, double dataRate)
        {
            var digital = new bool[waveform.Count];

            for (int i = 0; i < waveform.Count; i++)
            {
                if (waveform[i] <= threshold)
                {
                    digital[i] = false;
                }
                else
                {
                    digital[i] = true;
                }
            }

            // Changes must not occur more often after (sampleRate / dataRate) * 0.5 samples
            int minChangeDist = (int)Math.Round(sampleRate / dataRate * 0.5);

            // Detect all changes
            ArrayList changeIndicesFirst = new ArrayList();

            for (int i = 0; i < waveform.Count - 1; i++)
            {
                if (digital[i] != digital[i + 1])
                {
                    int changeindex = i;

                    // only add change, if distance to last change is at least minChangeDist
                    if ((changeIndicesFirst.Count <= 0) || ((changeindex - (int)changeIndicesFirst[changeIndicesFirst.Count - 1]) >= minChangeDist))
                    {
                        changeIndicesFirst.Add(changeindex);
                    }
                }
            }

            if (changeIndicesFirst.Count < 1)
            {
                return "";
            }

            // changes occurring later than (sampleRate / dataRate) * 1.5 samples are considered to have happened in between.
            // Insert them as samples
            ArrayList changeIndices = new ArrayList();

            // A gap of at least 1.5 unit intervals means that run held several equal bits. Extra
            // boundaries are inserted evenly so that each bit gets its own interval. Example: a
            // gap of 30 samples at 10 samples per UI gives num = 2, dNum = 10, and new boundaries
            // at +10 and +20.
            int maxChangeDist = (int)Math.Round(sampleRate / dataRate * 1.5);

            for (int k = 0; k < changeIndicesFirst.Count - 1; k++)
            {
                changeIndices.Add(changeIndicesFirst[k]);

                int delta = (int)changeIndicesFirst[k + 1] - (int)changeIndicesFirst[k];

                if (delta >= maxChangeDist)
                {
                    int num = (int)Math.Round((delta / (sampleRate / dataRate) - 1));
                    double dNum = (double)delta / (num + 1);

                    for (int n = 0; n < num; n++)
                    {
                        int newChange = (int)Math.Round((int)changeIndicesFirst[k] + (n + 1) * dNum);
                        changeIndices.Add(newChange);
                    }
                }
            }

            changeIndices.Add((int)changeIndicesFirst[changeIndicesFirst.Count - 1]);

            var result = new StringBuilder();

            // Each bit is read half a unit interval after its boundary, which is the bit centre.
            // The last interval (between the final two boundaries) is not emitted, nor is the bit
            // after the last boundary. Sampling there could run past the end of the array.
            for (int i = 0; i < changeIndices.Count - 2; i++)
            {
                int index = (int)changeIndices[i] + minChangeDist;

                if (digital[index] == true)
                {
                    result.Append("1");
                }
                else
                {
                    result.Append("0");
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Captures one acquisition and finds the first run of levels whose lengths match the
        /// pattern's runs within ±0.5 UI. It returns that run's start time relative to the trigger.
        /// The first run may be longer than specified, because the capture can start in the middle
        /// of it.
        /// </summary>
        public bool SearchPattern(VFScopePatternSearchSetup setup, out double startPosition)
        {
            SetTriggerSweep(DsoTriggerSweepE.AUTO);
            SetTriggerMode(DsoTriggerModeE.EDGE);

            VFTriggerEdgeSetup triggerEdge;
            triggerEdge.Source = ToTriggerSource(setup.TriggerSource);
            triggerEdge.Slope = DsoTriggerSlopeE.POSitive;

            SetTriggerEdgeMode(triggerEdge);
            SetTriggerLevel(setup.TriggerSource, setup.TriggerLevel);

            SetSampling(setup.NrOfSamples, setup.SampleRate);
            SetTimeBasePosition(setup.TriggerOffset);
            SetTimeBaseScale(setup.NrOfSamples / setup.SampleRate / 10);
            SetInterpolate(false);

            //Ensure that only Channel specified in setup is shown AS SOURCE OR REFERENCE!
            DisplaySource(ScopeSourceE.CHANnel1, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.CHANnel2, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.CHANnel3, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.CHANnel4, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.WMEMory1, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.WMEMory2, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.WMEMory3, false, EqualizerSourceE.EQualizer);
            DisplaySource(ScopeSourceE.WMEMory4, false, EqualizerSourceE.EQualizer);

            DisplaySource(setup.Source, true, EqualizerSourceE.EQualizer);

            ClearDisplay();
            System.Threading.Thread.Sleep(500);

            AcquireOnce();

            List<double> data = GetWaveformYData(setup.Source, false, 0, setup.NrOfSamples);
            bool[] dataL = new bool[setup.NrOfSamples];

            for (int i = 0; i < setup.NrOfSamples; i++)
            {
                if (data[i] <= setup.Threshold)
                {
                    dataL[i] = false;
                }
                else
                {
                    dataL[i] = true;
                }
            }

            ArrayList startTime = new ArrayList();
            ArrayList lengthTime = new ArrayList();
            ArrayList valueTime = new ArrayList();

            int lastCount = 1;
            int lastStart = 0;

            for (int i = 1; i < setup.NrOfSamples; i++)
            {
                if (dataL[i] != dataL[i - 1])
                {
                    // The start time is converted from a sample index to seconds, with the centre
                    // of the record at TriggerOffset. The run that is still open at the end of the
                    // record is never added.
                    startTime.Add((lastStart - setup.NrOfSamples / 2) / setup.SampleRate + setup.TriggerOffset);
                    lengthTime.Add(lastCount / setup.SampleRate);
                    valueTime.Add(dataL[i - 1]);
                    lastCount = 0;
                    lastStart = i;
                }

                lastCount++;
            };

            bool[] patternL = new bool[setup.Pattern.Length];

            int idx = 0;

            foreach (char d in setup.Pattern)
            {
                // Any pattern character other than '0' is treated as a 1.
                if (d == '0')
                {
                    patternL[idx] = false;
                }
                else
                {
                    patternL[idx] = true;
                }

                idx++;
            }

            ArrayList lengthPattern = new ArrayList();
            ArrayList valuePattern = new ArrayList();

            lastCount = 1;

            // Only completed runs of the pattern are stored. The last run of the pattern is not
            // compared against the waveform.
            for (int i = 1; i < patternL.Length; i++)
            {
                if (patternL[i] != patternL[i - 1])
                {
                    lengthPattern.Add(lastCount / setup.DataRate);
                    valuePattern.Add(patternL[i - 1]);
                    lastCount = 0;
                }

                lastCount++;
            };

            // Only start indexes that leave enough waveform runs for the whole pattern are tried.
            // If the pattern has a single run, lengthPattern is empty and valuePattern[0] would
            // throw.
            for (int l = 0; l < (startTime.Count - lengthPattern.Count); l++)
            {
                bool match = true;

                if ((bool)valueTime[l] == (bool)valuePattern[0])
                {
                    int j = 0;

                    foreach (double tLength in lengthPattern)
                    {
                        // The first run only needs to be long enough, because it may be cut off at
                        // the start.
                        if (j == 0)
                        {
                            if ((double)lengthTime[l + j] < tLength - 0.5 / (setup.DataRate))
                            {
                                match = false;
                                break;
                            }
                        }
                        else
                        {
                            if ((((double)lengthTime[l + j] < tLength - 0.5 / (setup.DataRate))) ||
                                (((double)lengthTime[l + j] > tLength + 0.5 / (setup.DataRate))))
                            {
                                match = false;
                                break;
                            }
                        }

                        j++;
                    };

                    if (match == true)
                    {
                        startPosition = (double)startTime[l];
                        return true;
                    }
                }
            }

            startPosition = 0;

            return false;
        }
    }

    #region WaveForm

    public partial class VFAgDso
    {
        public double GetWaveFormXIncrement()
        {
            return QueryDouble("Waveform X-Increment", ":WAVeform:XINCrement?");
        }

        public double GetWaveFormXOrigin()
        {
            return QueryDouble("Waveform X-Origin", ":WAVeform:XORigin?");
        }

        public List<double> GetWaveformXData(ScopeSourceE source, int size)
        {
            var result = new List<double>(size);

            // The time axis is built from the scope's increment and origin. When not connected,
            // the increment is forced to 1 ns.
            SetWaveformSource(source);
            double xIncrement = GetWaveFormXIncrement();
            double xOrigin = GetWaveFormXOrigin();

            if (Connected == false)
            {
                xIncrement = 1.0E-9;
            }

            for (int i = 0; i < size; i++)
            {
                result.Add(i * xIncrement + xOrigin);
            }

            return result;
        }

        public List<double> GetWaveformYData(ScopeSourceE source, bool highResolution)
        {
            if (Connected == false)
            {
                // When not connected, this returns 5000 zero samples so callers can run offline.
                return new List<double>(new double[5000]);
            }

            SendCommand(":WAVeform:SOURce " + source.ToString());
            SetWaveformResolution(highResolution);

            double yIncrement = QueryDouble("Waveform Y-Increment", ":WAVeform:YINCrement?");
            double yOrigin = QueryDouble("Waveform Y-Origin", ":WAVeform:YORigin?");
            int size = QueryInt("Waveform Points", ":WAVeform:POINts?");

            var result = new List<double>(size);
            if (size == 0)
            {
                return result;
            }

            // Large records are read in chunks. Chunks bigger than this have failed to read back,
            // except on the 90k scope, which uses a much larger chunk.
            int maxSubSetSize = 0x80000; // 500k = 1 MB -> quite small for modern PCs; but more data results in "Read Waveform Data Failed" error :(
            if (Is90kScope)
            {
                maxSubSetSize = 20000000; // 20 M Samples -> 40 MB -> for large wavform memory depth on 90k scope
            }
            int start = 0;

            while (start < size)
            {
                int size_left = size - start;

                // determine size of the subset
                int subsetSize = Math.Min(maxSubSetSize, size_left);

                // Each chunk keeps the Y scaling read once above, so every chunk is scaled the
                // same way.
                result.AddRange(GetWaveformYDataInternal(highResolution, start, subsetSize, yIncrement, yOrigin));

                // release old memory in each loop, otherwise the TekVisa driver crashes with an out of memory (out of address space) exception! we don't know the size of the data!
                GC.Collect();
                System.Threading.Thread.Sleep(1);

                // increase the start to the next part of the buffer
                start += maxSubSetSize;
            }

            return result;
        }

        public List<double> GetWaveformYData(ScopeSourceE source, bool highResolution, int startIndex, int size)
        {
            if (Connected == false)
            {
                return new List<double>(new double[size]);
            }

            SendCommand(":WAVeform:SOURce " + source.ToString());
            SetWaveformResolution(highResolution);

            double yIncrement = QueryDouble("Waveform Y-Increment", ":WAVeform:YINCrement?");
            double yOrigin = QueryDouble("Waveform Y-Origin", ":WAVeform:YORigin?");

            // Unlike the chunked overload, this reads the whole range in one request, so a large
            // size can go over the transfer limit.
            return GetWaveformYDataInternal(highResolution, startIndex, size, yIncrement, yOrigin);
        }

        private void SetWaveformResolution(bool highResolution)
        {
            if (highResolution)
            {
                // WORD format gives 16-bit samples. Most-significant-byte-first order must be set
                // so they decode as Int16.
                SendCommand(":WAVeform:FORMat WORD");
                SendCommand(":WAVeform:BYTeorder MSBFirst");
            }
            else
            {
                SendCommand(":WAVeform:FORMat BYTE");
            }
        }

        private List<double> GetWaveformYDataInternal(bool highResolution, int startIndex, int size, double yIncrement, double yOrigin)
        {
            List<double> result;

            if (highResolution)
            {
                // The scope index is 1-based, so startIndex 0 asks for point 1. Raw codes are
                // scaled to volts as code * yIncrement + yOrigin.
                result = QueryInt16Array("Waveform Data", ":WAVeform:DATa? " + (startIndex + 1) + "," + size).ToList().ConvertAll<double>(delegate(Int16 x) { return ((double)x) * yIncrement + yOrigin; });
            }
            else
            {
                result = QueryInt8Array("Waveform Data", ":WAVeform:DATa? " + (startIndex + 1) + "," + size).ToList().ConvertAll<double>(delegate(SByte x) { return ((double)x) * yIncrement + yOrigin; });
            }

            // release memory
            GC.Collect();

            // ensure that the result has the size specified
            while (result.Count < size)
            {
                result.Add(result.Last());
            }

            return result;
        }

        public void GetWaveformBandpass(out double lowCutOff, out double highCutOff)
        {
            if (Connected == false)
            {
                lowCutOff = 0;
                highCutOff = 0;
                return;
            }

            // The reply is expected as "low,high". A reply with fewer than two fields throws.
            string[] result = QueryString(":WAVeform:BANDpass?").Split(new char[] { ',' });

            lowCutOff = Double.Parse(result[0]);
            highCutOff = Double.Parse(result[1]);
        }

        public void SetByteTransferOrder(ByteOrderE byteOrder)
        {
            SendCommand(":WAVeform:BYTeorder " + byteOrder.ToString());
        }

        public ByteOrderE GetByteTransferOrder()
        {
            string order = QueryString(":WAVeform:BYTeorder?");

            if (order.StartsWith("M"))
            {
                return ByteOrderE.MSBFirst;
            }
            else
            {
                return ByteOrderE.LSBFirst;
            }
        }

        public double GetWaveformComplete()
        {
            return QueryDouble("Time Buckets Percentage", ":WAVeform:COMPlete?");
        }

        public int GetWaveformCount(ScopeSourceE source)
        {
            SetWaveformSource(source);
            return QueryInt("Waveform count", ":WAVeform:COUNt?");
        }

        public void SetWaveformFormat(WaveformFormatE format)
        {
            SendCommand(":WAVeform:FORMat " + format.ToString());
        }

        public int GetWaveformNoOfPoints()
        {
            return QueryInt("Waveform Number of Points", ":WAVeform:POINts?");
        }

        public int GetWaveformSegmentedCount()
        {
            return QueryInt("Waveform Segmented Count", ":WAVeform:SEGMented:COUNt?");
        }

        public double GetWaveformSegmentedTimeTag()
        {
            return QueryDouble("Waveform Segmented Time Tag", ":WAVeform:SEGMented:TTAG?");
        }

        public void SetWaveformSource(ScopeSourceE source)
        {
            SendCommand(":WAVeform:SOURce " + source.ToString());
        }

        public ScopeSourceE GetWaveformSource()
        {
            if (Connected == false)
            {
                return ScopeSourceE.CHANnel1;
            }

            return VFUtilities.ParseEnum<ScopeSourceE>(QueryString(":WAVeform:SOURce?"));
        }
    }

    #endregion WaveForm

    #region EqualizerNew

    public partial class VFAgDso
    {
        /// <summary>
        /// Builds the ":LANEn" prefix for lane 1 to 4. When connected, it throws on scope software
        /// older than the multi-lane minimum. Any other enum value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetLaneIdentifier(EqualizerSourceE eqSource)
        {
            string laneStr = ":LANE";

            // PSA files do not allow "set_lane_dfe" prior to scope sw 06.40
            if (m_Connected == true && InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                throw new NotSupportedException("Multi Lanes Equalization - CTLE/DFE is only supported from Velmevio Scope Software v6.40!");
            }

            switch (eqSource)
            {
                case EqualizerSourceE.EQualizer:
                    laneStr += 1;
                    break;

                case EqualizerSourceE.EQualizer2:
                    laneStr += 2;
                    break;

                case EqualizerSourceE.EQualizer3:
                    laneStr += 3;
                    break;

                case EqualizerSourceE.EQualizer4:
                    laneStr += 4;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
            return laneStr;
        }

        /// <summary>
        /// Set the state of the various equalizer CTLE/DFE.
        /// </summary>
        /// <param name="state">The state of the equalizer.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualizationTapState(bool state, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            var lane = GetLaneIdentifier(eqSource) + ":STATe " + state.ToScpiString();
            this.SendCommand(lane);
        }

        /// <summary>
        /// Set the equalizer location(Device or Host).
        /// </summary>
        /// <param name="location">The location of the equalizer.</param>
        /// <param name="eqSource">The lane in which the location is to be set to.</param>
        public void SetEqualizerLocation(EqualizerLocationE location, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            var lane = GetLaneIdentifier(eqSource) + ":EQUalizer:LOCation " + location.ToScpiString();
            this.SendCommand(lane);
        }

        #region Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes

        /// <summary>
        /// Filter out higher frequency attributes.
        /// </summary>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtleUsbFilterType(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                SendCommand(":SPR:CTL:NUMP USB31");
            }
            else
            {
                // the parameter type anyway is ignored by the scope, no need to expose to user
                var command = GetLaneIdentifier(eqSource) + ":EQUalizer:CTLE:NUMPoles USB31 ";
                SendCommand(command);
            }
        }

        /// <summary>
        /// Set vertical mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtleVerticalMode(VerticalScaleModeE mode, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
                SendCommand(":SPR:CTL:VERT " + mode);
            }
            else
            {
                var command = GetLaneIdentifier(eqSource) + ":VERTical " + mode;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Set vertical offset.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtleVerticalOffset(double offset, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
                SendCommand(":SPR:CTL:VERT:OFFS " + offset);
            }
            else
            {
                var command = GetLaneIdentifier(eqSource) + ":VERTical:OFFSet " + offset;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Set vertical range.
        /// </summary>
        /// <param name="range">Vertical range in V values.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtleVerticalRange(double range, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
                SendCommand(":SPR:CTL:VERT:RANG " + range);
            }
            else
            {
                var command = GetLaneIdentifier(eqSource) + ":VERTical:RANGe " + range;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Get vertical range.
        /// </summary>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        /// <returns>The range.</returns>
        public double GetEqualCtleVerticalRange(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                return QueryDouble("Get CTLE Vertical Range", ":SPR:CTL:VERT:RANG?");
            }

            var command = GetLaneIdentifier(eqSource) + ":VERTical:RANGe?";
            return QueryDouble("Get CTLE Vertical Range", command);
        }

        /// <summary>
        /// Get vertical offset.
        /// </summary>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        /// <returns>The offset.</returns>
        public double GetEqualCtleVerticalOffset(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                return QueryDouble("Get CTLE Vertical Offset", ":SPR:CTL:VERT:OFFS?");
            }

            var command = GetLaneIdentifier(eqSource) + ":VERTical:OFFSet?";
            return QueryDouble("Get CTLE Vertical Offset", command);
        }

        /// <summary>
        /// Set source of equalizer.
        /// </summary>
        /// <param name="ctleSource">The source.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtleSource(ScopeSourceE ctleSource, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // we can't control which eq we have (CTLv1 or CTLEv2) this is determined by the fw and SPA files
                SendCommand(":SPR:CTL:SOUR " + ctleSource);
            }
            else
            {
                var command = GetLaneIdentifier(eqSource) + ":SOUR " + ctleSource;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Set pole 1 corner frequency.
        /// </summary>
        /// <param name="pole1">Pole 1 corner frequency in hertz.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtlePole1(double pole1, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
                SendCommand(":SPR:CTL:P1 " + pole1);
            }
            else
            {
                var command = GetLaneIdentifier(eqSource) + ":EQUalizer:CTLE:P1 " + pole1;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Set pole 2 corner frequency.
        /// </summary>
        /// <param name="pole2">Pole 2 corner frequency in hertz.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtlePole2(double pole2, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
                SendCommand(":SPR:CTL:P2 " + pole2);
            }
            else
            {
                var command = GetLaneIdentifier(eqSource) + ":EQUalizer:CTLE:P2 " + pole2;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Set pole 3 corner frequency.
        /// </summary>
        /// <param name="pole3">Pole 3 corner frequency in hertz.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtlePole3(double pole3, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
                SendCommand(":SPR:CTL:P3 " + pole3);
            }
            else
            {
                var command = GetLaneIdentifier(eqSource) + ":EQUalizer:CTLE:P3 " + pole3;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Set DC gain level.
        /// </summary>
        /// <param name="dcGain">DC gain in dB.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtleDcGain(double dcGain, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
                SendCommand(":SPR:CTL:DCG " + dcGain);
            }
            else
            {
                var command = GetLaneIdentifier(eqSource) + ":EQUalizer:CTLE:DCG " + dcGain;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Set AC gain level.
        /// </summary>
        /// <param name="acGain">AC gain in dB.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtleAcGain(double acGain, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
                SendCommand(":SPR:CTL:ACG " + acGain);
            }
            else
            {
                var command = GetLaneIdentifier(eqSource) + ":EQUalizer:CTLE:ACG " + acGain;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Set data rate value.
        /// </summary>
        /// <param name="dataRate">Data rate in Hz.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtleDataRate(double dataRate, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
                SendCommand(":SPR:CTL:RAT " + dataRate);
            }
            else
            {
                var command = GetLaneIdentifier(eqSource) + ":EQUalizer:CTLE:RATE " + dataRate;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Set the number of poles.
        /// </summary>
        /// <param name="nPoles">The n poles.</param>
        /// <exception cref="System.ArgumentException">Currently only 2 or 3 poles are supported!</exception>
        public void SetEqualCtleNumberOfPoles(int nPoles, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (nPoles != 2 && nPoles != 3)
            {
                throw new ArgumentException("Currently only 2 or 3 poles are supported!");
            }

            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
                SendCommand(":SPR:CTL:NUMP POLE" + nPoles);
            }
            else
            {
                string command = this.GetLaneIdentifier(eqSource) + ":EQUalizer:CTLE:NUMP POLE" + nPoles;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Set zero frequency.
        /// </summary>
        /// <param name="zero">Zero frequency in hertz.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetEqualCtleZero(double zero, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            if (InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
            {
                // Continuous-Time Linear Equalizer (CTLE) On 90000 Series X-Series Oscilloscopes
                SendCommand(":SPR:CTL:ZER " + zero);
            }
            else
            {
                var command = GetLaneIdentifier(eqSource) + ":EQUalizer:CTLE:Z1 " + zero;
                SendCommand(command);
            }
        }

        /// <summary>
        /// Copy equalizer to other equalizer.
        /// </summary>
        /// <param name="eqDes">The eq destination.</param>
        /// <param name="eqSource">The state which the equalizer is to be set.</param>
        public void SetCtleCopyTo(EqualizerSourceE eqDes, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            var source = this.GetLaneIdentifier(eqSource);
            var destination = this.GetLaneIdentifier(eqDes);
            // The leading colon is stripped from the destination, because it follows ":COPY " as a
            // plain argument. Example: ":LANE1:COPY LANE2".
            var command = source + ":COPY " + destination.TrimStart(':');
            this.SendCommand(command);
        }
        #endregion

        /// <summary>
        /// This is call for both CTLE and DFE state.
        /// Both require one equalizer turn on.
        /// </summary>
        public void SetCtleState(bool ctleState, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer)
        {
            // The same flag is passed for both the CTLE and DFE state, so the two are always
            // turned on or off together.
            this.SetCtleState(ctleState, ctleState, eqSource);
        }
    }
    #endregion
}
