namespace TelbeRen.ValiFrame.Base.UserInteraction
{
    /// <summary>
    /// Specifies option buttons.
    /// </summary>
    public enum OptionsE
    {
        #region values

        /// <summary>
        /// OK button.
        /// </summary>
        OK = 0x00,

        /// <summary>
        /// OK and Cancel buttons.
        /// </summary>
        OKCancel = 0x01,

        /// <summary>
        /// Abort, Retry and Ignore buttons.
        /// </summary>
        AbortRetryIgnore = 0x02,

        /// <summary>
        /// Yes, No and Cancel buttons.
        /// </summary>
        YesNoCancel = 0x03,

        /// <summary>
        /// Yes and No buttons.
        /// </summary>
        YesNo = 0x04,

        /// <summary>
        /// Retry and Cancel buttons.
        /// </summary>
        RetryCancel = 0x05
        #endregion
    }
}
