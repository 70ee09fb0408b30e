using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base.UserInteraction
{
    /// <summary>
    /// Converts a <see cref="ResultE"/> to a <see cref="DialogResult"/>, and
    /// the other way around.
    /// </summary>
    public static class ResultConverter
    {
        /// <summary>
        /// Converts a <see cref="DialogResult"/> to a <see cref="ResultE"/>.
        /// </summary>
        /// <param name="dialogResult">
        /// The <see cref="DialogResult"/> to convert.
        /// </param>
        /// <returns>
        /// The converted <see cref="ResultE"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The <see cref="DialogResult"/> cannot be converted.
        /// </exception>
        public static ResultE ToResultE(
            DialogResult dialogResult)
        {
            // All eight results map one-to-one by name, so a round trip through ResultE returns
            // the same DialogResult.
            switch (dialogResult)
            {
                // None is mapped rather than rejected, so a dialog that has not set a result still
                // converts without throwing.
                case DialogResult.None:
                    return ResultE.None;
                case DialogResult.OK:
                    return ResultE.OK;
                case DialogResult.Cancel:
                    return ResultE.Cancel;
                case DialogResult.Abort:
                    return ResultE.Abort;
                case DialogResult.Retry:
                    return ResultE.Retry;
                case DialogResult.Ignore:
                    return ResultE.Ignore;
                case DialogResult.Yes:
                    return ResultE.Yes;
                case DialogResult.No:
                    return ResultE.No;
                default:
                    // Any value outside the eight listed, such as an integer cast to DialogResult,
                    // throws.
                    throw new ArgumentException(
                        string.Format("Unexpected DialogResult value: '{0}'", dialogResult));
            }
        }

        /// <summary>
        /// Converts a <see cref="ResultE"/> to a <see cref="DialogResult"/>.
        /// </summary>
        /// <param name="result">
        /// The <see cref="ResultE"/> to convert.
        /// </param>
        /// <returns>
        /// The converted <see cref="DialogResult"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The <see cref="ResultE"/> cannot be converted.
        /// </exception>
        public static DialogResult ToDialogResult(
            ResultE result)
        {
            // This is the mirror of ToResultE. Keep both switches in step, or the round trip fails
            // for the missing case.
            switch (result)
            {
                case ResultE.None:
                    return DialogResult.None;
                case ResultE.OK:
                    return DialogResult.OK;
                case ResultE.Cancel:
                    return DialogResult.Cancel;
                case ResultE.Abort:
                    return DialogResult.Abort;
                case ResultE.Retry:
                    return DialogResult.Retry;
                case ResultE.Ignore:
                    return DialogResult.Ignore;
                case ResultE.Yes:
                    return DialogResult.Yes;
                case ResultE.No:
                    return DialogResult.No;
                default:
                    // Unmapped ResultE values throw instead of defaulting to None.
                    throw new ArgumentException(
                        string.Format("Unexpected ResultE value: '{0}'", result));
            }
        }
    }
}
