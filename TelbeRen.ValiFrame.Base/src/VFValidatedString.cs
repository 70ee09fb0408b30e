/*
 * Provides a VFString whose StringValue setter accepts only values that match a regular expression
 * and otherwise throws an ArgumentException carrying ErrorText. Constructors set the regex and
 * either a given error text or a default one built from Name. The copy constructor and CopyTo
 * carry the regex and error text over to the other instance.
 */
using System;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Base
{
  [Serializable()]
  public class VFValidatedString : VFString
  {
    public Regex RegEx { get; set; }
    private string m_DefaultErrorText
    {
      // The text is built on each read from the current Name, and the first constructor stores it
      // once in ErrorText.
      get{ return "The entered string does not fit the criteria for " +
                   Name + ".\r\n" + "The value was left unchanged!";}
    }

    public string ErrorText { get; set; }

    public VFValidatedString(string name,
                             string str,
                             string description,
                             Regex regex)
    : base(name, str, description)
    {
      RegEx         = regex;
      ErrorText     = m_DefaultErrorText;
    }

    public VFValidatedString(string name,
                             string str,
                             string description,
                             Regex regex,
                             string errorText)
    : base(name, str, description)
    {
      RegEx = regex;
      ErrorText = errorText;
    }

    public VFValidatedString(VFValidatedString str)
    : this(str.Name, str.Value, str.Description, str.RegEx, str.ErrorText)
    {
      return;
    }

    /// <summary>
    /// Reads only the "Name" and "Value" entries from the serialization info.
    /// </summary>
    protected VFValidatedString(SerializationInfo info, StreamingContext context)
      : base (info.GetString("Name"), info.GetString("Value"))
    { return; }

    public override string StringValue
    {
      set
      {
        // IsMatch succeeds on a match anywhere in the string unless the pattern is anchored, so
        // the regex \d accepts "a1b".
        if (RegEx.IsMatch(value))
        { base.StringValue = value; }
        else
        { throw new ArgumentException(ErrorText, Name); }
      }

      get
      { return base.StringValue; }
    }

    public override void CopyTo(VFObject obj)
    {
      // The casts below require obj to be a VFValidatedString, or they throw InvalidCastException.
      base.CopyTo(obj);

      ((VFValidatedString)obj).Value = this.Value;
      ((VFValidatedString)obj).Default = this.Default;

      ((VFValidatedString)obj).RegEx = this.RegEx;
      ((VFValidatedString)obj).ErrorText = this.ErrorText;
      ((VFValidatedString)obj).Description = this.Description;
    }
  }
}
