using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base.UserInteraction
{
    /// <summary>
    /// Converts an <see cref="IconE"/> to a <see cref="MessageBoxIcon"/>, and
    /// the other way around.
    /// </summary>
    public static class IconConverter
    {
        /// <summary>
        /// Converts a <see cref="MessageBoxIcon"/> to a <see cref="IconE"/>.
        /// </summary>
        /// <param name="icon">
        /// The <see cref="MessageBoxIcon"/> to convert.
        /// </param>
        /// <returns>
        /// The converted <see cref="IconE"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The <see cref="MessageBoxIcon"/> cannot be converted.
        /// </exception>
        public static IconE ToIconE(
            MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.None:
                    return IconE.None;
                // Asterisk has the same numeric value as MessageBoxIcon.Information, so either
                // name lands here. The same holds for Exclamation with Warning, and for Hand with
                // Error and Stop.
                case MessageBoxIcon.Asterisk:
                    return IconE.Information;
                case MessageBoxIcon.Exclamation:
                    return IconE.Warning;
                case MessageBoxIcon.Hand:
                    return IconE.Error;
                case MessageBoxIcon.Question:
                    return IconE.Question;
                default:
                    // Any unlisted value, including an integer cast to the enum, throws.
                    throw new ArgumentException(
                        string.Format("Unexpected MessageBoxIcon value: '{0}'", icon));
            }
        }

        /// <summary>
        /// Converts a <see cref="IconE"/> to a <see cref="MessageBoxIcon"/>.
        /// </summary>
        /// <param name="icon">
        /// The <see cref="IconE"/> to convert.
        /// </param>
        /// <returns>
        /// The converted <see cref="MessageBoxIcon"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The <see cref="IconE"/> cannot be converted.
        /// </exception>
        public static MessageBoxIcon ToMessageBoxIcon(
            IconE icon)
        {
            switch (icon)
            {
                // The alias names returned here are numerically equal to Information, Warning and
                // Error, so callers may compare against either name.
                case IconE.None:
                    return MessageBoxIcon.None;
                case IconE.Information:
                    return MessageBoxIcon.Asterisk;
                case IconE.Warning:
                    return MessageBoxIcon.Exclamation;
                case IconE.Error:
                    return MessageBoxIcon.Hand;
                case IconE.Question:
                    return MessageBoxIcon.Question;
                default:
                    // Only the five listed icons convert.
                    throw new ArgumentException(
                        string.Format("Unexpected IconE value: '{0}'", icon));
            }
        }
    }
}
