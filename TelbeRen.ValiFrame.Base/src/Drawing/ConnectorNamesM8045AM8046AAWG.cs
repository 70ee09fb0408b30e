using System;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Defines display names for connectors.
    /// </summary>
    internal static class ConnectorNamesM8045AM8046AAWG
    {
        #region constants

        #region M8045A and M8046A Analyzer

        /// <summary>
        /// Specifies the display name for the positive data out connector.
        /// </summary>
        public const String M1_DataOut1_Pos = "CHANNEL1 DATA OUT";

        /// <summary>
        /// Specifies the display name for the negative data out connector.
        /// </summary>
        public const String M1_DataOut1_Neg = "CHANNEL1 DATA Inverted OUT";

        /// <summary>
        /// Specifies the display name for the head out connector.
        /// </summary>
        public const String M1_HeadOut1 = "CHANNEL1 Head OUT";

        /// <summary>
        /// Specifies the display name for the clock out connector.
        /// </summary>
        public const String M1_DataOut1_Clk = "CHANNEL1 CLK OUT";

        /// <summary>
        /// Specifies the display name for the link out connector.
        /// </summary>
        public const String M1_DataOut1_Link = "CHANNEL1 LINK OUT";

        /// <summary>
        /// Specifies the display name for the positive generator clock out connector.
        /// </summary>
        public const String M1_ClkOut_Pos = "GENERATOR CLK OUT";

        /// <summary>
        /// Specifies the display name for the negative generator clock out connector.
        /// </summary>
        public const String M1_ClkOut_Neg = "GENERATOR Inverted CLK OUT";

        /// <summary>
        /// Specifies the display name for the positive analyzer data in connector.
        /// </summary>
        public const String M2_DataIn_Pos = "DATA IN";

        /// <summary>
        /// Specifies the display name for the negative analyzer data in connector.
        /// </summary>
        public const String M2_DataIn_Neg = "DATA Inverted IN";

        /// <summary>
        /// Specifies the display name for the analyzer clock in connector.
        /// </summary>
        public const String M2_ClkIn = "ANALYZER CLK IN";

        /// <summary>
        /// Specifies the display name for the analyzer data in connector.
        /// </summary>
        public const String M2_DataIn_Link = "ANALYZER LINK IN";
        #endregion

        #region M8045A and M8046A AWG

        /// <summary>
        /// The second-channel labels start here. Each value matches its channel-1 twin above with
        /// "CHANNEL1" swapped for "CHANNEL2", so the two groups stay parallel in the wiring
        /// diagram. If you rename a channel-1 label, rename its channel-2 twin too, or the diagram
        /// will show an uneven pair.
        /// </summary>
        public const String M1_DataOut2_Pos = "CHANNEL2 DATA OUT";
        /// <summary>
        /// This is the inverted side of the channel-2 data pair. It uses the same "Inverted"
        /// wording as every other negative connector here. Keep that wording the same across all
        /// classes so that labels showing the same jack read the same.
        /// </summary>
        public const String M1_DataOut2_Neg = "CHANNEL2 DATA Inverted OUT";
        /// <summary>
        /// This is the channel-2 head output. It is spelled "Head" in mixed case, like the
        /// channel-1 entry. Changing the case changes the text the user sees on the drawing.
        /// </summary>
        public const String M1_HeadOut2 = "CHANNEL2 Head OUT";
        /// <summary>
        /// This is the channel-2 clock output. It is separate from GENERATOR CLK OUT, which is one
        /// shared pair and not tied to a channel.
        /// </summary>
        public const String M1_DataOut2_Clk = "CHANNEL2 CLK OUT";
        /// <summary>
        /// This is the channel-2 link output, the counterpart of CHANNEL1 LINK OUT. In this class
        /// the analyzer link input has no channel prefix ("ANALYZER LINK IN"), so only the outputs
        /// here are split by channel.
        /// </summary>
        public const String M1_DataOut2_Link = "CHANNEL2 LINK OUT";
        #endregion

        #region Agilent M8195A
                    
        /// <summary>
        /// Specifies the display name for the first channel positive AWG output connector.
        /// </summary>
        public const String AWG_DataOut1_Pos = "AWG CHANNEL1 DATA OUT";

        /// <summary>
        /// Specifies the display name for the first channel negative AWG output connector.
        /// </summary>
        public const String AWG_DataOut1_Neg = "AWG CHANNEL1 DATA Inverted OUT";

        /// <summary>
        /// Specifies the display name for the second channel positive AWG output connector.
        /// </summary>
        public const String AWG_DataOut2_Pos = "AWG CHANNEL2 DATA OUT";

        /// <summary>
        /// Specifies the display name for the second channel negative AWG output connector.
        /// </summary>
        public const String AWG_DataOut2_Neg = "AWG CHANNEL2 DATA Inverted OUT";

        /// <summary>
        /// Specifies the display name for the third channel positive AWG output connector.
        /// </summary>
        public const String AWG_DataOut3_Pos = "AWG CHANNEL3 DATA OUT";

        /// <summary>
        /// Specifies the display name for the third channel negative AWG output connector.
        /// </summary>
        public const String AWG_DataOut3_Neg = "AWG CHANNEL3 DATA Inverted OUT";

        /// <summary>
        /// Specifies the display name for the fourth channel positive AWG output connector.
        /// </summary>
        public const String AWG_DataOut4_Pos = "AWG CHANNEL4 DATA OUT";

        /// <summary>
        /// Specifies the display name for the fourth channel negative AWG output connector.
        /// </summary>
        public const String AWG_DataOut4_Neg = "AWG CHANNEL4 DATA Inverted OUT";
        #endregion

        /// <summary>
        /// Specifies the display name for the analyzer sys in a connector.
        /// </summary>
        public const String Sys_In_A = "SYS IN A";

        /// <summary>
        /// Specifies the display name for the analyzer sys in b connector.
        /// </summary>
        public const String Sys_In_B = "SYS IN B";

        /// <summary>
        /// Specifies the display name for the control out a connector.
        /// </summary>
        public const String Ctrl_Out_A = "CTRL OUT A";

        /// <summary>
        /// Specifies the display name for the control out b connector.
        /// </summary>
        public const String Ctrl_Out_B = "CTRL OUT B";

        /// <summary>
        /// Specifies the display name for the clock in connector.
        /// </summary>
        public const String Ref_Clk_In = "REF CLK IN";

        /// <summary>
        /// Specifies the display name for the clock out connector.
        /// </summary>
        public const String Ref_Clk_Out = "REF CLK OUT";

        /// <summary>
        /// Specifies the display name for the positive trigger output connector.
        /// </summary>
        public const String TriggerOut_Pos = "TRIG OUT";

        /// <summary>
        /// Specifies the display name for the negative trigger output connector.
        /// </summary>
        public const String TriggerOut_Neg = "TRIG Inverted OUT";

        /// <summary>
        /// Specifies the display name for the control in a connector.
        /// </summary>
        public const String Ctrl_In_A = "CTRL IN A";

        /// <summary>
        /// Specifies the display name for the control in b connector.
        /// </summary>
        public const String Ctrl_In_B = "CTRL IN B";
        #endregion
    }
}
