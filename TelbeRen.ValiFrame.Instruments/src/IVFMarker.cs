/*
 * Declares control of two markers, A and B, each with x and y positions and a source, plus a
 * shared marker mode and readings of the time and value deltas.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFMarker
    {
        double GetMarkerAx();

        void SetMarkerAx(double markerAx);

        double GetMarkerBx();

        void SetMarkerBx(double markerBx);

        void SetMarkerMode(MarkerModeE markerMode);

        /// <summary>
        /// The mode comes back through the out parameter alongside a bool result, as in both source
        /// getters.
        /// </summary>
        bool GetMarkerMode(out MarkerModeE mode);

        void SetMarkerASource(MarkerSourceE markerSource);

        bool GetMarkerASource(out MarkerSourceE source);

        void SetMarkerBSource(MarkerSourceE markerSource);

        bool GetMarkerBSource(out MarkerSourceE source);

        double GetTimeDelta();

        double GetValueDelta();

        void SetMarkerAy(double markerAy);

        double GetMarkerAy();

        void SetMarkerBy(double markerBy);

        double GetMarkerBy();
    }
}
