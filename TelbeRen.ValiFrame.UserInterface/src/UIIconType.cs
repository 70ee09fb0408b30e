namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Sequence result images; each member names an embedded image
    /// Resources.{GuiStyle}.SequenceResultImages.{member}.ico (or .png).
    /// </summary>
    public enum UIIconType
    {
        tickMark,
        crossMark
    }
}
