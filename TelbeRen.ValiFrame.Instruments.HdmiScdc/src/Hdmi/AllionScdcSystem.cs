/*
 * Drives an SCDC controller through text commands and turns its replies into EDID bytes, SCDC
 * register bytes, scrambling, status, update and link-training flags, and character error counts.
 * Every operation goes through m_AllionController.SendCommand. Each reply is split on CRLF, often
 * also on ':', and then read by token position or by a label substring, so a change in reply
 * layout shows up as index or parse exceptions. m_Config holds addresses, timing and the FRL rate
 * code, and that code decides whether a fourth lane error count is read. After Connect, Start
 * optionally checks SCDC support and reads character errors once; GetCounter then reports either
 * the SCDC error total with a bit count fixed at 1, or the m_OfflineBerReader counts, as
 * UseScdcControllerAsErrorCounter selects.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Logging;
using TelbeRen.ValiFrame.SerialBusProducts.HdmiProduct.ScdcWrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    /// <summary>
    /// Class holding a single Configuration information of an HDMI SCDC attached set of hardware
    /// </summary>
    [Serializable]
    public struct HdmiScdcConfigurationInfo
    {
        /// <summary>
        /// I2C speed
        /// </summary>
        public int BitRate;

        /// <summary>
        /// Type of pull up functionality
        /// </summary>
        public TotalPhaseAardvarkPullUpE I2cpullup;

        /// <summary>
        /// Timeout in [ms]
        /// </summary>
        public int Timeout;

        /// <summary>
        /// Slave Adress of EDID
        /// </summary>
        public byte EdidSlaveAdress;

        /// <summary>
        /// Slave Adress of SCDC
        /// </summary>
        public byte ScdcSlaveAdress;

        /// <summary>
        /// SCDC FRL rate byte code
        /// </summary>
        public byte FrlRate;

        /// <summary>
        /// Check SCDC availability 
        /// </summary>
        public bool CheckScdcAvailibility;

        /// <summary>
        /// Time in [ms] to decide on which type of error we have; the one with 5V off or actual SCDC character error detection
        /// </summary>
        public int Cycle5VoffTime;

        /// <summary>
        /// Inits with some default values
        /// </summary>
        public void InitDefault()
        {
            // Defaults are 100 for the I2C speed, both pull-ups, a 1000 ms timeout and the usual
            // DDC addresses in 7-bit form, 0x50 for EDID and 0x54 for SCDC. FRL rate code 0 means
            // ReadCed also expects a fourth error count, Start skips the availability check, and
            // Cycle5V waits 1500 ms after each 5V switch.
            BitRate = 100;
            I2cpullup = TotalPhaseAardvarkPullUpE.I2cPullUp_Both;
            Timeout = 1000;
            EdidSlaveAdress = 0x50;
            ScdcSlaveAdress = 0x54;
            FrlRate = 0;
            CheckScdcAvailibility = false;
            Cycle5VoffTime = 1500;
        }

    }

    /// <summary>
    /// HDMI SCDC system wrapping an Allion Scdc Controller.
    /// </summary>
    public class AllionScdcSystem:HdmiScdcSystem
    {
        /// <summary>
        /// Replies are split into lines on CRLF. Most parsers also split on ':', so a 'label:
        /// value' line yields the label and the value as separate tokens, with the value keeping
        /// its leading space; that is why the parsers call Trim.
        /// </summary>
        const string ResponseSeperator = "\r\n";

        /// <summary>
        /// The property overrides below read and write this value directly, and ApplyConfiguration
        /// replaces it as a whole.
        /// </summary>
        AllionScdcConfigurationInfo m_Config;
        /// <summary>
        /// Holds the result of the last SCDC availability check, set by
        /// CheckVSDBforSCDCavailability and by Start.
        /// </summary>
        bool m_ScdcAvailable;
        /// <summary>
        /// Starts as a local controller; Connect(address) swaps in a remote proxy, and every
        /// command in this class goes to whichever instance is held here.
        /// </summary>
        IAllionScdcController m_AllionController = new AllionScdcController();
        /// <summary>
        /// When true, character errors come from the SCDC controller. When false, Init and
        /// GetCounter hand over to m_OfflineBerReader, and Start reads no errors.
        /// </summary>
        bool m_UseScdcControllerAsErrorCounter = true;
        /// <summary>
        /// m_Config gets its defaults here, and they stay in force until ApplyConfiguration
        /// replaces them.
        /// </summary>
        public AllionScdcSystem(): base("HdmiAllionI2cSystem")
        {
            m_Config.InitDefault();
        }

        /// <inheritdoc />
        public override double BitsPerFrame
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Flag for checking connection to an Allion Scdc Controller
        /// </summary>
        public override bool Connected
        {
            get
            {
                // Reports false rather than throwing when no controller instance is held.
                return m_AllionController != null && m_AllionController.Connected;
            }
        }

        /// <inheritdoc />
        public override double CountedBitsPerFrame
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <inheritdoc />
        public override byte HdmiI2cScdcSlaveAddress
        {
            get { return m_Config.ScdcSlaveAdress; }
            set { m_Config.ScdcSlaveAdress = value; }
        }

        /// <inheritdoc />
        public override byte HdmiI2cEdidslaveAddress
        {
            get { return m_Config.EdidSlaveAdress; }
            set { m_Config.EdidSlaveAdress = value; }
        }

        /// <inheritdoc />
        public override byte FrlRateByteCode
        {
            get { return m_Config.FrlRate; }
            set { m_Config.FrlRate = value; }
        }

        /// <inheritdoc />
        public override int Cycle5VoffTime
        {
            get { return m_Config.Cycle5VoffTime; }
            set { m_Config.Cycle5VoffTime = value; }
        }

        /// <inheritdoc />
        public override bool UseScdcControllerAsErrorCounter
        {
            get
            {
                return m_UseScdcControllerAsErrorCounter;
            }

            set
            {
                m_UseScdcControllerAsErrorCounter = value;
            }
        }

        /// <inheritdoc />
        public override bool CheckScdcAvailibility
        {
            get
            {
                return m_Config.CheckScdcAvailibility;
            }

            set
            {
                m_Config.CheckScdcAvailibility = value;
            }
        }

        /// <summary>
        /// The current instrument's configuration
        /// </summary>
        public AllionScdcConfigurationInfo HdmiScdcConfiguration
        {
            get { return m_Config; }
        }

        /// <summary>
        /// Applies a configuration to the instrument.
        /// </summary>
        /// <param name="hdmiScdcConfiguration"></param>
        public void ApplyConfiguration(AllionScdcConfigurationInfo hdmiScdcConfiguration)
        {
            // Only stores the value and sends no command; the stored FRL rate code is read later
            // by ReadCed through FrlRateByteCode.
            m_Config = hdmiScdcConfiguration;
        }

        /// <inheritdoc />
        public override bool CheckVSDBforSCDCavailability()
        {
            // Reset first, so a reply that fails to parse leaves the flag false.
            m_ScdcAvailable = false;
            // For a reply such as 'scdcp?\r\nSCDC_Present: 1\r\n', the tokens are 'scdcp?',
            // 'SCDC_Present' and ' 1', so index 2 trims to '1' and SCDC counts as present. Any
            // other value gives false, and fewer than three tokens throws
            // IndexOutOfRangeException.
            var lines = m_AllionController.SendCommand("scdcp?").Split(new string[] { ResponseSeperator, ":" }, StringSplitOptions.RemoveEmptyEntries);
            m_ScdcAvailable = (lines[2].Trim() == "1");
            return m_ScdcAvailable;
        }

        /// <summary>
        /// Connects to the instrument, applying a configuration, if one has been previously loaded (via <c>ApplyConfiguration</c>).
        /// </summary>
        public override void Connect()
        {
            // Connected is false when the controller is null, so a held but closed controller can
            // be reopened while an open one cannot.
            if (Connected)
                throw new InvalidOperationException("Cannot connect while being already connected");

            try
            {
                // If connecting fails, the catch below tries to disconnect to release whatever was
                // opened, ignores any error from that, and rethrows the original exception with
                // its stack trace.
                m_AllionController.Connect();
                //If a configuration has been loaded, apply it.
                ApplyConfiguration(m_Config);
            }
            catch
            {
                try { m_AllionController.Disconnect(); }
                catch { }
                throw;
            }
        }

        /// <summary>
        /// Connects to the remote instrument, applying a configuration, if one has been previously loaded (via <c>ApplyConfiguration</c>).
        /// </summary>
        public override void Connect(string address)
        {
            if (Connected)
                throw new InvalidOperationException("Cannot connect while being already connected");

            // An invalid address throws before the held controller is replaced, so the previous
            // instance stays. A valid address replaces it with a remote proxy for the rest of this
            // object's life, including later calls to the parameterless Connect.
            if (VFRemoting.IsValidServerAddress(address))
            {
                m_AllionController = VFRemoting.GetRemoteObject<RemoteConnectionAllionScdcController>(address);
            }
            else
            {
                throw new FormatException("Cannot connect to remote HDMI Scdc controller. Address is invalid!");
            }

            try
            {
                // Same failure handling as the parameterless Connect: a best-effort disconnect,
                // then the original exception is rethrown.
                m_AllionController.Connect();
                //If a configuration has been loaded, apply it.
                ApplyConfiguration(m_Config);
            }
            catch
            {
                try { m_AllionController.Disconnect(); }
                catch { }
                throw;
            }
        }

        /// <inheritdoc />
        public override void Cycle5V()
        {
            // Master mode is ensured before 5V is switched. Each wait blocks the calling thread
            // for Cycle5VoffTime ms, so with the default 1500 ms the call takes about 3 s plus
            // command time.
            SetMasterMode();
            m_AllionController.SendCommand("5voff");
            Thread.Sleep(Cycle5VoffTime);
            m_AllionController.SendCommand("5von");
            // The call returns only after 5V has been back on for Cycle5VoffTime ms.
            Thread.Sleep(Cycle5VoffTime);
        }

        /// <inheritdoc />
        public override void Disconnect()
        {
            if (m_AllionController != null)
            {
                m_AllionController.Disconnect();
            }
        }

        /// <inheritdoc />
        public override void GetCharacterErrors(out double bitCounter, out double errorCounter, out CharacterError cer)
        {
            // Counts come straight from the SCDC reply with no checksum check, so callers must
            // inspect cer.ChecksumValid themselves. Unlike GetCounter, this path ignores
            // UseScdcControllerAsErrorCounter.
            cer = new CharacterError();
            GetErrorsFromScdc(out bitCounter, out errorCounter, out cer);
        }

        /// <inheritdoc />
        public override void GetCounter(out double bitCounter, out double errorCounter)
        {
            CharacterError cer;
            // Delegates to the three-output overload and drops the character error detail, so the
            // checksum exception can escape here too.
            GetCounter(out bitCounter, out errorCounter, out cer);
        }

        /// <inheritdoc />
        public override void GetCounter(out double bitCounter, out double errorCounter, out CharacterError cer)
        {
            cer = new CharacterError();
            // On the controller path bitCounter is fixed at 1, so the error ratio equals
            // cer.AllErrors; an AllErrors of 8 gives 8/1.
            if (m_UseScdcControllerAsErrorCounter)
            {
                GetErrorsFromScdc(out bitCounter, out errorCounter, out cer);
                // An invalid checksum throws FormatException instead of returning counts, so a
                // corrupted reply never reaches the caller as a count.
                if (cer.ChecksumValid)
                    {
                        double TotalErrors = cer.AllErrors;
                        errorCounter = TotalErrors;
                        bitCounter = 1;
                }
                else
                    throw new FormatException("Checksum of Character Error Detection is errornous, cannot judge error detection");
               
            }
            else
            {
                // On the offline path the counts come from m_OfflineBerReader, which Init prepares
                // only in this mode.
                m_OfflineBerReader.GetCounter(out bitCounter, out errorCounter);
            }
        }

        void GetErrorsFromScdc(out double bitCounter, out double errorCounter, out CharacterError cer)
        {
            // Each call sends one 'ced0123?' query. cer carries the lane counts, the checksum and
            // ChecksumValid, while errorCounter is cer.AllErrors.
            CharacterError t_CharacterError = ReadCharacterError();
            cer = t_CharacterError;

            errorCounter = cer.AllErrors;
            bitCounter = 1;
        }
        /// <inheritdoc />
        public override bool GetReadCounterWithoutStopSupported()
        {
            // Every read is a separate controller query, so counters can be read without stopping.
            return true;
        }

        /// <summary>
        /// Initializes the instrument.
        /// </summary>
        public override void Init(string mode)
        {
            // Only the offline reader needs initialising; in controller mode the mode string is
            // ignored.
            if (!m_UseScdcControllerAsErrorCounter)
            {
                m_OfflineBerReader.Init(mode);
            }
        }

        /// <inheritdoc />
        public override void LoadConfiguration(string filename)
        {
        }

        /// <inheritdoc />
        public override CharacterError ReadCharacterError()
        {
            CharacterError cer = new CharacterError();

            //sending command to controller for character error detection & checksum in one go
            var AllLines = m_AllionController.SendCommand("ced0123?").Split(new string[] { ResponseSeperator }, StringSplitOptions.RemoveEmptyEntries);
            // ReadCed fills the lane counts and Checksum and returns the parsed counts, which
            // ChecksumValidity then sums.
            IEnumerable<ushort> errorCountUInts = ReadCed(ref cer, AllLines);

            // The returned value is the one carrying ChecksumValid.
            return ChecksumValidity(cer, errorCountUInts);
        }

        /// <inheritdoc />
        public override ScdcWrapper.CedValidBits CheckCedValidBits()
        {
            // ced0123? command and then reading the errorCountLine
            var AllLines = m_AllionController.SendCommand("ced0123?").Split(new string[] { ResponseSeperator }, StringSplitOptions.RemoveEmptyEntries);
            // Each line containing 'Valid' gives its last tab-separated field as hex, and any
            // nonzero value means valid. The first four matches map to lanes 0 to 3 in reply
            // order; fewer than four throws ArgumentOutOfRangeException.
            IEnumerable<ushort> t_uVal1 = AllLines
                .Where(line => line.Contains("Valid"))
                .Select(errorCountLine =>
                                Convert.ToUInt16(errorCountLine.Split(new[] { '\t' })
                                    .Last(), 16));
            ScdcWrapper.CedValidBits t_CEDValidBits = new ScdcWrapper.CedValidBits();
            t_CEDValidBits.Ch0_Ln0_Valid = Convert.ToBoolean(t_uVal1.ElementAt(0));
            t_CEDValidBits.Ch1_Ln1_Valid = Convert.ToBoolean(t_uVal1.ElementAt(1));
            t_CEDValidBits.Ch2_Ln2_Valid = Convert.ToBoolean(t_uVal1.ElementAt(2));
            t_CEDValidBits.Ln3_Valid = Convert.ToBoolean(t_uVal1.ElementAt(3));

            return t_CEDValidBits;
        }

        /// <summary>
        /// Check the validity of the checksum
        /// </summary>
        /// <param name="cher"></param>
        /// <param name="errorCountUInts"></param>
        /// <returns></returns>
        static CharacterError ChecksumValidity(CharacterError cher, IEnumerable<ushort> errorCountUInts)
        {
            // The checksum is valid when the low byte of the sum of all error-count bytes plus the
            // checksum byte is zero. For example, counts 0x0001, 0x0002, 0x0003 and checksum 0xFA
            // sum to 0x100, so the low byte is 0x00 and the checksum passes. Each count is split
            // into its low and high byte, and both bytes are added.
            int sum = 0;
            // Count and ElementAt re-run the lazy query from ReadCed on each access. Every parsed
            // count is summed, including a fourth count in FRL modes 1 and 2, where ReadCed leaves
            // Data3 unset.
            for (int i = 0; i < errorCountUInts.Count(); i++)
                sum += (errorCountUInts.ElementAt(i) & 0xFF) + (errorCountUInts.ElementAt(i) >> 8);
            sum += cher.Checksum;
            // If one count is off by one, such as 0x0004 instead of 0x0003 in the example above,
            // the sum becomes 0x101, the low byte is 0x01 and ChecksumValid is false.
            int last8 = sum & 0xFF;
            // ChecksumValid is set on the parameter and handed back, so callers must use the
            // returned value.
            cher.ChecksumValid = (last8 == 0);
            return cher;
        }
        /// <summary>
        /// Lines are found by label, not position. At least three 'Error Count Bits' lines and one
        /// 'Checksum' line are required, and four count lines unless FrlRateByteCode is 1 or 2;
        /// otherwise ElementAt throws.
        /// </summary>
        private IEnumerable<ushort> ReadCed(ref CharacterError cher, string[] responseLines)
        {
            // Each count is the last tab-separated field read as hex, so a line ending in '\t01A3'
            // gives 0x01A3 = 419. The query is lazy and is returned unevaluated, so later reads
            // parse the lines again.
            IEnumerable<ushort> errorCountUInts = responseLines
                .Where(line => line.Contains("Error Count Bits"))
                .Select(errorCountLine =>
                                Convert.ToUInt16(errorCountLine.Split(new[] { '\t' })
                                    .Last(), 16));
            cher.Data0 = errorCountUInts.ElementAt(0);
            cher.Data1 = errorCountUInts.ElementAt(1);
            cher.Data2 = errorCountUInts.ElementAt(2);

            // The checksum field can carry more text after a space, so only the first
            // space-separated part of the last tab field is parsed; a field '3C xyz' yields 0x3C.
            IEnumerable<byte> checksum8Bit = responseLines
                .Where(line => line.Contains("Checksum"))
                .Select(checkSumLine =>
                Convert.ToByte(checkSumLine.Split(new[] { '\t' })
                .Last().Split(new[] { ' ' }).First(), 16));

            cher.Checksum = checksum8Bit.ElementAt(0);

            // The stored code decides this, not a device query, so it must match the active link;
            // with the default 0, four counts are required.
            if ((FrlRateByteCode != 0x1 && FrlRateByteCode != 0x2)) //no Data3 available in these modes
                cher.Data3 = errorCountUInts.ElementAt(3);

            return errorCountUInts;
        }

        /// <inheritdoc />
        public override Byte[] ReadEdid()
        {
            // Master mode is set first, then a single 'edid?' reply is parsed; the token after the
            // 'Segment Pointer Total Count' label gives the number of segments.
            SetMasterMode();

            List<string> EDID = m_AllionController.SendCommand("edid?").Split(new string[] { ResponseSeperator, ":" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // If the label is missing, FindIndex returns -1, so the index becomes 0 and the first
            // token is parsed as the count.
            int numOfSegments = Convert.ToInt32(EDID[EDID.FindIndex(x=>x.Equals("Segment Pointer Total Count"))+1]);

            List<byte> tmp = new List<byte>();
            // Segments are numbered from 1 to match the overload's blockNumber. A count of 2 reads
            // the first and second 'Segment Pointer' sections and joins them in order.
            for (int i = 1; i <= numOfSegments; i++)
            {
                byte[] oneSegment = ReadEdid(EDID, i);
                tmp.AddRange(oneSegment);
            }

            return tmp.ToArray();
        }

        /// <summary>
        /// Reads one specified block of an Edid 
        /// </summary>
        /// <param name="edid">EDID list of strings containing all the info</param>
        /// <param name="blockNumber">block number that has to be read from the EDID</param>
        /// <returns></returns>
        byte[] ReadEdid(List<string> edid, int blockNumber = 1)
        {
            // Finds the blockNumber-th token equal to 'Segment Pointer' and adds 4 (a unary plus
            // on 4), skipping the label and the three tokens after it. A blockNumber beyond the
            // number of such tokens throws ArgumentOutOfRangeException.
            int offset =  edid
                    .Select((b, i) => b.Equals("Segment Pointer") ? i : -1)
                    .Where(i => i != -1)
                    .ElementAt((blockNumber - 1))
                    + +4;

            var allBytes = new List<byte>();
            // Sixteen consecutive tokens form one segment. Each token drops its first four
            // characters and is parsed as single-space-separated hex bytes, so 16 fields per token
            // give 256 bytes per segment.
            var blockData = edid.GetRange(offset, 16);
            foreach (string data in blockData)
            {
                byte[] help = new byte[16];
                help = data.Substring(4).Split(' ').Select(x => Convert.ToByte(x, 16)).ToArray();
                allBytes.AddRange(help);
            }

            return allBytes.ToArray();
        }
        /// <inheritdoc />
        public override FLT_Ltp_Request ReadLinkTrainingPatternRequests()
        {
            // Each reply line contributes its last space-separated token. Index 0 is skipped and
            // indexes 1 to 4 are lanes 0 to 3, parsed as decimal Int16, so fewer than five lines
            // throws IndexOutOfRangeException and a hex value such as 'A' throws FormatException.
            var LTPLines = m_AllionController.SendCommand("ltp_req?").Split(new string[] { ResponseSeperator }, StringSplitOptions.RemoveEmptyEntries);
            
            var LTPBytes = new string[LTPLines.Length];
            for (int i = 0; i < LTPLines.Length; i++)
            {
                LTPBytes[i] = LTPLines[i].Split(new[] { ' ' }).Last();
            }
            return new FLT_Ltp_Request()
            {
                Lane0_Request = GetFrlPatternTypeFromRegisterValue(Convert.ToInt16(LTPBytes[1])),
                Lane1_Request = GetFrlPatternTypeFromRegisterValue(Convert.ToInt16(LTPBytes[2])),
                Lane2_Request = GetFrlPatternTypeFromRegisterValue(Convert.ToInt16(LTPBytes[3])),
                Lane3_Request = GetFrlPatternTypeFromRegisterValue(Convert.ToInt16(LTPBytes[4]))
            };
        }

        /// <inheritdoc />
        public override byte[] ReadScdc()
        {
            SetMasterMode();

            var allBytes = new List<byte>();
            var buffer = m_AllionController.SendCommand("scdc?");
            try
            {
                // Any parse failure in this block, including too few tokens for GetRange, is
                // logged with the raw reply and rethrown wrapped with one message.
                List<string> instLines = buffer.Split(new string[] { ResponseSeperator, ":" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                List<string> lines = instLines.GetRange(4, 16); //we only need the bytes in controller response from 4th position to 20th 
                foreach (string line in lines)
                {
                    byte[] dataLine = new byte[16];
                    // Each token drops its first four characters and is parsed as
                    // single-space-separated hex bytes; 16 tokens of 16 fields give a 256-byte
                    // SCDC image.
                    dataLine = line.Substring(4).Split(' ').Select(x => Convert.ToByte(x, 16)).ToArray();
                    allBytes.AddRange(dataLine);
                }
            }
            catch(Exception e)
            {
                VFLogger.Instance.Internal( "SCDC response: " + buffer );
                throw new Exception( "SCDC returned unexpected data.",e );
            }
            return allBytes.ToArray();
        }

        /// <inheritdoc />
        public override void ReadScramblingAndClkRatioBits(out bool scrambling, out bool clkRatio40)
        {
            // Both outputs stay false when a reply fails CheckResponseForNoErrors, so false can
            // mean either that the bit is clear or that the query failed.
            scrambling = clkRatio40 = false;

            SetMasterMode();

            var buffer = m_AllionController.SendCommand("scrambling_enable?");
            if (CheckResponseForNoErrors(buffer, "scrambling_enable?"))
            {
                string[] line = buffer.Split(new string[] { ResponseSeperator, ":" }, StringSplitOptions.RemoveEmptyEntries);
                // Token 2 is the value after the first ':'; only '1' counts as set.
                scrambling = (line[2].Trim() == "1");
            }

            // This query runs even if the scrambling query failed, so each output is judged on its
            // own reply.
            buffer = m_AllionController.SendCommand("tmds_bit_clock_ratio?");
            if(CheckResponseForNoErrors(buffer, "tmds_bit_clock_ratio?"))
            {
                string[] line = buffer.Split(new string[] { ResponseSeperator, ":" }, StringSplitOptions.RemoveEmptyEntries);
                clkRatio40 = (line[2].Trim() == "1");
            }
        }

        /// <inheritdoc />
        public override void ReadScramblingStatus(out bool status)
        {
            // A rejected reply leaves status false, and only a token 2 of '1' makes it true.
            status = false;

            SetMasterMode();
            var buffer = m_AllionController.SendCommand("ss?");
            if (CheckResponseForNoErrors(buffer, "ss?"))
            {
                string[] line  = buffer.Split(new string[] { ResponseSeperator, ":" }, StringSplitOptions.RemoveEmptyEntries);
                status = (line[2].Trim() == "1");
            }
        }

        /// <inheritdoc />
        public override void ResetDut()
        {
            // Resetting the device is a full 5V off/on cycle with two Cycle5VoffTime waits.
            Cycle5V();
        }

        /// <inheritdoc />
        public override void SaveConfiguration(string filename)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Set the check to master mode 
        /// </summary>
        public void SetMasterMode()
        {
            // Only the 'Slave' substring is checked; any other reply, including an error, leaves
            // the mode unchanged, so the call costs one query when already master.
            if (m_AllionController.SendCommand("mode?").Contains("Slave"))
            {
                m_AllionController.SendCommand("master");
            }
        }

        /// <summary>
        /// Check the Hpd high or low active
        /// </summary>
        public void HpdCheck()
        {
            m_AllionController.SendCommand("hpd?");
        }

        /// <summary>
        /// Set if max frl rate
        /// </summary>
        public void MaxFrlRate()
        {
            m_AllionController.SendCommand("maxfrlr?");
        }
        /// <summary>
        /// Check if we have SCDC present
        /// </summary>
        public void ScdcPresent()
        {
            // Updates m_ScdcAvailable through the 'scdcp?' query and discards the returned value.
            CheckVSDBforSCDCavailability();
        }

        /// <summary>
        /// Get the version of the sink
        /// </summary>
        public void ScdcSinkVersion()
        {
            m_AllionController.SendCommand("sinkver?");
        }

        /// <summary>
        /// Manually create the ready flag is needed for retraining 
        /// to signal to the source that it can check the FRL rate
        /// </summary>
        public void FltReady()
        {
            m_AllionController.SendCommand("flt_ready?");
        }

        /// <inheritdoc />
        public override void SetFrlRate(bool fltReady, byte frlRateByteCode)
        {
            // If FRL is supported, rate is set after LTP.
            if (fltReady)
                FrlRateByteCode = frlRateByteCode;
            else
                FrlRateByteCode = 0;

            // The stored code becomes 0 when fltReady is false, while the given code is always
            // sent, in decimal. For example, (false, 3) stores 0 and sends 'sink_config1 3 0', and
            // ReadCed then expects four error counts.
            m_AllionController.SendCommand("sink_config1 "+ frlRateByteCode.ToString()+" 0");
        }

        /// <inheritdoc />
        public override void SetFrlNoRetrain(byte frlNoRetrainByteCode)
        {
            // Only code 2 enables no-retrain: 2 sends 'flt_nr 1', and every other value sends
            // 'flt_nr 0'.
            string noRetrainValue = (frlNoRetrainByteCode == 2) ? "1" : "0";

          m_AllionController.SendCommand("flt_nr "+noRetrainValue);
        }

        /// <inheritdoc />
        public override UpdateFlags ReadUpdateFlags()
        {
            bool fltUpdate, frlStart;
            // Each reply is trimmed and its last space-separated token parsed as a decimal
            // integer, with nonzero meaning set. A reply ending in ' 1' gives true, and a
            // non-numeric token throws FormatException.
            fltUpdate = Convert.ToBoolean(Convert.ToInt32(m_AllionController.SendCommand("flt_update?").Trim().Split(new char[] { ' ' }).Last()));
            frlStart = Convert.ToBoolean(Convert.ToInt32(m_AllionController.SendCommand("frl_start?").Trim().Split(new char[] { ' ' }).Last()));

            return new UpdateFlags()
            {
                FLT_update = fltUpdate,
                FRL_start = frlStart
            };
        }

        /// <inheritdoc />
        public override StatusFlags ReadStatusFlags()
        {

            //check locked 0,1,2 & 3
            var AllLines = m_AllionController.SendCommand("status_flags0?").Split(new string[] { ResponseSeperator }, StringSplitOptions.RemoveEmptyEntries);
            // Lines containing 'Locked:' give lock bits from their last space-separated token as
            // hex. The first four in reply order map to lanes 0 to 3, and fewer than four throws
            // ArgumentOutOfRangeException.
            IEnumerable<ushort> lockedFlags = AllLines
                .Where(line => line.Contains("Locked:"))
                .Select(lockedLine =>
                                Convert.ToUInt16(lockedLine.Split(new[] { ' ' })
                                    .Last(), 16));
            StatusFlags retval = new StatusFlags();
            retval.Ch0_Ln0_Locked = Convert.ToBoolean(lockedFlags.ElementAt(0));
            retval.Ch1_Ln1_Locked = Convert.ToBoolean(lockedFlags.ElementAt(1));
            retval.Ch2_Ln2_Locked = Convert.ToBoolean(lockedFlags.ElementAt(2));
            retval.Ch3_Ln3_Locked = Convert.ToBoolean(lockedFlags.ElementAt(3));

            //check FltReady flag
            IEnumerable<ushort> fltReadyFlag = AllLines
                .Where(line => line.Contains("FLT_ready:"))
                .Select(fltReadyFlagLine =>
                                Convert.ToUInt16(fltReadyFlagLine.Split(new[] { ' ' })
                                    .Last(), 16));
            // Only the first 'FLT_ready:' line is used; if none exists, ElementAt throws.
            retval.FltReady = Convert.ToBoolean(fltReadyFlag.ElementAt(0));

            //check Clock Detected flag
            IEnumerable<ushort> clockDetectedFlag = AllLines
                .Where(line => line.Contains("Clock_Detected:"))
                .Select(clockDetectFlagLine =>
                                Convert.ToUInt16(clockDetectFlagLine.Split(new[] { ' ' })
                                    .Last(), 16));
            // The same rule applies to 'Clock_Detected:'. All three lookups use the same
            // 'status_flags0?' reply, so the flags come from one snapshot.
            retval.Clock_Detected = Convert.ToBoolean(clockDetectedFlag.ElementAt(0));


            return retval;
        }

        /// <inheritdoc />
        public override void SetOutput(bool enable)
        {
            // Enabling switches to master before turning 5V on; disabling only turns 5V off and
            // leaves the mode as it is.
            if (enable)
            {
                m_AllionController.SendCommand("master");
                m_AllionController.SendCommand("5von");
            }
            else
                m_AllionController.SendCommand("5voff");
        }

        /// <inheritdoc />
        public override void SetRR_Enable(bool enable)
        {
            throw new NotImplementedException("The controller does not support SCDC Read Request");
        }

        /// <inheritdoc />
        public override void SetScrambling(bool enable, bool pixelToClockRatio1to40)
        {
            // 'sd' always goes first. After it, (true, false) sends 'se1', (false, true) sends
            // 'cr', (true, true) sends 'se', and (false, false) stops after 'sd'.
            m_AllionController.SendCommand("sd");
            if (enable && !pixelToClockRatio1to40)
                m_AllionController.SendCommand("se1");
            if (!enable & pixelToClockRatio1to40)
                m_AllionController.SendCommand("cr");
            if (enable & pixelToClockRatio1to40)
                m_AllionController.SendCommand("se");
        }

        /// <inheritdoc />
        public override void SetUpdateFlags(bool FltUpdate, bool FrlStart)
        {
            // Flags are only ever set: false sends nothing and leaves whatever the device holds.
            if(FltUpdate)
                m_AllionController.SendCommand("flt_update 1");
            if (FrlStart)
                m_AllionController.SendCommand("frl_start 1");
        }

        /// <inheritdoc />
        public override void Start()
        {
            // With the check off, SCDC is assumed present without a query. With it on, a reply
            // other than '1' makes Start throw NotSupportedException.
            if (CheckScdcAvailibility)
                m_ScdcAvailable = CheckVSDBforSCDCavailability();
            else
                m_ScdcAvailable = true;

            if (m_ScdcAvailable)
            {
                //sending command to controller clear the error count registers and store selected errors
                if (m_UseScdcControllerAsErrorCounter)
                {
                    // The returned counts and checksum result are discarded.
                    ReadCharacterError();
                }
            }
            else
                throw new NotSupportedException("DUT seems not to support SCDC Character Error Detection");
        }

        /// <inheritdoc />
        public override void Stop()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Checks if the allion response returned no errors
        /// </summary>
        /// <param name="response">The response string</param>
        /// <param name="command">The command that was used</param>
        /// <returns>Returns true if no error</returns>
        private bool CheckResponseForNoErrors( string response, string command )
        {
            // A reply is good only if it begins with the echoed command, ignoring case, and
            // contains no '[ERROR]' anywhere; 'SS?\r\nstatus: 1' passes for 'ss?'.
            return response.Trim().StartsWith( command , StringComparison.InvariantCultureIgnoreCase) && !response.Contains("[ERROR]");
        }
    }
}       
