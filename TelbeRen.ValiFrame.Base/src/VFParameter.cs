using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Klasse für Parameter, die auf Formularen eingegeben werden können.
	/// </summary>
	[Serializable]
	public class VFParameter<T> : VFObject,
														 IVFParameter,
														 INotifyPropertyChanged				
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
		{

			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected T m_Value;
		protected T m_Default;
		protected T m_AppliedValueIdentifier;

		protected bool m_WasApplied = false;

		public event System.EventHandler ValueChanged;

		/// <summary>
		/// Visibility of Parameter.
		/// </summary>
		private VFAccessRights m_AccessRights = VFAccessRights.EditableInExpertMode;

		/// <summary>
		/// Konstruktor mit Parameter Objekt als Übergabe.
		/// </summary>
		/// <param name="parameter"> Parameter Objekt </param>
		public VFParameter( VFParameter<T> parameter )
		{
      // Copies name, value, default and description only. Access rights and the applied state are
      // not copied.
      Name = parameter.Name;
			m_Value = parameter.Value;
			m_Default = parameter.Default;
			Description = parameter.Description;
		}

		/// <summary>
		/// Konstruktor initialisiert mit Name und Wert (Default wird auf Wert gesetzt).
		/// </summary>
		/// <param name="name"> Name des Parameters. </param>
		/// <param name="value"> Wert des Parameters </param>
		public VFParameter(string name, T value)
		{
			this.Name = name;
			m_Value = value;
			m_Default = value;
		}


        /// <summary>
        /// Konstruktor initialisiert mit Name, Wert (Default wird auf Wert gesetzt) und Beschreibung.
        /// </summary>
        /// <param name="name"> Name des Parameters. </param>
        /// <param name="value"> Wert des Parameters </param>
        /// <param name="description">Beschreibung des Parameters</param>
        public VFParameter(string name, T value, string description)
		{
			this.Name = name;
			m_Value = value;
			this.Description = description;
			m_Default = value;
		}

		public VFParameter(string name, T value, T defaultValue, string description)
		{
			this.Name = name;
			m_Value = value;
			this.Description = description;
			m_Default = defaultValue;
		}
		#region IVFParameter Member
		/// <summary>
		/// Typgerechter Zugriff auf den Wert
		/// </summary>
		public virtual T Value
		{
			get
			{
				return m_Value;
			}
			set
			{
				// Calls Equals on the current value, so a null m_Value of a reference type throws
				// here. Setting an equal value raises no events.
				if (!m_Value.Equals(value))
				{
					m_Value = value;

					FireValueChanged();
					NotifyPropertyChanged("Value");
					NotifyPropertyChanged("StringValue");
					NotifyPropertyChanged("IsApplied");
				}
			}
		}

		protected void FireValueChanged()
		{
			if (this.ValueChanged != null) ValueChanged(this, new System.EventArgs());
		}

		public virtual T Default
		{
			get
			{
				return m_Default;
			}
			set
			{
				m_Default = value;
			}
		}

		public virtual T AppliedValueIdentifier
		{
			get
			{
				return m_AppliedValueIdentifier;
			}
			set
			{
				// Any assignment marks the parameter as applied, even an assignment of the default
				// value.
				m_WasApplied = true;
				m_AppliedValueIdentifier = value;
			}
		}
		public virtual void UpdateLastAppliedValue()
		{
			this.AppliedValueIdentifier = this.Value;
			NotifyPropertyChanged("IsApplied");
		}

		public bool WasApplied
		{
			get
			{
				return m_WasApplied;
			}
		}

    /// <summary>
    /// Setzen des Default- und Ist-Wertes auf angemessene Werte.
    /// </summary>
    /// <param name="value"> Einzustellender Ist- und Default-Wert.</param>
    public virtual void SetValueAndDefault(T value)
		{
			// The default is set before Value, so IsDefaultValue is already true when the change
			// events fire.
			m_Default = value;
			Value = value;
		}

		/// <summary>
		/// Ist-Wert wird auf Default-Wert gesetzt.
		/// </summary>
		public virtual void SetToDefault()
		{
			Value = Default;
		}

		
		/// <summary>
		/// KlassenName und Value in  String konvertieren.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Uses Value.ToString, so a null value throws.
			return ToString(Value);
		}

		protected virtual string ToString( T value )
		{
			return value.ToString();
		}

		/// <summary>
		/// Creates clone of the parameter and all its child objects, including a copy of its default value
		/// </summary>
		/// <param name="obj">copy is stored here</param>
		public override void CopyTo(VFObject obj)
		{
			base.CopyTo (obj);
			this.m_AccessRights.CopyTo(((VFParameter<T>)obj).AccessRights);
		}

		/// <summary>
		/// Writes only the name and the value. Default, description and access rights are not part
		/// of this payload.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Name", Name);
			info.AddValue("Value", Value);
		}
		#endregion		

		#region IVFParameter Member

		/// <summary>
		/// Gibt die Value als String in des entsprechenden Format weiter oder legt sie fest.
		/// </summary>
		public virtual string StringValue
		{
			get
			{
				return ToString();
			}
			set
			{
				FromString(value);
			}
		}

		/// <summary>
		/// Prüft ob der letzte Wert der eingegeben wurde, mit dem Defaultwert übereinstimmt.
		/// </summary>
		public virtual bool IsDefaultValue
		{
			get
			{
				return Value.Equals(Default);
			}
		}

		public virtual bool IsApplied
		{
			get
			{
				if (this.WasApplied)
				{
					// True only after at least one apply, when the current value still equals the
					// last applied value.
					return this.Value.Equals(this.AppliedValueIdentifier);
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Kann nur für die Boolean oder andere VFEnumValue Parameter ermittelt werden
		/// </summary>
		public virtual string[] AllowedValues
		{
			get
			{
				// Bool parameters offer exactly the two strings "True" and "False". Parameters
				// implementing IVFEnumValue get their visible names. All other parameters return
				// null.
				if(typeof(T) == typeof(bool))
				{
					return new string[2]{ "True", "False" };
				}
				else if(this is IVFEnumValue)
				{
					return ((IVFEnumValue)this).GetVisibleEnumNames();
				}
				else return null;
			}
		}

		/// <summary>
		/// Defaultvalue converted to a string.
		/// </summary>
		public virtual string StringDefault
		{
			get
			{
				return ToString(Default);
			}
		}

		/// <summary>
		/// Custom UITypeEditor for the current object.
		/// </summary>
		public UITypeEditor CustomUITypeEditor
		{
			get;
			set;
		}

		public VFPropertyDescriptor GetPropertyDescriptor(string defaultCategory, bool expertMode)
		{
			VFPropertyDescriptor propertyDescriptor = new VFPropertyDescriptor(this, defaultCategory, expertMode);
			return propertyDescriptor;
		}

		/// <summary>
		/// Marked obsolete with error set to true, so any use of this property fails to compile.
		/// </summary>
		[System.Obsolete("Visibility-Property is obsolet. Please use AccessRights.SetValues() instead", true)]
		public VFVisibilityE Visibility
		{
			get
			{
				// The fixed access-rights combinations are tested first. The later branches map
				// the remaining combinations by the Editable value.
				if(this.Editable == AccessRightE.Never && this.VisibleInEditor == AccessRightE.Never && this.VisibleInReport == AccessRightE.Never)
				{
					return VFVisibilityE.NotVisible;
				}
				else if(this.Editable == AccessRightE.Never && this.VisibleInEditor == AccessRightE.Always && this.VisibleInReport == AccessRightE.Never)
				{
					return VFVisibilityE.ReadOnly;
				}
				else if(this.Editable == AccessRightE.InExpertMode && this.VisibleInEditor == AccessRightE.Always && this.VisibleInReport == AccessRightE.Always)
				{
					return VFVisibilityE.EditableInExpertMode;
				}
				else if(this.Editable == AccessRightE.InExpertMode && this.VisibleInEditor == AccessRightE.Always && this.VisibleInReport == AccessRightE.Never)
				{
					return VFVisibilityE.EditableInExpertModeButNotVisibleInReport;
				}
				else if(this.Editable == AccessRightE.Always && this.VisibleInEditor == AccessRightE.Always && this.VisibleInReport == AccessRightE.Always)
				{
					return VFVisibilityE.Editable;
				}
				else if(this.Editable == AccessRightE.Never && this.VisibleInEditor == AccessRightE.Always && this.VisibleInReport == AccessRightE.Always)
				{
					return VFVisibilityE.ReadOnlyVisibleInReport;
				}
				else if(this.Editable == AccessRightE.Always)
				{
					return VFVisibilityE.Editable;
				}
				else if(this.Editable == AccessRightE.Never && this.VisibleInEditor != AccessRightE.Never)
				{
					return VFVisibilityE.ReadOnly;
				}
				else if(this.Editable == AccessRightE.InExpertMode)
				{
					return VFVisibilityE.EditableInExpertMode;
				}
				else if(this.VisibleInEditor != AccessRightE.Never)
				{

					return VFVisibilityE.NotVisible;
				}
				else
				{
					return VFVisibilityE.NotVisible;
				}

			}
			set
			{
				switch(value)
				{
					case VFVisibilityE.NotVisible:
						this.AccessRights.SetValues(VFAccessRights.NotVisible);
						break;

					case VFVisibilityE.ReadOnly:
						this.AccessRights.SetValues(VFAccessRights.ReadOnly);
						break;

					case VFVisibilityE.EditableInExpertMode:
						this.AccessRights.SetValues(VFAccessRights.EditableInExpertMode);
						break;

					case VFVisibilityE.EditableInExpertModeButNotVisibleInReport:
						this.AccessRights.SetValues(VFAccessRights.EditableInExpertModeButNotVisibleInReport);
						break;

					case VFVisibilityE.Editable:
						this.AccessRights.SetValues(VFAccessRights.Editable);
						break;

					case VFVisibilityE.ReadOnlyVisibleInReport:
						this.AccessRights.SetValues(VFAccessRights.ReadOnlyVisibleInReport);
						break;

					default:
						throw new Exception("Unsupported Visibility-Value");

				}

			}

		}
		public VFAccessRights AccessRights
		{
			get
			{
				return this.m_AccessRights;
			}
		}

		private AccessRightE Editable
		{
			get
			{
				return this.m_AccessRights.Writeable;
			}
			set
			{
				this.m_AccessRights.Writeable = value;
			}
		}

		private AccessRightE VisibleInEditor
		{
			get
			{
				return this.m_AccessRights.VisibleInEditor;
			}
			set
			{
				this.m_AccessRights.VisibleInEditor = value;
			}
		}
		private AccessRightE VisibleInReport
		{
			get
			{
				return this.m_AccessRights.VisibleInReport;
			}
			set
			{
				this.m_AccessRights.VisibleInReport = value;
			}
		}

		#endregion
	}
}
