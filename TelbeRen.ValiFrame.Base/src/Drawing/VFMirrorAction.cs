/*
 * Mirror choices: DontMirror is 0, MirrorLeftRight 2, MirrorTopBottom 3; no member has 1.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public enum VFMirrorAction
    {
        #region values

        DontMirror,
        MirrorLeftRight = 2,
        MirrorTopBottom
        #endregion
    }
}
