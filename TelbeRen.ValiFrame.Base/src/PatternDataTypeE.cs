/*
 * Kinds of pattern data entry, used as the DescriptionType of a DataBlockDescription.
 */
namespace TelbeRen.ValiFrame.Base
{
    public enum PatternDataTypeE
    {
        HsData,
        HsFile,
        LsData,
        Prbs,
        Pause0,
        Pause1,
        HsStart,
        LsStart,
        LsStall,
        Squelch,
        GuardBand
    }
}
