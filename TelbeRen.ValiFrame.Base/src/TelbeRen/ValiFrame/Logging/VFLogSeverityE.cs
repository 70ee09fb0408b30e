using System;

namespace TelbeRen.ValiFrame.Logging
{
    /// <summary>
    /// Specifies log severity.
    /// </summary>
    public enum VFLogSeverityE
    {
        #region values

        /// <summary>
        /// Tracing.
        /// </summary>
        Tracing = 0,

        /// <summary>
        /// Internal.
        /// </summary>
        Internal = 1,

        /// <summary>
        /// Info.
        /// </summary>
        Info = 2,

        /// <summary>
        /// Progress.
        /// </summary>
        Progress = 3,

        /// <summary>
        /// Warning.
        /// </summary>
        Warning = 4,

        /// <summary>
        /// Critical.
        /// </summary>
        Critical = 5,

        /// <summary>
        /// Exception.
        /// </summary>
        [Obsolete("Use Critical instead!")]
        Exception = 6,
        #endregion
    }
}
