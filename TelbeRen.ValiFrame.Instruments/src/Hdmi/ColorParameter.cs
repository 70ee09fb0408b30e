/*
 * A plain value type that bundles a start value, an end value and a bit mask, all set together by
 * its constructor.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    public struct ColorParameter
    {
        public int StartValue;
        public int EndValue;
        public uint BitMask;
        public ColorParameter(int start, int end, uint bitmask)
        {
            StartValue = start;
            EndValue = end;
            BitMask = bitmask;
        }
    }
}
