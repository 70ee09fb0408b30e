/*
 * Holds a named, unit-tagged list of doubles alongside a separate default list, and lets callers
 * step through its values with a shared cursor. Each constructor fills both lists. IsDefaultValue
 * compares the two lists element by element within a tolerance. As text, each element is formatted
 * through VFValue in the current unit and joined with the separator character, and FromString
 * parses that form back. GetFirst, GetNext, GetLast and GetPrevious all move CurrentIndex, so
 * GetNext and GetPrevious continue from wherever the last call left the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelbeRen.ValiFrame.Base
{
    public class VFValueArray1D : VFParameter<List<double>>, IVFRange
    {
        public VFValueArray1D(string name, UnitType unit)
            : base(name, new List<double>())
        {
            Unit = unit;
            m_Default = new List<double>();

        }

        //Copy constructor
        public VFValueArray1D(VFValueArray1D array1D)
            : base(array1D)
        {
            // The source's current values, not its defaults, become this instance's default list.
            Unit = array1D.Unit;
            m_Default = new List<double>();
            foreach (var d in array1D.Value)
            {
                m_Default.Add(d);
            }
        }

        /// <summary>
        /// Both lists get size zeros; for example, size 3 gives {0, 0, 0}, and zero or a negative
        /// size leaves both lists empty.
        /// </summary>
        public VFValueArray1D(string name, int size, UnitType unit)
            : base(name, new List<double>())
        {
            Unit = unit;
            m_Default = new List<double>();
            for (int i = 0; i < size; ++i )
            {
                this.Value.Add(0);
                m_Default.Add(0);
            }
        }

        public VFValueArray1D(string name, UnitType unit, params double[] array1D)
            : base(name, new List<double>())
        {
            Unit = unit;
            m_Default = new List<double>();
            foreach (var d in array1D)
            {
                this.Value.Add(d);
                m_Default.Add(d);
            }
        }

        public VFValueArray1D(string name, UnitType unit, List<double> valueList)
            : base(name, new List<double>())
        {
            Unit = unit;
            // Both lists are fresh copies, so later changes to valueList, or to one of the two
            // lists, do not reach the other.
            m_Value = new List<double>(valueList);
            m_Default = new List<double>(valueList);
        }

        public override bool IsDefaultValue
        {
            get
            {
                // Lists of different lengths never count as default, even if the shared elements
                // match.
                if (Value.Count != Default.Count)
                    return false;

                for (int i = 0; i < Value.Count; i++)
                {
                    // The tolerance is relative, with a floor so that a zero default still allows
                    // tiny noise: a default of 1000 allows 1e-9, and a default of 0 allows 1e-15.
                    double totalTolerance = Math.Max(Math.Abs(Default[i] * 1e-12), 1e-15);
                    if (Math.Abs((Value[i] - Default[i])) > totalTolerance)
                        return false;
                }

                return true;
            }
        }

        public char StringSeparatorChar
        {
            get { return m_StringSeparatorChar; }
            set { m_StringSeparatorChar = value; }
        }

        public UnitType Unit
        {
            get { return m_Unit; }
            set { m_Unit = value; }
        }

        protected UnitType m_Unit = UnitType.NoUnit;

        private char m_StringSeparatorChar = ';';

        #region Objectification
        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            // A target that is not a VFValueArray1D throws here. Elements are copied into the
            // target's own list rather than sharing this list.
            VFValueArray1D a = (VFValueArray1D)obj;
            a.Unit = Unit;
            a.Value.Clear();
            a.Value.AddRange(Value);
        }
        #endregion


        //Array functions

        #region public array functions
        public double this[int index]
        {
            get
            {
                return (double)Value[index];
            }
            set
            {
                Value[index] = value;
            }
        }

        /// <summary>
        /// An out-of-range index returns 0 rather than throwing, while the indexer above throws.
        /// </summary>
        public double Get(int index)
        {
            if (!CheckIndex(index))
                return 0;
            return this[index];
        }

        public bool Set(int index, double number)
        {
            if (!CheckIndex(index))
                return false;
            this[index] = number;
            return true;
        }

        public bool Add(double number)
        {
            Value.Add(number);
            return true;
        }

        /// <summary>
        /// Only existing positions 0..Count-1 are accepted, so this cannot append at Count, and on
        /// an empty array it returns false; Add appends.
        /// </summary>
        public bool Insert(int index, double number)
        {
            if (!CheckIndex(index))
                return false;
            Value.Insert(index, number);
            return true;
        }

        public bool RemoveAt(int index)
        {
            if (!CheckIndex(index))
                return false;
            Value.RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            Value.Clear();
        }

        private bool CheckIndex(int index)
        {
            if (index < 0 || index >= Count)
                return false;
            return true;
        }

        public int Count
        {
            get { return Value.Count; }
        }

        #endregion

        #region string functions
        protected override string ToString(List<double> value)
        {
            // For example, {1, 2} with ';' gives each value's VFValue text joined by one ';', and
            // an empty list gives "".
            if (value.Count > 0)
            {
                //add first element without seperator
                StringBuilder sb = new StringBuilder((new VFValue(value[0], Unit)).ToString());
                //add all other elements with seperator
                for (int i = 1; i < value.Count; i++)
                    sb.Append(StringSeparatorChar.ToString() + (new VFValue(value[i], Unit)).ToString());
                //set string and return it
                return sb.ToString();
            }
            return "";
        }

        public override bool FromString(string str)
        {
            str = str.Trim();
            if (str == m_Value.ToString())
            {
                return true; //string already is value
            }
            m_Value.Clear();
            // An empty string leaves the list cleared and returns true without FireValueChanged
            // being called here.
            if (str.Length == 0) //string is empty
                return true;
            try
            {
                //extract all items from string
                string[] items = str.Split(new char[] { StringSeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                //for all items
                VFValue v = new VFValue(0, m_Unit);
                // One VFValue is reused for each item, and items it rejects are skipped. For
                // example, "1;x;3" yields two elements if "x" is not accepted, and doubled
                // separators yield no empty items because Split removes them.
                for (int i = 0; i < items.Length; i++)
                {
                    //if item is a value
                    if (v.FromString(items[i]))
                        m_Value.Add(v.Value); //insert item to list
                }
                FireValueChanged();
            }
            catch (Exception ex)
            {
                //Logger exception
                Log.Critical(ex);
                Log.Critical("Could not convert string \"" + str + "\" into a value array");
                // An exception leaves whatever elements were added before it, because the list was
                // already cleared.
                return false;
            }
            return true;
        }
        #endregion

        #region generator functions

        /// <summary>
        /// Cursor shared by the four stepping methods; a fresh instance starts at 0.
        /// </summary>
        private int m_currentIndex = 0;

        public bool GetFirst(out object step)
        {
            step = null;
            if (Count == 0)
                return false;
            //get index pointer
            CurrentIndex = 0;
            step = this[CurrentIndex];
            return true;
        }

        public bool GetNext(out object step)
        {
            step = null;
            //calc next index
            ++CurrentIndex;
            if (!CheckIndex(CurrentIndex)) //index not valid
                return false;
            step = this[CurrentIndex];
            return true;
        }

        public bool GetLast(out object step)
        {
            step = null;
            if (Count == 0)
                return false;
            //get index pointer
            CurrentIndex = Count - 1;
            step = this[CurrentIndex];
            return true;
        }

        public bool GetPrevious(out object step)
        {
            step = null;
            //calc previous index
            --CurrentIndex;
            if (!CheckIndex(CurrentIndex)) //index not valid
                return false;
            step = this[CurrentIndex];
            return true;
        }

        public int CurrentIndex
        {
            get
            {
                return m_currentIndex;
            }
            set
            {
                // Clamped to the range -1..Count, one slot past each end. For example, with Count
                // 3, GetNext from index 2 stores 3 and returns false, and a following GetPrevious
                // returns index 2.
                if (value < -1)
                {
                    m_currentIndex = -1;
                    return;
                };
                if (value > Count)
                {
                    m_currentIndex = Count;
                    return;
                };
                m_currentIndex = value;
            }
        }
        #endregion

        /// <summary>
        /// Replaces the contents of both existing lists in place, whereas the List overload below
        /// allocates new copies.
        /// </summary>
        public void SetValueAndDefault(params double[] values)
        {
            this.m_Value.Clear();
            this.m_Value.AddRange(values);

            m_Default.Clear();
            m_Default.AddRange(values);
        }

        public override void SetValueAndDefault(List<double> valueList)
        {
            m_Value = new List<double>(valueList);
            m_Default = new List<double>(valueList);
        }
        public override void SetToDefault()
        {
            // A fresh copy is assigned, so later edits to Value do not change Default.
            Value = new List<double>(Default);
        }
    }
}
