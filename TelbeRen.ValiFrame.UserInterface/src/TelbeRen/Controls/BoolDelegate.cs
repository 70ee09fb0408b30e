namespace TelbeRen.Controls
{
    /// <summary>
    /// A delegate that passes a single flag, for example a control's enabled state.
    /// </summary>
    public delegate void BoolDelegate(bool value);
}
