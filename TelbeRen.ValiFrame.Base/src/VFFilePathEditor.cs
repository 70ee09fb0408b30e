using System.Windows.Forms.Design;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Opens the file dialog with the parameter's directory and filter, and allows existing files
    /// only, more than one where the parameter allows multi-select.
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
            openFileDialog.Multiselect = m_FilePath.AllowMultiSelect;
            // Read each time the dialog is set up, so later changes to the parameter take effect.
            openFileDialog.InitialDirectory = m_FilePath.DefaultDirectory;
            openFileDialog.Filter = m_FilePath.Filter;
        }
    }
}
