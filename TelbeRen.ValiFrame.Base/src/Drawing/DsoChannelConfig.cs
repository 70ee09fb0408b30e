/*
 * Maps a DsoDiffConnectionE value to the channel names that an oscilloscope drawing looks up as
 * connection points. Each config class returns two fixed names. The factory always returns a
 * two-element array: it fills entry 0 for each connection, fills entry 1 only for the dual-pair
 * case, and leaves DsoNoChConfig placeholders everywhere else.
 */
using System;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class DsoCh1Ch3Config : IDsoChannelConfig
    {
        public string FirstInput => "1";

        public string SecondInput => "3";
    }

    class DsoCh2Ch4Config : IDsoChannelConfig
    {
        public string FirstInput => "2";

        public string SecondInput => "4";
    }

    static class DsoChannelConfigFactory
    {
        public static IDsoChannelConfig[] Create(DsoDiffConnectionE connection)
        {
            IDsoChannelConfig channel1 = new DsoNoChConfig();
            IDsoChannelConfig channel2 = new DsoNoChConfig();


            switch(connection)
            {
                case DsoDiffConnectionE.Ch1_Ch3:
                    channel1 = new DsoCh1Ch3Config();
                    break;
                case DsoDiffConnectionE.Ch1_Ch2:
                    channel1 = new DsoCh1Ch2Config();
                    break;
                case DsoDiffConnectionE.Ch2_Ch4:
                    channel1 = new DsoCh2Ch4Config();
                    break;

                case DsoDiffConnectionE.Ch1_Ch3ANDCh2_Ch4:
                    channel1 = new DsoCh1Ch3Config();
                    channel2 = new DsoCh2Ch4Config();
                    break;

                case DsoDiffConnectionE.RealEdge:
                    channel1 = new DsoRealEdgeConfig();
                    break;
                // Any other value, including the *_Diff connections, throws here.
                // DsoWithDifferentialProbe maps those to Ch1_Ch3, Ch1_Ch2 or Ch2_Ch4 before it
                // calls in.
                default:
                    throw new NotSupportedException();
            }

           
            return new IDsoChannelConfig[] { channel1, channel2 };
        }
    }

    public class DsoNoChConfig : IDsoChannelConfig
    {
        public string FirstInput => nameof(DsoDiffConnectionE.None);

        public string SecondInput => nameof(DsoDiffConnectionE.None);
    }
}
