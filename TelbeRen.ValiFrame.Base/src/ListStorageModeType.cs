/*
 * Two list storage modes: All and ExternalProperties.
 */
namespace TelbeRen.ValiFrame.Base
{
    public enum ListStorageModeType
    {
        All,
        ExternalProperties
    }
}
