/*
 * Delegate that returns a VFDrawingObjectList for a given sender.
 */
namespace TelbeRen.ValiFrame.Base.Drawing
{
    public delegate VFDrawingObjectList GetDrawingListEvent(
        object sender);
}
