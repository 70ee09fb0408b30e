using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// A class to store rising and/or falling edges of a transition
	/// </summary>
	public class VFTransition : VFObject
	{
    private TransitionType m_value;
    public VFTransition(string name, TransitionType transition) : base(name)
    {
      // Set through the property, so a subclass override of Value also applies during
      // construction.
      this.Value=transition;
    }

    /// <summary>
    ///Copy this object to another object
    /// </summary>
    /// <param name="obj">The object to copy to</param>
    public override void CopyTo(VFObject obj)
    {
      base.CopyTo (obj);
      ((VFTransition)obj).Value=this.Value;
    }
    
    /// <summary>
    /// Get/Set the transition value
    /// </summary>
    public TransitionType Value
    {
      get
      {
        return m_value;
      }
      set
      {
        m_value=value;
      }
    }

    /// <summary>
    /// Return a string with the value of the string
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return this.Value.ToString();
    }

    /// <summary>
    /// Init myself from a string
    /// </summary>
    /// <param name="str">The string with the new value</param>
    /// <returns>True if success</returns>
    public override bool FromString(string str)
    {
      // The match is exact and case sensitive against the enum names. On no match the value stays
      // unchanged and false is returned.
      foreach(TransitionType transition in Enum.GetValues(typeof(TransitionType)))
      {
        if(str==transition.ToString())
        {
          this.Value=transition;
          return true;
        }
      }
      return false;
    }
	}
}
