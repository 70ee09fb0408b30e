namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Toolbar button images; each member names an embedded image
    /// Resources.{GuiStyle}.ButtonImages.{member}.bmp (or .png), and its position is its index in
    /// VFUIBitmapCollection.ImageList. No caller names a button image yet.
    /// </summary>
    public enum UIBitmapType
    {
    }
}
