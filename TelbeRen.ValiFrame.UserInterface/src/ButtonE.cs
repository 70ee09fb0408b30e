namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// The buttons of VFSynchronizedUserDecisionForm.
    /// </summary>
    public enum ButtonE
    {
        Green,
        Red,
        Back,
        Abort
    }
}
