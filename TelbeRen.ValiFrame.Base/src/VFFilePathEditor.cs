using System.Windows.Forms.Design;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Opens the file dialog with the parameter's directory and filter, and allows only one
    /// existing file.
    /// </summary>
    public class VFFilePathEditor : FileNameEditor
    {
        private VFFilePath m_FilePath;

        public VFFilePathEditor(VFFilePath filePath)
        {
            m_FilePath = filePath;
        }

        protected override void InitializeDialog(System.Windows.Forms.OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);
            openFileDialog.CheckFileExists = true;
            openFileDialog.Multiselect = false;
            // Read each time the dialog is set up, so later changes to the parameter take effect.
            openFileDialog.InitialDirectory = m_FilePath.DefaultDirectory;
            openFileDialog.Filter = m_FilePath.Filter;
        }
    }
}
