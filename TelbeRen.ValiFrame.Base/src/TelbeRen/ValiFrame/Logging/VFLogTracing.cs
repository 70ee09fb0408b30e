/*
 * Holds shared string constants: a length limit and label texts for timing messages. These are
 * compile-time constants, so referencing assemblies embed their values and must be rebuilt when
 * one changes.
 */
namespace TelbeRen.ValiFrame.Logging
{
    public static class VFLogTracing
    {
        #region common constants

        /// <summary>
        /// Maximum length of helper string
        /// </summary>
        public const int MaxLength = 50;
        #endregion

        #region constants for timing texts

        public const string TimeInitDurationText = "Duration of Init";

        public const string TimeCleanUpDurationText = "Duration of CleanUp";


        /// <summary>
        /// Ends with a trailing space, unlike the Init and CleanUp labels above.
        /// </summary>
        public const string TimeLastErrorText = "Duration of receiving the most recent error message ";

        // Texts for Visa functions
        public const string TimeTotalDurationText = "Total duration";
        /// <summary>
        /// Ends with a colon and space, so a value can be appended directly.
        /// </summary>
        public const string TimeScpiDurationText = "Duration of sending command is: ";
        public const string TimeQueryDurationText = "Duration of query ";
        public const string TimeBlocksDurationText = "Duration of sending block ";
        public const string TimeIterationDurationText = "Duration of iteration";

        /// <summary>
        /// Each label here names a VISA function and ends in "is:" with no trailing space, so
        /// callers supply their own separator.
        /// </summary>
        public const string TimeViBufReadText = "Duration of viBufRead is:";
        public const string TimeViCloseText = "Duration of viClose is:";
        public const string TimeViFindNextText = "Duration of viFindNext is:";
        public const string TimeViFindRsrcText = "Duration of viFindRsrc is:";
        public const string TimeViFlushText = "Duration of viFlush is:";
        public const string TimeViGetAttributeText = "Duration of viGetAttribute is:";
        public const string TimeViOpenText = "Duration of viOpen is:";
        public const string TimeViOpenDefaultRMText = "Duration of viOpenDefaultRM is:";
        public const string TimeViPrintfText = "Duration of viPrintf is:";
        public const string TimeViReadSTBText = "Duration of viReadSTB is:";
        public const string TimeViScanfText = "Duration of viScanf is:";
        public const string TimeViSetAttributeText = "Duration of viSetAttribute is:";
        public const string TimeViWriteText = "Duration of viWrite is:";
        #endregion
    }
}
