/*
 * Holds six double level fields as a mutable value type, with methods that overwrite one group of
 * fields (HS, LP or ALP) from given values or from another instance, and value equality over five
 * of the fields.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    [Serializable]
    public struct CPHYLineLevels
    {
        public double V_OH;
        public double V_OL;
        public double V_OHHS;
        public double V_CPTX; 
        public double V_OLHS;
        public double V_ALP;

        /// <summary>
        /// Copies only the HS group from another instance; since this is a struct, only the
        /// variable the call is made on changes, not a copy's source.
        /// </summary>
        public void UpdateHsLevelsFrom(CPHYLineLevels lineLevels)
        {
            UpdateHsLevels(lineLevels.V_OHHS, lineLevels.V_CPTX, lineLevels.V_OLHS);
        }

        public void UpdateHsLevels(double ohhs, double cptx, double olhs)
        {
            V_OHHS = ohhs;
            V_CPTX = cptx;
            V_OLHS = olhs;
        }

        public void UpdateLpLevelsFrom(CPHYLineLevels lineLevels)
        {
            // Passes V_OL before V_OH to match the parameter order of UpdateLpLevels.
            UpdateLpLevels(lineLevels.V_OL, lineLevels.V_OH);
        }

        public void UpdateLpLevels(double ol, double oh)
        {
            V_OL = ol;
            V_OH = oh;
        }
        public void UpdateAlpLevelsFrom(CPHYLineLevels lineLevels)
        {
            UpdateAlpLevels(lineLevels.V_ALP);
        }

        public void UpdateAlpLevels(double alp)
        {
            V_ALP = alp;
        }

        public override bool Equals(object obj)
        {
            // Delegates to operator ==, so Equals and == always agree.
            return obj is CPHYLineLevels && this == (CPHYLineLevels)obj;
        }

        public override int GetHashCode()
        {
            // Hashes exactly the fields that operator == compares, so equal values hash equally.
            return this.V_OH.GetHashCode() ^ this.V_OL.GetHashCode() ^ this.V_OHHS.GetHashCode() ^ this.V_CPTX.GetHashCode() ^ this.V_OLHS.GetHashCode();
        }

        public static bool operator ==(CPHYLineLevels level1, CPHYLineLevels level2)
        {
            // Uses double ==, so a NaN field makes a value unequal to itself; V_ALP takes no part
            // here.
            return level1.V_OL == level2.V_OL && level1.V_OH == level2.V_OH && level1.V_OLHS == level2.V_OLHS && level1.V_CPTX == level2.V_CPTX && level1.V_OHHS == level2.V_OHHS;
        }

        public static bool operator !=(CPHYLineLevels level1, CPHYLineLevels level2)
        {
            return !(level1 == level2);
        }
    }
}
