/*
 * Exposes the list's children to a property grid as if they were the list's own properties.
 * GetProperties builds one VFPropertyDescriptor per child parameter, and the ExpertMode flag is
 * passed into each one. The other ICustomTypeDescriptor members fall back to the framework's
 * default answers for this object.
 */
using System;
using System.ComponentModel;

namespace TelbeRen.ValiFrame.Base
{
	[Serializable]
	public class VFObjectListForPropertyGrid: VFObjectList, ICustomTypeDescriptor
	{
		#region Property Definitions
		/// <summary>
		/// If set to true makes all Parameters visble, which 
		/// expert mode accessable. Otherwise only visible ones will be shown
		/// </summary>
		private	 bool m_ExpertMode;
		/// <summary>
		/// See m_ExpertMode
		/// </summary>
		public bool ExpertMode
		{
			get
			{
				return m_ExpertMode;			
			}
			set
			{
				m_ExpertMode = value;			
			}
		}
 
		#endregion

		public VFObjectListForPropertyGrid()
		{
		}

		public VFObjectListForPropertyGrid(string name):base( name )
		{
		}

		#region ICustomTypeDescriptor Member

		/// <summary>
		/// Passing true to TypeDescriptor skips this class's own custom descriptor, so these calls
		/// return the plain reflection results instead of calling back into this descriptor.
		/// </summary>
		public AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		/// <summary>
		/// The attribute filter is ignored, so both overloads return the same descriptor set.
		/// </summary>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			return GetProperties();
		}

		public PropertyDescriptorCollection GetProperties()
		{
			PropertyDescriptorCollection propList = new PropertyDescriptorCollection(null);

			// The foreach casts every element, so each item in the list must implement
			// IVFParameter. Items whose VisibleInEditor is Never get no descriptor and stay hidden
			// from the grid.
			foreach( IVFParameter parameter in this.ObjectList )
			{
				if( parameter.AccessRights.VisibleInEditor != AccessRightE.Never )
				{
					// The parent's Name becomes the default category.
					VFPropertyDescriptor propDesc = parameter.GetPropertyDescriptor(Parent.Name, m_ExpertMode);

					propList.Add(propDesc);
				}
			}

			return propList;
		}

		/// <summary>
		/// Every descriptor built above is owned by this list.
		/// </summary>
		public object GetPropertyOwner(PropertyDescriptor propertyDescriptor)
		{
			return this;
		}

		#endregion

	}
}
