namespace TelbeRen.ValiFrame.Base.UserInteraction
{
    /// <summary>
    /// Specifies message box icons.
    /// </summary>
    public enum IconE
    {
        #region values

        /// <summary>
        /// No icon
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Error icon.
        /// </summary>
        Error = 0x10,

        /// <summary>
        /// Question-mark icon.
        /// </summary>
        Question = 0x20,

        /// <summary>
        /// Warning icon.
        /// </summary>
        Warning = 0x30,

        /// <summary>
        /// Information icon.
        /// </summary>
        Information = 0x40
        #endregion
    }
}
