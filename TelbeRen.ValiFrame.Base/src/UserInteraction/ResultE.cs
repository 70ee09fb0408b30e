namespace TelbeRen.ValiFrame.Base.UserInteraction
{
    /// <summary>
    /// Specifies message results.
    /// </summary>
    public enum ResultE
    {
        #region values

        /// <summary>
        /// No result.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// OK result.
        /// </summary>
        OK = 0x01,

        /// <summary>
        /// Cancel result.
        /// </summary>
        Cancel = 0x02,

        /// <summary>
        /// Abort result.
        /// </summary>
        Abort = 0x03,

        /// <summary>
        /// Retry result.
        /// </summary>
        Retry = 0x04,

        /// <summary>
        /// Ignore result.
        /// </summary>
        Ignore = 0x05,

        /// <summary>
        /// Yes result.
        /// </summary>
        Yes = 0x06,

        /// <summary>
        /// No result.
        /// </summary>
        No = 0x07
        #endregion
    }
}
