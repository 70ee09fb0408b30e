/*
 * List parameter whose Value holds the choices, with the selection and the default kept as indexes
 * into that list and -1 meaning nothing selected. Selection works by element through
 * SelectedValue, by position through SelectedIndex, or by text through StringValue, which matches
 * elements by ToString. Each of these setters raises SelectedValueChanged when it changes the
 * index. ToVFGenericList and FromVFGenericList carry only the selected text and the runtime type
 * name, so the choices must already exist on the receiving side.
 */
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base
{
    [Serializable]
    public class VFList<T> : VFParameter<List<T>>, IVFList
    {
        public event EventHandler SelectedValueChanged;

        public VFList(VFParameter<List<T>> parameter) : base(parameter)
        {
        }


        public VFList(string name, List<T> value)
            : base(name,value)
        {
        }

        public VFList(string name, List<T> value, T selectedValue)
            : base(name, value)
        {
            SelectedValue = selectedValue;
            SelectedDefault = selectedValue;
        }

        public override bool IsDefaultValue
        {
            get
            {
                // Compares positions, not values, so with nothing selected (-1) and default index
                // 0 this is false.
                return m_Index == m_DefaultValueIndex;
            }
        }

        public void SetValueAndDefault(T value)
        {
            SelectedValue = value;            
            // Takes whatever m_Index holds after the search. If value is not in the list, the
            // default follows the previous selection, which may be -1.
            m_DefaultValueIndex = m_Index;
        }

        protected int m_DefaultValueIndex = 0;
        protected int m_Index = -1;

        public T SelectedValue 
        {
            get
            {
                // Falls back to the first element when no valid index is set, and to default(T)
                // for an empty list.
                if (m_Index != -1 && m_Index < Value.Count)
                {
                    return Value[m_Index];
                }
                else if (Value.Count >= 1)
                {
                    return Value[0];
                }
                else
                {
                    return default(T);
                }
            }
            set
            {
                // Linear search with Equals, where the first match wins among duplicates. A value
                // not in the list leaves the selection alone and raises no event. The event fires
                // even when the same index is chosen again.
                for (int i = 0; i < Value.Count; i++)
                {
                    if (Value[i].Equals(value))
                    {
                        m_Index = i;
                        if (SelectedValueChanged != null)
                        {
                            SelectedValueChanged(this, EventArgs.Empty);
                        }
                        break;
                    }
                }
            }
        }

        public int SelectedIndex
        {
            get
            {
                return m_Index;
            }
            set
            {
                // Accepts -1 to clear the selection, and fires the event only when the index
                // actually changes.
                if (value < -1 || value >= Value.Count)
                {
                    throw new IndexOutOfRangeException();
                }
                if (m_Index != value)
                {
                    m_Index = value;
                    if (SelectedValueChanged != null) 
                    {
                        SelectedValueChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public T SelectedDefault
        {
            // Indexes the list directly, so an empty list throws ArgumentOutOfRangeException.
            get { return Value[m_DefaultValueIndex]; }
            set
            {
                for (int i = 0; i < Value.Count; i++)
                {
                    if (Value[i].Equals(value))
                    {
                        m_DefaultValueIndex = i;
                        break;
                    }
                }
            }
        }

        public override void SetToDefault()
        {
            // Exceptions, such as one from SelectedDefault on an empty list, are swallowed and the
            // selection stays.
            try
            {
                SelectedValue = SelectedDefault;
            }
            catch (Exception)
            {

            }
        }

        public override string StringDefault
        {
            get
            {                
                if (m_DefaultValueIndex != -1 && m_DefaultValueIndex < Value.Count)
                {
                    return Value[m_DefaultValueIndex].ToString();
                }
                else if (Value.Count >= 1)
                {
                    // An out-of-range default index on a non-empty list yields default(T) as text,
                    // such as "0" for int, and "" for reference types.
                    if (default(T) != null)
                    {
                        return default(T).ToString();
                    }
                }
                return "";
            }
        }

        public override string[] AllowedValues
        {
            get
            {
                List<string> allowedValues = new List<string>();
                foreach (T element in Value)
                {
                    allowedValues.Add(element.ToString());
                }
                return allowedValues.ToArray();
            }
        }

        public override string StringValue
        {
            get
            {
                // Unlike SelectedValue, no selection gives "" rather than the first element.
                if (m_Index == -1)
                {
                    return "";
                }
                else if(m_Index >= 0 && m_Index < Value.Count)
                {
                    return Value[m_Index].ToString();
                }
                else if (Value.Count >= 1)
                {
                    return Value[0].ToString();
                }
                else
                {
                    if (default(T) != null)
                    {
                        return default(T).ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            set
            {
                for (int i = 0; i < Value.Count; i++)
                {
                    // Matches by ToString, so text that fits no element leaves the selection
                    // unchanged.
                    if (Value[i].ToString() == value)
                    {
                        m_Index = i;
                        if (SelectedValueChanged != null)
                        {
                            SelectedValueChanged(this, EventArgs.Empty);
                        }
                        break;
                    }
                }
            }
        }

        public override string ToString()
        {
            return SelectedValue.ToString();
        }

        public string GetDefaultValue()
        {
            return this.StringDefault;
        }

        public VFGenericList ToVFGenericList()
        {
            return new VFGenericList(Name, GetType().ToString(), SelectedValue.ToString());
        }

        public bool FromVFGenericList(VFGenericList genList)
        {
            // Compares against the runtime type name that ToVFGenericList writes. Text that fits
            // no element still returns true, because the StringValue setter keeps the old
            // selection without error.
            if (GetType().ToString() != genList.ListType)
            {
                return false;
            }
            try
            {
                this.StringValue = genList.Value;
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
