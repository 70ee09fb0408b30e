using System;
using System.Data;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// A class to store minimum and maximum values on absolute and relative basis
  /// Use this for specifications and alarm limits
  /// </summary>
	public class VFSpecification : VFPropertyOwner
	{
    private VFValue m_minAbsolute; // the minimum absolute scalar value
    private VFValue m_maxAbsolute; // the maximum absolute scalar value
    private VFValue m_minRelative; // the minimum relative value (you multiply with setting value and add to absolute to get actual valid range)
    private VFValue m_maxRelative; // the maximum relative value (you multiply with setting value and add to absolute to get actual valid range)

    /// <summary>
    /// Construction with a symmetric range. Specify the absolute and the relative
    /// deviation, minimum and maximum are set to minus and plus these values.
    /// </summary>
    public VFSpecification(string name,VFValue absolute, VFValue relative) : base(name)
    {
      if(absolute!=null)
      {
        // Copied rather than stored, so later changes to the caller's value do not move this
        // limit.
        m_minAbsolute=new VFValue(absolute);
      }
      else
      {
        m_minAbsolute=new VFValue(0.0,UnitType.NoUnit);
      }
      // Negating after the copy makes the symmetric range run from -absolute to +absolute, and the
      // value passed in is left untouched. Example: absolute 0.5 V gives a minimum of -0.5 V and a
      // maximum of +0.5 V.
      m_minAbsolute.Value=-m_minAbsolute.Value;
      m_minAbsolute.Name="Minimum Absolute";

      if(absolute!=null)
      {
        m_maxAbsolute=new VFValue(absolute);
      }
      else
      {
        m_maxAbsolute=new VFValue(0.0,UnitType.NoUnit);
      }
      m_maxAbsolute.Name="Maximum Absolute";

      if(relative!=null)
      {
        // Relative limits are always held as ratios, so a percentage given here is converted
        // before use. Example: 1 % becomes a ratio of 0.01.
        m_minRelative=relative.ConvertTo("Minimum Relative", UnitType.Ratio);
      }
      else
      {
        m_minRelative=new VFValue("Minimum Relative",0.0,UnitType.Ratio);
      }
      // Negated in the same way as the absolute minimum, giving a symmetric relative band.
      m_minRelative.Value=-m_minRelative.Value;
      
      if(relative!=null)
      {
        m_maxRelative=relative.ConvertTo("Maximum Relative", UnitType.Ratio);
      }
      else
      {
        m_maxRelative=new VFValue("Maximum Relative",0.0,UnitType.Ratio);
      }

      // The order here is the order in which the limits appear in the property list.
      Properties.Add(m_minAbsolute);
      Properties.Add(m_maxAbsolute);
      Properties.Add(m_minRelative);
      Properties.Add(m_maxRelative);
    }

    /// <summary>
    /// Construction with a variable range. Specify absolute minimum and maximum and
    /// relative minimum and maximum.
    /// </summary>
    public VFSpecification(string name,VFValue minAbsolute, VFValue maxAbsolute, VFValue minRelative, VFValue maxRelative) : base(name)
    {
      // Unlike the symmetric constructor, no sign is changed here, so the caller must pass a
      // negative minimum for a band below the set value.
      if(minAbsolute!=null)
      {
        m_minAbsolute=new VFValue(minAbsolute);
      }
      else
      {
        m_minAbsolute=new VFValue(0.0,UnitType.NoUnit);
      }
      // Renamed so that the copy has the same name whatever name the argument carried.
      m_minAbsolute.Name="Minimum Absolute";

      if(maxAbsolute!=null)
      {
        m_maxAbsolute=new VFValue(maxAbsolute);
      }
      else
      {
        m_maxAbsolute=new VFValue(0.0,UnitType.NoUnit);
      }
      m_maxAbsolute.Name="Maximum Absolute";

      if(minRelative!=null)
      {
        m_minRelative=minRelative.ConvertTo("Minimum Relative", UnitType.Ratio);
      }
      else
      {
        m_minRelative=new VFValue("Minimum Relative",0.0,UnitType.Ratio);
      }
      
      if(maxRelative!=null)
      {
        m_maxRelative=maxRelative.ConvertTo("Maximum Relative", UnitType.Ratio);
      }
      else
      {
        m_maxRelative=new VFValue("Maximum Relative",0.0,UnitType.Ratio);
      }

      Properties.Add(m_minAbsolute);
      Properties.Add(m_maxAbsolute);
      Properties.Add(m_minRelative);
      Properties.Add(m_maxRelative);
    }
    /// <summary>
    /// Test if a measured value is within the specification limits
    /// </summary>
    /// <param name="measValue">The measured value</param>
    /// <returns>True if measured value is within specification</returns>
    public bool IsWithin(VFUncertainValue measValue)
    {
      return IsWithin(measValue,null);
    }

    /// <summary>
    /// Test if a measured value is within the specification limits
    /// </summary>
    /// <param name="measValue">The measured value</param>
    /// <returns>True if measured value is within specification</returns>
    public bool IsWithin(VFValue measValue)
    {
      // A plain value is treated as having zero uncertainty and is checked without a set value, so
      // only the absolute limits apply.
      return IsWithin(new VFUncertainValue(measValue.Name,measValue.Value,0.0,measValue.Unit),null);
    }

    /// <summary>
    /// Test if a measured value is within the specification limits
    /// </summary>
    /// <param name="setValue">The set value</param> 
    /// <param name="measValue">The measured value</param>
    /// <returns>True if measured value is within specification</returns>
    public bool IsWithin(VFValue measValue, VFValue setValue)
    {
      return IsWithin(new VFUncertainValue(measValue.Name,measValue.Value,0.0,measValue.Unit),setValue);
    }

    /// <summary>
    /// Test if a measured value is within the specification limits
    /// </summary>
    /// <param name="setValue">The set value</param> 
    /// <param name="measValue">The measured value</param>
    /// <returns>True if measured value is within specification</returns>
    public bool IsWithin(VFValue measValue, double setValue)
    {
      // The set value takes the unit of the measured value, so the unit check in the main overload
      // never fails for this pair.
      return IsWithin(new VFUncertainValue(measValue.Name,measValue.Value,0.0,measValue.Unit),new VFValue(setValue,measValue.Unit));
    }

    /// <summary>
    /// Test if a measured value is within the specification limits
    /// </summary>
    /// <param name="setValue">The set value</param> 
    /// <param name="measValue">The measured value</param>
    /// <returns>True if measured value is within specification</returns>
    public bool IsWithin(double measValue,double uncertainty, double setValue)
    {
      // Both values are scalar here, so the unit checks only compare against the units of the
      // absolute limits.
      return IsWithin(new VFUncertainValue("dummy",measValue,uncertainty,UnitType.NoUnit),new VFValue(setValue,UnitType.NoUnit));
    }

    /// <summary>
    /// Test if a measured value is within the specification limits
    /// </summary>
    /// <param name="setValue">The set value</param> 
    /// <param name="measValue">The measured value</param>
    /// <returns>True if measured value is within specification</returns>
    public bool IsWithin(double measValue,double uncertainty, VFValue setValue)
    {
      return IsWithin(new VFUncertainValue("dummy",measValue,uncertainty,setValue.Unit),setValue);
    }
    
    /// <summary>
    /// Test if a measured value is within the specification limits
    /// </summary>
    /// <param name="setValue">The set value</param> 
    /// <param name="measValue">The measured value</param> 
    /// <returns>True if measured value is within specification</returns>
    public bool IsWithin(VFUncertainValue measValue, VFValue setValue)
    {
      // some assertions on the units, a mismatch is only logged
      if(setValue!=null && measValue.Unit!=setValue.Unit)
      {
        // A unit mismatch is only logged and the check goes on with the raw numbers.
        Log.Critical("Unit mismatch between set value and measured value");
      }
      // A scalar absolute limit counts as unitless and matches any measured unit.
      if(measValue.Unit!=this.MinAbsolute.Unit && this.MinAbsolute.Unit!=UnitType.NoUnit)
      {
        Log.Critical("Unit mismatch between spec min absolute value and value to be checked");
      }
      if(measValue.Unit!=this.MaxAbsolute.Unit && this.MaxAbsolute.Unit!=UnitType.NoUnit)
      {
        Log.Critical("Unit mismatch between spec max absolute value and value to be checked");
      }

      // if measValue is infinity, we automatically fail the spec
      if(double.IsInfinity(measValue.Value))
      {
        return false;
      }

      // if measValue is NaN, we automatically fail the spec
      if(double.IsNaN(measValue.Value))
      {
        return false;
      }

      double minLimit,maxLimit;
      if(setValue!=null)
      {
        // The relative part scales with the size of the set value, not its sign, so a negative set
        // value gets the same band width. Example: min abs -0.1, min rel -0.01, set -10 gives a
        // lower limit of -0.1 + 10 * -0.01 = -0.2.
        minLimit=MinAbsolute.Value+Math.Abs(setValue.Value)*MinRelative.Value;
        maxLimit=MaxAbsolute.Value+Math.Abs(setValue.Value)*MaxRelative.Value;
      }
      else
      {
        // With no set value the relative limits are ignored and only the absolute band applies.
        minLimit=MinAbsolute.Value;
        maxLimit=MaxAbsolute.Value;
      }

      // if measValue uncertainty is NaN, we automatically fail the spec
      if(double.IsNaN(measValue.Uncertainty))
      {
        return false;
      }

      // Uncertainty narrows the band from both sides, so the measurement passes only if its whole
      // uncertainty interval fits. Example: band -0.2 to 0.2 with uncertainty 0.05 leaves -0.15 to
      // 0.15. If the uncertainty is larger than half the band, minLimit exceeds maxLimit and every
      // value fails.
      minLimit+=measValue.Uncertainty;
      maxLimit-=measValue.Uncertainty;

      double setvalue=0.0;
      if(setValue!=null)
      {
        setvalue=setValue.Value;
      }
      // The limits are deviations, so the measured value is compared as an offset from the set
      // value, or from zero when no set value is given.
      if((measValue.Value-setvalue)<minLimit || (measValue.Value-setvalue)>maxLimit)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Test if a measured value is within the specification limits
    /// </summary>
    /// <param name="setValue">The set value</param> 
    /// <param name="measValue">The measured value</param>
    /// <returns>True if measured value is within specification</returns>
    public bool IsWithin(VFUncertainValue measValue, double setValue)
    {
      // The set value takes the unit of the measured value.
      return IsWithin(measValue,new VFValue(setValue,measValue.Unit));
    }

    /// <summary>
    /// The absolute lower limit of the spec range. Add spec range times setting value to
    /// get the actual lower limit.
    /// </summary>
    public VFValue MinAbsolute
    {
      get
      {
        return m_minAbsolute;
      }
    }
    /// <summary>
    /// The absolute upper limit of the spec range. Add spec range times setting value to
    /// get the actual upper limit.
    /// </summary>
    public VFValue MaxAbsolute
    {
      get
      {
        return m_maxAbsolute;
      }
    }

    /// <summary>
    /// get the center absolute value of the specification
    /// </summary>
    public VFValue CenterAbsolute
    {
      get
      {
        // The midpoint uses the unit of the maximum only. Example: -0.1 and 0.3 give 0.1.
        return new VFValue("Center Absolute", (m_minAbsolute.Value+m_maxAbsolute.Value)/2.0,m_maxAbsolute.Unit);
      }
    }

    /// <summary>
    /// The relative lower limit of the spec range. Multiply with the setting value and add
    /// the absolute lower limit to get the actual lower limit.
    /// </summary>
    public VFValue MinRelative
    {
      get
      {
        return m_minRelative;
      }
    }
    /// <summary>
    /// The relative upper limit of the spec range. Multiply with the setting value and add
    /// the absolute upper limit to get the actual upper limit.
    /// </summary>
    public VFValue MaxRelative
    {
      get
      {
        return m_maxRelative;
      }
    }

    /// <summary>
    /// Get absolute upper limit incorporating the relative percentages
    /// </summary>
    /// <returns></returns>
    public double GetUpperLimit(VFValue setValue)
    {
      // The formula matches the one used in IsWithin but does not include any uncertainty. The set
      // value must not be null.
      return MaxAbsolute.Value+Math.Abs(setValue.Value)*MaxRelative.Value;
    }
    
    /// <summary>
    /// Get absolute lower limit incorporating the relative percentages
    /// </summary>
    /// <returns></returns>
    public double GetLowerLimit(VFValue setValue)
    {
      return MinAbsolute.Value+Math.Abs(setValue.Value)*MinRelative.Value;
    }

    /// <summary>
    /// Get a new datatable with all columns the table should have
    /// </summary>
    /// <returns></returns>
    static public System.Data.DataTable GetNewDataTable()
    {
      // Every limit column is a string holding the text form of the value, which LoadFromDataTable
      // reads back with VFValue.Parse.
      System.Data.DataTable table=new DataTable("VFSpecification");
      table.Columns.Add("Name",System.Type.GetType("System.String"));
      table.Columns.Add("Description",System.Type.GetType("System.String"));
      table.Columns.Add("MinAbsolute",System.Type.GetType("System.String"));
      table.Columns.Add("MaxAbsolute",System.Type.GetType("System.String"));
      table.Columns.Add("MinRelative",System.Type.GetType("System.String"));
      table.Columns.Add("MaxRelative",System.Type.GetType("System.String"));
      return table;
    }

    /// <summary>
    /// Save the specification to a datatable
    /// </summary>
    /// <param name="table"></param>
    public void SaveToDataTable(System.Data.DataTable table)
    {
      DataRow row=table.NewRow();
      row["Name"]=Name;
      row["Description"]=Description;
      // Limits are written exactly as stored, so the symmetric sign is kept and a reload through
      // the five-value constructor restores the same range.
      row["MinAbsolute"]=m_minAbsolute.ToString();
      row["MaxAbsolute"]=m_maxAbsolute.ToString();
      row["MinRelative"]=m_minRelative.ToString();
      row["MaxRelative"]=m_maxRelative.ToString();
      table.Rows.Add(row);
    }

    /// <summary>
    /// Load a specification from a datatable
    /// </summary>
    /// <param name="table">The table</param>
    /// <param name="row">The row</param>
    public static VFSpecification LoadFromDataTable(DataTable table,int row)
    {
      // A negative row is not caught here, and the indexer below throws for it.
      if(table==null || row>=table.Rows.Count)
      {
        return null;
      }
      DataRow dataRow=table.Rows[row];
      // The casts throw if a cell holds DBNull, so every column must be filled.
      string name=(string)dataRow["Name"];
      VFValue minAbsolute=VFValue.Parse((string)dataRow["MinAbsolute"]);
      VFValue maxAbsolute=VFValue.Parse((string)dataRow["MaxAbsolute"]);
      VFValue minRelative=VFValue.Parse((string)dataRow["MinRelative"]);
      VFValue maxRelative=VFValue.Parse((string)dataRow["MaxRelative"]);
      VFSpecification spec=new VFSpecification(name,minAbsolute,maxAbsolute,minRelative,maxRelative);
      spec.Description=(string)dataRow["Description"];
      return spec;
    }


    /// <summary>
    /// Return nice formatted string for the specification without the min and max names
    /// </summary>
    public string ToFormattedNumberString()
    {
      // Derived classes may carry other limits, so formatting is refused rather than printing an
      // incomplete string.
      if(this.GetType()!=typeof(VFSpecification))
      {
        throw new ApplicationException("Calling 'ToFormattedNumberString' is not implemented so far for classes derived from 'VFSpec'");
      }

      string absolutePart="";
      // When the limits mirror each other they are shown once with ±, and a zero band is left out
      // entirely.
      if(MaxAbsolute.Value==-MinAbsolute.Value)
      {
        if(MaxAbsolute.Value!=0.0)
        {
          absolutePart=string.Format("±{0}{1}",VFNumber.ToFormattedNumberString(MaxAbsolute.Value),VFValue.UnitText(MaxAbsolute.Unit));
        }
      }
      else
      {
        if(MinAbsolute.Value!=0.0)
        {
          absolutePart=string.Format("{0}{1}",VFNumber.ToFormattedNumberString(MinAbsolute.Value),VFValue.UnitText(MinAbsolute.Unit));
        }
        // " to " is always added, so a zero limit on one side prints with that side empty.
        absolutePart+=" to ";
        if(MaxAbsolute.Value!=0.0)
        {
          absolutePart+=string.Format("{0}{1}",VFNumber.ToFormattedNumberString(MaxAbsolute.Value),VFValue.UnitText(MaxAbsolute.Unit));
        }
      }

      string relativePart="";

      if(MaxRelative.Value==-MinRelative.Value)
      {
        if(MaxRelative.Value!=0.0)
        {
          if(MaxRelative.Unit==UnitType.Percentage)
          {
            // Percentage values are already in percent, so a value below 0.1 % is shown in ppm by
            // multiplying by 10000. Example: 0.05 % becomes 500 ppm.
            if(Math.Abs(MaxRelative.Value)>=0.10)
            {
              relativePart=string.Format("±{0}%",MaxRelative.Value);
            }
            else
            {
              relativePart=string.Format("±{0}ppm",MaxRelative.Value*10000.0);
            }
          }
          else if(MaxRelative.Unit==UnitType.Ratio)
          {
            // A ratio is shown as a percentage from 0.001 (0.1 %) upward, and below that in ppm.
            // Example: 0.0005 becomes 500 ppm.
            if(Math.Abs(MaxRelative.Value)>=0.001)
            {
              relativePart=string.Format("±{0}%",MaxRelative.Value*100.0);
            }
            else
            {
              relativePart=string.Format("±{0}ppm",MaxRelative.Value*1000000.0);
            }
          }
          else
          {
            throw new ApplicationException(string.Format("I don't know how to format unit type '{0}' as relative part of a spec",MaxRelative.Unit.ToString()));
          }
        }
      }
      else
      {
        // The asymmetric relative part always starts with "and ", even when the absolute part is
        // empty.
        relativePart="and ";
        if(MinRelative.Unit==UnitType.Percentage)
        {
          if(Math.Abs(MinRelative.Value)>=0.10)
          {
            relativePart+=string.Format("{0}%",MinRelative.Value);
          }
          else
          {
            relativePart+=string.Format("{0}ppm",MinRelative.Value*10000.0);
          }
        }
        else if(MinRelative.Unit==UnitType.Ratio)
        {
          if(Math.Abs(MinRelative.Value)>=0.001)
          {
            relativePart+=string.Format("{0}%",MinRelative.Value*100.0);
          }
          else
          {
            relativePart+=string.Format("{0}ppm",MinRelative.Value*1000000.0);
          }
        }
        else
        {
          throw new ApplicationException(string.Format("I don't know how to format unit type '{0}' as min. relative part of a spec",MinRelative.Unit.ToString()));
        }
        relativePart+=" to ";
        if(MaxRelative.Unit==UnitType.Percentage)
        {
          if(Math.Abs(MaxRelative.Value)>=0.10)
          {
            relativePart+=string.Format("{0}%",MaxRelative.Value);
          }
          else
          {
            relativePart+=string.Format("{0}ppm",MaxRelative.Value*10000.0);
          }
        }
        else if(MaxRelative.Unit==UnitType.Ratio)
        {
          if(Math.Abs(MaxRelative.Value)>=0.001)
          {
            relativePart+=string.Format("{0}%",MaxRelative.Value*100.0);
          }
          else
          {
            relativePart+=string.Format("{0}ppm",MaxRelative.Value*1000000.0);
          }
        }
        else
        {
          throw new ApplicationException(string.Format("I don't know how to format unit type '{0}' as max. relative part of a spec",MaxRelative.Unit.ToString()));
        }
      }
      // A single space always joins the two parts, so either one may be empty around it.
      return absolutePart+" "+relativePart;
    }
	}
}
