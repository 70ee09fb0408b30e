using System;
using System.ComponentModel;

namespace TelbeRen.ValiFrame.Base
{
  /// <summary>
  /// Exposes one parameter to the property grid as a string property.
  /// </summary>
  public class VFPropertyDescriptor : PropertyDescriptor
  {
    public VFPropertyDescriptor(IVFParameter parameter, string defaultCategory,
                                bool expertMode)
      : base(parameter.Name, null)
    {
      m_Parameter = parameter;
      m_DefaultCategory = defaultCategory;
      m_ExpertMode = expertMode;
    }

    public override string DisplayName
    {
      get { return m_Parameter.Name; }
    }

    public override string Description
    {
      get
      {
        // remove the scalings from the description, e.g. |ß|seconds
        string description = m_Parameter.Description;
        // Text from the marker on is cut off, e.g. "Delay|ß|seconds" shows as "Delay".
        if (description.Contains("|ß|"))
        { return description.Substring(0, description.IndexOf("|ß|")); }
        else
        { return description; }
      }
    }

    public override AttributeCollection Attributes
    {
      get
      {
        Attribute[] attributes = new Attribute[2];

        CategoryAttribute category;
        string parameterCategory = m_Parameter.Category;
        if (string.IsNullOrEmpty(parameterCategory))
        {
          // Zero-width spaces are invisible but sort before other text, which groups uncategorized
          // parameters under the default category in the alphabetical grid.
          category = new CategoryAttribute(new String('\u200B', 40) +
                                                      m_DefaultCategory);
        }
        else
        {
          category = new CategoryAttribute(parameterCategory);
        }
        attributes[0] = category;

        DefaultValueAttribute defaultValue;
        // Saving a default value is needed in order to to know when to draw
        // the default value in bold.
        // Exception handling is required since some classes (eg.
        // VFSelectableString inherit from VFString) redefine the class
        // variable, and therefore are not able to return a valid default
        // value, because it is used before initialization.
        try
        { defaultValue = new DefaultValueAttribute(GetDefaultValue()); }
        // If there is an exception when GetDefaultValue() is called, then
        // ignore this exception and use an empty string as temporary default
        // value
        catch (Exception)
        { defaultValue = new DefaultValueAttribute(""); }
        // The grid compares against this default to decide whether the value is drawn in bold.
        attributes[1] = defaultValue;

        AttributeCollection allAttributes =
          new AttributeCollection(attributes);

        return allAttributes;
      }
    }

	  public override bool CanResetValue(object component)
	  {
		  return true;
	  }

    public override Type ComponentType
    {
      get { return m_Parameter.GetType(); }
    }

    public override object GetValue(object component)
    {
      return m_Parameter.StringValue;
    }

	  public object GetDefaultValue()
	  {
		  return m_Parameter.StringDefault;
	  }

    public override bool IsReadOnly
    {
      get
      {
        if (m_Parameter.AccessRights.Writeable == AccessRightE.Never)
        { return true; }

        if (m_Parameter.AccessRights.Writeable == AccessRightE.InExpertMode &&
            !m_ExpertMode)
        { return true; }

        return false;
      }
    }

    public override Type PropertyType
    {
      get { return typeof(string); }
    }

    public override void ResetValue(object component)
    {
      m_Parameter.SetToDefault();
    }

    public override void SetValue(object component, object value)
    {
      try
      { m_Parameter.StringValue = (string)value; }
      catch (VFOutOfRangeException e)
      {
        // Out-of-range input is only reported; the value stays unchanged and the edit is not
        // failed.
        Services.UserInteraction.ShowMessage(
          e.Message,
          "Value out of range",
           UserInteraction.OptionsE.OK,
           UserInteraction.IconE.Information);
      }
      catch (Exception e)
      {
        Services.UserInteraction.ShowMessage(
          e.Message,
          "Exception in VFPropertyDescriptor.SetValue()",
           UserInteraction.OptionsE.OK,
           UserInteraction.IconE.Information);
        // Any other failure is shown and then rethrown, so the grid also sees the rejected edit.
        throw;
      }
    }

    public bool IsDefaultValue()
    {
      return m_Parameter.IsDefaultValue;
    }

    public override bool ShouldSerializeValue(object component)
    {
      // Only values different from the default count as changed for serialization and bold
      // display.
      return !IsDefaultValue();
    }

    public override object GetEditor(Type editorBaseType)
    {
      // Read-only parameters never get the custom editor, so the dialog cannot bypass the write
      // check.
      if (IsReadOnly || m_Parameter.CustomUITypeEditor == null)
      { return base.GetEditor(editorBaseType); }
      else
      { return m_Parameter.CustomUITypeEditor; }
    }

    public override TypeConverter Converter
    {
      get
      {
        //if allowed values defined, display a combo-box occuping all remaining
        //space in the column so that no edit box is displayed
        if (m_Parameter.AllowedValues != null)
        {
          // A parameter with allowed values is edited through its converter's list of choices.
          return new VFParameterTypeConverter(m_Parameter);
        }
        else
        {
          return base.Converter;
        }
      }
    }

    public VFObject VFObject
    {
      // Throws InvalidCastException if the parameter is not a VFObject.
      get { return (VFObject)m_Parameter; }
    }

    protected IVFParameter m_Parameter;
    private string m_DefaultCategory;
    private bool m_ExpertMode;
  }
}
