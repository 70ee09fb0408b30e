/*
 * Command strings for the serial controller; each is passed to SendCommand, which appends the
 * carriage return. Those ending in '?' are queries whose reply comes back from GetReceived. The
 * class holds only constants, so it is never instantiated for state.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    public class  AllionControllerConstants : MarshalByRefObject
    {
        public const string SetMaster = "master";
        public const string SetSlave = "slave";
        public const string QueryMode = "mode?";
        public const string QuerySinkVersion = "sinkver?";
        public const string ReadSCDC_Present = "scdcp?";
        public const string ReadScdcContents = "scdc?";
        public const string ReadEdidContents = "edid?";
        public const string Enable5V = "5von";
        public const string Disable5V = "5voff";
        public const string SetTMDSConfig = "se";
        public const string ResetTMDSConfig = "sd";
        /// <summary>
        /// "se" (SetTMDSConfig) is a prefix of this string, so the two differ only by the trailing
        /// character.
        /// </summary>
        public const string SetScramblingEnable = "se1";
        public const string QueryScramblingEnable = "scrambling_enable?";
        public const string SetClockRatioBit = "cr";
        public const string QueryClockRatioBit = "tmds_bit_clock_ratio?";
        public const string QueryScramblingStatus = "ss?";
        public const string ReadLtpRequest = "ltp_req?";
        public const string QueryHpdStatus = "hpd?";
        public const string QueryMaxFrlRateBit = "maxfrlr?";
        public const string QueryFltReady = "flt_ready?";
        /// <summary>
        /// The trailing space means callers append an argument to this string before sending it.
        /// </summary>
        public const string FltNoRetrain = "flt_nr ";
        public const string QueryCedRegisters = "ced0123?";
        public const string QueryFltUpdate = "flt_update?";
        public const string QueryFrlStart = "frl_start?";
        public const string QueryStatusFlags = "status_flags0?";
    }
}
