/*
 * Implements the user-interaction service with WinForms dialogs. Each ShowMessage overload
 * converts the neutral OptionsE, IconE and DefaultOptionE choices to MessageBox enums, shows a
 * VFMessageBox and converts the returned DialogResult back to ResultE, so callers work with
 * ResultE rather than DialogResult. ShowConnection wraps the connection setup dialog, and
 * ShowNoLicenseDialog builds the option set that UserMessage takes for a missing-license notice.
 */
using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base.UserInteraction;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VisualUserInteraction : IUserInteraction
    {
        /// <summary>
        /// Overloads without a given argument leave that choice to the matching VFMessageBox.Show
        /// overload.
        /// </summary>
        public ResultE ShowMessage(string message)
        {
            return ResultConverter.ToResultE(VFMessageBox.Show(message));
        }

        public ResultE ShowMessage(string message, string title)
        {
            return ResultConverter.ToResultE(VFMessageBox.Show(message, title));
        }

        public ResultE ShowMessage(string message, string title, OptionsE options)
        {
            return ResultConverter.ToResultE(VFMessageBox.Show(message, title, OptionsConverter.ToMessageBoxButtons(options)));
        }

        public ResultE ShowMessage(string message, string title, OptionsE options, IconE icon)
        {
            return ResultConverter.ToResultE(VFMessageBox.Show(message, title, OptionsConverter.ToMessageBoxButtons(options), IconConverter.ToMessageBoxIcon(icon)));
        }

        public ResultE ShowMessage(string message, string title, OptionsE options, IconE icon, DefaultOptionE defaultOption)
        {
            return ResultConverter.ToResultE(VFMessageBox.Show(message, title, OptionsConverter.ToMessageBoxButtons(options), IconConverter.ToMessageBoxIcon(icon), DefaultOptionConverter.ToMessageBoxDefaultButton(defaultOption)));
        }

        #region Versions that allow passing an owner

        /// <summary>
        /// These forward the owner Form to VFMessageBox and otherwise match the overloads above
        /// argument for argument.
        /// </summary>
        public ResultE ShowMessage(System.Windows.Forms.Form owner, string message)
        {
            return ResultConverter.ToResultE(VFMessageBox.Show(owner, message));
        }

        public ResultE ShowMessage(System.Windows.Forms.Form owner, string message, string title)
        {
            return ResultConverter.ToResultE(VFMessageBox.Show(owner, message, title));
        }

        public ResultE ShowMessage(System.Windows.Forms.Form owner, string message, string title, OptionsE options)
        {
            return ResultConverter.ToResultE(VFMessageBox.Show(owner, message, title, OptionsConverter.ToMessageBoxButtons(options)));
        }

        public ResultE ShowMessage(System.Windows.Forms.Form owner, string message, string title, OptionsE options, IconE icon)
        {
            return ResultConverter.ToResultE(VFMessageBox.Show(owner, message, title, OptionsConverter.ToMessageBoxButtons(options), IconConverter.ToMessageBoxIcon(icon)));
        }

        public ResultE ShowMessage(System.Windows.Forms.Form owner, string message, string title, OptionsE options, IconE icon, DefaultOptionE defaultOption)
        {
            return ResultConverter.ToResultE(VFMessageBox.Show(owner, message, title, OptionsConverter.ToMessageBoxButtons(options), IconConverter.ToMessageBoxIcon(icon), DefaultOptionConverter.ToMessageBoxDefaultButton(defaultOption)));
        }

        #endregion

        #region Connection Setup Dialog

        public ResultE ShowConnection(VFConnectionSetup setup, VFConnectionSetup switchSetup, string text, bool? cropImage, bool? proportionalZoom, bool? cancelButtonVisible)
        {
            // Only setup is required; switchSetup is handed to the dialog as given, even when
            // null.
            if (setup == null)  throw new ArgumentException("Input parameter 'VFConnectionSetup setup' is not allowed to be null");

            System.Windows.Forms.DialogResult res;

            using (var dialog = new ConnectionSetupDialog(setup, switchSetup))
            {
                // Each optional setting is applied only when supplied, so a null keeps the
                // dialog's own default, and blank or whitespace text keeps its caption.
                if (!String.IsNullOrWhiteSpace(text)) dialog.Text = text;
                if (cancelButtonVisible.HasValue) dialog.CancelButtonVisible = cancelButtonVisible.Value;
                if (proportionalZoom.HasValue) dialog.ProportionalZoom = proportionalZoom.Value;
                if (cropImage.HasValue) dialog.CropImage = cropImage.Value;
                
                // Shown through VFDialogManager rather than directly; the result is kept in res
                // because the dialog is disposed when the using block ends, before the conversion.
                res = VFDialogManager.GetInstance().ShowDialog(dialog);
            }

            return ResultConverter.ToResultE(res);
        }

        #endregion

        #region UserMessage

        /// <summary>
        /// Show a message that no license is available.
        /// </summary>
        public ResultE ShowNoLicenseDialog()
        {
            var um = new UserMessage.UserMessage();
            // One license entry is a dictionary of named fields; it is wrapped in a list under the
            // Licenses key of the options, next to the owner and an OK-only button set.
            var d = new Dictionary<string, object>()
            {
                { "CopyProtectionSystem", "CodeMeter" },
                { "ErrorText", "" },
                { "ErrorCode", 0 },
                { "FirmCode", (uint)0 },
                { "ProductCode", (uint)0 },
                { "FeatureCode", (uint)0 }
            };
            var licenses = new List<Dictionary<string, object>>() { d };
            var options = new Dictionary<string, object>() {
                {"Owner", "" },
                {"Buttons", System.Windows.Forms.MessageBoxButtons.OK },
                {"Licenses", licenses }
            };
            // The options dictionary is passed to UserMessage.ShowMessage, and its result goes
            // through the same ResultConverter as the message boxes.
            var res = um.ShowMessage(0, options);

            return ResultConverter.ToResultE(res);
        }

        #endregion
    }
}
