using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// A generic frequency sweeper
	/// </summary>
	public class VFSweeper : VFBaseInstrument, IVFClockSource, IVFFrequencyLimits, IVFPowerLimits
	{
    /// <summary>
    /// Frequency and period start at 1 Hz and 1 s, which keeps them reciprocal from the start.
    /// </summary>
    private VFValue m_frequency=new VFValue("Frequency",1.0,UnitType.Frequency);
    private VFValue m_period=new VFValue("Period",1.0,UnitType.Time);
    private VFValue m_power=new VFValue("Power",0.0,UnitType.LogPower);
    private VFBoolean m_powerOn=new VFBoolean("Power On",false);
    private VFValue m_minFrequency=new VFValue("Min Frequency",0.0,UnitType.Frequency);
    private VFValue m_maxFrequency=new VFValue("Max Frequency",50.0e9,UnitType.Frequency);
    private VFValue m_minPeriod=new VFValue("Min Period",0.0,UnitType.Time);
    private VFValue m_maxPeriod=new VFValue("Max Period",1.0,UnitType.Time);
    private VFValue m_minPower=new VFValue("Min Power",0.0,UnitType.LogPower);
    private VFValue m_maxPower=new VFValue("Max Power",1.0,UnitType.LogPower);

    /// <summary>
    /// Construct a new VFSweeper
    /// </summary>
    public VFSweeper() : base("Sweeper")
    {
      // A generic sweeper does not connect to hardware, and its settings are kept only in memory.
      m_DoNotConnect.Value=true;
    }
    
    /// <summary>
    /// Set a new frequency
    /// </summary>
    /// <param name="frequency">the new frequency</param>
    /// <returns>true if successful</returns>
    public virtual bool SetFrequency(VFValue frequency)
    {
      // test unit type of new frequency
      if(frequency.Unit!=m_frequency.Unit)
      {
        return false;
      }
      // Zero and negative values are rejected so that the reciprocal below never divides by zero
      // or gives a negative period.
      if(frequency.Value<=0)
      {
        return false;
      }
      m_frequency.Value=frequency.Value;
      // Period is kept as the reciprocal of frequency, so both setters update both values.
      // Example: 2 GHz gives 0.5 ns.
      m_period.Value=1.0/frequency.Value;
      return true;
    }

    /// <summary>
    /// Get the current set frequency
    /// </summary>
    public virtual VFValue Frequency
    {
      get
      {
        return m_frequency;
      }
    }

    /// <summary>
    /// Set new period
    /// </summary>
    /// <param name="period">the new period</param>
    /// <returns>true if successful</returns>
    public virtual bool SetPeriod(VFValue period)
    {
      // test unit type of new period
      if(period.Unit!=m_period.Unit)
      {
        return false;
      }
      if(period.Value<=0)
      {
        return false;
      }
      m_period.Value=period.Value;
      // Frequency is kept as the reciprocal of period, in the same way as in SetFrequency.
      m_frequency.Value=1.0/period.Value;
      return true;
    }

    /// <summary>
    /// Get the current period
    /// </summary>
    public virtual VFValue Period
    {
      get
      {
        return m_period;
      }
    }
    
    /// <summary>
    /// Set new power
    /// </summary>
    /// <param name="power">the new power</param>
    /// <returns>true if successful</returns>
    public virtual bool SetPower(VFValue power)
    {
      // test unit type of new power
      if(power.Unit!=m_power.Unit)
      {
        return false;
      }
      // Power is not checked against MinPower or MaxPower here.
      m_power.Value=power.Value;
      return true;
    }

    /// <summary>
    /// Get the current power
    /// </summary>
    public virtual VFValue Power
    {
      get
      {
        return m_power;
      }
    }
    
    /// <summary>
    /// See if sweeper is on (outputting power)
    /// </summary>
    public virtual bool PowerOn
    {
      get
      {
        return m_powerOn.Value;
      }
    }

    /// <summary>
    /// Start the sweeper
    /// </summary>
    /// <returns>true if successful</returns>
    public virtual bool Start()
    {
      // Start and Stop only switch the state flag and always report success.
      m_powerOn.Value=true;
      return true;
    }

    /// <summary>
    /// Stop the sweeper
    /// </summary>
    /// <returns>true if successful</returns>
    public virtual bool Stop()
    {
      m_powerOn.Value=false;
      return true;
    }

    /// <summary>
    /// Get the minimum possible frequency
    /// </summary>
    public virtual VFValue MinFrequency
    {
      get
      {
        return m_minFrequency;
      }
    }
    /// <summary>
    /// Get the maximum possible frequency
    /// </summary>
    public virtual VFValue MaxFrequency
    {
      get
      {
        return m_maxFrequency;
      }
    }

    /// <summary>
    /// Get the minimum possible period
    /// </summary>
    public virtual VFValue MinPeriod
    {
      get
      {
        // Worked out again on each read from MaxFrequency, with a floor of 0.01 Hz so the division
        // stays finite. Example: 50 GHz gives 20 ps.
        m_minPeriod.Value=1.0/Math.Max(MaxFrequency.Value,0.01);
        return m_minPeriod;
      }
    }
    /// <summary>
    /// Get the maximum possible period
    /// </summary>
    public virtual VFValue MaxPeriod
    {
      get
      {
        // A minimum frequency of 0 would divide by zero, so the 0.01 Hz floor caps the result at
        // 100 s instead.
        m_maxPeriod.Value=1.0/Math.Max(MinFrequency.Value,0.01);
        return m_maxPeriod;
      }
    }

    /// <summary>
    /// Get the minimum possible power
    /// </summary>
    public virtual VFValue MinPower
    {
      get
      {
        return m_minPower;
      }
    }

    /// <summary>
    /// Get the maximum possible power
    /// </summary>
    public virtual VFValue MaxPower
    {
      get
      {
        return m_maxPower;
      }
    }
	}
}
