namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Defines display names for connectors.
    /// </summary>
    internal static class ConnectorNamesM8045AM8046AM8046A
    {
        #region constants

        #region M8045A and M8046A Analyzer

        /// <summary>
        /// Specifies the display name for the positive data out connector.
        /// </summary>
        public const string M1_DataOut1_Pos = "CHANNEL1 DATA OUT";

        /// <summary>
        /// Specifies the display name for the negative data out connector.
        /// </summary>
        public const string M1_DataOut1_Neg = "CHANNEL1 DATA Inverted OUT";

        /// <summary>
        /// Specifies the display name for the head out connector.
        /// </summary>
        public const string M1_HeadOut1 = "CHANNEL1 Head OUT";

        /// <summary>
        /// Specifies the display name for the clock out connector.
        /// </summary>
        public const string M1_DataOut1_Clk = "CHANNEL1 CLK OUT";

        /// <summary>
        /// Specifies the display name for the link out connector.
        /// </summary>
        public const string M1_DataOut1_Link = "CHANNEL1 LINK OUT";

        /// <summary>
        /// Specifies the display name for the positive generator clock out connector.
        /// </summary>
        public const string M1_ClkOut_Pos = "GENERATOR CLK OUT";

        /// <summary>
        /// Specifies the display name for the negative generator clock out connector.
        /// </summary>
        public const string M1_ClkOut_Neg = "GENERATOR Inverted CLK OUT";

        /// <summary>
        /// Specifies the display name for the positive analyzer data in connector.
        /// </summary>
        public const string M2_DataIn_Pos = "CHANNEL1 DATA IN";

        /// <summary>
        /// Specifies the display name for the negative analyzer data in connector.
        /// </summary>
        public const string M2_DataIn_Neg = "CHANNEL1 DATA Inverted IN";

        /// <summary>
        /// Specifies the display name for the analyzer clock in connector.
        /// </summary>
        public const string M2_ClkIn = "CHANNEL1 ANALYZER CLK IN";

        /// <summary>
        /// Specifies the display name for the analyzer data in connector.
        /// </summary>
        public const string M2_DataIn_Link = "CHANNEL1 ANALYZER LINK IN";
        #endregion

        #region M8045A and M8046A AWG

        /// <summary>
        /// The channel-2 output labels start here. They are identical to those in
        /// ConnectorNamesM8045AM8046AAWG. In this class, though, the analyzer inputs carry a
        /// "CHANNEL1"/"CHANNEL2" prefix, because two analyzers (M2 and M3) appear in the same
        /// setup. The other class has only one analyzer, and its labels have no prefix.
        /// </summary>
        public const string M1_DataOut2_Pos = "CHANNEL2 DATA OUT";
        /// <summary>
        /// This is the inverted side of the channel-2 data output. Keep it in step with the
        /// matching constant in the other connector-name class, so both setups label the same jack
        /// the same way.
        /// </summary>
        public const string M1_DataOut2_Neg = "CHANNEL2 DATA Inverted OUT";
        /// <summary>
        /// This is the channel-2 head output label, written the same as in the other class.
        /// </summary>
        public const string M1_HeadOut2 = "CHANNEL2 Head OUT";
        /// <summary>
        /// This is the channel-2 clock output label. Do not confuse it with M3_ClkIn, which is the
        /// second analyzer's clock input.
        /// </summary>
        public const string M1_DataOut2_Clk = "CHANNEL2 CLK OUT";
        /// <summary>
        /// This is the channel-2 link output label. It pairs with M3_DataIn_Link in the
        /// second-analyzer group below.
        /// </summary>
        public const string M1_DataOut2_Link = "CHANNEL2 LINK OUT";
        #endregion

        #region Analyzer 2
        #region M8045A and M8046A Analyzer
        /// <summary>
        /// Specifies the display name for the positive data out connector.
        /// </summary>
        public const string M3_DataIn_Pos = "CHANNEL2 DATA IN";

        /// <summary>
        /// Specifies the display name for the negative data out connector.
        /// </summary>
        public const string M3_DataIn_Neg = "CHANNEL2 DATA Inverted IN";

        /// <summary>
        /// Specifies the display name for the clock out connector.
        /// </summary>
        public const string M3_ClkIn = "CHANNEL2 ANALYZER CLK IN";

        /// <summary>
        /// Specifies the display name for the analyzer data in connector.
        /// </summary>
        public const string M3_DataIn_Link = "CHANNEL2 ANALYZER LINK IN";
        #endregion
        #endregion

        /// <summary>
        /// Specifies the display name for the analyzer sys in a connector.
        /// </summary>
        public const string Sys_In_A = "SYS IN A";

        /// <summary>
        /// Specifies the display name for the analyzer sys in b connector.
        /// </summary>
        public const string Sys_In_B = "SYS IN B";

        /// <summary>
        /// Specifies the display name for the control out a connector.
        /// </summary>
        public const string Ctrl_Out_A = "CTRL OUT A";

        /// <summary>
        /// Specifies the display name for the control out b connector.
        /// </summary>
        public const string Ctrl_Out_B = "CTRL OUT B";

        /// <summary>
        /// Specifies the display name for the clock in connector.
        /// </summary>
        public const string Ref_Clk_In = "REF CLK IN";

        /// <summary>
        /// Specifies the display name for the clock out connector.
        /// </summary>
        public const string Ref_Clk_Out = "REF CLK OUT";

        /// <summary>
        /// Specifies the display name for the positive trigger output connector.
        /// </summary>
        public const string TriggerOut_Pos = "TRIG OUT";

        /// <summary>
        /// Specifies the display name for the negative trigger output connector.
        /// </summary>
        public const string TriggerOut_Neg = "TRIG Inverted OUT";

        /// <summary>
        /// Specifies the display name for the control in a connector.
        /// </summary>
        public const string Ctrl_In_A = "CTRL IN A";

        /// <summary>
        /// Specifies the display name for the control in b connector.
        /// </summary>
        public const string Ctrl_In_B = "CTRL IN B";
        #endregion
    }
}
