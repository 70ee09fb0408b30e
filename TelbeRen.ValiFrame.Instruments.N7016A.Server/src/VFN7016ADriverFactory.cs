/*
 * Returns a new N7016ADriver on each call, typed as its interface.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public static class VFN7016ADriverFactory
    {
        public static IVFN7016ADriver Get() => new N7016ADriver();
    }
}
