using System;

using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base.UserInteraction
{
    /// <summary>
    /// This interface defines message boxes and connection dialogs. The numeric values of OptionsE,
    /// IconE, DefaultOptionE and ResultE are the same as MessageBoxButtons, MessageBoxIcon,
    /// MessageBoxDefaultButton and DialogResult in Windows Forms. A direct cast between them
    /// therefore gives the matching member. Renumbering any of these enums would break such casts.
    /// Each ShowMessage overload that takes a Form passes that window as the owner of the dialog.
    /// The overloads without a Form leave the choice of owner to the implementation. For
    /// ShowConnection, a null value for a bool? argument leaves that option to the implementation
    /// rather than forcing it on or off.
    /// </summary>
    public interface IUserInteraction
    {
        #region methods

        /// <summary>
        /// Show ValiFrame style message box.
        /// </summary>
        /// <param name="message">Content of message.</param>
        /// <returns>The user-selected result.</returns>
        ResultE ShowMessage(String message);

        /// <summary>
        /// Show ValiFrame style message box.
        /// </summary>
        /// <param name="message">Content of message.</param>
        /// <param name="title">Title of message window.</param>
        /// <returns>The user-selected result.</returns>
        ResultE ShowMessage(String message, String title);

        /// <summary>
        /// Show ValiFrame style message box.
        /// </summary>
        /// <param name="message">Content of message.</param>
        /// <param name="title">Title of message window.</param>
        /// <param name="buttons">Button combination</param>
        /// <returns>The user-selected result.</returns>
        ResultE ShowMessage(String message, String title, OptionsE buttons);

        /// <summary>
        /// Show ValiFrame style message box.
        /// </summary>
        /// <param name="message">Content of message.</param>
        /// <param name="title">Title of message window.</param>
        /// <param name="buttons">Button combination</param>
        /// <param name="icon">Icon to show along with the message.</param>
        /// <returns>The user-selected result.</returns>
        ResultE ShowMessage(String message, String title, OptionsE buttons, IconE icon);

        /// <summary>
        /// Show ValiFrame style message box.
        /// </summary>
        /// <param name="message">Content of message.</param>
        /// <param name="title">Title of message window.</param>
        /// <param name="buttons">Button combination</param>
        /// <param name="icon">Icon to show along with the message.</param>
        /// <param name="defaultButton">specifies the default key button</param>
        /// <returns>The user-selected result.</returns>
        ResultE ShowMessage(string message, string title, OptionsE buttons, IconE icon, DefaultOptionE defaultButton);

        /// <summary>
        /// Show ValiFrame style message box.
        /// </summary>
        /// <param name="owner">Sets the given form's owner property as parent of the message window.</param>
        /// <param name="message">Content of message.</param>
        /// <returns>The user-selected result.</returns>
        ResultE ShowMessage(Form owner, String message);

        /// <summary>
        /// Show ValiFrame style message box.
        /// </summary>
        /// <param name="owner">Sets the given form's owner property as parent of the message window.</param>
        /// <param name="message">Content of message.</param>
        /// <param name="title">Title of message window.</param>
        /// <returns>The user-selected result.</returns>
        ResultE ShowMessage(Form owner, String message, String title);

        /// <summary>
        /// Show ValiFrame style message box.
        /// </summary>
        /// <param name="owner">Sets the given form's owner property as parent of the message window.</param>
        /// <param name="message">Content of message.</param>
        /// <param name="title">Title of message window.</param>
        /// <param name="buttons">Button combination</param>
        /// <returns>The user-selected result.</returns>
        ResultE ShowMessage(Form owner, String message, String title, OptionsE buttons);

        /// <summary>
        /// Show ValiFrame style message box.
        /// </summary>
        /// <param name="owner">Sets the given form's owner property as parent of the message window.</param>
        /// <param name="message">Content of message.</param>
        /// <param name="title">Title of message window.</param>
        /// <param name="buttons">Button combination</param>
        /// <param name="icon">Icon to show along with the message.</param>
        /// <returns>The user-selected result.</returns>
        ResultE ShowMessage(Form owner, String message, String title, OptionsE buttons, IconE icon);

        /// <summary>
        /// Show ValiFrame style message box.
        /// </summary>
        /// <param name="owner">Sets the given form's owner property as parent of the message window.</param>
        /// <param name="message">Content of message.</param>
        /// <param name="title">Title of message window.</param>
        /// <param name="buttons">Button combination</param>
        /// <param name="icon">Icon to show along with the message.</param>
        /// <param name="defaultButton">specifies the default key button</param>
        /// <returns>The user-selected result.</returns>
        ResultE ShowMessage(Form owner, string message, string title, OptionsE buttons, IconE icon, DefaultOptionE defaultButton);

        /// <summary>
        /// Shows the connection.
        /// </summary>
        /// <param name="setup">The setup.</param>
        /// <param name="switchSetup">The switch setup.</param>
        /// <param name="text">The text.</param>
        /// <param name="cropImage">If only visible area should be rendered.</param>
        /// <param name="proportionalZoom">if proportional zooming should be applied.</param>
        /// <param name="cancelButtonVisible">if the cancel button should be visible.</param>
        ResultE ShowConnection(VFConnectionSetup setup, VFConnectionSetup switchSetup, string text, bool? cropImage, bool? proportionalZoom, bool? cancelButtonVisible);


        /// <summary>
        /// This shows the dialog for a missing license and returns the button the user chose.
        /// </summary>
        ResultE ShowNoLicenseDialog();
        #endregion
    }
}
