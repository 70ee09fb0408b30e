using TelbeRen.ValiFrame.SerialBusProducts.HdmiProduct;
using TelbeRen.ValiFrame.SerialBusProducts.HdmiProduct.ScdcWrapper;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    /// <summary>
    /// An SCDC controller attached to an HDMI sink: reads and sets the sink's SCDC registers, reads its
    /// EDID, switches its +5V and serves as BER reader through the sink's character error detection
    /// (or, when UseScdcControllerAsErrorCounter is off, through the operator's judgement).
    /// </summary>
    public abstract class HdmiScdcSystem : VFBaseInstrument, IBerReader
    {
        protected OfflineBerReader m_OfflineBerReader = new OfflineBerReader();

        protected HdmiScdcSystem(string name) : base(name)
        {
        }

        public abstract double BitsPerFrame { get; set; }
        public abstract override bool Connected { get; }
        public abstract double CountedBitsPerFrame { get; set; }
        public abstract byte HdmiI2cScdcSlaveAddress { get; set; }
        public abstract byte HdmiI2cEdidslaveAddress { get; set; }
        /// <summary>FRL_Rate code of the sink's Config_1 register; 0 is TMDS.</summary>
        public abstract byte FrlRateByteCode { get; set; }
        /// <summary>Time in ms the +5V stays off, and then on, in Cycle5V.</summary>
        public abstract int Cycle5VoffTime { get; set; }
        public abstract bool UseScdcControllerAsErrorCounter { get; set; }
        public abstract bool CheckScdcAvailibility { get; set; }

        /// <summary>True if the sink's EDID announces SCDC.</summary>
        public abstract bool CheckVSDBforSCDCavailability();
        public abstract void Connect();
        public abstract void Connect(string address);
        public abstract void Cycle5V();
        public abstract override void Disconnect();
        public abstract void GetCharacterErrors(out double bitCounter, out double errorCounter, out CharacterError cer);
        public abstract void GetCounter(out double bitCounter, out double errorCounter);
        public abstract void GetCounter(out double bitCounter, out double errorCounter, out CharacterError cer);
        public abstract bool GetReadCounterWithoutStopSupported();
        public abstract void Init(string mode);
        public abstract void LoadConfiguration(string filename);
        public abstract CharacterError ReadCharacterError();
        public abstract ScdcWrapper.CedValidBits CheckCedValidBits();
        public abstract byte[] ReadEdid();
        public abstract FLT_Ltp_Request ReadLinkTrainingPatternRequests();
        public abstract byte[] ReadScdc();
        public abstract void ReadScramblingAndClkRatioBits(out bool scrambling, out bool clkRatio40);
        public abstract void ReadScramblingStatus(out bool status);
        public abstract void ResetDut();
        public abstract void SaveConfiguration(string filename);
        public abstract void SetFrlRate(bool fltReady, byte frlRateByteCode);
        public abstract void SetFrlNoRetrain(byte frlNoRetrainByteCode);
        public abstract UpdateFlags ReadUpdateFlags();
        public abstract StatusFlags ReadStatusFlags();
        /// <summary>Switches the sink's +5V.</summary>
        public abstract void SetOutput(bool enable);
        public abstract void SetRR_Enable(bool enable);
        public abstract void SetScrambling(bool enable, bool pixelToClockRatio1to40);
        public abstract void SetUpdateFlags(bool FltUpdate, bool FrlStart);
        public abstract void Start();
        public abstract void Stop();

        /// <summary>
        /// Pattern of a 4-bit Ln*_LTP_req field: 0 none, 1 to 8 LTP1 to LTP8 (the enum's own numbers),
        /// any other value (the sink's FFE or rate change requests) Special.
        /// </summary>
        protected HdmiFrlPatternTypeE GetFrlPatternTypeFromRegisterValue(int registerValue)
        {
            if (registerValue >= 0 && registerValue <= 8)
                return (HdmiFrlPatternTypeE)registerValue;
            return HdmiFrlPatternTypeE.Special;
        }
    }
}
