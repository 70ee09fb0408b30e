/*
 * Rotation choices, implicitly numbered 0 to 3 in declaration order.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public enum VFRotateAction
    {
        #region values

        DontRotate,
        TiltRight,
        Rotate180,
        TiltLeft
        #endregion
    }
}
