namespace TelbeRen.ValiFrame.Logging
{
    /// <summary>
    /// Defines log columns.
    /// </summary>
    public enum VFLogColumnE
    {
        #region values

        /// <summary>
        /// The severity column.
        /// </summary>
        Severity = 0x00,

        /// <summary>
        /// The message column.
        /// </summary>
        Message,

        /// <summary>
        /// The date column.
        /// </summary>
        Date,

        /// <summary>
        /// The details column.
        /// </summary>
        Details
        #endregion
    }
}
