using System;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Licence code of a VFFeatureE member in the CodeMeter container: the standard group and three
    /// numbers, two decimal digits each, give the eight-digit feature ID (standard, 1, 2, 3).
    /// The group key of the standard is its feature ID with the three numbers at zero.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal class LicensingWibuAttribute : Attribute
    {
        public LicensingWibuAttribute(FeatureNumberStandardE standard, uint first, uint second, uint third)
        {
            GroupKey = (uint)standard * 1000000;
            FeatureID = GroupKey + first * 10000 + second * 100 + third;
            StandardStr = standard.ToString();
        }

        public uint FeatureID { get; private set; }
        public uint GroupKey { get; private set; }
        public string StandardStr { get; private set; }
    }

    /// <summary>
    /// The developer licence, valid for every standard.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal class LicensingWibuDevAllAttribute : LicensingWibuAttribute
    {
        public LicensingWibuDevAllAttribute()
            : base(FeatureNumberStandardE.General_Purpose, 0, 0, 0)
        {
        }
    }

    /// <summary>
    /// Licence key of a VFFeatureE member in the Keysight licence manager.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal class LicensingKLMAttribute : Attribute
    {
        public LicensingKLMAttribute(string keysightLmKey)
        {
            KeysightLmKey = keysightLmKey;
        }

        public string KeysightLmKey { get; private set; }
    }

    /// <summary>
    /// Features that the developer licence enables: every feature.
    /// </summary>
    internal class DevFeatureList
    {
        public bool IsDevFeatureEnabled(VFFeatureE feature)
        {
            return feature != VFFeatureE.Unknown;
        }
    }
}
