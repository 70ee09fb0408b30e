/*
 * Adds run statistics (min, max, sigma, peak-peak), relative and absolute instrument spec values
 * and an uncertainty-valid flag to an uncertain value, and carries them through copy and text
 * round trips. ToString appends each field after the base text, separated by ';', in a fixed
 * order, and FromString reads them back in the same order, so the two must change together. A new
 * result starts with min and max equal to the value, the other statistics at zero and the
 * uncertainty marked valid.
 */
using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// A measurement result with statistics
    /// </summary>
    public class VFMeasurementResult : VFUncertainValue
    {
        private double m_min;
        private double m_max;
        private double m_sigma;
        private double m_peakPeak;
        private double m_relInstrumentSpec;
        private double m_absInstrumentSpec;
        private bool m_uncertaintyIsValid;

        /// <summary>
        /// Lets a plain double be used where a result is expected; the result is named "dummy", has
        /// zero uncertainty and no unit.
        /// </summary>
        public static implicit operator VFMeasurementResult(double d)
        {
            return new VFMeasurementResult("dummy", d, 0.0, UnitType.NoUnit);
        }

        public VFMeasurementResult(string name, double number, double uncertainty, UnitType unit)
            : base(number, uncertainty, unit)
        {
            Name = name;
            m_min = number;
            m_max = number;
            m_sigma = 0.0;
            m_peakPeak = 0.0;
            m_relInstrumentSpec = 0.0;
            m_absInstrumentSpec = 0.0;
            m_uncertaintyIsValid = true;
        }

        public override void CopyTo(VFObject obj)
        {
            // obj must be a VFMeasurementResult, or the casts below throw InvalidCastException;
            // the base part is copied first.
            base.CopyTo(obj);
            ((VFMeasurementResult)obj).Min = Min;
            ((VFMeasurementResult)obj).Max = Max;
            ((VFMeasurementResult)obj).Sigma = Sigma;
            ((VFMeasurementResult)obj).PeakPeak = PeakPeak;
            ((VFMeasurementResult)obj).RelInstrumentSpec = RelInstrumentSpec;
            ((VFMeasurementResult)obj).AbsInstrumentSpec = AbsInstrumentSpec;
            ((VFMeasurementResult)obj).UncertaintyIsValid = UncertaintyIsValid;
        }

        public double Min
        {
            get { return m_min; }
            set { m_min = value; }
        }

        public double Max
        {
            get { return m_max; }
            set { m_max = value; }
        }

        public double Sigma
        {
            get { return m_sigma; }
            set { m_sigma = value; }
        }

        public double PeakPeak
        {
            get { return m_peakPeak; }
            set { m_peakPeak = value; }
        }

        public double RelInstrumentSpec
        {
            get { return m_relInstrumentSpec; }
            set { m_relInstrumentSpec = value; }
        }

        public double AbsInstrumentSpec
        {
            get { return m_absInstrumentSpec; }
            set { m_absInstrumentSpec = value; }
        }

        public bool UncertaintyIsValid
        {
            get { return m_uncertaintyIsValid; }
            set { m_uncertaintyIsValid = value; }
        }

        public override string ToString()
        {
            // Fields are formatted with the current culture, and Convert in FromString parses with
            // it too, so both ends need the same culture.
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder(base.ToString());
            strBuilder.Append(string.Format(";{0}", Min));
            strBuilder.Append(string.Format(";{0}", Max));
            strBuilder.Append(string.Format(";{0}", Sigma));
            strBuilder.Append(string.Format(";{0}", PeakPeak));
            strBuilder.Append(string.Format(";{0}", RelInstrumentSpec));
            strBuilder.Append(string.Format(";{0}", AbsInstrumentSpec));
            strBuilder.Append(string.Format(";{0}", UncertaintyIsValid));
            return strBuilder.ToString();
        }


        public override bool FromString(string str)
        {
            try
            {
                // Builds the list of field boundaries: -1 before the start, each ';' position,
                // then the string length. Example: "B;1;2;0.5;1;0;0;True" gives [-1, 1, 3, 5, 9,
                // 11, 13, 15, 20], and each field is the text between two neighbouring cuts.
                System.Collections.ArrayList cuts = new System.Collections.ArrayList();
                cuts.Add(-1);
                int idx = str.IndexOf(';');
                // IndexOf returns -1 once no ';' is left, which ends the loop.
                while (idx > 0)
                {
                    cuts.Add(idx);
                    idx = str.IndexOf(';', (int)cuts[cuts.Count - 1] + 1);
                }
                cuts.Add(str.Length);
                // Only the text before the first ';' goes to the base parser, so the base text
                // cannot contain ';'.
                string substr = str.Substring((int)cuts[0] + 1, (int)cuts[1] - (int)cuts[0] - 1);
                if (!base.FromString(substr))
                {
                    Log.Critical("Could not extract uncertain value from \"" + str + "\"");
                    return false;
                }
                // Dropping the leading cut makes cuts[0] and cuts[1] bound the next field. Each
                // field below repeats this; in the example, Min reads "1" from position 2.
                cuts.RemoveAt(0);

                // min
                if (cuts.Count == 0)
                {
                    Log.Critical("No min found in string \"" + str + "\"");
                    return false;
                }
                Min = Convert.ToDouble(str.Substring((int)cuts[0] + 1, (int)cuts[1] - (int)cuts[0] - 1));
                cuts.RemoveAt(0);

                // max
                if (cuts.Count == 0)
                {
                    Log.Critical("No max found in string \"" + str + "\"");
                    return false;
                }
                Max = Convert.ToDouble(str.Substring((int)cuts[0] + 1, (int)cuts[1] - (int)cuts[0] - 1));
                cuts.RemoveAt(0);

                // sigma
                if (cuts.Count == 0)
                {
                    Log.Critical("No sigma found in string \"" + str + "\"");
                    return false;
                }
                Sigma = Convert.ToDouble(str.Substring((int)cuts[0] + 1, (int)cuts[1] - (int)cuts[0] - 1));
                cuts.RemoveAt(0);

                // peak-peak
                if (cuts.Count == 0)
                {
                    Log.Critical("No peak-peak found in string \"" + str + "\"");
                    return false;
                }
                PeakPeak = Convert.ToDouble(str.Substring((int)cuts[0] + 1, (int)cuts[1] - (int)cuts[0] - 1));
                cuts.RemoveAt(0);

                // rel instrument spec
                if (cuts.Count == 0)
                {
                    Log.Critical("No relative instrument spec found in string \"" + str + "\"");
                    return false;
                }
                RelInstrumentSpec = Convert.ToDouble(str.Substring((int)cuts[0] + 1, (int)cuts[1] - (int)cuts[0] - 1));
                cuts.RemoveAt(0);

                // abs instrument spec
                if (cuts.Count == 0)
                {
                    Log.Critical("No absolute instrument spec found in string \"" + str + "\"");
                    return false;
                }
                AbsInstrumentSpec = Convert.ToDouble(str.Substring((int)cuts[0] + 1, (int)cuts[1] - (int)cuts[0] - 1));
                cuts.RemoveAt(0);

                // uncertainty is valid flag
                if (cuts.Count == 0)
                {
                    Log.Critical("No flag found for whether uncertainty is valid in string \"" + str + "\"");
                    return false;
                }
                // Convert.ToBoolean accepts "True" or "False" in any letter case, which matches
                // what bool formatting wrote.
                UncertaintyIsValid = Convert.ToBoolean(str.Substring((int)cuts[0] + 1, (int)cuts[1] - (int)cuts[0] - 1));
                cuts.RemoveAt(0);
            }
            catch (Exception e)
            {
                // Any parse or index failure lands here; fields read before it keep their new
                // values.
                Log.Critical(e);
                Log.Critical("Could not convert string \"" + str + "\" into a measurement result object");
                return false;
            }

            return true;
        }
    }
}
