/*
 * Contract for stepping through a range forwards or backwards, each call returning a bool and the
 * step, with a settable current index.
 */
namespace TelbeRen.ValiFrame.Base
{
    public interface IVFRange
    {
        bool GetFirst(out object step);
        bool GetNext(out object step);
        bool GetLast(out object step);
        bool GetPrevious(out object step);

        int CurrentIndex { get; set; }
    }
}
