/*
 * Get/set pairs for one scope input's offset, skew, range, scale, display and differential
 * settings. Every setter has a getter with a matching name and type, so a channel's state can be
 * saved and restored pair by pair.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFScopeInputChannel
    {
        double GetOffset();
        void SetOffset(double offset);
        double GetSkew();
        void SetSkew(double skew);
        double GetRange();
        void SetRange(double range);
        double GetScale();
        void SetScale(double scale);
        bool GetDisplay();
        void SetDisplay(bool display);
        double GetDisplayOffset();
        void SetDisplayOffset(double offset);
        /// <summary>
        /// The Automatic pairs sit beside the plain display offset and range pairs and use the same
        /// double type, so callers must pick the right pair by name.
        /// </summary>
        double GetDisplayOffsetAutomatic();
        void SetDisplayOffsetAutomatic(double offset);
        double GetDisplayRange();
        void SetDisplayRange(double range);
        void SetDisplayRangeAutomatic(double range);
        double GetDisplayRangeAutomatic();
        double GetDisplayScale();
        void SetDisplayScale(double scale);
        bool GetDifferential();
        void SetDifferential(bool differential);
        bool GetDisplayAuto();
        void SetDisplayAuto(bool auto);
    }
}
