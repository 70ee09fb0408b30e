using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Type used for double numbers that can be converted into and from strings.
    /// Additionally, invalid numbers can be represented.
    /// </summary>
    public class VFNumber : VFParameter<double>
    {
        /// <summary>
        /// Predefined representation of an invalid number.
        /// Used by Labview.
        /// </summary>
        public static double Invalid = double.MaxValue;

        /// <summary>
        /// Predefined representation of a number that is not applicable.
        /// Used by Labview.
        /// </summary>
        public static double NotApplicable = double.MinValue;

        /// <summary>
        /// Predefined representation of an empty string that is converted into a number.
        /// Should be treated the same way as Invalid.
        /// </summary>
        public static double EmptyString = -1E+300;

        protected double m_MinLimit;

        /// <summary>
        /// Number of unit exponents between 
        /// Atto (1E-18) and Peta (1E+15). Note that exotic prefixes are missing.
        /// </summary>
        private static int m_numPrefixes = 12;
        
        /// <summary>
        /// The actual factors corresponding to the exponents
        /// Attention, the order must match with m_prefixExponent!
        /// </summary>
         private static double[] m_prefixFactor = {
                    1.0E-18,
                    1.0E-15,
                    1.0E-12,
                    1.0E-9,
                    1.0E-6,
                    1.0E-3,
                    1.0,
                    1.0E+3,
                    1.0E+6,
                    1.0E+9,
                    1.0E+12,
                    1.0E+15
        };

        /// <summary>
        /// Names of the Unit Exponents.
        /// </summary>
        private static string[] m_prefixExponent = { 
           "E-18",
           "E-15",
           "E-12",
           "E-9",
           "E-6",
           "E-3",
           "",
           "E+3",
           "E+6",
           "E+9",
           "E+12",
           "E+15"
        };

 
        /// <summary>
        /// Retrieve the factor of a unit exponent.
        /// </summary>
        /// <param name="Exponent">Unit exponent identifier</param>
        /// <param name="factor">factor for prefix Exponent</param>
        /// <returns></returns>
        public static bool GetExponentFactor(string Exponent,out double factor)
        {

           // The factor stays -1 when the name is unknown. Callers must check the return value
           // before using it.
           factor = -1;

           // m_prefixExponent and m_prefixFactor are parallel arrays, so index i of one must
           // describe index i of the other. m_numPrefixes must not exceed their length.
           for (int i=0; i < m_numPrefixes; i++)
           {
               // The match is exact and case-sensitive. "" selects factor 1.0, and "e+3" matches
               // nothing.
               if (Exponent == m_prefixExponent[i])
               {
                  factor = m_prefixFactor[i];
                  return true;
               }

           }

 
           return false;


        }



        /// <summary>
        /// Constructor. Number is the initial value and also the default.
        /// </summary>
        /// <param name="name">Identifier.</param>
        /// <param name="number">Initial value.</param>
        public VFNumber(string name, double number)
            : base(name, number)
        {
            // Assigning through the properties also sets the "limit set" flags, so every VFNumber
            // starts with both limits active. Invalid (double.MaxValue) is above 1E+12, and
            // NotApplicable and EmptyString are below -1E+3, so all three fail CheckLimits unless
            // the limits are changed.
            MinLimit = -1E+3;
            MaxLimit = 1E+12;
        }

        /// <summary>
        /// The implicit conversion creates a number with an empty name and the default limits.
        /// </summary>
        public static implicit operator VFNumber(double d)
        {
            return new VFNumber(string.Empty, d);
        }


        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="number"></param>
        public VFNumber(VFNumber number) : base(number.Name, number.Value, number.Default, number.Description)
        {
            // These are the same fixed limits as the value constructor. The source object's limits
            // are not copied.
            MinLimit = -1E+3;
            MaxLimit = 1E+12;
        }


        public override void CopyTo(VFObject obj)
        {
            // Value and Default are assigned explicitly after the base copy.
            base.CopyTo(obj);
            ((VFNumber)obj).Value = Value;
            ((VFNumber)obj).Default = Default;
        }

        #region Convert double to string and vice versa

		protected override string ToString(double value)
		{
			// These sentinels are compared exactly. They only match values that were assigned from
			// the static fields.
			if (value == Invalid)
				return "Invalid";

			if (value == NotApplicable)
				return "N/A";

			// EmptyString maps back to "", so an empty field round-trips to empty text instead of
			// -1E+300.
			if (value == EmptyString)
				return "";

			return value.ToString();
		}

		/// <summary>
		/// Convert a string into a double 
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public override bool FromString(string str)
		{
			try
			{
				if (str == "Invalid")
					Value = Invalid;
				else if (str == "N/A")
					Value = NotApplicable;
				else if (str == "")
					Value = EmptyString;
				else
					Value = Convert.ToDouble(str);
			}
			catch (VFOutOfRangeException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				Log.Critical(ex);
				Log.Critical("Could not convert string \"" + str + "\" into a number");
				return false;
			}

			return true;
		}
        #endregion

        public override bool IsApplied
        {
            get
            {
                // The applied check uses a tolerance instead of ==, so tiny float differences
                // still count as applied.
                return WasApplied && VFMath.AlmostEqual(Value, AppliedValueIdentifier);
            }
        }

        #region Format numbers for user output

        /// <summary>
        /// Find proper unit exponent and prepend leftmost digits after comma. So for example resulting in X.XYZ* e^n
        /// On must pay attention that the value is always casual/scientific notation and not x * 10^n
        /// Rounding to three digits after the comma.
        /// Fourth digit after comma is used for rounding
        /// </summary>
        /// <param name="val">Value to format</param>
        /// <returns>Formatted string.</returns>
        /// 
		public static string ToFormattedNumberString(double val)
		{
            
			// Zero has no suitable unit exponent, so it is returned before
			// FindSuitableUnitExponent is called.
			if (val == 0)
				return "0";

			double Ex;
			string strEx;
			// Find proper unit exponent
			VFValue.FindSuitableUnitExponent(val, out strEx, out Ex);

			// Rounding to three decimals can carry the mantissa up to 1000, for example 999999.7
			// gives 999.9997 with "E+3", which would print as "1000E+3". Adding 0.0005 catches
			// exactly the values that round up to 1000.
			if(Math.Abs(Ex) + 0.0005 >= 1000)
			{
				// This start value is replaced by GetExponentFactor, which writes -1 when the
				// exponent name is not in the table.
				double newFactor=-99;
				GetExponentFactor(strEx, out newFactor);
				// This re-derives the exponent from the rounded value. In the example above,
				// 1000.000 * 1E+3 = 1E+6, which yields mantissa 1 and "E+6". Rounding works on the
				// magnitude, and Math.Sign restores a negative sign afterwards.
				VFValue.FindSuitableUnitExponent(Math.Sign(Ex)*(Math.Floor(Math.Abs(Ex)*1000.0+0.5)/1000.0 * newFactor), out strEx, out Ex);

			}

            // The mantissa keeps at most three decimals with trailing zeros dropped, so 1.5 and
            // "E-3" print as "1.5E-3".
            return string.Format("{0:##0.###}{1}", Ex, strEx);
		}


        public static string ToFormattedNumberString(double val,int digits)
        {

            if (val == 0)
                return "0";

            double Ex;
            string strEx;
            // Find proper unit exponent
            VFValue.FindSuitableUnitExponent(val, out strEx, out Ex);

            // This is the same carry handling as in the three-digit overload. The rounding here is
            // still to three decimals, whatever value digits has.
            if (Math.Abs(Ex) + 0.0005 >= 1000)
            {
                double newFactor = -99;
                GetExponentFactor(strEx, out newFactor);
                VFValue.FindSuitableUnitExponent(Math.Sign(Ex) * (Math.Floor(Math.Abs(Ex) * 1000.0 + 0.5) / 1000.0 * newFactor), out strEx, out Ex);

            }

            // This builds the format item at run time. For digits = 2 the string becomes
            // "{0:##0.##}{1}", and for digits = 0 it becomes "{0:##0.}{1}".
            string exponentialString = "0:##0.";
            for (int i = 0; i < digits; i++)
                exponentialString += "#";

            return string.Format("{"+exponentialString+"}{1}", Ex, strEx);
        }


        /// <summary>
        /// Member method of VFValue so that the value is retrieved.
        /// </summary>
        /// <returns></returns>
        public virtual string ToFormattedNumberString()
        {
            return ToFormattedNumberString(this.Value);
        }

        #endregion

        #region Minimum and maximum threshold of the parameter and check functions

        protected VFBoolean m_MinLimitSet = new VFBoolean("Minimum Value Set", false);

        /// <summary>
        /// Minimum allowed value.
        /// </summary>
        public double MinLimit { get { return m_MinLimit; } set { m_MinLimitSet.Value = true; m_MinLimit = value; } }

        /// <summary>
        /// Returns if a minimum value is defined.
        /// </summary>
        public bool MinLimitSet { get { return m_MinLimitSet.Value; } }

        /// <summary>
        /// Check if the current value is below the minimum.
        /// </summary>
        /// <returns>True if the current value is above the limit.</returns>
        public bool CheckMinLimit()
        {
            if (MinLimitSet)
            {
                // A zero limit cannot serve as the divisor of the relative test, so zero is
                // compared exactly instead.
                if (MinLimit == 0)
                {
                    if (Value < 0)
                        return false;
                }
                else if ((MinLimit - Value) / Math.Abs(MinLimit) > 1e-7)
                    return false;
            }

            return true;
        }

        protected double m_MaxLimit;
        protected VFBoolean m_MaxLimitSet = new VFBoolean("Maximum Value Set", false);

        /// <summary>
        /// Maximum allowed value.
        /// </summary>
        public double MaxLimit { get { return m_MaxLimit; } set { m_MaxLimitSet.Value = true; m_MaxLimit = value; } }

        /// <summary>
        /// Returns if a maximum value is defined.
        /// </summary>
        public bool MaxLimitSet { get { return m_MaxLimitSet.Value; } }

        /// <summary>
        /// Check if the current value is above the maximum.
        /// </summary>
        /// <returns>True if the current value is below the limit.</returns>
        public bool CheckMaxLimit()
        {
            if (MaxLimitSet)
            {
                // A zero limit cannot serve as the divisor, so any positive value fails.
                if (MaxLimit == 0)
                {
                    if (Value > 0)
                        return false;
                }
                else if ((Value - MaxLimit) / Math.Abs(MaxLimit) > 1e-7)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Check all defined limits.
        /// </summary>
        /// <returns>True if all value limits are met.</returns>
        public bool CheckLimits()
        {
            if (!CheckMaxLimit() || !CheckMinLimit())
                return false;
            else
                return true;
        }

        /// <summary>
        /// Overrides the default if VFNumber is used to hold values within a property grid
        /// </summary>
        public override string StringValue
        {
            set
            {
                // The string is converted first, and the limits are checked against the new value
                // afterwards.
                base.StringValue = value;
                // When the value is out of range, this clamps it to the violated limit and then
                // throws VFOutOfRangeException. Callers therefore see an exception even though
                // Value already holds the clamped number.
                CheckVFNumberLimits();
            }
            get
            {
                return base.StringValue;
            }
        }



        private double CheckVFNumberLimits()
        {
            /// Check if a VFValue is stored. In this case the thresholds are also just
            /// plain numbers so that they must be converted into valid output strings
            /// (preferred units etc...)

            if (this is VFValue)
            {
                VFValue unitValue = (VFValue)this;

                // The minimum is checked before the maximum. When both fail, only the minimum is
                // reported and applied.
                if (!CheckMinLimit())
                {
                    string str = "The entered value (" + unitValue.ToString() + ") is below the minimum allowed value" +
                        " (" + new VFValue(MinLimit, unitValue.Unit) + ") for this property.\r\n" +
                                    "The value has been set to the minimum allowed value!";
                    // The clamp happens before the throw, so the value stays corrected after the
                    // exception propagates.
                    Value = MinLimit;
                    throw new VFOutOfRangeException(str);
                }

                if (!CheckMaxLimit())
                {
                    string str = "The entered value (" + unitValue.ToString() + ") is above the maximum allowed value" +
                        " (" + new VFValue(MaxLimit, unitValue.Unit) + ") for this property.\r\n" +
                                    "The value has been set to the maximum allowed value!";
                    Value = MaxLimit;
                    throw new VFOutOfRangeException(str);
                }
            }
            else
            {
                if (!CheckMinLimit())
                {
                    string str = "The entered value (" + ToString() + ") is below the minimum allowed value" +
                        " (" + MinLimit + ") for this property.\r\n" +
                                    "The value has been set to the minimum allowed value!";
                    Value = MinLimit;
                    throw new VFOutOfRangeException(str);
                }

                if (!CheckMaxLimit())
                {
                    string str = "The entered value (" + ToString() + ") is above the maximum allowed value" +
                        " (" + MaxLimit + ") for this property.\r\n" +
                                    "The value has been set to the maximum allowed value!";
                    Value = MaxLimit;
                    throw new VFOutOfRangeException(str);
                }
            }

            return Value;
        }

        #endregion
    }

    /// <summary>
    /// Type for a 1D array of double numbers.
    /// </summary>
    public class VFNumberArray1D :  VFParameter<ArrayList>, IVFRange
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Identifier.</param>
        public VFNumberArray1D(string name)
            : base(name, new ArrayList())
        {
			m_Default = new ArrayList();
        }


		public VFNumberArray1D(VFNumberArray1D array1D) : base(array1D)
		{
			m_Default = new ArrayList();

			// The default is filled from the source's current values, not from its default. It is
			// a separate list, so later edits to Value leave the default unchanged.
			foreach (double v in array1D.Value)
				m_Default.Add(v);
		}

        /// <summary>
        /// Constructor. Arrays are initialized with 'size' samples with value 0.
        /// </summary>
        /// <param name="name">Identifier.</param>
        /// <param name="size">Number of samples.</param>
        public VFNumberArray1D(string name, int size)
            :base(name, new ArrayList())
        {
			m_Default = new ArrayList();

            for (int i = 0; i < size; i++)
            {
                Value.Add((double)0);
				m_Default.Add((double)0);
            }
        }
		
		/// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="array1D"></param>
        public VFNumberArray1D(string name, ArrayList array1D)
            : base(name, array1D)
        {
			m_Default = new ArrayList();

			// Value and the passed list are given to the base constructor, while the default
			// receives its own copy of the numbers.
			foreach (double v in array1D)
				m_Default.Add(v);
        }

        public override void SetValueAndDefault(ArrayList value)
        {
			// Two separate clones keep Value and Default from sharing one list. Boxed doubles
			// cannot be changed in place, so a shallow clone is enough.
			Value = (ArrayList)value.Clone();
			m_Default = (ArrayList)value.Clone();
        }
		
		public override void SetToDefault()
		{
			// Value is rebuilt as a new list, so lists handed out earlier no longer track Value.
			Value = new ArrayList();

			foreach (double v in Default)
				Value.Add(v);
		}

        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFNumberArray1D)obj).Value = (ArrayList)Value.Clone();
        }

        /// <summary>
        /// Acces to array items by index.
        /// </summary>
        /// <param name="index">Index in array.</param>
        /// <returns>Value of array with the given index.</returns>
        public double this[int index]
        {
            set { Value[index] = value; }
            get { return (double)Value[index]; }
        }
		
		/// <summary>
        /// Get the number of the requested index.
        /// If index is out of range, 0 is returned.
        /// </summary>
        /// <param name="index">Index of array number.</param>
        /// <returns>Number in array.</returns>
        public double Get(int index)
        {
            // An out-of-range index returns 0, which cannot be told apart from a stored 0.
            if (!CheckIndex(index))
                return 0;

            return this[index];
        }

        /// <summary>
        /// Set the number of the array with the given index to another value.
        /// </summary>
        /// <param name="index">Index of array number.</param>
        /// <param name="number">New number.</param>
        /// <returns>True when number was set.</returns>
        public bool Set(int index, double number)
        {
            if (!CheckIndex(index))
                return false;

            this[index] = number;
            return true;
        }

        /// <summary>
        /// Add given number to the end of the array.
        /// </summary>
        /// <param name="number">New number to add.</param>
        /// <returns></returns>
        public bool Add(double number)
        {
            Value.Add(number);
            return true;
        }

        /// <summary>
        /// Insert the value in the array at the given index. The item previously at that index will be pushed to a higher index.
        /// </summary>
        /// <param name="index">Index of array item.</param>
        /// <param name="number">New item.</param>
        /// <returns>True if successful.</returns>
        public bool Insert(int index, double number)
        {
            // Only existing positions are accepted. Inserting at Count, which is appending, fails,
            // so Add must be used for that.
            if (!CheckIndex(index))
                return false;

            Value.Insert(index, number);
            return true;
        }

        /// <summary>
        /// Remove the item in the array with the given index.
        /// </summary>
        /// <param name="index">Array index.</param>
        /// <returns>True if successful.</returns>
        public bool RemoveAt(int index)
        {
            if (!CheckIndex(index))
                return false;

            Value.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Delete everything in the double array.
        /// </summary>
        public void Clear()
        {
            Value.Clear();
        }

        /// <summary>
        /// Check if array index is within the valid boundaries.
        /// </summary>
        /// <param name="index">Array index to check.</param>
        /// <returns>True if index is within boundaries.</returns>
        private bool CheckIndex(int index)
        {
            if (index >= 0 && index < Count)
                return true;

            return false;
        }

        /// <summary>
        /// The number of items in the double array.
        /// </summary>
        public int Count { get { return Value.Count; } }

        #region Convert into string and vice versa

        protected override string ToString(ArrayList value)
        {
			if (value.Count > 0)
			{
				// Start list with first value
				StringBuilder sb = new StringBuilder(value[0].ToString());

				// Add all following items separated by ';'
				for (int i = 1; i < value.Count; i++)
					sb.Append(";" + value[i].ToString());

				return sb.ToString();
			}

	        return "";
        }

        /// <summary>
        /// Convert a string into a double number array.
        /// </summary>
        /// <param name="input">Number to convert contained in a string.</param>
        /// <returns>True if conversion was successful.</returns>
        public override bool FromString(string input)
        {
            try
            {
                // The list is cleared before parsing. If parsing fails partway, Value keeps the
                // numbers read before the bad entry and the method returns false.
                Value.Clear();

                if (input.Length > 0)
                {
                    // RemoveEmptyEntries drops empty pieces, so "1;;2;" yields two numbers and ""
                    // or ";" yields an empty list.
                    string[] strNum = input.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in strNum)
                        Value.Add(Convert.ToDouble(s));
                }
            }
            catch (Exception ex)
            {
                Log.Critical(ex);
                Log.Critical("Could not convert string \"" + input + "\" into a number array");
                return false;
            }

            return true;
        }

		/// <summary>
        /// Get the first element of the double array.
        /// </summary>
        /// <param name="step">First double value of the array.</param>
        /// <returns>True if array contains at least one value.</returns>
        public bool GetFirst(out object step)
        {
			step = null;

			if (Count == 0)
				return false;

			// Iteration restarts here. GetNext relies on CurrentIndex being set by GetFirst or
			// GetLast.
			CurrentIndex = 0;

			step = this[CurrentIndex];
			return true;
        }

		/// <summary>
        /// Get the next element of the double array.
        /// </summary>
        /// <param name="step">Next double value of the array.</param>
        /// <returns>True if there was a next value in the array.</returns>
        public bool GetNext(out object step)
        {
			step = null;

			// The index is advanced before the bounds test, so a failed call still leaves it one
			// step past the end.
			CurrentIndex++;
			if (!CheckIndex(CurrentIndex))
				return false;

			step = this[CurrentIndex];
			return true;
        }

        /// <summary>
        /// Get the last element of the double array.
        /// </summary>
        /// <param name="step">Last double value of the array.</param>
        /// <returns>True if array contains at least one value.</returns>
        public bool GetLast(out object step)
        {
            step = null;
			
			if (Count == 0)
                return false;

            CurrentIndex = Count - 1;

            step = this[CurrentIndex];
            return true;
        }

        /// <summary>
        /// Get the previous element of the double array.
        /// </summary>
        /// <param name="step">Previous double value of the array.</param>
        /// <returns>True if there was a previous value in the array.</returns>
        public bool GetPrevious(out object step)
        {
            step = null;

            // The index is decremented before the test. After index 0 it becomes -1, so a
            // following GetNext returns element 0 again.
            CurrentIndex--;
            if (!CheckIndex(CurrentIndex))
                return false;

            step = this[CurrentIndex];
            return true;
        }

        private int m_currentIndex = 0;

        /// <summary>
        /// Gets or sets the index for the current element of the array.
        /// </summary>
        public int CurrentIndex
        {
            get { return m_currentIndex; }
            set
            {
                // The index is clamped to the range -1 to Count, one step outside each end.
                // Stepping past either end therefore stops there instead of drifting. With Count
                // 3, repeated GetNext leaves the index at 3, and one GetPrevious then returns
                // index 2.
                if (value < -1)
                {
                    m_currentIndex = -1;
                    return;
                }

                if (value > Count)
                {
                    m_currentIndex = Count;
                    return;
                }

                m_currentIndex = value;
            }
        }
        #endregion

        public override bool IsDefaultValue
        {
            get
            {
                if (Value.Count != Default.Count)
                    return false;
                else
                {
                    for (int i = 0; i < Value.Count; i++)
                    {
                        // The comparison is exact, so a value that differs from the default only
                        // by rounding is not treated as the default.
                        if ((double)Value[i] != (double)Default[i])
                            return false;
                    }

                    return true;
                }
            }
        }
    }

    /// <summary>
    /// Type for double arrays with 2 dimensions.
    /// </summary>
    public class VFNumberArray2D : VFParameter<ArrayList>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Identifier.</param>
        public VFNumberArray2D(string name)
            : base(name, new ArrayList())
        {
			m_Default = new ArrayList();
        }

        /// <summary>
        /// Constructor. Arrays are initialized with 'numberOfRows' rows and 'numberOfColumns' columns, all values initialized with 0.
        /// </summary>
        /// <param name="name">Identifier.</param>
        public VFNumberArray2D(string name, int numberOfRows, int numberOfColumns)
            :base(name, new ArrayList())
        {
            // Each row is a separate ArrayList of boxed doubles. Value and Default are built in
            // separate loops so that they never share row objects.
            for (int i = 0; i < numberOfRows; i++)
            {
                Value.Add(new ArrayList());
                for (int j = 0; j < numberOfColumns; j++)
                    this[i].Add((double)0);
            }

			m_Default = new ArrayList();
			for (int i = 0; i < numberOfRows; i++)
			{
				m_Default.Add(new ArrayList());
				for (int j = 0; j < numberOfColumns; j++)
					((ArrayList)m_Default[i]).Add((double)0);
			}
        }

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="array2D">2D Array to copy.</param>
		public VFNumberArray2D(VFNumberArray2D array2D) : base(array2D)
		{
			// Rows are cloned one by one so that the copy does not share row lists with the
			// source. The default is taken from the source's current values.
			Value = new ArrayList();
			foreach (ArrayList row in array2D.Value)
				Value.Add(row.Clone());

			m_Default = new ArrayList();
			foreach (ArrayList row in array2D.Value)
				m_Default.Add(row.Clone());
		}

        public override void SetValueAndDefault(ArrayList value)
        {
            // Each row is cloned separately for Value and for Default. Cloning only the outer list
            // would leave both sharing the same rows.
            Value = new ArrayList();
			foreach (ArrayList row in value)
				Value.Add(row.Clone());

			m_Default = new ArrayList();
			foreach (ArrayList row in value)
				m_Default.Add(row.Clone());
        }
		
		public override void SetToDefault()
		{
			Value = new ArrayList();
			// Rows are cloned so that later edits to Value leave m_Default intact.
			foreach (ArrayList row in m_Default)
				Value.Add(row.Clone());
		}

        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFNumberArray2D)obj).Value.Clear();
            foreach (ArrayList row in Value)
                ((VFNumberArray2D)obj).Value.Add(row.Clone());
        }

        /// <summary>
        /// Access to an element of the array by specifying the row index.
        /// </summary>
        /// <param name="i">Row index.</param>
        /// <returns>The row at the specified index.</returns>
        public ArrayList this[int i]
        {
            // The row is stored as a clone, so the caller's list is not shared with this array.
            set { Value[i] = value.Clone(); }
            get
            {
                // An out-of-range row index returns null instead of throwing.
                if (i >= 0 && i < Value.Count)
                    return (ArrayList)Value[i];
                else
                    return null;
            }
        }

        private bool CheckRowIndex(int i)
        {
            if (i >= 0 && i < NumberOfRows)
                return true;
            else
            {
                Log.Warning(string.Format("Row index {0} not in \"0...{1}\"", i, NumberOfRows));
                return false;
            }
        }

        private bool CheckColumnIndex(int j)
        {
            if (j >= 0 && j < NumberOfColumns)
                return true;
            else
            {
                Log.Warning(string.Format("Column index {0} not in \"0...{1}\"", j, NumberOfColumns));
                return false;
            }
        }

        private bool CheckIndex(int i, int j)
        {
            return CheckRowIndex(i) && CheckColumnIndex(j);
        }

        private bool CheckItemTypes(ArrayList list)
        {
            foreach (object o in list)
            {
                // The type must be exactly double. A boxed int or float is rejected, which keeps
                // the (double) casts elsewhere from throwing.
                if (o.GetType() != typeof(double))
                {
                    Log.Critical("ArrayList item of type " + o.GetType().ToString() + " detected, but expected type is double");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Return the value at the given index.
        /// </summary>
        /// <param name="i">Row index (first dimension)</param>
        /// <param name="j">Column index (second dimension)</param>
        /// <returns>Value in the given row and column.</returns>
        public double Get(int i, int j)
        {
            if (CheckIndex(i, j))
                return (double)this[i][j];
            else
                return 0;
        }

        /// <summary>
        /// Set a value within 2D array at the given indices.
        /// </summary>
        /// <param name="i">Row index (first dimension)</param>
        /// <param name="j">Column index (second dimension)</param>
        /// <param name="number">New value at index.</param>
        /// <returns>True if setting was successful.</returns>
        public bool Set(int i, int j, double number)
        {
            if (!CheckIndex(i, j))
                return false;

            this[i][j] = number;
            return true;
        }

        /// <summary>
        /// Return the row at the given index.
        /// </summary>
        /// <param name="i">Row index</param>
        /// <returns>Row as list.</returns>
        public ArrayList GetRow(int i)
        {
            // A copy of the row is returned, so editing it does not change the array.
            if (CheckRowIndex(i))
                return (ArrayList)this[i].Clone();
            else
                return null;
        }

        /// <summary>
        /// Set the row at index 'i' via and ArrayList.
        /// </summary>
        /// <param name="i">Row index.</param>
        /// <param name="row">New row.</param>
        /// <returns></returns>
        public bool SetRow(int i, ArrayList row)
        {
            if (!CheckRowIndex(i))
                return false;

            if (!CheckItemTypes(row))
                return false;

            // All rows must have the column count of the first row.
            if (row.Count != NumberOfColumns)
            {
                Log.Critical(string.Format("Row length {0} does not match with number of columns {1}", row.Count, NumberOfColumns));
                return false;
            }

            Value[i] = row.Clone();
            return true;
        }

        /// <summary>
        /// Set the row at index 'i' via and array.
        /// </summary>
        /// <param name="i">Row index.</param>
        /// <param name="row">New row.</param>
        /// <returns></returns>
        public bool SetRow(int i, double[] row)
        {
            if (!CheckRowIndex(i))
                return false;

            // The array is wrapped in an ArrayList so that all checks run through the ArrayList
            // overload.
            ArrayList list = new ArrayList(row);
            return SetRow(i, list);
        }

        /// <summary>
        /// Add a row to the 2D array.
        /// </summary>
        /// <param name="row">Row to add.</param>
        /// <returns>True if successful.</returns>
        public bool AddRow(ArrayList row)
        {
            if (!CheckItemTypes(row))
                return false;

            // The first row added to an empty array is accepted at any length and fixes
            // NumberOfColumns.
            if (row.Count != NumberOfColumns && NumberOfRows > 0)
            {
                Log.Critical(string.Format("Row length {0} does not match with number of columns {1}", row.Count, NumberOfColumns));
                return false;
            }

            Value.Add(row.Clone());
            return true;
        }

        /// <summary>
        /// Insert a row at the given index. The old element at the given position, as well as subsequent elements will be shifted to a higher index.
        /// </summary>
        /// <param name="i">Row index where new row is to be set.</param>
        /// <param name="row">New row.</param>
        /// <returns></returns>
        public bool InsertRow(int i, ArrayList row)
        {
            // Only existing row positions are accepted, so an empty array cannot receive a row
            // through InsertRow. AddRow must be used instead.
            if (!CheckRowIndex(i))
                return false;

            if (!CheckItemTypes(row))
                return false;

            if (row.Count != NumberOfColumns && NumberOfRows > 0)
            {
                Log.Critical(string.Format("Row length {0} does not match with number of columns {1}", row.Count, NumberOfColumns));
                return false;
            }

            Value.Insert(i, row.Clone());
            return true;
        }

        /// <summary>
        /// Remove a row with the given index from array.
        /// </summary>
        /// <param name="i">Row index.</param>
        /// <returns>True if step was successful.</returns>
        public bool RemoveRow(int i)
        {
            if (!CheckRowIndex(i))
                return false;

            Value.RemoveAt(i);
            return true;
        }

        /// <summary>
        /// Get the spexified column as a list.
        /// </summary>
        /// <param name="j">Index of the requested column.</param>
        /// <returns></returns>
        public ArrayList GetColumn(int j)
        {
            if (!CheckColumnIndex(j))
                return null;

            ArrayList column = new ArrayList();

            for (int i = 0; i < NumberOfRows; i++)
                column.Add(Get(i, j));

            return column;
        }

        /// <summary>
        /// Set the column at index 'j' via and ArrayList.
        /// </summary>
        /// <param name="j">Column index.</param>
        /// <param name="column">New column.</param>
        /// <returns></returns>
        public bool SetColumn(int j, ArrayList column)
        {
            if (!CheckColumnIndex(j))
                return false;

            if (!CheckItemTypes(column))
                return false;

            // The column must have exactly one entry per existing row.
            if (column.Count != NumberOfRows)
            {
                Log.Critical(string.Format("Column length {0} does not match with number of rows {1}", column.Count, NumberOfRows));
                return false;
            }

            for (int i = 0; i < NumberOfRows; i++)
            {
                if (!Set(i, j, (double)column[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Add a column to the 2D array.
        /// </summary>
        /// <param name="column">Column to add.</param>
        /// <returns>True if successful.</returns>
        public bool AddColumn(ArrayList column)
        {
            if (!CheckItemTypes(column))
                return false;

            if (column.Count != NumberOfRows && NumberOfRows > 0)
            {
                Log.Critical(string.Format("Column length {0} does not match with number of rows {1}", column.Count, NumberOfRows));
                return false;
            }

            // On an empty array, one empty row is created per column entry. The first column
            // therefore fixes NumberOfRows.
            if (NumberOfRows == 0)
            {
                for (int i = 0; i < column.Count; i++)
                    Value.Add(new ArrayList());
            }

            // The new value is appended at the end of each row, which keeps the column count equal
            // across rows.
            for (int i = 0; i < column.Count; i++)
                ((ArrayList)Value[i]).Add((double)column[i]);

            return true;
        }

        /// <summary>
        /// Insert a column at the given index. The old element at the given position, as well as subsequent elements will be shifted to a higher index.
        /// </summary>
        /// <param name="j">Columns index where new column is to be set.</param>
        /// <param name="column">New column.</param>
        /// <returns></returns>
        public bool InsertColumn(int j, ArrayList column)
        {
            if (!CheckColumnIndex(j))
                return false;

            if (!CheckItemTypes(column))
                return false;

            // Because CheckColumnIndex requires an existing column, InsertColumn cannot append.
            // AddColumn must be used for that.
            if (column.Count != NumberOfRows)
            {
                Log.Critical(string.Format("Column length {0} does not match with number of rows {1}", column.Count, NumberOfRows));
                return false;
            }

            for (int i = 0; i < NumberOfRows; i++)
                ((ArrayList)Value[i]).Insert(j, (double)column[i]);

            return true;
        }

        /// <summary>
        /// Remove a column with the given index from array.
        /// </summary>
        /// <param name="j">Column index.</param>
        /// <returns>True if step was successful.</returns>
        public bool RemoveColumn(int j)
        {
            if (!CheckColumnIndex(j))
                return false;

            for (int i = 0; i < NumberOfRows; i++)
                ((ArrayList)Value[i]).RemoveAt(j);

            return true;
        }

        /// <summary>
        /// The number of rows in the 2D array.
        /// </summary>
        public int NumberOfRows { get { return Value.Count; } }

        /// <summary>
        /// The number of columns in the 2D array.
        /// Number of columns is determined solely by the first row.
        /// </summary>
        public int NumberOfColumns
        {
            get
            {
                // The column count is read from the first row only, and an empty array reports 0
                // columns.
                if (NumberOfRows > 0)
                    return ((ArrayList)Value[0]).Count;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Delete everything in the double array.
        /// </summary>
        public void Clear()
        {
            Value.Clear();
        }

        #region Convert into string and vice versa

        protected override string ToString(ArrayList value)
        {
            if (value.Count > 0)
            {
                // One 1D helper is reused for formatting. Its Value is pointed at each row in
                // turn, and the rows are joined by '|'. For example, [[1,2],[3,4]] becomes
                // "1;2|3;4".
                VFNumberArray1D num1D = new VFNumberArray1D("Row", value[0] as ArrayList);

                StringBuilder sb = new StringBuilder(num1D.ToString());

                // Start list with first row
                for (int i = 1; i < value.Count; i++)
                {
                    num1D.Value = value[i] as ArrayList;
                    sb.Append("|" + num1D.ToString());
                }

                return sb.ToString();
            }

            return "";
        }

        /// <summary>
        /// Convert a string into a double number array.
        /// </summary>
        /// <param name="str">Number to convert contained in a string.</param>
        /// <returns>True if conversion was successful.</returns>
        public override bool FromString(string str)
        {
            try
            {
                // Rows parsed before a failure remain in Value, and the method then returns false.
                Value.Clear();

                if (str.Length > 0)
                {
                    // The list stores the position of every '|', framed by -1 and str.Length. For
                    // "1;2|3;4" this gives -1, 3, 7, and each neighbouring pair bounds one row:
                    // "1;2" and "3;4".
                    ArrayList indices = new ArrayList();
                    indices.Add(-1);

                    int k = str.IndexOf('|');
                    while (k > 0)
                    {
                        indices.Add(k);
                        k = str.IndexOf('|', (int)indices[indices.Count - 1] + 1);
                    }

                    indices.Add(str.Length);

                    VFNumberArray1D rowArr = new VFNumberArray1D("Row");
                    while (indices.Count > 1)
                    {
                        string rowStr = str.Substring((int)indices[0] + 1, (int)indices[1] - (int)indices[0] - 1);
                        // The front position is removed after each row, so the loop ends when only
                        // the closing str.Length is left.
                        indices.RemoveAt(0);

                        if (false == rowArr.FromString(rowStr))
                            throw new ApplicationException("Could not convert extracted row");

                        // The row is cloned because rowArr reuses its list for every parsed row.
                        AddRow((ArrayList)rowArr.Value.Clone());
                    }

                }
            }
            catch (Exception ex)
            {

                Log.Critical(ex);
                Log.Critical("Could not convert string \"" + str + "\" into a number array");
                return false;
            }

            return true;
        }

        #endregion

        public override bool IsDefaultValue
        {
            get
            {
                if (Value.Count != Default.Count)
                    return false;
                else
                {
                    for (int index = 0; index < Value.Count; index++)
                    {
                        ArrayList lDefault = Default[index] as ArrayList;
                        ArrayList lValue = Value[index] as ArrayList;

                        // Rows are compared by length first, which keeps the element loop within
                        // the shorter list.
                        if (lValue.Count != lDefault.Count)
                            return false;

                        for (int i = 0; i < lValue.Count; i++)
                        {
                            if ((double)lValue[i] != (double)lDefault[i])
                                return false;
                        }
                    }

                    return true;
                }
            }
        }
    }
}
