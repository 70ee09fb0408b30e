using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base
{
  /// <summary>
  /// Restricted parameter that contains a set of strings that can be selected
  /// as the value.
  /// </summary>
  public class VFSelectableString : VFString
  {
    private static readonly string DefaultValue = string.Empty;

    private List<string> m_AllowedValues;

    /// <summary>
    /// Used with SerializationInfo in order to create the object from the
    /// persistent type.
    ///</summary>
    internal static VFObject CreateDefault(string name)
    {
      // A single empty-string allowed value satisfies the non-empty rule; FromSerializationString
      // later removes it once a real value is added.
      return new VFSelectableString(name, "",
                                    new List<string>(){DefaultValue});
    }

    /// <summary>
    /// Called whenever AddAllowed() or RemoveAllowed() is called.
    /// </summary>
    public event EventHandler AllowedValuesChanged;

    /// <param name="allowedValues">
    /// Collection with the allowed values. Must contain at least one value.
    /// </param>
    /// <exception cref="System.ArgumentException">
    /// Thrown when allowedValues is empty.
    /// </exception>
    public VFSelectableString(string name, string description,
                              IEnumerable<string> allowedValues)
    : base (name, "", description)
    {
      // The input is copied first, so later changes to the caller's collection do not affect this
      // parameter and it is enumerated only once.
      var copy = new List<string>(allowedValues);

      if (copy.Count <= 0)
      { throw new ArgumentException("allowedValues cannot be empty"); }

      m_AllowedValues = copy;

      // The first allowed value becomes both the value and the default.
      m_Value = m_AllowedValues[0];

      m_Default = m_Value;
    }

    public VFSelectableString(VFSelectableString copyFrom)
    : base(copyFrom.Name, copyFrom.Value, copyFrom.Description)
    {
      // The copy already holds every allowed value, so the following AddAllowed adds nothing new
      // and only fires the change event.
      m_AllowedValues = new List<string>(copyFrom.m_AllowedValues);

      AddAllowed(copyFrom.AllowedValues);

      // Value and Default go through the allowed-value check, which passes because the list was
      // copied first.
      Value = copyFrom.Value;

      Default = copyFrom.Default;
    }

    /// <exception cref="System.ArgumentException">
    /// </exception>
    public override string Value
    {
      set
      {
        CheckAllowedValuesContains(value);

        base.Value = value;
      }
      get { return base.Value; }
    }
    /// <exception cref="System.ArgumentException">
    /// </exception>
    public override string Default
    {
      set
      {
        CheckAllowedValuesContains(value);

        base.Default = value;
      }
      get { return base.Default; }
    }

    public override string[] AllowedValues
    {
      get { return m_AllowedValues.ToArray(); }
    }

    public void AddAllowed(params string[] values)
    {
      AddAllowed(new List<string>(values));
    }

    public void AddAllowed(IEnumerable<string> values)
    {
      foreach (var current in values)
      {
        if (!m_AllowedValues.Contains(current))
        { m_AllowedValues.Add(current); }
      }

      // Fires whenever the input is non-empty, even if every value was already allowed.
      FireAllowedValuesChanged(values);
    }

    public void RemoveAllowed(params string[] values)
    {
      RemoveAllowed(new List<string>(values));
    }

    public void RemoveAllowed(IEnumerable<string> values)
    {
      foreach (var current in values)
      {
        // Checks run per value, so a failure partway through leaves earlier values already removed
        // and no event fired.
        CheckAllowedValuesContains(current);
        // At least one allowed value must always remain, so Default and Value can fall back to
        // index 0.
        CheckMinimumAllowedValues(current);

        m_AllowedValues.Remove(current);

        // if default is not one of the allowed values anymore, take an
        // arbitrary one. It will be sorted alphabetically when
        // SortAllowedValues() is called explicitly.
        if (current == Default)
        {
          // Default is moved before Value is reset, so SetToDefault picks a value that is still
          // allowed.
          Default = m_AllowedValues[0];
        }

        if (current == Value)
        {
          SetToDefault();
        }
      }

      FireAllowedValuesChanged(values);
    }

    public void SortAllowedValues()
    {
      m_AllowedValues.Sort();

      FireAllowedValuesChanged(m_AllowedValues);
    }

    /// <summary>
    /// OBSOLETE: This function is only used in combination with the old
    /// serialization/file format in previous versions.
    /// </summary>
    public override bool FromSerializationString(string str)
    {
      // The stored string must be allowed before the base call assigns it through the checked
      // Value setter.
      AddAllowed(str);

      // only remove if DefaultValue is present and it is not ok,
      // since the user could have added the string of the DefaultValue
      if (m_AllowedValues.Contains(DefaultValue))
      {
        RemoveAllowed(DefaultValue);
      }

      return base.FromSerializationString(str);
    }

    /// <summary>
    /// Only fire, if something has been changed
    /// </summary>
    private void FireAllowedValuesChanged(IEnumerable<string> values)
    {
      // The sequence is enumerated again here, so a one-shot enumerable passed to AddAllowed or
      // RemoveAllowed counts as empty.
      if (new List<string>(values).Count > 0 &&
          AllowedValuesChanged != null)
      {
        AllowedValuesChanged(this, EventArgs.Empty);
      }
    }

    private void CheckAllowedValuesContains(string value)
    {
      if (!m_AllowedValues.Contains(value))
      { throw new ArgumentException("Allowed values does not contain <" +
                                    value +
                                    ">"); }
    }

    private void CheckMinimumAllowedValues(string value)
    {
      if (m_AllowedValues.Count == 1)
      { throw new ArgumentException("Cannot remove last allowed value <" +
                                    value +
                                    ">"); }
    }
  }
}
