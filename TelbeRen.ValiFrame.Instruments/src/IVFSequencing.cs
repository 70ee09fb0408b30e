/*
 * Manages numbered segments of float sample data and a DataSequence. SetSegment takes a length,
 * SetSubSegment an offset, and SetSegmentRepeated a repetition count. Segments are removed by id
 * or all at once.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFSequencing
    {
        void SetSegment(int id, int length, int markerPos, int markerLength, float[] data);
        void SetSubSegment(int id, int offset, int markerPos, int markerLength, float[] data);
        void SetSegmentRepeated(int id, int markerPos, int markerLength, float[] data, int repetition);
        void DeleteAllSegments();
        void DeleteSegment(int id);
        void SetSequence(DataSequence sequence);
    }
}
