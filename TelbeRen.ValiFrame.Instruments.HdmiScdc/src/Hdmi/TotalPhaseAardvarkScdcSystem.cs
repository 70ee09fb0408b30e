using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.SerialBusProducts.HdmiProduct.ScdcWrapper;
using TotalPhase;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    /// <summary>
    /// HDMI SCDC system wrapping a Total Phase Aardvark I2C adapter on the sink's DDC lines: the sink's
    /// SCDC registers and EDID are read and written over I2C, and its +5V is the adapter's target power.
    /// </summary>
    public class TotalPhaseAardvarkScdcSystem : HdmiScdcSystem
    {
        /// <summary>E-DDC segment pointer: selects the 256-byte EDID segment of the next read.</summary>
        const ushort EdidSegmentPointerAddress = 0x30;

        HdmiScdcConfigurationInfo m_Config;
        bool m_ScdcAvailable;
        ITotalPhaseAardvark m_Aardvark = new TotalPhaseAardvark();
        bool m_UseScdcControllerAsErrorCounter = true;

        public TotalPhaseAardvarkScdcSystem() : base("HdmiAardvarkI2cSystem")
        {
            m_Config.InitDefault();
        }

        /// <inheritdoc />
        public override double BitsPerFrame
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public override bool Connected
        {
            get { return m_Aardvark != null && m_Aardvark.Connected; }
        }

        /// <inheritdoc />
        public override double CountedBitsPerFrame
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public override byte HdmiI2cScdcSlaveAddress
        {
            get { return m_Config.ScdcSlaveAdress; }
            set { m_Config.ScdcSlaveAdress = value; }
        }

        public override byte HdmiI2cEdidslaveAddress
        {
            get { return m_Config.EdidSlaveAdress; }
            set { m_Config.EdidSlaveAdress = value; }
        }

        public override byte FrlRateByteCode
        {
            get { return m_Config.FrlRate; }
            set { m_Config.FrlRate = value; }
        }

        public override int Cycle5VoffTime
        {
            get { return m_Config.Cycle5VoffTime; }
            set { m_Config.Cycle5VoffTime = value; }
        }

        public override bool UseScdcControllerAsErrorCounter
        {
            get { return m_UseScdcControllerAsErrorCounter; }
            set { m_UseScdcControllerAsErrorCounter = value; }
        }

        public override bool CheckScdcAvailibility
        {
            get { return m_Config.CheckScdcAvailibility; }
            set { m_Config.CheckScdcAvailibility = value; }
        }

        /// <summary>
        /// The current instrument's configuration
        /// </summary>
        public HdmiScdcConfigurationInfo HdmiScdcConfiguration
        {
            get { return m_Config; }
        }

        /// <summary>
        /// Applies a configuration; while connected, the adapter takes its I2C settings at once.
        /// </summary>
        public void ApplyConfiguration(HdmiScdcConfigurationInfo hdmiScdcConfiguration)
        {
            m_Config = hdmiScdcConfiguration;
            if (!Connected)
                return;
            m_Aardvark.I2Cbitrate = m_Config.BitRate;
            m_Aardvark.I2CpullUp = m_Config.I2cpullup;
            m_Aardvark.TimeOut = TimeSpan.FromMilliseconds(m_Config.Timeout);
        }

        /// <summary>
        /// SCDC_Present is bit 7 of byte 6 of the HDMI Forum VSDB (vendor-specific data block with the
        /// IEEE OUI C4-5D-D8) in a CTA-861 extension block of the EDID.
        /// </summary>
        public override bool CheckVSDBforSCDCavailability()
        {
            byte[] edid = ReadEdid();
            m_ScdcAvailable = false;
            for (int block = 128; block + 128 <= edid.Length; block += 128)
            {
                if (edid[block] != 0x02)
                    continue;
                // Data blocks run from byte 4 up to the detailed timings, whose offset is byte 2.
                for (int i = block + 4; i < block + edid[block + 2]; i += (edid[i] & 0x1F) + 1)
                {
                    if ((edid[i] >> 5) == 3 && (edid[i] & 0x1F) >= 6 && edid[i + 1] == 0xD8 && edid[i + 2] == 0x5D && edid[i + 3] == 0xC4)
                        m_ScdcAvailable = (edid[i + 6] & 0x80) != 0;
                }
            }
            return m_ScdcAvailable;
        }

        /// <summary>
        /// Connects to the one adapter attached here, applying the configuration.
        /// </summary>
        public override void Connect()
        {
            if (Connected)
                throw new InvalidOperationException("Cannot connect while being already connected");

            try
            {
                m_Aardvark.Connect();
                ApplyConfiguration(m_Config);
            }
            catch
            {
                try { m_Aardvark.Disconnect(); }
                catch { }
                throw;
            }
        }

        /// <summary>
        /// Connects to the adapter of the Remote Instruments Server at the address.
        /// </summary>
        public override void Connect(string address)
        {
            if (Connected)
                throw new InvalidOperationException("Cannot connect while being already connected");
            if (!VFRemoting.IsValidServerAddress(address))
                throw new FormatException("Cannot connect to remote Aardvark adapter. Address is invalid!");

            m_Aardvark = VFRemoting.GetRemoteObject<RemoteConnectionTotalPhaseAardvark>(address);
            Connect();
        }

        /// <inheritdoc />
        public override void Cycle5V()
        {
            m_Aardvark.SetTargetPower(false);
            Thread.Sleep(Cycle5VoffTime);
            m_Aardvark.SetTargetPower(true);
            Thread.Sleep(Cycle5VoffTime);
        }

        /// <inheritdoc />
        public override void Disconnect()
        {
            if (m_Aardvark != null)
            {
                m_Aardvark.Disconnect();
            }
        }

        /// <inheritdoc />
        public override void GetCharacterErrors(out double bitCounter, out double errorCounter, out CharacterError cer)
        {
            cer = ReadCharacterError();
            errorCounter = cer.AllErrors;
            bitCounter = 1;
        }

        /// <inheritdoc />
        public override void GetCounter(out double bitCounter, out double errorCounter)
        {
            CharacterError cer;
            GetCounter(out bitCounter, out errorCounter, out cer);
        }

        /// <inheritdoc />
        public override void GetCounter(out double bitCounter, out double errorCounter, out CharacterError cer)
        {
            cer = new CharacterError();
            // As with the Allion system: an absolute number of character errors (bit counter 1), and a
            // bad checksum throws.
            if (m_UseScdcControllerAsErrorCounter)
            {
                GetCharacterErrors(out bitCounter, out errorCounter, out cer);
                if (!cer.ChecksumValid)
                    throw new FormatException("Checksum of Character Error Detection is errornous, cannot judge error detection");
            }
            else
            {
                m_OfflineBerReader.GetCounter(out bitCounter, out errorCounter);
            }
        }

        /// <inheritdoc />
        public override bool GetReadCounterWithoutStopSupported()
        {
            return true;
        }

        /// <inheritdoc />
        public override void Init(string mode)
        {
            if (!m_UseScdcControllerAsErrorCounter)
            {
                m_OfflineBerReader.Init(mode);
            }
        }

        /// <summary>
        /// Applies a configuration saved by SaveConfiguration.
        /// </summary>
        public override void LoadConfiguration(string filename)
        {
            using (var stream = File.OpenRead(filename))
            {
                ApplyConfiguration((HdmiScdcConfigurationInfo)new XmlSerializer(typeof(HdmiScdcConfigurationInfo)).Deserialize(stream));
            }
        }

        /// <inheritdoc />
        public override CharacterError ReadCharacterError()
        {
            // FRL rate codes 1 and 2 run three lanes, so there is no lane 3 count.
            return ScdcWrapper.GetCharacterError(ReadRegisters(HdmiI2cScdcSlaveAddress, ScdcWrapper.CedOffset, ScdcWrapper.CedLength), FrlRateByteCode != 0x1 && FrlRateByteCode != 0x2);
        }

        /// <inheritdoc />
        public override ScdcWrapper.CedValidBits CheckCedValidBits()
        {
            return ScdcWrapper.GetCedValidBits(ReadRegisters(HdmiI2cScdcSlaveAddress, ScdcWrapper.CedOffset, ScdcWrapper.CedLength));
        }

        /// <summary>
        /// Reads the base block and as many extension blocks as it announces (byte 126); blocks from the
        /// third on are in further 256-byte segments, chosen through the E-DDC segment pointer.
        /// </summary>
        public override byte[] ReadEdid()
        {
            var edid = new List<byte>(ReadRegisters(HdmiI2cEdidslaveAddress, 0, 128));
            int blocks = 1 + edid[126];
            for (int block = 1; block < blocks; block++)
            {
                if (block >= 2)
                    m_Aardvark.I2cWrite(EdidSegmentPointerAddress, new[] { (byte)(block / 2) }, AardvarkI2cFlags.AA_I2C_NO_STOP);
                edid.AddRange(ReadRegisters(HdmiI2cEdidslaveAddress, (byte)(block % 2 * 128), 128));
            }
            return edid.ToArray();
        }

        /// <inheritdoc />
        public override FLT_Ltp_Request ReadLinkTrainingPatternRequests()
        {
            byte[] requests = ReadRegisters(HdmiI2cScdcSlaveAddress, ScdcWrapper.StatusFlagsOffset + 1, 2);
            return new FLT_Ltp_Request()
            {
                Lane0_Request = GetFrlPatternTypeFromRegisterValue(requests[0] & 0x0F),
                Lane1_Request = GetFrlPatternTypeFromRegisterValue(requests[0] >> 4),
                Lane2_Request = GetFrlPatternTypeFromRegisterValue(requests[1] & 0x0F),
                Lane3_Request = GetFrlPatternTypeFromRegisterValue(requests[1] >> 4)
            };
        }

        /// <inheritdoc />
        public override byte[] ReadScdc()
        {
            return ReadRegisters(HdmiI2cScdcSlaveAddress, 0, 256);
        }

        /// <inheritdoc />
        public override void ReadScramblingAndClkRatioBits(out bool scrambling, out bool clkRatio40)
        {
            byte tmdsConfig = ReadScdcRegister(ScdcWrapper.TmdsConfigOffset);
            scrambling = (tmdsConfig & 0x01) != 0;
            clkRatio40 = (tmdsConfig & 0x02) != 0;
        }

        /// <inheritdoc />
        public override void ReadScramblingStatus(out bool status)
        {
            status = (ReadScdcRegister(ScdcWrapper.ScramblerStatusOffset) & 0x01) != 0;
        }

        /// <inheritdoc />
        public override void ResetDut()
        {
            Cycle5V();
        }

        /// <summary>
        /// Saves the configuration as XML.
        /// </summary>
        public override void SaveConfiguration(string filename)
        {
            using (var stream = File.Create(filename))
            {
                new XmlSerializer(typeof(HdmiScdcConfigurationInfo)).Serialize(stream, m_Config);
            }
        }

        /// <inheritdoc />
        public override void SetFrlRate(bool fltReady, byte frlRateByteCode)
        {
            // As with the Allion system: the rate counts for the lanes only once FLT is ready, but the
            // sink is given it in any case (FFE levels 0).
            FrlRateByteCode = fltReady ? frlRateByteCode : (byte)0;
            WriteScdcRegister(ScdcWrapper.Config1Offset, (byte)(frlRateByteCode & 0x0F));
        }

        /// <inheritdoc />
        public override void SetFrlNoRetrain(byte frlNoRetrainByteCode)
        {
            // Code 2 is the FLT_no_retrain bit of Config_0.
            byte config0 = ReadScdcRegister(ScdcWrapper.Config0Offset);
            WriteScdcRegister(ScdcWrapper.Config0Offset, (byte)((config0 & ~0x02) | (frlNoRetrainByteCode == 2 ? 0x02 : 0)));
        }

        /// <inheritdoc />
        public override UpdateFlags ReadUpdateFlags()
        {
            return ScdcWrapper.GetUpdateFlags(ReadScdcRegister(ScdcWrapper.UpdateFlagsOffset));
        }

        /// <inheritdoc />
        public override StatusFlags ReadStatusFlags()
        {
            return ScdcWrapper.GetStatusFlags(ReadScdcRegister(ScdcWrapper.StatusFlagsOffset));
        }

        /// <inheritdoc />
        public override void SetOutput(bool enable)
        {
            m_Aardvark.SetTargetPower(enable);
        }

        /// <inheritdoc />
        public override void SetRR_Enable(bool enable)
        {
            byte config0 = ReadScdcRegister(ScdcWrapper.Config0Offset);
            WriteScdcRegister(ScdcWrapper.Config0Offset, (byte)((config0 & ~0x01) | (enable ? 0x01 : 0)));
        }

        /// <inheritdoc />
        public override void SetScrambling(bool enable, bool pixelToClockRatio1to40)
        {
            WriteScdcRegister(ScdcWrapper.TmdsConfigOffset, (byte)((enable ? 0x01 : 0) | (pixelToClockRatio1to40 ? 0x02 : 0)));
        }

        /// <inheritdoc />
        public override void SetUpdateFlags(bool FltUpdate, bool FrlStart)
        {
            // Only the flags asked for are written as 1; the others are written as 0, which leaves them.
            byte flags = (byte)((FltUpdate ? 0x20 : 0) | (FrlStart ? 0x10 : 0));
            if (flags != 0)
                WriteScdcRegister(ScdcWrapper.UpdateFlagsOffset, flags);
        }

        /// <inheritdoc />
        public override void Start()
        {
            // As with the Allion system: when the check is off, SCDC is taken as present, and the
            // first read of the error counters is thrown away.
            if (CheckScdcAvailibility)
                m_ScdcAvailable = CheckVSDBforSCDCavailability();
            else
                m_ScdcAvailable = true;

            if (!m_ScdcAvailable)
                throw new NotSupportedException("DUT seems not to support SCDC Character Error Detection");
            if (m_UseScdcControllerAsErrorCounter)
                ReadCharacterError();
        }

        /// <summary>
        /// The sink counts on its own; there is nothing to stop.
        /// </summary>
        public override void Stop()
        {
        }

        byte[] ReadRegisters(byte slaveAddress, byte offset, int count)
        {
            if (!Connected)
                throw new InvalidOperationException("The Aardvark adapter is not connected");
            m_Aardvark.I2cWrite(slaveAddress, new[] { offset }, AardvarkI2cFlags.AA_I2C_NO_STOP);
            return m_Aardvark.I2cRead(slaveAddress, count);
        }

        byte ReadScdcRegister(byte offset)
        {
            return ReadRegisters(HdmiI2cScdcSlaveAddress, offset, 1)[0];
        }

        void WriteScdcRegister(byte offset, byte value)
        {
            if (!Connected)
                throw new InvalidOperationException("The Aardvark adapter is not connected");
            m_Aardvark.I2cWrite(HdmiI2cScdcSlaveAddress, new[] { offset, value });
        }
    }
}
