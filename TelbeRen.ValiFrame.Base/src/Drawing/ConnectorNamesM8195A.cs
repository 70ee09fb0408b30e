namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Defines display names for connectors.
    /// </summary>
    internal static class ConnectorNamesM8195A
    {
        #region constants

        #region Agilent M8195A

        /// <summary>
        /// Specifies the display name for the first channel positive AWG output connector.
        /// </summary>
        public const string AWG_DataOut1_Pos = "CHANNEL1 DATA OUT";

        /// <summary>
        /// Specifies the display name for the first channel negative AWG output connector.
        /// </summary>
        public const string AWG_DataOut1_Neg = "CHANNEL1 DATA Inverted OUT";

        /// <summary>
        /// Specifies the display name for the second channel positive AWG output connector.
        /// </summary>
        public const string AWG_DataOut2_Pos = "CHANNEL2 DATA OUT";

        /// <summary>
        /// Specifies the display name for the second channel negative AWG output connector.
        /// </summary>
        public const string AWG_DataOut2_Neg = "CHANNEL2 DATA Inverted OUT";

        /// <summary>
        /// Specifies the display name for the third channel positive AWG output connector.
        /// </summary>
        public const string AWG_DataOut3_Pos = "CHANNEL3 DATA OUT";

        /// <summary>
        /// Specifies the display name for the third channel negative AWG output connector.
        /// </summary>
        public const string AWG_DataOut3_Neg = "CHANNEL3 DATA Inverted OUT";

        /// <summary>
        /// Specifies the display name for the fourth channel positive AWG output connector.
        /// </summary>
        public const string AWG_DataOut4_Pos = "CHANNEL4 DATA OUT";

        /// <summary>
        /// Specifies the display name for the fourth channel negative AWG output connector.
        /// </summary>
        public const string AWG_DataOut4_Neg = "CHANNEL4 DATA Inverted OUT";

        #endregion

        #endregion
    }
}
