namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Reports which button of a decision form the user pressed.
    /// </summary>
    public delegate void DialogButtonEvent(ButtonE pressedButton);
}
