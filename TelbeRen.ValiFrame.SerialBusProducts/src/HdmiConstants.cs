/*
 * Holds the fixed numbers and strings for FRL link testing: five line rates, and per rate an
 * error-measurement interval, eye-height and total-jitter limit, LTP and test-pattern lengths,
 * plus numeric test IDs and user messages. Every member is a compile-time constant, so C# copies
 * its value into each calling assembly at build time, and a change here reaches those callers only
 * when they are rebuilt. Nothing ties a rate to its row of limits except the shared rate prefix in
 * each name.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.HdmiProduct
{
    public static class HdmiConstants
    {
        /// <summary>
        /// Rates are doubles in whole units, so Frl12Gbps is 12e9.
        /// </summary>
        public const double Frl3Gbps = 3000000000.0;
        public const double Frl6Gbps = 6000000000.0;
        public const double Frl8Gbps = 8000000000.0;
        public const double Frl10Gbps = 10000000000.0;
        public const double Frl12Gbps = 12000000000.0;
        /// <summary>
        /// Intervals fall as the rate rises, from 11110 at 3 Gbps to 2080 at 12 Gbps. Only the 6
        /// Gbps rate splits by lane count: 5560 for three lanes and 4170 for four.
        /// </summary>
        public const int Frl3GbpsErrorMeasurementInterval = 11110;        
        public const int Frl6GbpsErrorMeasurementInterval3Lane = 5560;
        public const int Frl6GbpsErrorMeasurementInterval4Lane = 4170;
        public const int Frl8GbpsErrorMeasurementInterval = 3130;
        public const int Frl10GbpsErrorMeasurementInterval = 2500;
        public const int Frl12GbpsErrorMeasurementInterval = 2080;
        public const double FrlDefaultTransitionTime = 5e-11;
        public const int FrlBerPollingCount = 10;

        /// <summary>
        /// Both character strings are 16 characters of '0' and '1', so they have the same width.
        /// </summary>
        public const string FrlInputGapCharacter = "1000000000100000";
        public const string FrlInputUnscrambledCharacter = "0000000000000000";

        /// <summary>
        /// Eye-height limits shrink as the rate rises, from 0.15 at 3 and 6 Gbps down to 0.10 at 12
        /// Gbps.
        /// </summary>
        public const double Frl3GbpsEyeHeight = 0.15;
        public const double Frl6GbpsEyeHeight = 0.15;
        public const double Frl8GbpsEyeHeight = 0.135;
        public const double Frl10GbpsEyeHeight = 0.12;
        public const double Frl12GbpsEyeHeight = 0.10;

        /// <summary>
        /// Total-jitter limits grow with rate, from 0.5 at 3 Gbps to 0.650 at 12 Gbps.
        /// </summary>
        public const double Frl3GbpsTotalJitter = 0.5;
        public const double Frl6GbpsTotalJitter = 0.6;
        public const double Frl8GbpsTotalJitter = 0.615;
        public const double Frl10GbpsTotalJitter = 0.630;
        public const double Frl12GbpsTotalJitter = 0.650;

        //Position where error is been injected in the MAC CharTable and hardware.		
        public const int FrlErrorBitPosition = 10000;
        public const double WcmLossStep = 0.5;

        /// <summary>
        /// Tolerance is in parts per million; at Frl12Gbps it works out to 12e9 × 300e-6 = 3.6e6.
        /// </summary>
        public const int FrlMinimumLinkRateToleranceInPpm = 300;
        
        /// <summary>
        /// The lengths are int constant expressions folded at compile time; C# checks constant
        /// arithmetic, so a product that overflowed int would fail the build instead of wrapping.
        /// Most test-pattern lengths add one 328 × 672 = 220416 term to a base, e.g. 7478272 +
        /// 220416 = 7698688.
        /// </summary>
        public const int Frl3GLtpLength = 7015936;
        public const int Frl3GTestPatternLength = 7478272 + (328 * 672);
        /// <summary>
        /// 512 × 1024 × 2 × 2 = 2097152; the three-lane test-pattern length multiplies the 220416
        /// term by four, giving 6789120 + 881664 = 7670784.
        /// </summary>
        public const int Frl6G3LaneLtpLength = (512 * 1024 * 2 * 2);
        public const int Frl6G3LaneTestPatternLength = 6789120 + (328 * 672) * 4;
        /// <summary>
        /// 1280 × 1024 × 4 = 5242880; the four-lane test pattern is 2257536 × 4 + 220416 = 9250560.
        /// </summary>
        public const int Frl6G4LaneLtpLength = (1280 * 1024 * 2 * 2) ;
        public const int Frl6G4LaneTestPatternLength = (2257536 * 4) + (328 * 672);
        public const int Frl8GLtpLength = 4579584;
        /// <summary>
        /// 2246528 × 2 + 220416 = 4713472.
        /// </summary>
        public const int Frl8GTestPatternLength = (2246528 * 2) + (328 * 672);
        public const int Frl10GLtpLength = 1711872;
        public const int Frl10GTestPatternLength = 3303424 + (328 * 672);
        /// <summary>
        /// 256 × 1024 × 4 = 1048576; the test pattern is 1024128 × 4 + 220416 = 4316928.
        /// </summary>
        public const int Frl12GLtpLength = (256 * 1024 * 4);
        public const int Frl12GTestPatternLength = (1024128 * 4) + (328 * 672);

        /// <summary>
        /// IDs come in minimum-rate and maximum-rate sets, grouped in blocks with gaps:
        /// 1000250–253, 260–261, 270–277, 280–281, 290–303 and 310–311. Every value is distinct, so
        /// a new ID must avoid all of them.
        /// </summary>
        public const int MinFrlRate_MaxSwingTestId = 1000250;
        public const int MaxFrlRate_MaxSwingTestId = 1000251;
        public const int MinFrlRate_MinSwingTestId = 1000252;
        public const int MaxFrlRate_MinSwingTestId = 1000253;
        public const int MinFrlRate_IntraPairSkewId = 1000260;
        public const int MaxFrlRate_IntraPairSkewId = 1000261;
        /// <summary>
        /// Minimum-rate lane IDs run lanes 0 to 3; the maximum-rate set continues at 1000274, so
        /// its lane n is 1000274 + n.
        /// </summary>
        public const int MinFrlRate_InterPairSkewLane0Id = 1000270;
        public const int MinFrlRate_InterPairSkewLane1Id = 1000271;
        public const int MinFrlRate_InterPairSkewLane2Id = 1000272;
        public const int MinFrlRate_InterPairSkewLane3Id = 1000273;
        public const int MaxFrlRate_InterPairSkewLane0Id = 1000274;
        public const int MaxFrlRate_InterPairSkewLane1Id = 1000275;
        public const int MaxFrlRate_InterPairSkewLane2Id = 1000276;
        public const int MaxFrlRate_InterPairSkewLane3Id = 1000277;
        public const int MinFrlRate_MinimumLinkRateId = 1000280;
        public const int MaxFrlRate_MinimumLinkRateId = 1000281;
        /// <summary>
        /// Seven settings per rate, in the order the names give; the maximum-rate set starts right
        /// after at 1000297, so MaxFrlRate_JitterTol_Sj1Id is 1000297 + 3 = 1000300.
        /// </summary>
        public const int MinFrlRate_JitterTol_Sj0_1Id = 1000290;
        public const int MinFrlRate_JitterTol_Sj0_2Id = 1000291;
        public const int MinFrlRate_JitterTol_Sj0_5Id = 1000292;
        public const int MinFrlRate_JitterTol_Sj1Id = 1000293;
        public const int MinFrlRate_JitterTol_Sj2Id = 1000294;
        public const int MinFrlRate_JitterTol_Sj5Id = 1000295;
        public const int MinFrlRate_JitterTol_Sj10Id = 1000296;
        public const int MaxFrlRate_JitterTol_Sj0_1Id = 1000297;
        public const int MaxFrlRate_JitterTol_Sj0_2Id = 1000298;
        public const int MaxFrlRate_JitterTol_Sj0_5Id = 1000299;
        public const int MaxFrlRate_JitterTol_Sj1Id = 1000300;
        public const int MaxFrlRate_JitterTol_Sj2Id = 1000301;
        public const int MaxFrlRate_JitterTol_Sj5Id = 1000302;
        public const int MaxFrlRate_JitterTol_Sj10Id = 1000303;
        public const int MinFrlRate_ErrorInjectionId = 1000310;
        public const int MaxFrlRate_ErrorInjectionId = 1000311;
        
        public const string FrlAssetsMissingInfo = "FRL Assets missing. Only TMDS tests will be available!";
        public const string RunAssetsInstallerInfo = "Please run the HDMI Assets installer.";

        public const string HdmiForumWcmLocation = "https://members.hdmiforum.org/wg/Test/document/23945";
    }
}
