/*
 * Reports success as bool and returns startPosition through an out parameter, which C# forces the
 * implementation to assign on every return.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFPatternSearch
    {
        bool SearchPattern(VFScopePatternSearchSetup setup, out double startPosition);
    }
}
