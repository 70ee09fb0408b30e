/*
 * Describes one licensable feature identified by a VFFeatureE value. It holds a display name,
 * license and evaluation data, and licensing settings read from attributes on the enum member.
 * Equality, hash code and ordering use only the resolved enum value, so two instances with
 * different license data but the same feature are equal.
 */
using System;
using System.Reflection;
using TelbeRen.ValiFrame.Logging;


namespace TelbeRen.ValiFrame.Base
{
    public sealed class VFFeature : IEquatable<VFFeature>, IComparable<VFFeature>
    {
        public string GetName()
        {
            return Name;
        }
        private string Name { get; }

        public string FeatureString { get; set; }
        public LicenseTypeE LicenseType { get; set; }
        public EvaluationLimitTypeE EvaluationLimitType { get; set; }
        /// <summary>
        /// Dates default to an open range: no evaluation limit, and a maintenance window running
        /// from the minimum to the maximum DateTime.
        /// </summary>
        public DateTime EvaluationLimitValue { get; set; } = DateTime.MaxValue;
        public DateTime MaintenanceStartDate { get; set; } = DateTime.MinValue;
        public DateTime MaintenanceEndDate { get; set; } = DateTime.MaxValue;
        public string StandardString { get; private set; } = "";
        public bool IsWibuFeature { get; private set; }
        public bool IsKLMFeature { get; private set; }
        public uint WibuFeatureID { get; private set; }
        public uint WibuGroupKey { get; private set; }
        public string KeysightLmKey { get; private set; }
        private VFFeatureE m_FeatureE = VFFeatureE.Unknown;

        #region constructors 

        /// <summary>
        /// Takes the resolved feature, so a source known only through FeatureString gets both
        /// m_FeatureE and FeatureString set to the enum member.
        /// </summary>
        public VFFeature(VFFeature f)
        {
            m_FeatureE = f.GetFeature();
            FeatureString = f.GetFeature().ToString();
            EvaluationLimitValue = f.EvaluationLimitValue;
            EvaluationLimitType = f.EvaluationLimitType;
            LicenseType = f.LicenseType;
            Name = f.Name;
            WibuFeatureID = f.WibuFeatureID;
            WibuGroupKey = f.WibuGroupKey;
            IsWibuFeature = f.IsWibuFeature;
        }

        public VFFeature(VFFeatureE feature)
            : this(feature, LicenseTypeE.NotAvailable)
        {
        }

        public VFFeature(VFFeatureE feature, LicenseTypeE licenseType)
        {
            m_FeatureE = feature;
            // The display name comes from EnumNameResolver, while FeatureString keeps the plain
            // enum member name.
            Name = EnumNameResolver<VFFeatureE>.Instance.GetDisplayName(feature);
            FeatureString = feature.ToString();
            LicenseType = licenseType;
            ReadLicensingAttribute(feature);
        }
        #endregion

        public VFFeatureE GetFeature()
        {
            // A stored value other than Unknown wins. Otherwise FeatureString is parsed
            // case-sensitively, and text that names no member yields Unknown. Enum.Parse also
            // accepts numeric text such as "5".
            if(m_FeatureE!=VFFeatureE.Unknown)
            {
                return m_FeatureE;
            }
            // http://msdn.microsoft.com/de-de/library/essfb559.aspx#Code_One6
            try
            {
                return (VFFeatureE)Enum.Parse(typeof(VFFeatureE), FeatureString);
            }
            catch
            {
                return VFFeatureE.Unknown;
            }
        }

        private void ReadLicensingAttribute(VFFeatureE featureE)
        {
            // GetMember looks the member up by name. A value with no named member, such as a cast
            // integer, gives an empty array, and memInfo[0] then throws from the constructor.
            MemberInfo[] memInfo = typeof(VFFeatureE).GetMember(featureE.ToString());
            Attribute[] attrs = (Attribute[])memInfo[0].GetCustomAttributes(typeof(LicensingWibuAttribute), false);
            // Only the first attribute of each kind is read; a member carrying both kinds sets
            // both flags.
            if (attrs.Length > 0)
            {
                LicensingWibuAttribute declaredLicensing = (LicensingWibuAttribute)attrs[0];
                WibuFeatureID = declaredLicensing.FeatureID;
                WibuGroupKey = declaredLicensing.GroupKey;
                StandardString = declaredLicensing.StandardStr;
                IsWibuFeature = true;
            }
            attrs = (Attribute[])memInfo[0].GetCustomAttributes(typeof(LicensingKLMAttribute), false);
            if (attrs.Length > 0)
            {
                LicensingKLMAttribute declaredLicensing = (LicensingKLMAttribute)attrs[0];
                KeysightLmKey = declaredLicensing.KeysightLmKey;
                IsKLMFeature = true;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        #region IComparable Members

        public int CompareTo(VFFeature compareFeature)
        {
            // A null argument sorts before every feature.
            if (compareFeature == null)
            {
                return 1;
            }
            if ((int)GetFeature() > (int)compareFeature.GetFeature())
            {
                return 1;
            }
            else if ((int)GetFeature() < (int)compareFeature.GetFeature())
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        public override int GetHashCode()
        {
            // Uses the enum's integer value, consistent with Equals and CompareTo.
            return (int)GetFeature();
        }
        #endregion

        #region IEquatable<VFFeature> Members

        public bool Equals(VFFeature other)
        {
            if (other == null)
            {
                return false;
            }
            return this.GetFeature() == other.GetFeature();
        }
        #endregion
    }
}
