/*
 * Holds a user-defined limit curve as three equally long number arrays: the x points, and the
 * lower and upper limit at each point. IsWithin finds the limits for a given x, narrows that band
 * by the measurement's uncertainty, and checks the measured value against it. MinAbsolute and
 * MaxAbsolute return a single limit. With more than one x point, the limits come from
 * VFMath.FindNextNeighbors and VFMath.LinearInterpolation on the two neighbours; with one point,
 * that point's limits apply to every x. The curve can be written to a DataTable row, with the
 * arrays stored as strings, and read back.
 */
using System;
using System.Collections;
using System.Data;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFUserDefinedSpecification 
        : VFPropertyOwner
    {
        /// <summary>
        /// These are parallel arrays: index i of m_minSpec and m_maxSpec belongs to x value i. Both
        /// constructors check that the three lengths match.
        /// </summary>
        private VFNumberArray1D m_x;
        private VFNumberArray1D m_minSpec;
        private VFNumberArray1D m_maxSpec;

        /// <summary>
        /// Throws ApplicationException when the lengths differ, before anything is stored. The
        /// doubles are boxed into ArrayLists and wrapped in properties named "X Values", "Min Spec
        /// Values" and "Max Spec Values".
        /// </summary>
        public VFUserDefinedSpecification(string name, double[] x, double[] minSpec, double[] maxSpec)
            : base(name)
        {
            if ((x.Length != minSpec.Length) ||
                (x.Length != maxSpec.Length))
            {
                throw new ApplicationException("Array length mismatch");
            }
            m_x = new VFNumberArray1D("X Values",
                new ArrayList(x));
            m_minSpec = new VFNumberArray1D("Min Spec Values",
                new ArrayList(minSpec));
            m_maxSpec = new VFNumberArray1D("Max Spec Values",
                new ArrayList(maxSpec));
            Properties.Add(m_x);
            Properties.Add(m_minSpec);
            Properties.Add(m_maxSpec);    
        }

        /// <summary>
        /// Applies the same length check as above, using Count. Each argument is wrapped in a new
        /// VFNumberArray1D that then gets a fixed name, so the stored arrays carry these names
        /// whatever the arguments were called.
        /// </summary>
        public VFUserDefinedSpecification(string name, VFNumberArray1D x, 
            VFNumberArray1D minSpec, VFNumberArray1D maxSpec)
            : base(name)
        {
            if ((x.Count != minSpec.Count) ||
                (x.Count != maxSpec.Count))
            {
                throw new ApplicationException("Array length mismatch");
            }
            m_x = new VFNumberArray1D(x); 
            m_x.Name = "X Values";
            m_minSpec = new VFNumberArray1D(minSpec);
            m_minSpec.Name = "Min Spec Values";
            m_maxSpec = new VFNumberArray1D(maxSpec);
            m_maxSpec.Name = "Max Spec Values";
            Properties.Add(m_x);
            Properties.Add(m_minSpec);
            Properties.Add(m_maxSpec);
        }

        public VFNumberArray1D XValueList
        {
            get { return m_x; }
        }
        public VFNumberArray1D MinSpecList
        {
            get { return m_minSpec; }
        }
        public VFNumberArray1D MaxSpecList
        {
            get { return m_maxSpec; }
        }

        /// <summary>
        /// This overload and those up to the last one only wrap their inputs and pass them on to
        /// IsWithin(VFUncertainValue, VFValue). A measurement without an uncertainty gets 0, a
        /// plain double measurement is named "dummy", and a bare double x becomes a unitless
        /// VFValue.
        /// </summary>
        public bool IsWithin(VFValue measValue, VFValue xValue)
        {
            return this.IsWithin(
                new VFUncertainValue(measValue.Name, measValue.Value, 0, measValue.Unit),
                xValue);
        }
        public bool IsWithin(VFValue measValue, double xValue)
        {
            return this.IsWithin(
                new VFUncertainValue(measValue.Name, measValue.Value, 0, measValue.Unit),
                new VFValue(xValue, UnitType.NoUnit));
        }
        public bool IsWithin(double measValue, double uncertainty, double xValue)
        {
           return this.IsWithin(
                new VFUncertainValue("dummy", measValue, uncertainty),
                new VFValue(xValue, UnitType.NoUnit));
        }
        public bool IsWithin(double measValue, double uncertainty, VFValue xValue)
        {
            return this.IsWithin(
                new VFUncertainValue("dummy", measValue, uncertainty),
                xValue);
        }
        public bool IsWithin(VFUncertainValue measValue, double xValue)
        {
            return this.IsWithin(measValue, new VFValue(xValue, UnitType.NoUnit));
        }
        /// <summary>
        /// Rejects infinite or NaN measurements at once, then looks up the limits for xValue,
        /// shrinks the band by the uncertainty on both sides, and tests inclusively. A failed
        /// neighbour search or interpolation also returns false, the same answer as an out-of-limit
        /// value.
        /// </summary>
        public bool IsWithin(VFUncertainValue measValue, VFValue xValue)
        {
            if (Double.IsInfinity(measValue.Value))
            {
                return false;
            }
            if (Double.IsNaN(measValue.Value))
            {
                return false;
            }

            // More than one x point means interpolating between the neighbours of xValue; a single
            // point makes its limits constant over x.
            double minSpec, maxSpec;
            if (m_x.Value.Count > 1)
            {
                int lowerneigbor = -99;
                int upperneigbor = -99;
                // The x values are copied into a double[] for the neighbour search. The two
                // returned indices pick the matching entries in all three arrays.
                if (!VFMath.FindNextNeighbors(xValue.Value,
                    m_x.Value.ToArray(typeof(double)) as double[],
                    out lowerneigbor, out upperneigbor))
                {
                    return false;
                }
                if (!VFMath.LinearInterpolation(m_x[lowerneigbor], m_x[upperneigbor],
                    xValue.Value, m_minSpec[lowerneigbor],
                    m_minSpec[upperneigbor],
                    out minSpec))
                {
                    return false;
                }
                if (!VFMath.LinearInterpolation(m_x[lowerneigbor], m_x[upperneigbor],
                    xValue.Value, m_maxSpec[lowerneigbor],
                    m_maxSpec[upperneigbor],
                    out maxSpec))
                {
                    return false;
                }
            }
            else
            {
                minSpec = m_minSpec[0];
                maxSpec = m_maxSpec[0];
            }


            // A NaN uncertainty must fail here: it would make both limits NaN, and every
            // comparison below would then be false, letting the value pass.
            if (Double.IsNaN(measValue.Uncertainty))
            {
                return false;
            }
            // Guard band example: limits of 1.0 and 2.0 with an uncertainty of 0.1 accept only 1.1
            // to 1.9, so 1.95 fails. A negative uncertainty widens the band instead.
            minSpec = minSpec + measValue.Uncertainty;
            maxSpec = maxSpec - measValue.Uncertainty;


            // A value exactly on a narrowed limit passes.
            if ((measValue.Value < minSpec) ||
                (measValue.Value > maxSpec))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the lower limit at xValue, using the same lookup as IsWithin but ignoring
        /// uncertainty. Returns -99 when the neighbour search or the interpolation fails.
        /// </summary>
        public double MinAbsolute(VFValue xValue)
        {
            double minSpec;
            if (m_x.Value.Count > 1)
            {
                int lowerneigbor = -99;
                int upperneigbor = -99;
                if (!VFMath.FindNextNeighbors(xValue.Value,
                    m_x.Value.ToArray(typeof(double)) as double[],
                    out lowerneigbor, out upperneigbor))
                {
                    return -99;
                }
                if (!VFMath.LinearInterpolation(m_x[lowerneigbor], m_x[upperneigbor],
                    xValue.Value, m_minSpec[lowerneigbor],
                    m_minSpec[upperneigbor],
                    out minSpec))
                {
                    return -99;
                }
            }
            else
            {
                minSpec = m_minSpec[0];
            }
            return minSpec;
        }
        /// <summary>
        /// The upper-limit counterpart of MinAbsolute. It also returns -99 when the lookup fails.
        /// </summary>
        public double MaxAbsolute(VFValue xValue)
        {
            double maxSpec;
            if (m_x.Value.Count > 1)
            {
                int lowerneigbor = -99;
                int upperneigbor = -99;
                if (!VFMath.FindNextNeighbors(xValue.Value,
                    m_x.Value.ToArray(typeof(double)) as double[],
                    out lowerneigbor, out upperneigbor))
                {
                    return -99;
                }
                if (!VFMath.LinearInterpolation(m_x[lowerneigbor], m_x[upperneigbor],
                    xValue.Value, m_maxSpec[lowerneigbor],
                    m_maxSpec[upperneigbor],
                    out maxSpec))
                {
                    return -99;
                }
            }
            else
            {
                maxSpec = m_maxSpec[0];
            }
            return maxSpec;
        }
        /// <summary>
        /// Creates an empty table named "VF1DimSpecification" with the five string columns that
        /// SaveToDataTable writes and LoadFromDataTable reads.
        /// </summary>
        public static System.Data.DataTable GetNewDataTable()
        {
            System.Data.DataTable table = new System.Data.DataTable("VF1DimSpecification");
            table.Columns.Add("Name", System.Type.GetType("System.String"));
            table.Columns.Add("Description", System.Type.GetType("System.String"));
            table.Columns.Add("X_Values", System.Type.GetType("System.String"));
            table.Columns.Add("MinSpecValues", System.Type.GetType("System.String"));
            table.Columns.Add("MaxSpecValues", System.Type.GetType("System.String"));
            return table;
        }
        /// <summary>
        /// Appends one row. Each array is written as its ToString text, which LoadFromDataTable
        /// parses back with FromString, so the table needs the columns from GetNewDataTable.
        /// </summary>
        public void SaveToDataTable(DataTable table)
        {
            DataRow row = table.NewRow();
            row["Name"] = this.Name;
            row["Description"] = this.Description;
            row["X_Values"] = this.m_x.ToString();
            row["MinSpecValues"] = this.m_minSpec.ToString();
            row["MaxSpecValues"] = this.m_maxSpec.ToString();
            table.Rows.Add(row);
        }
        /// <summary>
        /// Returns null for a null table or a row index at or past the end. Otherwise it parses the
        /// three arrays and builds the specification through the VFNumberArray1D constructor, which
        /// renames the arrays and throws on a length mismatch, then restores the description. The
        /// casts to string throw InvalidCastException if a cell holds DBNull.
        /// </summary>
        public static VFUserDefinedSpecification LoadFromDataTable(DataTable table, int row)
        {
            if ((table == null) || (row >= table.Rows.Count)) return null;
            DataRow dr = table.Rows[row];
            string name = (string)dr["Name"];
            VFNumberArray1D xValue = new VFNumberArray1D("x");
            xValue.FromString((string)dr["X_Values"]);
            VFNumberArray1D minSpecValue = new VFNumberArray1D("minSpec");
            minSpecValue.FromString((string)dr["MinSpecValues"]);
            VFNumberArray1D maxSpecValue = new VFNumberArray1D("maxSpec");
            maxSpecValue.FromString((string)dr["MaxSpecValues"]);
            VFUserDefinedSpecification result = new VFUserDefinedSpecification(name, xValue,
                minSpecValue, maxSpecValue);
            result.Description = (string)dr["Description"];
            return result;
        }
    }
}
