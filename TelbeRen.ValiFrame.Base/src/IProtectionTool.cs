/*
 * Internal licensing contract: license validity, trial days left, a computer ID, per-feature
 * availability and the list of features.
 */
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base
{
    internal interface IProtectionTool
    {
        bool FeatureAvailable(VFFeatureE feature);
        bool LicenseValid { get; }
        int TrialDaysLeft { get; }
        string ComputerID { get; }
        List<string> GetFeatures();
    }
}
