/*
 * Wraps an enum-typed parameter and keeps, beside its value, a visibility map that lets callers
 * offer only some of the enum's members. The map starts with every member visible.
 * SetVisibleEnumValues and SetInvisibleEnumValues rewrite the whole map and raise
 * VisibleValuesChanged, and the read properties and IsValueVisible derive their answers from the
 * map. Display text and parsing go through EnumNameResolver, while ToSerializationString and
 * ToVFGenericEnum use the raw member name from ToString. FromString reports parse failures as
 * false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TelbeRen.ValiFrame.Base
{
    [Serializable]
    public class VFEnum<TEnum> : VFParameter<TEnum>, IVFEnumValue
    {
        /// <summary>
        /// Maps each TEnum member to whether it is offered. The readers index it by every member of
        /// Enum.GetValues, so it must hold an entry for each member before they run.
        /// </summary>
        private Dictionary<TEnum, bool> m_Visibility = new Dictionary<TEnum, bool>();

        public event EventHandler VisibleValuesChanged;

        public VFEnum(string name, TEnum value)
            : base(name, value)
        {
            Initialize();
        }

        public VFEnum(string name, TEnum value, string description)
            : base(name, value, description)
        {
            Initialize();
        }

        /// <summary>
        /// Built in the map's key order, while GetVisibleEnumValues follows Enum.GetValues order.
        /// Each read returns a fresh list, so changing the result does not change visibility.
        /// </summary>
        public IList<TEnum> VisibleValues
        {
            get
            {
                IList<TEnum> visibleValues = new List<TEnum>();
                foreach (TEnum enumItem in m_Visibility.Keys)
                {
                    if (m_Visibility[enumItem] == true)
                    {
                        visibleValues.Add(enumItem);
                    }
                }
                return visibleValues;
            }
        }

        /// <summary>
        /// Holds resolver display names, not raw member names, and is the property announced by
        /// SetVisibleEnumValues.
        /// </summary>
        public List<string> VisibleValueNames
        {
            get
            {
                List<string> visibleNames = new List<string>();
                foreach (string name in GetVisibleEnumNames())
                {
                    visibleNames.Add(name);
                }
                return visibleNames;
            }
        }

        private void Initialize()
        {
            // Returns early once entries exist, so a second call keeps the visibility set earlier.
            if (m_Visibility.Count > 0)
            { return; }
            foreach (TEnum enumItem in Enum.GetValues(typeof(TEnum)))
            {
                m_Visibility.Add(enumItem, true);
            }
        }

        public Type ContainedEnumType
        {
            get { return typeof(TEnum); }
        }


        public VFEnum(VFEnum<TEnum> obj)
            : base(obj.Name, obj.Value, obj.Default, obj.Description)
        {
            // Initialize is not called here, but SetVisibleEnumValues writes an entry for every
            // enum member, so the map ends up complete and holds the source's visible set.
            SetVisibleEnumValues(obj.GetVisibleEnumValues());
        }

        /// <summary>
        /// Restores name and value only, so visibility is rebuilt with every member visible.
        /// </summary>
        protected VFEnum(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info.GetString("Name"), (TEnum)info.GetValue("Value", typeof(TEnum))) // visibility rebuilt below
        {
            Initialize();
        }

        /// <summary>
        /// Casts the target to VFEnum&lt;TEnum&gt;, so any other type raises InvalidCastException.
        /// Only value and default are copied, and the target keeps its own visibility map.
        /// </summary>
        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFEnum<TEnum>)obj).Value = this.Value;
            ((VFEnum<TEnum>)obj).Default = this.Default;
        }

        protected override string ToString(TEnum value)
        {
            return EnumNameResolver<TEnum>.Instance.GetDisplayName(value);
        }

        public override string ToSerializationString()
        {
            return Value.ToString();
        }

        public virtual VFEnum<TEnum> SetValue(TEnum value)
        {
            Value = value;
            return this;
        }

        /// <summary>
        /// Returns this for chaining, like SetValue. It writes the backing field m_Default directly
        /// instead of going through Default.
        /// </summary>
        public virtual VFEnum<TEnum> SetDefault(TEnum value)
        {
            base.m_Default = value;
            return this;
        }


        /// <summary>
        /// Uses the raw member name with underscores turned into spaces, so a member Low_Power
        /// yields "Low Power", not the resolver's display name.
        /// </summary>
        public string GetDefaultValue()
        {
            return Default.ToString().Replace('_', ' ');
        }

        public void ParseStringValue(string value)
        {
            Value = EnumNameResolver<TEnum>.Instance.GetValueFromName(value);
        }

        /// <summary>
        /// Any exception from ParseStringValue, such as one for an unknown name, becomes false, and
        /// Value keeps its previous content.
        /// </summary>
        public override bool FromString(string str)
        {
            try
            {
                ParseStringValue(str);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public VFGenericEnum ToVFGenericEnum()
        {
            return new VFGenericEnum(Name, this.GetType().ToString(), Value.ToString());
        }

        public void FromVFGenericEnum(VFGenericEnum genEnum)
        {
            // Parses the generic value only when IsCompatible accepts this instance. Otherwise it
            // throws a plain Exception and leaves Value untouched.
            if (genEnum.IsCompatible(this))
            {
                ParseStringValue(genEnum.Value);
            }
            else
            {
                throw new Exception("");
            }
        }

        public string[] GetEnumNamesWithoutUnderscores()
        {
            string[] enumNames = Enum.GetNames(Value.GetType());
            for (int i = 0; i < enumNames.Length; i++)
            {
                enumNames[i] = enumNames[i].Replace('_', ' ');
            }
            return enumNames;
        }

        public string[] GetVisibleEnumNames()
        {
            List<string> visibleEnumNames = new List<string>();
            foreach (TEnum enumValue in GetVisibleEnumValues())
            {
                visibleEnumNames.Add(EnumNameResolver<TEnum>.Instance.GetDisplayName(enumValue));
            }
            return visibleEnumNames.ToArray();
        }

        public IEnumerable<TEnum> GetVisibleEnumValues()
        {
            List<TEnum> visibleValues = new List<TEnum>();
            // Reads each member through the indexer, so a member without an entry raises
            // KeyNotFoundException.
            foreach (TEnum enumItem in Enum.GetValues(typeof(TEnum)))
            {
                if (m_Visibility[enumItem] == true)
                {
                    visibleValues.Add(enumItem);
                }
            }
            return visibleValues.ToArray();
        }

        public void SetVisibleEnumValues(params TEnum[] visibleValues)
        {
            SetVisibleEnumValues(new List<TEnum>(visibleValues));
        }

        public void SetVisibleEnumValues(IEnumerable<TEnum> visibleValues)
        {
            // With members A, B and C, passing B first marks all three false and then B true, so
            // VisibleValues becomes [B]. Any member not listed is hidden after this call.
            foreach (TEnum enumItem in Enum.GetValues(typeof(TEnum)))
            {
                m_Visibility[enumItem] = false;
            }
            foreach (TEnum enumItem in visibleValues)
            {
                m_Visibility[enumItem] = true;
            }

            // Raised only after the map is complete, so handlers read the new set.
            // VisibleValueNames is then announced for bindings.
            if (VisibleValuesChanged != null)
            {
                VisibleValuesChanged(this, EventArgs.Empty);
            }
            NotifyPropertyChanged("VisibleValueNames");
        }

        public void SetInvisibleEnumValues(params TEnum[] invisibleValues)
        {
            SetInvisibleEnumValues(new List<TEnum>(invisibleValues));
        }

        public void SetInvisibleEnumValues(List<TEnum> invisibleValues)
        {
            // Works as the inverse of SetVisibleEnumValues: every member becomes visible, then the
            // listed ones are hidden. Hiding B from A, B and C leaves [A, C]. Only
            // VisibleValuesChanged is raised here.
            foreach (TEnum enumItem in Enum.GetValues(typeof(TEnum)))
            {
                m_Visibility[enumItem] = true;
            }
            foreach (TEnum enumItem in invisibleValues)
            {
                m_Visibility[enumItem] = false;
            }
            if (VisibleValuesChanged != null)
            {
                VisibleValuesChanged(this, EventArgs.Empty);
            }
        }

        public bool IsCurrentValueVisible()
        {
            return IsValueVisible(Value);
        }

        public bool IsValueVisible(TEnum value)
        {
            return new List<TEnum>(this.VisibleValues).Contains(value);
        }
    }
}
