/*
 * Get/set pairs for the main time base and the window (scale, position and range), plus reference
 * clock, delay reference, roll and view.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFTimeBase
    {
        void SetTimeBaseScale(double scale);
        double GetTimeBaseScale();
        void SetTimeBasePosition(double position);
        double GetTimeBasePosition();
        void SetTimeRange(double scaleRange);
        double GetTimeRange();
        void SetReferenceClock(bool enable);
        bool GetReferenceClock();
        void SetDelayReference(DelayReferenceE delayReference);
        /// <summary>
        /// Like GetView, this returns bool and puts the value in an out parameter, which must be
        /// assigned even when the result is false.
        /// </summary>
        bool GetDelayReference(out DelayReferenceE delayReference);
        void SetRollEnable(bool enable);
        bool GetRollEnable();
        void SetView(TimeViewE view);
        bool GetView(out TimeViewE view);
        void SetWindowPosition(double position);
        double GetWindowPosition();
        void SetWindowRange(double range);
        double GetWindowRange();
        void SetWindowScale(double scale);
        double GetWindowScale();
    }
}
