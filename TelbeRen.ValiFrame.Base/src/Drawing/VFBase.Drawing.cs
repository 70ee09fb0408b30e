/*
 * Declares shared drawing-layer types: a change-notification delegate, an interface for objects
 * that write themselves into a CodeGenerator, and a table of fixed connector label strings for
 * M8020A. None of them holds state or runs logic; they are contracts and constants for other code
 * to use.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    using System;

    /// <summary>
    /// Has the same signature as System.EventHandler but is a separate delegate type, so an
    /// EventHandler instance can't be assigned to it without wrapping, although a method group fits
    /// either.
    /// </summary>
    public delegate void ChangedEventHandler(object sender, EventArgs e);

    public interface CodeWriteable
    {
        void WriteCode(CodeGenerator code);
    }

    /// <summary>
    /// The strings are internal consts, so their values are compiled into each use within this
    /// assembly. The M1 names cover CHANNEL1 and CHANNEL2 and the M2 names cover CHANNEL3 and
    /// CHANNEL4. Each _Neg label is its _Pos label with "Inverted" inserted before IN or OUT.
    /// </summary>
    internal static class ConnectorNamesM8020A
    {
        public const string M1_DataOut1_Pos = "CHANNEL1 DATA OUT";
        public const string M1_DataOut1_Neg = "CHANNEL1 DATA Inverted OUT";
        public const string M1_DataIn1_Pos = "CHANNEL1 DATA IN";
        public const string M1_DataIn1_Neg = "CHANNEL1 DATA Inverted IN";

        public const string M1_DataOut2_Pos = "CHANNEL2 DATA OUT";
        public const string M1_DataOut2_Neg = "CHANNEL2 DATA Inverted OUT";
        public const string M1_DataIn2_Pos = "CHANNEL2 DATA IN";
        public const string M1_DataIn2_Neg = "CHANNEL2 DATA Inverted IN";

        public const string M2_DataOut1_Pos = "CHANNEL3 DATA OUT";
        public const string M2_DataOut1_Neg = "CHANNEL3 DATA Inverted OUT";
        public const string M2_DataIn1_Pos = "CHANNEL3 DATA IN";
        public const string M2_DataIn1_Neg = "CHANNEL3 DATA Inverted IN";

        public const string M2_DataOut2_Pos = "CHANNEL4 DATA OUT";
        public const string M2_DataOut2_Neg = "CHANNEL4 DATA Inverted OUT";
        public const string M2_DataIn2_Pos = "CHANNEL4 DATA IN";
        public const string M2_DataIn2_Neg = "CHANNEL4 DATA Inverted IN";

        /// <summary>
        /// Unlike the four numbered pairs above, these M2 labels carry no channel number.
        /// </summary>
        public const string M2_DataOut_Pos = "DATA OUT";
        public const string M2_DataOut_Neg = "DATA Inverted OUT";
        public const string M2_DataIn_Pos = "DATA IN";
        public const string M2_DataIn_Neg = "DATA Inverted IN";

        public const string Sys_In_A = "SYS IN A";
        public const string Sys_In_B = "SYS IN B";

        public const string Ctrl_Out_A = "CTRL OUT A";
        public const string Ctrl_Out_B = "CTRL OUT B";

        public const string Ref_Clk_In = "REF CLK IN";
        public const string Ref_Clk_Out = "REF CLK OUT";

        public const string TriggerOut_Pos = "TRIG OUT";
        public const string TriggerOut_Neg = "TRIG Inverted OUT";

        public const string ElectricalIdle_In = "EL IDLE IN";
        public const string CommonModeInterference_In = "CMI IN";
        public const string DifferentialModeInterference_In = "DMI IN";

        public const string Ctrl_In_A = "CTRL IN A";
        public const string Ctrl_In_B = "CTRL IN B";
    }
}
