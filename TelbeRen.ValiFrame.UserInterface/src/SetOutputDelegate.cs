namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Switches a stimulus output on or off (like IVFStimulus.SetOutput), so the user can toggle it
    /// from a decision form.
    /// </summary>
    public delegate void SetOutputDelegate(bool enable);
}
