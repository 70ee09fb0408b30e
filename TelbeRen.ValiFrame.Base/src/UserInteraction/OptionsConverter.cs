using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base.UserInteraction
{
    /// <summary>
    /// Converts an <see cref="OptionsE"/> to a <see cref="MessageBoxButtons"/>, and
    /// the other way around.
    /// </summary>
    public static class OptionsConverter
    {
        /// <summary>
        /// Converts a <see cref="MessageBoxButtons"/> to a <see cref="OptionsE"/>.
        /// </summary>
        /// <param name="buttons">
        /// The <see cref="MessageBoxButtons"/> to convert.
        /// </param>
        /// <returns>
        /// The converted <see cref="OptionsE"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The <see cref="MessageBoxButtons"/> cannot be converted.
        /// </exception>
        public static OptionsE ToOptionsE(
            MessageBoxButtons buttons)
        {
            // Each of the six button sets maps one-to-one by name, so converting there and back
            // returns the input unchanged.
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                    return OptionsE.OK;
                case MessageBoxButtons.OKCancel:
                    return OptionsE.OKCancel;
                case MessageBoxButtons.AbortRetryIgnore:
                    return OptionsE.AbortRetryIgnore;
                case MessageBoxButtons.YesNoCancel:
                    return OptionsE.YesNoCancel;
                case MessageBoxButtons.YesNo:
                    return OptionsE.YesNo;
                case MessageBoxButtons.RetryCancel:
                    return OptionsE.RetryCancel;
                default:
                    // Any value outside the six listed cases throws, including an integer cast to
                    // MessageBoxButtons.
                    throw new ArgumentException(
                        string.Format("Unexpected MessageBoxButtons value: '{0}'", buttons));
            }
        }

        /// <summary>
        /// Converts a <see cref="OptionsE"/> to a <see cref="MessageBoxButtons"/>.
        /// </summary>
        /// <param name="options">
        /// The <see cref="OptionsE"/> to convert.
        /// </param>
        /// <returns>
        /// The converted <see cref="MessageBoxButtons"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The <see cref="OptionsE"/> cannot be converted.
        /// </exception>
        public static MessageBoxButtons ToMessageBoxButtons(
            OptionsE options)
        {
            // This is the mirror of ToOptionsE. A case added to one switch must also be added to
            // the other, or the round trip throws.
            switch (options)
            {
                case OptionsE.OK:
                    return MessageBoxButtons.OK;
                case OptionsE.OKCancel:
                    return MessageBoxButtons.OKCancel;
                case OptionsE.AbortRetryIgnore:
                    return MessageBoxButtons.AbortRetryIgnore;
                case OptionsE.YesNoCancel:
                    return MessageBoxButtons.YesNoCancel;
                case OptionsE.YesNo:
                    return MessageBoxButtons.YesNo;
                case OptionsE.RetryCancel:
                    return MessageBoxButtons.RetryCancel;
                default:
                    // Unmapped OptionsE values throw rather than falling back to OK.
                    throw new ArgumentException(
                        string.Format("Unexpected OptionsE value: '{0}'", options));
            }
        }
    }
}
