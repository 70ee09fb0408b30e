using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base.UserInteraction
{
    /// <summary>
    /// Converts a <see cref="DefaultOptionE"/> to a <see cref="MessageBoxDefaultButton"/>, and
    /// the other way around.
    /// </summary>
    public static class DefaultOptionConverter
    {
        /// <summary>
        /// Converts a <see cref="MessageBoxDefaultButton"/> to a <see cref="DefaultOptionE"/>.
        /// </summary>
        /// <param name="defaultButton">
        /// The <see cref="MessageBoxDefaultButton"/> to convert.
        /// </param>
        /// <returns>
        /// The converted <see cref="DefaultOptionE"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The <see cref="MessageBoxDefaultButton"/> cannot be converted.
        /// </exception>
        public static DefaultOptionE ToDefaultOptionE(
            MessageBoxDefaultButton defaultButton)
        {
            // Values are mapped by name, not by number, so the two enums need not share underlying
            // values.
            switch (defaultButton)
            {
                case MessageBoxDefaultButton.Button1:
                    return DefaultOptionE.Button1;
                case MessageBoxDefaultButton.Button2:
                    return DefaultOptionE.Button2;
                case MessageBoxDefaultButton.Button3:
                    return DefaultOptionE.Button3;
                default:
                    // Anything outside the three named buttons, such as an integer cast to the
                    // enum, throws instead of passing through.
                    throw new ArgumentException(
                        string.Format("Unexpected MessageBoxDefaultButton value: '{0}'", defaultButton));
            }
        }

        /// <summary>
        /// Converts a <see cref="DefaultOptionE"/> to a <see cref="MessageBoxDefaultButton"/>.
        /// </summary>
        /// <param name="defaultOption">
        /// The <see cref="DefaultOptionE"/> to convert.
        /// </param>
        /// <returns>
        /// The converted <see cref="MessageBoxDefaultButton"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The <see cref="DefaultOptionE"/> cannot be converted.
        /// </exception>
        public static MessageBoxDefaultButton ToMessageBoxDefaultButton(
            DefaultOptionE defaultOption)
        {
            // This switch mirrors the one above, so a round trip returns the starting value for
            // all three buttons.
            switch (defaultOption)
            {
                case DefaultOptionE.Button1:
                    return MessageBoxDefaultButton.Button1;
                case DefaultOptionE.Button2:
                    return MessageBoxDefaultButton.Button2;
                case DefaultOptionE.Button3:
                    return MessageBoxDefaultButton.Button3;
                default:
                    // Any value outside Button1 to Button3 is rejected here as well.
                    throw new ArgumentException(
                        string.Format("Unexpected DefaultOptionE value: '{0}'", defaultOption));
            }
        }
    }
}
