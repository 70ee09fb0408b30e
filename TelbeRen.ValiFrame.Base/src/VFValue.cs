/*
 * Holds a double together with a UnitType and turns it to and from text with SI prefixes, such as
 * "2.5 GHz". Parsing goes through Parse or the string constructor into FromString. FromString
 * splits the text at its last ASCII digit, resolves the tail through UnitFromString and
 * GetUnitPrefixFactor, and assigns Value, but leaves the unit to its caller. Formatting goes
 * through ToString and ToFormattedNumberString, which call FindSuitableUnitPrefix or
 * FindSuitableUnitExponent; these share the parallel prefix tables at the end of the class.
 * Arithmetic operators and ConvertTo build new VFValue objects rather than changing their
 * operands.
 */
using System;
using System.ComponentModel;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Lets property grids and other TypeDescriptor users convert between text and VFValue through
	/// VFValueTypeConverter.
	/// </summary>
	[TypeConverter(typeof(VFValueTypeConverter))]
    public class VFValue : VFNumber, IComparable<VFValue>
	{
		/// <summary>
		/// UnitText looks this up in m_unitText by its Value, so it must fall inside that table.
		/// </summary>
		protected UnitType m_unit = UnitType.NoUnit;

		/// <summary>
		/// Derives Name from the unit, and units missing from the switch get the generic
		/// unknown-unit name. The switch reads Unit, so m_unit has to be assigned first.
		/// </summary>
		public VFValue(double number, UnitType unit)
			: base("Value", number)
		{
			m_unit = unit;
            MinLimit = -1000.0;
            MaxLimit = 1e12;

			switch (Unit.Value)
			{
				case UnitType.NoUnit: Name = "Value without Unit"; break;
				case UnitType.Ratio: Name = "Ratio Value"; break;
				case UnitType.Percentage: Name = "Percentage Value"; break;
				case UnitType.Decibel: Name = "Decibel Value"; break;
				case UnitType.Length: Name = "Length Value"; break;
				case UnitType.Time: Name = "Time Value"; break;
				case UnitType.Frequency: Name = "Frequency Value"; break;
				case UnitType.PhaseNoise: Name = "Phase Noise Value"; break;
				case UnitType.Voltage: Name = "Voltage Value"; break;
				case UnitType.Current: Name = "Current Value"; break;
				case UnitType.Resistance: Name = "Resistance Value"; break;
				case UnitType.Power: Name = "Power Value"; break;
				case UnitType.LogPower: Name = "Logarithmic Power Value"; break;
                case UnitType.DataRate: Name = "Data Rate Value"; break;
                case UnitType.Temperature: Name = "Temperature Value"; break;
                case UnitType.UnitInterval: Name = "Unit Interval Value"; break;
				case UnitType.Angle: Name = "Angle Value"; break;
                case UnitType.BER: Name = "Bit Error Rate Value"; break;
                case UnitType.TBit: Name = "TBit Value"; break;
                case UnitType.PartsPerMillion: Name = "Parts Per Million"; break;
                case UnitType.VoltSec: Name = "Volt sec"; break;
                case UnitType.SampleRate: Name = "Sample Rate"; break;
                case UnitType.Points: Name = "Points"; break;
                case UnitType.SymbolRate: Name = "Symbol Rate Value"; break;

				default: Name = "Value with unknown unit"; break;
			}
		}

		/// <summary>
		/// Keeps the given name and applies the same default limits of -1000.0 and 1e12. The
		/// operators and ConvertTo use this constructor, so their results carry these limits rather
		/// than the operands' limits.
		/// </summary>
		public VFValue(string name, double number, UnitType unit)
			: base(name, number)
		{
			m_unit = unit;
			MinLimit = -1000.0;
			MaxLimit = 1e12;
		}

		public VFValue(string name, double number, double minLimit, double maxLimit, UnitType unit)
			: base(name, number)
		{
			m_unit = unit;
			MinLimit = minLimit;
			MaxLimit = maxLimit;
		}

		public VFValue(string name, double number, double minLimit, double maxLimit, UnitType unit, string description)
			: base(name, number)
		{
			m_unit = unit;
			MinLimit = minLimit;
			MaxLimit = maxLimit;
			Description = description;
		}

		/// <summary>
		/// Chains to the description constructor, then passes the rights to the existing
		/// AccessRights object.
		/// </summary>
		public VFValue(string name, double number, double minLimit, double maxLimit, UnitType unit, string description, VFAccessRights accessRights)
			: this(name, number, minLimit, maxLimit, unit, description)
		{
			AccessRights.SetValues(accessRights);
		}

		/// <summary>
		/// m_Value is written directly, so no change events fire for the new object. Limits are
		/// copied only when the source reports them as set; otherwise they are not assigned here.
		/// </summary>
		public VFValue(VFValue val)
			: base(val)
		{
			m_Value = val.Value;
			m_unit = val.Unit;

			if (val.MinLimitSet)
			{
				MinLimit = val.MinLimit;
			}

			if (val.MaxLimitSet)
			{
				MaxLimit = val.MaxLimit;
			}
		}

		/// <summary>
		/// Throws ArgumentException instead of returning false, so callers never get a half-parsed
		/// value. The limits are set before parsing because assigning Value may check against them.
		/// The unit is taken from the text after the number, as FromString reads it.
		/// </summary>
		public VFValue(string value)
		: base("", 0.0)
		{
			MinLimit = -1000.0;
			MaxLimit = 1e12;
			if (!this.FromString(value))
			{
				throw new ArgumentException("Could not parse " + value + "!");
			}
			double factor;
			// FromString sets only the number, so the unit is resolved again from the text after
			// the last digit. For "Invalid" or "N/A" there is no digit, so the index becomes 0 and
			// the whole word is passed in. No unit matches it, and m_unit ends as NoUnit.
			UnitFromString(value.Substring(value.LastIndexOfAny(VFValue.m_digits) + 1).Trim(), out factor, out m_unit);
		}

		public virtual void SetValue(double value)
		{
			Value = value;
		}

		public virtual void SetDefault(double value)
		{
			// Writes the field directly, so no change notification fires and the current Value is
			// not compared against the new default.
			m_Default = value;
		}

		public virtual void SetMinimum(double min)
		{
			MinLimit = min;
		}

		public virtual void SetMaximum(double max)
		{
			MaxLimit = max;
		}

		// Property Value
		// Overwrites standard VFNumber's property for allowing values outside of the min-max range

		public override double Value
		{
			get { return base.Value; }
			set
			{
				// A new value counts only when it differs from the current one by more than
				// VFMath.AlmostEqual allows; otherwise nothing is stored and no events fire.
				if (!VFMath.AlmostEqual(Value, value))
				{
					m_Value = value;
					// A value that is AlmostEqual to the default but not bit-identical is replaced
					// by the default itself, so later exact comparisons with m_Default succeed.
					if (VFMath.AlmostEqual(m_Default, m_Value) && m_Default != m_Value)
					{
						m_Value = m_Default;
					}
					// Notifications follow the store so that listeners read the new number;
					// StringValue and IsApplied are announced alongside Value.
					FireValueChanged();
					NotifyPropertyChanged("Value");
					NotifyPropertyChanged("StringValue");
					NotifyPropertyChanged("IsApplied");
				}
			}
		}

		/// <summary>
		/// returns true if the the value is identical with the default value
		/// </summary>
		public override bool IsDefaultValue
		{
			get
			{
				// Uses the AlmostEqual tolerance, not exact equality.
				return VFMath.AlmostEqual(this.Value, this.Default);
			}
		}

		/// <summary>
		/// Copies member variables of the class to a VFObject of the same type
		/// </summary>
		public override void CopyTo(VFObject obj)
		{
			// obj must be a VFValue or a subclass of it, because the cast result is dereferenced.
			// A limit that is not set on this object leaves the target's own limit in place.
			base.CopyTo(obj);
			VFValue vfVal = obj as VFValue;
			vfVal.m_unit = m_unit;
			if (MinLimitSet)
			{
				vfVal.MinLimit = MinLimit;
			}

			if (MaxLimitSet)
			{
				vfVal.MaxLimit = MaxLimit;
			}
		}

		/////////////////////
		// OPERATORS

		public static VFValue operator +(VFValue val1, VFValue val2)
		{
			// Only exact VFValue operands are accepted: the GetType check rejects subclasses as
			// well as other types. Both units must match, and the result takes the left operand's
			// Name and unit plus default limits, e.g. 3 V + 2 V gives 5 V.
			if (val1.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'+' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
			if (val2.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'+' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
			if (val1.Unit != val2.Unit)
				throw new ApplicationException(String.Format("Different unit types ('{0}' and '{1}') used for '+' operation of two VFValue's", val1.Unit.ToString(), val2.Unit.ToString()));
			return new VFValue(val1.Name, val1.Value + val2.Value, val1.Unit);
		}

		/// <summary>
		/// The double is taken to be in the operand's unit already.
		/// </summary>
		public static VFValue operator +(VFValue val1, double val2)
		{
			if (val1.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'+' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
			return new VFValue(val1.Name, val1.Value + val2, val1.Unit);
		}

		public static VFValue operator +(double val1, VFValue val2)
		{
			if (val2.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'+' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
			return new VFValue(val2.Name, val1 + val2.Value, val2.Unit);
		}

		/// <summary>
		/// Same checks as '+'; 5 V - 2 V gives 3 V, named after the left operand.
		/// </summary>
		public static VFValue operator -(VFValue val1, VFValue val2)
		{
			if (val1.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'-' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
			if (val2.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'-' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
			if (val1.Unit != val2.Unit)
				throw new ApplicationException(String.Format("Different unit types ('{0}' and '{1}') used for '-' operation of two VFValue's", val1.Unit.ToString(), val2.Unit.ToString()));
			return new VFValue(val1.Name, val1.Value - val2.Value, val1.Unit);
		}

		public static VFValue operator -(VFValue val1, double val2)
		{
			if (val1.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'-' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
			return new VFValue(val1.Name, val1.Value - val2, val1.Unit);
		}

		public static VFValue operator -(double val1, VFValue val2)
		{
			if (val2.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'-' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
			return new VFValue(val2.Name, val1 - val2.Value, val2.Unit);
		}

		/// <summary>
		/// Scaling by a plain double keeps the unit.
		/// </summary>
		public static VFValue operator *(VFValue val1, double val2)
		{
			if (val1.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'*' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
			return new VFValue(val1.Name, val1.Value * val2, val1.Unit);
		}

		public static VFValue operator *(double val1, VFValue val2)
		{
			if (val2.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'*' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
			return new VFValue(val2.Name, val1 * val2.Value, val2.Unit);
		}

		/// <summary>
		/// Dividing two values of the same unit cancels the unit, so the result is a Ratio: 6 V / 2
		/// V gives 3 with unit Ratio.
		/// </summary>
		public static VFValue operator /(VFValue val1, VFValue val2)
		{
			if (val1.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'/' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
			if (val2.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'/' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
			if (val1.Unit != val2.Unit)
				throw new ApplicationException(String.Format("Different unit types ('{0}' and '{1}') used for '/' operation of two VFValue's", val1.Unit.ToString(), val2.Unit.ToString()));
			return new VFValue(val1.Name, val1.Value / val2.Value, UnitType.Ratio);
		}

		/// <summary>
		/// Dividing by 0.0 follows IEEE double arithmetic and yields an infinity or NaN rather than
		/// throwing.
		/// </summary>
		public static VFValue operator /(VFValue val1, double val2)
		{
			if (val1.GetType() != typeof(VFValue))
				throw new ApplicationException(String.Format("'/' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
			return new VFValue(val1.Name, val1.Value / val2, val1.Unit);
		}

		public virtual int CompareTo(VFValue other)
		{
			// Compares the numbers only and ignores the units, so 1 V and 1 A compare as equal.
			return this.Value.CompareTo(other.Value);
		}

		/////////////////////
        // STATICS

		public static string UnitText(UnitType unit)
		{
			// UnitFromString casts table positions back to UnitType, so the order of m_unitText is
			// the mapping between units and their texts. A unit outside the table throws
			// IndexOutOfRangeException.
			return m_unitText[unit.Value];
		}

		static string[] m_unitText = new string[]
			{ "", "x/x", "%", "dB", "meter", "s", "Hz", "dBc/Hz", "V", "A", "Ohm", "W", "dBm", "Bit/s", "°C", "UI", "°", " ", "TBit", "ppm", "Vs", "Sa/s", "pts", "dBmV", "ppm/us", "Bd" };

		/// <summary>
		/// Only ASCII digits count; everything after the last one is treated as unit text.
		/// </summary>
		protected static char[] m_digits = new char[]
			{ '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };



		/////////////////////
        // METHODS

		public override string ToFormattedNumberString()
		{
			// Uses the default of four digits.
			return ToFormattedNumberString(m_unit, m_Value);
		}

        /// <summary>
        /// Min, max and default are formatted with this value's unit, so they read like the value
        /// itself.
        /// </summary>
        public string FormattedMinValueString
        {
            get
            {
                return ToFormattedNumberString(m_unit, MinLimit);
            }
        }

        public string FormattedMaxValueString
        {
            get
            {
				return ToFormattedNumberString(m_unit, MaxLimit);
			}
        }

        public string FormattedDefaultValueString
        {
            get
            {
				return ToFormattedNumberString(m_unit, Default);
			}
        }

		public static string ToFormattedNumberString(UnitType unitType, double theValue, int digits=4)
		{
			// round number as defined by ToString in VFNumber
			double number = VFMath.Round(theValue, digits + 1, MidpointRounding.AwayFromZero);

			// exponent of number
			String exponent;
			// With digits = 4 the pattern becomes "0:##0.####", so the format item prints at most
			// four decimals and drops trailing zeros.
			String scalingExpression = "0:##0.";
			for (int i = 0; i < digits; i++)
				scalingExpression += "#";

			// factor for number        
			double newNumber;
			// Sentinel values become fixed words instead of numbers.
			if (number == VFNumber.Invalid) return "Invalid";
			if (number == VFNumber.NotApplicable) return "N/A";
			if (number == VFNumber.EmptyString) return "";

			// NoUnit skips both the pattern and the prefixes; Convert.ToString prints the rounded
			// number in the current culture.
			if (unitType == UnitType.NoUnit)
				return Convert.ToString(number);

			// BER gets a scientific exponent attached to the number with no space. For example,
			// 1e-12 stops at table index 2 and prints "1E-12" followed by the BER unit text.
			if (unitType == UnitType.BER)
			{
				FindSuitableUnitExponent(number, out exponent, out newNumber);
				return String.Format("{" + scalingExpression + "}{1}{2}", newNumber, exponent, VFValue.UnitText(unitType));
			}
			else if ((unitType != UnitType.PartsPerMillion) && (unitType != UnitType.Percentage) && (unitType != UnitType.Decibel) && (unitType != UnitType.Temperature))
			{
				// All units except ppm, percent, dB and temperature take SI prefixes; those four
				// are printed as they are.
				string sPrefix;
				// Times of one second or more stay in seconds, so 2000 prints as "2000 s" rather
				// than "2 ks"; shorter times get prefixes such as ms or us.
				if ((unitType == UnitType.Time) && !(number < 1.0))
				{
					return String.Format("{" + scalingExpression + "} {1}", number, VFValue.UnitText(unitType));
				}
				else
				{
					// For example, 2.5e9 as Frequency stops at the G entry and prints "2.5 GHz".
					FindSuitableUnitPrefix(number, out sPrefix, out newNumber);
					return String.Format("{" + scalingExpression + "} {1}{2}", newNumber, sPrefix, VFValue.UnitText(unitType));
				}
			}
			else
			{
				return String.Format("{" + scalingExpression + "} {1}", number, VFValue.UnitText(unitType));
			}
		}

		public string ToFormattedNumberString(int digits)
		{
			// Same as the static form, using this value's unit and number.
			return ToFormattedNumberString(this.m_unit, this.m_Value, digits);
		}

		/// <summary>
		/// Converts the VFValue value into a human readable, localized string, consisting of the value (already formated) and the (translated) unit
		/// </summary>
        protected override string ToString(double value)
        {
			// Unlike ToFormattedNumberString, this neither rounds nor limits the decimals; numbers
			// use default double formatting, so long fractions are kept.
			if (value == VFNumber.Invalid) return "Invalid";
			if (value == VFNumber.NotApplicable) return "N/A";
			if (value == VFNumber.EmptyString) return "";

			// unit is WITHOUT_UNIT, therefore the number will be returned w/o any modification
			if (m_unit == UnitType.NoUnit)
			{
				return Convert.ToString(value);
			}

			string exponent;
			double newNumber;
			if (m_unit == UnitType.BER)
			{
				FindSuitableUnitExponent(value, out exponent, out newNumber);
				return String.Format("{0}{1}{2}", newNumber, exponent, VFValue.UnitText(Unit));
			}
            else if ((m_unit != UnitType.PartsPerMillion) && (m_unit != UnitType.Percentage) && (m_unit != UnitType.Decibel) && (m_unit != UnitType.Temperature))
            {
				string sPrefix;
                if ((m_unit == UnitType.Time) && !(value < 1.0))
                {
                    return String.Format("{0} {1}", value, VFValue.UnitText(Unit));
                }
                else
                {
                    FindSuitableUnitPrefix(value, out sPrefix, out newNumber);
                    return String.Format("{0} {1}{2}", newNumber, sPrefix, VFValue.UnitText(Unit));
                }
            }
            else
            {
				return String.Format("{0} {1}", value, VFValue.UnitText(Unit));
			}
		}

		/// <summary>
		/// The prefix is the first letter of the unit text after the number, so "5 nm" is nano and
		/// "10 dBm" or "50 Ohm" has none. "ppm" is tested before "m" so that it is not read as
		/// milli. A number with an exponent such as "1e-3" containing no prefix letter is parsed as
		/// it is.
		/// </summary>
		public static double ParseDimValue(String sValue)
		{
			// Only trailing characters from this set are stripped before Double.Parse, so the
			// digits survive. For example, "5 nm" sets the factor to 1e-9 and trims to "5", giving
			// 5e-9, and "10 %" gives 0.1.
			char[] charsToTrim = { 'k', 'm', 'n', 'p', 'M', 'G', 'H', 'z', 'd', 'B', 'i', 't', '/', 's', 'u', 'µ', 'U', 'I', 'V', 'O', 'h', '%', ' ' };
			double faktor = 1.0;
			double dblRetVal = 0.0;

			// A string that still does not parse once the unit letters are stripped yields 0.0
			// times the factor, because FormatException is swallowed.
			string unitText = sValue.Substring(sValue.LastIndexOfAny(m_digits) + 1).Trim();
			// Only the leading characters are tested, so "ms" and "meter" both give 1e-3 and "MHz"
			// gives 1e6.
			if (unitText.StartsWith("k")) faktor = 1000.0;
			else if (unitText.StartsWith("ppm")) faktor = 1e-6;
			else if (unitText.StartsWith("m")) faktor = 1e-3;
			else if (unitText.StartsWith("M")) faktor = 1e6;
			else if (unitText.StartsWith("G")) faktor = 1e9;
			else if (unitText.StartsWith("p")) faktor = 1e-12;
			else if (unitText.StartsWith("n")) faktor = 1e-9;
			else if (unitText.StartsWith("µ")) faktor = 1e-6;
			else if (unitText.StartsWith("%")) faktor = 0.01;
			sValue = sValue.TrimEnd(charsToTrim);
			try
			{
				// Double.Parse uses the current culture, so the decimal separator follows the
				// thread's culture.
				dblRetVal = Double.Parse(sValue);
			}
			catch (System.FormatException) { }

			return dblRetVal * faktor;
		}

		public override bool FromString(String str)
		{
			// The sentinels that ToString writes are read back as themselves.
			if (str == "Invalid") { Value = VFNumber.Invalid; return true; }
			if (str == "N/A") { Value = VFNumber.NotApplicable; return true; }
			// Try to find last digit of number in the given string
			int lastDigitPosition = str.LastIndexOfAny(VFValue.m_digits);
			if (lastDigitPosition < 0)
			{
				Log.Internal("Could not find any digits in string \"" + str + "\"");
				return false;
			}

			// try to extract the number
			String numberValue = str.Substring(0, lastDigitPosition + 1).TrimStart(new char[] { '\'' });
			// try to extract the unit and its prefix
			String numberUnit = str.Substring(lastDigitPosition + 1).Trim();

			// try to extract the unit and its prefix
			double factor;
			// The unit found here only supplies the prefix factor and is not stored. For example,
			// "2.5 GHz" gives the number "2.5", factor 1e9 and Value 2.5e9.
			UnitType unit;
			if (!UnitFromString(numberUnit, out factor, out unit))
			{
				Log.Internal("Could not extract prefix and unit from string \"" + numberUnit + "\"");
				return false;
			}

			try
			{
				Value = System.Convert.ToDouble(numberValue) * factor;
			}
			catch (VFOutOfRangeException ofe)
			{
				// Value is Out Of Range - pass the exception on to the caller of this method
				throw ofe;
			}
			catch
			{
				Log.Internal("Could not convert string \"" + str + "\" into a value");
				return false;
			}

			// Set the "modified" flag to false, because this value was not really modified by the user
			// but has been restored from the persistence storage file
			if (!this.IsDefaultValue)
			{
				if (VFMath.AlmostEqual(this.Default, this.Value))
                {
					this.SetToDefault();
                }
			}

			return true;
		}

		// Converts the specified string to a number value and unit type
		public static bool UnitFromString(string str, out double prefixFactor, out UnitType unit)
		{
			// default factor
			prefixFactor = 1.0;

			// compatibility: Tpixel = TBit
			if (str.Equals("Tpixel"))
			{
				// count 10th power on scale
				str = "TBit";
				prefixFactor = prefixFactor * 10.0;
			}

			// first, check if there is a unit without a prefix in the string
			for (int i = 0; i < m_unitText.Length; i++)
			{
				// Exact unit texts are tried case-insensitively before any prefix is split off, so
				// "meter", "ppm" and "TBit" are not read as milli, pico or tera plus a remainder.
				if (str.Equals(VFValue.UnitText((UnitType)i), StringComparison.OrdinalIgnoreCase))
				{
					unit = (UnitType)i;
					return true;
				}
			}

			// second, check if there is a unit with a prefix in the string
			unit = UnitType.NoUnit;

            // If no exact text matched, an empty string means a bare number: NoUnit with factor 1.
            if (str.Length == 0)
				return true;

			String unitprefix = str.Substring(0, 1);
			// µ is accepted as an alias of u, the micro entry in the prefix table.
			if (unitprefix == "µ")
			{
				unitprefix = "u";
			}

			String strUnit;
			// Only the first character is tried as a prefix, and the match is case-sensitive: "M"
			// is 1e6 and "m" is 1e-3. For example, "GHz" gives factor 1e9 and leaves "Hz".
			if (unitprefix.IndexOfAny(VFValue.m_prefixCharacters) == 0)
			{
				if (!GetUnitPrefixFactor(unitprefix, out prefixFactor))
				{
					return false;
				}

				// the rest of the string must contain the unit
				strUnit = str.Substring(1);

				// There seems to be no unit
				if (strUnit.Length == 0)
					return true;
			}
			else
			{
				// Without a prefix letter, the whole text is compared against the table again
				// below, which fails for unknown units.
				strUnit = str;
			}

			// A prefixed Tpixel such as "kTpixel" also becomes TBit, and the prefix factor is
			// multiplied by 10.
			if (strUnit.Equals("Tpixel"))
			{
				strUnit = "TBit";
				prefixFactor = prefixFactor * 10.0;       // count 10th power on scale
			}

			for (int i = 0; i < m_unitText.Length; i++)
			{
				// The remainder is matched case-insensitively. On failure, unit stays NoUnit but
				// prefixFactor may already hold the prefix's factor.
				if (strUnit.Equals(VFValue.UnitText((UnitType)i), StringComparison.OrdinalIgnoreCase))
				{
					unit = (UnitType)i;
					return true;
				}
			}
			return false;
		}

		public static VFValue Parse(string str)
		{
			VFValue retVal;
			UnitType unit;
			double factor;

			// Try to find last digit of number in the given string
			int lastDigitPosition = -1;
			// The loop finds the last ASCII digit, as LastIndexOfAny does in FromString.
			int digitPosition = -1;
			do
			{
				digitPosition = str.IndexOfAny(VFValue.m_digits, digitPosition + 1);
				if (digitPosition >= 0)
					lastDigitPosition = digitPosition;
			} while (digitPosition >= 0);
			// Without digits, only the keywords Infinity, -Infinity and Invalid get special
			// numbers; any other text is taken as a unit, with the value 0.0.
			if (lastDigitPosition < 0)
			{
				if (str.StartsWith("Infinity"))
				{
					// The offset skips the keyword plus one separator character, so "Infinity Hz"
					// leaves "Hz"; Math.Min keeps a bare "Infinity" from running past the end.
					lastDigitPosition = "Infinity".Length;
					// try to extract the unit and its prefix
					String UnitX = str.Substring(Math.Min(lastDigitPosition + 1, str.Length)).Trim();
					// The result is not checked, so an unknown unit leaves NoUnit.
					UnitFromString(UnitX, out factor, out unit);
					// to be compatible with SetValue when printing to syslog
					retVal = new VFValue(double.PositiveInfinity, unit);
				}
				else if (str.StartsWith("-Infinity"))
				{
					// "-Infinity" cannot match the Infinity test above because it starts with a
					// minus sign.
					lastDigitPosition = "-Infinity".Length;

                    // try to extract the unit and its prefix
                    String UnitX = str.Substring(Math.Min(lastDigitPosition + 1, str.Length)).Trim();
					UnitFromString(UnitX, out factor, out unit);

					// to be compatible with SetValue when printing to syslog
					retVal = new VFValue(double.NegativeInfinity, unit);
				}
				else if (str.StartsWith("Invalid"))
				{
					// to be compatible with SetValue when printing to syslog
					retVal = new VFValue(double.NaN, UnitType.NoUnit);
					
				}
				else
				{
					UnitFromString(str, out factor, out unit);
					retVal = new VFValue(0.0, unit);
				}
			}
			else
			{
				// try to extract the unit and its prefix
				String numberUnit = str.Substring(lastDigitPosition + 1).Trim();
				// The unit is set through the constructor, which also derives Name and the default
				// limits; FromString then supplies only the number. If FromString returns false
				// the result keeps 0.0, and a VFOutOfRangeException from it propagates.
				UnitFromString(numberUnit, out factor, out unit);

				retVal = new VFValue(0.0, unit);
				retVal.FromString(str);
			}

			return retVal;
		}

		// Property Unit
		public UnitType Unit
		{
			get
			{
				return m_unit;
			}
			set
			{
				// Changing the unit neither rescales the number nor updates Name.
				m_unit = value;
			}
		}

		/// <summary>
		/// Finds an exponent, which results in a number below 1000
		/// </summary>
		public static void FindSuitableUnitExponent(double number, out String exponent, out double newNumber)
		{
			// Zero would otherwise fall into the smallest entry and print with "E-18".
			if (number == 0.0)
			{
				exponent = "";
				newNumber = 0.0;
				return;
			}

			for (int i = 0; i < m_numPrefixes - 1; i++)
			{
				// Picks the first entry whose next factor exceeds the magnitude, scaled by
				// 0.999999999999 so that a value just below a boundary moves up. For example,
				// 0.9999999999999 gets no exponent and shows about 1, rather than E-3 and about
				// 1000.
				if (Math.Abs(number) < 0.999999999999 * m_prefixFactor[i + 1])
				{
					exponent = m_prefixExponent[i];
					newNumber = number / m_prefixFactor[i];
					return;
				}
			}

			// index is out of range
			exponent = m_prefixExponent[m_numPrefixes - 1];
			newNumber = number / m_prefixFactor[m_numPrefixes - 1];
		}

		/// <summary>
		/// Finds a prefix, which results in a number below 1000
		/// </summary>
		public static void FindSuitableUnitPrefix(double number, out String prefix, out double newNumber)
		{
			if (number == 0.0)
			{
				prefix = "";
				newNumber = 0.0;
				return;
			}

			for (int i = 0; i < m_numPrefixes - 1; i++)
			{
				// Same search as FindSuitableUnitExponent. For example, 4.7e-6 stops at i = 4 and
				// returns "u" with about 4.7.
				if (Math.Abs(number) < 0.999999999999 * m_prefixFactor[i + 1])
				{
					prefix = m_prefix[i];
					newNumber = number / m_prefixFactor[i];
					return;
				}
			}

			// index is out of range
			prefix = m_prefix[m_numPrefixes - 1];
			newNumber = number / m_prefixFactor[m_numPrefixes - 1];
		}

		/// <summary>
		/// Finds the factor according to the given prefix
		/// </summary>
		public static bool GetUnitPrefixFactor(String unitPrefix, out double factor)
		{
			// factor stays -1.0 when nothing matches; the empty prefix is accepted and gives 1.0.
			factor = -1.0;

			for (int i = 0; i < m_numPrefixes; i++)
			{
				if (unitPrefix == m_prefix[i])
				{
					factor = m_prefixFactor[i];
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// m_numPrefixes must equal the length of the three parallel arrays below, which share one
		/// index per prefix. m_prefixCharacters repeats the non-empty prefixes for the
		/// first-character test in UnitFromString.
		/// </summary>
		private static int m_numPrefixes = 12;
		private static double[] m_prefixFactor = new double[]
			{1e-18, 1e-15, 1e-12, 1e-9, 1e-6, 1e-3, 1e0, 1e3, 1e6, 1e9, 1e12, 1e15 };
		private static String[] m_prefix = new String[]
			{"a", "f", "p", "n", "u", "m", "", "k", "M", "G", "T", "P" };
		private static String[] m_prefixExponent = new String[]
			{"E-18", "E-15", "E-12", "E-9", "E-6", "E-3", "", "E+3", "E+6", "E+9", "E+12", "E+15" };
		private static char[] m_prefixCharacters = new char[]
			{ 'a', 'f', 'p', 'n', 'u', 'm', 'k', 'M', 'G', 'T', 'P' };


		public VFValue ConvertTo(string name, UnitType unit)
		{
			VFValue retValue = null;

			// With the same unit, the result is a copy under the new name that keeps this value's
			// limits where they are set.
			if (unit.Value == this.Unit.Value)
			{
				// no conversion required
				retValue = new VFValue(this);
				retValue.Name = name;
				return retValue;
			}

			// Every listed case returns null when the target is not handled or when its range
			// guard rejects the number. Length, PhaseNoise, Resistance and BER convert only to
			// themselves.
			switch (this.Unit.Value)
			{
				case UnitType.Length:
				case UnitType.PhaseNoise:
				case UnitType.Resistance:
				case UnitType.BER:
					break;
				case UnitType.NoUnit:
					{
						// NoUnit and Ratio carry the same number, percent multiplies by 100, and
						// dB uses 20·log10, so 10 becomes 20 dB.
						if (unit.Value == UnitType.Ratio)
						{
							retValue = new VFValue(name, this.Value, unit);
						}
						else if (unit.Value == UnitType.Percentage)
						{
							retValue = new VFValue(name, this.Value * 100.0, unit);
						}
						else if (unit.Value == UnitType.Decibel)
						{
							if (this.Value > 0.0)
							{
								retValue = new VFValue(name, 20.0 * Math.Log10(this.Value), unit);
							}
						}
					}
					break;
				case UnitType.Ratio:
					{
						if (unit.Value == UnitType.NoUnit)
						{
							retValue = new VFValue(name, this.Value, unit);
						}
						else if (unit.Value == UnitType.Percentage)
						{
							retValue = new VFValue(name, this.Value * 100.0, unit);
						}
						else if (unit.Value == UnitType.Decibel)
						{
							if (this.Value > 0.0)
							{
								retValue = new VFValue(name, 20.0 * Math.Log10(this.Value), unit);
							}
						}
					}
					break;
				case UnitType.Percentage:
					{
						if (unit.Value == UnitType.NoUnit)
						{
							retValue = new VFValue(name, this.Value / 100.0, unit);
						}
						else if (unit.Value == UnitType.Ratio)
						{
							retValue = new VFValue(name, this.Value / 100.0, unit);
						}
						else if (unit.Value == UnitType.Decibel)
						{
							if (this.Value > 0.0)
							{
								retValue = new VFValue(name, 20.0 * Math.Log10(this.Value / 100.0), unit);
							}
						}
					}
					break;
				case UnitType.Decibel:
					{
						if (unit.Value == UnitType.NoUnit)
						{
							// 20 dB gives 10^(20/20) = 10.
							retValue = new VFValue(name, Math.Pow(10.0, this.Value / 20.0), unit);
						}
						else if (unit.Value == UnitType.Ratio)
						{
							retValue = new VFValue(name, Math.Pow(10.0, this.Value / 20.0), unit);
						}
						else if (unit.Value == UnitType.Percentage)
						{
							if (this.Value > 0.0)
							{
								retValue = new VFValue(name, 100.0 * Math.Pow(10.0, this.Value / 20.0), unit);
							}
						}
					}
					break;
				case UnitType.Time:
					{
						if (unit.Value == UnitType.Frequency)
						{
							if (this.Value > 0.0)
							{
								// Reciprocal: 1e-9 as Time gives 1e9 as Frequency.
								retValue = new VFValue(name, 1.0 / this.Value, unit);
							}
						}
					}
					break;
				case UnitType.Frequency:
					{
						if (unit.Value == UnitType.Time)
						{
							if (this.Value > 0.0)
							{
								retValue = new VFValue(name, 1.0 / this.Value, unit);
							}
						}
					}
					break;
				case UnitType.Voltage:
					{
						if (unit.Value == UnitType.Current)
						{
							// Divides by the fixed 50.0, and for power divides the square: 1.0
							// gives 0.02 for both Current and Power.
							retValue = new VFValue(name, this.Value / 50.0, unit);
						}
						else if (unit.Value == UnitType.Power)
						{
							retValue = new VFValue(name, this.Value * this.Value / 50.0, unit);
						}
					}
					break;
				case UnitType.Current:
					{
						if (unit.Value == UnitType.Voltage)
						{
							// 2.0 gives 100.0 as Voltage and 200.0 as Power.
							retValue = new VFValue(name, this.Value * 50.0, unit);
						}
						else if (unit.Value == UnitType.Power)
						{
							retValue = new VFValue(name, this.Value * this.Value * 50.0, unit);
						}
					}
					break;
				case UnitType.Power:
					{
						if (unit.Value == UnitType.Voltage)
						{
							if (this.Value >= 0.0)
							{
								// 0.02 gives sqrt(0.02 × 50) = 1.0.
								retValue = new VFValue(name, Math.Sqrt(this.Value * 50.0), unit);
							}
						}
						else if (unit.Value == UnitType.Current)
						{
							if (this.Value >= 0.0)
							{
								retValue = new VFValue(name, Math.Sqrt(this.Value / 50.0), unit);
							}
						}
						else if (unit.Value == UnitType.LogPower)
						{
							if (this.Value > 0.0)
							{
								// 10·log10: 0.001 gives -30.
								retValue = new VFValue(name, 10.0 * Math.Log10(this.Value), unit);
							}	
						}
					}
					break;
				case UnitType.LogPower:
					{
						if (unit.Value == UnitType.Power)
						{	
							// -30 gives 10^-3 = 0.001; there is no guard, because any exponent is
							// valid.
							retValue = new VFValue(name, Math.Pow(10.0, this.Value / 10.0), unit);
						}
					}

                    break;
				default:
					// fallback
					retValue = new VFValue(name, this.Value, unit);
					break;
            }

            return retValue;
		}
	}
}
