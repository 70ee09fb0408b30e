/*
 * Lists probe head choices; None is the zero, default value.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public enum ProbeHeadE
    {
        #region values

        None,
        N5380A,
        N5444A
        #endregion
    }
}
