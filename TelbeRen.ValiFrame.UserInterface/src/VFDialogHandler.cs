using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Takes over showing a dialog from VFDialogManager; nonModal is true for Show and false for
    /// ShowDialog.
    /// </summary>
    public delegate void VFDialogHandler(object sender, Form dialog, bool nonModal);
}
