namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Sounds that can end a sequence run; the name is passed to VFDialogManager.SetSound, which
    /// plays nothing for "none".
    /// </summary>
    public enum SequenceEndSoundType
    {
        none
    }
}
