/*
 * Declares enums for measurement time units, clock recovery edge direction and equalizer source
 * kinds. Their members have no explicit values, so their order sets their numbers.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments {
    public enum MeasurementTimeUnitE {
        SECond,
        UNITinterval
    }
    public enum ClockRecoveryEdgeDirectionE {
        RISing,
        FALLing,
        BOTH
    }

    public enum DFEQualizerSourceE {
        Channel,
        Diff,
        CommonMode,
        Function,
        WMemory,
        Equalized,
    }
}
