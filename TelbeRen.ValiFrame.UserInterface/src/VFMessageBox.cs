/*
 * Each overload passes its arguments unchanged to the System.Windows.Forms.MessageBox.Show
 * overload of the same shape and returns that call's DialogResult. The box is modal, so the caller
 * waits until the user closes it. The overloads that take an IWin32Window are the owner-less ones
 * with the owner added as the first argument.
 */
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// The message box of VisualUserInteraction: a standard Windows Forms message box, optionally
    /// in front of an owner form.
    /// </summary>
    public static class VFMessageBox
    {
        /// <summary>
        /// With no buttons argument the box shows only OK, so the result is DialogResult.OK.
        /// </summary>
        public static DialogResult Show(string message)
        {
            return MessageBox.Show(message);
        }

        public static DialogResult Show(string message, string title)
        {
            return MessageBox.Show(message, title);
        }

        /// <summary>
        /// The buttons argument sets which results are possible; for example, YesNo returns
        /// DialogResult.Yes or DialogResult.No.
        /// </summary>
        public static DialogResult Show(string message, string title, MessageBoxButtons buttons)
        {
            return MessageBox.Show(message, title, buttons);
        }

        public static DialogResult Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(message, title, buttons, icon);
        }

        /// <summary>
        /// The defaultButton argument picks the button that Enter presses; for example, Button2
        /// with YesNo makes No the default.
        /// </summary>
        public static DialogResult Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(message, title, buttons, icon, defaultButton);
        }

        /// <summary>
        /// The owner keeps the box in front of that window while it is open.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string message)
        {
            return MessageBox.Show(owner, message);
        }

        public static DialogResult Show(IWin32Window owner, string message, string title)
        {
            return MessageBox.Show(owner, message, title);
        }

        public static DialogResult Show(IWin32Window owner, string message, string title, MessageBoxButtons buttons)
        {
            return MessageBox.Show(owner, message, title, buttons);
        }

        public static DialogResult Show(IWin32Window owner, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, message, title, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(owner, message, title, buttons, icon, defaultButton);
        }
    }
}
