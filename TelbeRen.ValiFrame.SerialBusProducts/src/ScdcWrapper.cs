namespace TelbeRen.ValiFrame.SerialBusProducts.HdmiProduct.ScdcWrapper
{
    /// <summary>
    /// SCDC registers of an HDMI 2.1 sink (offsets in the map the sink serves at I2C address 0x54) and
    /// the decoding of the flag and character error registers.
    /// </summary>
    public class ScdcWrapper
    {
        /// <summary>Update_0: bit 4 FRL_start, bit 5 FLT_update; the sink sets them, the source writes 1 to clear.</summary>
        public const byte UpdateFlagsOffset = 0x10;
        /// <summary>TMDS_Config: bit 0 Scrambling_Enable, bit 1 TMDS_Bit_Clock_Ratio (1/40).</summary>
        public const byte TmdsConfigOffset = 0x20;
        /// <summary>Scrambler_Status: bit 0 Scrambling_Status.</summary>
        public const byte ScramblerStatusOffset = 0x21;
        /// <summary>Sink Config_0: bit 0 RR_Enable, bit 1 FLT_no_retrain.</summary>
        public const byte Config0Offset = 0x30;
        /// <summary>Sink Config_1: bits 3..0 FRL_Rate, bits 7..4 FFE_Levels.</summary>
        public const byte Config1Offset = 0x31;
        /// <summary>Status_Flags_0, then Status_Flags_1 and _2 with one 4-bit LTP request per lane
        /// (lane 0 and 2 in the low nibble, lane 1 and 3 in the high one).</summary>
        public const byte StatusFlagsOffset = 0x40;
        /// <summary>Character error detection: a low and high byte per lane (bit 7 of the high byte is
        /// the valid bit) for lanes 0 to 2 at 0x50..0x55, the checksum at 0x56, lane 3 at 0x57..0x58.</summary>
        public const byte CedOffset = 0x50;
        public const int CedLength = 9;

        public struct CedValidBits
        {
            public bool Ch0_Ln0_Valid;
            public bool Ch1_Ln1_Valid;
            public bool Ch2_Ln2_Valid;
            public bool Ln3_Valid;
        }

        public static UpdateFlags GetUpdateFlags(byte update0)
        {
            return new UpdateFlags { FRL_start = (update0 & 0x10) != 0, FLT_update = (update0 & 0x20) != 0 };
        }

        public static StatusFlags GetStatusFlags(byte statusFlags0)
        {
            return new StatusFlags
            {
                Clock_Detected = (statusFlags0 & 0x01) != 0,
                Ch0_Ln0_Locked = (statusFlags0 & 0x02) != 0,
                Ch1_Ln1_Locked = (statusFlags0 & 0x04) != 0,
                Ch2_Ln2_Locked = (statusFlags0 & 0x08) != 0,
                Ch3_Ln3_Locked = (statusFlags0 & 0x10) != 0,
                FltReady = (statusFlags0 & 0x40) != 0
            };
        }

        /// <summary>
        /// Decodes the CedLength bytes read from CedOffset. The checksum is valid when the byte-wide sum
        /// of all of them is zero. Lane 3 is counted only when withLane3 is set.
        /// </summary>
        public static CharacterError GetCharacterError(byte[] ced, bool withLane3)
        {
            int sum = 0;
            foreach (byte b in ced)
                sum += b;
            return new CharacterError
            {
                Data0 = (ushort)(((ced[1] & 0x7F) << 8) | ced[0]),
                Data1 = (ushort)(((ced[3] & 0x7F) << 8) | ced[2]),
                Data2 = (ushort)(((ced[5] & 0x7F) << 8) | ced[4]),
                Data3 = withLane3 ? (ushort)(((ced[8] & 0x7F) << 8) | ced[7]) : (ushort)0,
                Checksum = ced[6],
                ChecksumValid = (sum & 0xFF) == 0
            };
        }

        public static CedValidBits GetCedValidBits(byte[] ced)
        {
            return new CedValidBits
            {
                Ch0_Ln0_Valid = (ced[1] & 0x80) != 0,
                Ch1_Ln1_Valid = (ced[3] & 0x80) != 0,
                Ch2_Ln2_Valid = (ced[5] & 0x80) != 0,
                Ln3_Valid = (ced[8] & 0x80) != 0
            };
        }
    }

    /// <summary>
    /// Character error counts of the lanes and the checksum the sink sent with them.
    /// </summary>
    public struct CharacterError
    {
        public ushort Data0;
        public ushort Data1;
        public ushort Data2;
        public ushort Data3;
        public byte Checksum;
        public bool ChecksumValid;

        public int AllErrors
        {
            get { return Data0 + Data1 + Data2 + Data3; }
        }
    }

    /// <summary>
    /// Link training pattern each lane requests from the source.
    /// </summary>
    public struct FLT_Ltp_Request
    {
        public HdmiFrlPatternTypeE Lane0_Request;
        public HdmiFrlPatternTypeE Lane1_Request;
        public HdmiFrlPatternTypeE Lane2_Request;
        public HdmiFrlPatternTypeE Lane3_Request;
    }

    public struct UpdateFlags
    {
        public bool FLT_update;
        public bool FRL_start;
    }

    public struct StatusFlags
    {
        public bool Clock_Detected;
        public bool Ch0_Ln0_Locked;
        public bool Ch1_Ln1_Locked;
        public bool Ch2_Ln2_Locked;
        public bool Ch3_Ln3_Locked;
        public bool FltReady;
    }
}
