/*
 * Enumerations for scope, marker, mask and control settings, all with explicit values that are
 * mostly ordinals from 0. Casting an int yields the member with that value. An int with no
 * matching member yields an unnamed value without any error.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public enum InfSimEmbeddingStateE
    {
        Off = 0,
        Port2 = 1,
        Port4 = 2,
        Port41 = 3
    }

    public enum InfSimFilterDelayE
    {
        OFF = 0,
        ON = 1,
        TRIGger = 2
    }

    public enum InfSimPortExtractionE
    {
        P12 = 0,
        P32 = 1,
        P34 = 2,
        P14 = 3,
        DIFFerential = 4,
        COMMonmode = 5
    }

    /// <summary>
    /// InputScopeSourceE starts at 1 but MarkerSourceE starts at 0, so CHANnel1 is 1 here and 0
    /// there, and converting between the two by number shifts the channel.
    /// default(InputScopeSourceE) is 0, which names no member.
    /// </summary>
    public enum InputScopeSourceE
    {
        CHANnel1 = 1,
        CHANnel2 = 2,
        CHANnel3 = 3,
        CHANnel4 = 4
    }

    /// <summary>
    /// The INT members equal their ratio, for example (int)INT8 is 8, while OFF is 0 and ON is 1.
    /// </summary>
    public enum InterpolationRatiosE
    {
        OFF = 0,
        ON = 1,
        INT2 = 2,
        INT4 = 4,
        INT8 = 8,
        INT16 = 16
    }

    public enum LevelType
    {
        Low = 0,
        High = 1,
        Min = 2,
        Max = 3,
        Offset = 4,
        DC = 5,
        AC = 6,
        AveragePower = 7
    }

    public enum MarkerModeE
    {
        OFF = 0,
        MANual = 1,
        WAVeform = 2,
        MEASurement = 3
    }

    public enum MarkerSourceE
    {
        CHANnel1 = 0,
        CHANnel2 = 1,
        CHANnel3 = 2,
        CHANnel4 = 3,
        FUNCtion1 = 4,
        FUNCtion2 = 5,
        FUNCtion3 = 6,
        FUNCtion4 = 7,
        /// <summary>
        /// FUNCtion7 holds 8, the slot right after FUNCtion4, so the digit in a name does not give
        /// its value.
        /// </summary>
        FUNCtion7 = 8,
        WMEMory1 = 9,
        WMEMory2 = 10,
        WMEMory3 = 11,
        WMEMory4 = 12
    }

    public enum MaskFoldingTypeE
    {
        BOTH = 0,
        DEEMphasis = 1,
        TRANsition = 2
    }

    /// <summary>
    /// Values are ordinals, not the number in the name: IMP100 is 2.
    /// </summary>
    public enum MaskImpedanceE
    {
        NONE = 0,
        IMP75 = 1,
        IMP100 = 2,
        IMP110 = 3,
        IMP120 = 4
    }

    public enum MaskRunModeE
    {
        Forever = 0,
        Time = 1,
        Waveforms = 2
    }

    public enum MaskSourceE
    {
        Channel = 0,
        Function = 1
    }

    public enum MaskUnitE
    {
        Current = 0,
        Divisions = 1
    }

    public enum MatlabControlE
    {
        CONTrol1 = 0,
        CONTrol2 = 1,
        CONTrol3 = 2
    }
}
