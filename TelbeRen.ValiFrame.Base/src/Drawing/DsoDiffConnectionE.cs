namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// This enum lists how differential signals are mapped onto oscilloscope channels, plus a
    /// RealEdge option.
    /// </summary>
    public enum DsoDiffConnectionE
    {
        #region values

        Ch1_Ch3,

        Ch1_Ch2,

        Ch2_Ch4,

        Ch1_Ch3ANDCh2_Ch4,

        Ch1_Diff,

        Ch2_Diff,

        Ch3_Diff,

        Ch4_Diff,

        Ch1_ANDCh3Diff,

        Ch1_ANDCh2Diff,

        Ch2_ANDCh4Diff,

        RealEdge,

        /// <summary>
        /// No channel: the input name of a channel configuration that uses none.
        /// </summary>
        None
        #endregion
    }
}
