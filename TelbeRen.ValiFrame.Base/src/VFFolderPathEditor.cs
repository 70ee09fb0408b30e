using System.Windows.Forms.Design;

namespace TelbeRen.ValiFrame.Base
{
  /// <summary>
  /// Folder editor whose browser dialog text comes from the given parameter's name and description
  /// rather than the default text.
  /// </summary>
  public class VFFolderPathEditor : FolderNameEditor
  {
    public VFFolderPathEditor(VFFolderPath folderPath)
    {
      m_FolderPath = folderPath;
    }

    /// <summary>
    /// If the folder path has a description, it will be display in the folder
    /// browser dialog along with the name.
    /// </summary>
    protected override void InitializeDialog(FolderBrowser folderBrowser)
    {
      base.InitializeDialog(folderBrowser);

      folderBrowser.Description = GetDialogDescription();
    }

    private string GetDialogDescription()
    {
      // default name of the folder
      if (string.IsNullOrEmpty(m_FolderPath.Description))
      { return m_FolderPath.Name; }

      // The name goes on its own line above the description, e.g. "Path\nWhere results go" then
      // gets a trailing dot.
      string description = m_FolderPath.Name + "\n" + m_FolderPath.Description;

      // the description needs to end with a dot
      if (!description.EndsWith("."))
      { description += "."; }

      return description;
    }

    private VFFolderPath m_FolderPath;
  }
}
