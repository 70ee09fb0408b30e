#region Using directives

using TelbeRen.ValiFrame.Base;

#endregion

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>   Filter setup for the Scope. </summary>
    public class VFScopeTieFilterSetup:VFPropertyOwner
    {
        VFBoolean m_State = new VFBoolean("State", false);
        /// <summary>
        /// Defaults are a 50 kHz start frequency and a 1.5 MHz stop frequency.
        /// </summary>
        VFValue m_StartFrequ= new VFValue("Start Frequency", 50000.0, UnitType.Frequency);
        VFValue m_StopFrequ= new VFValue("Stop Frequency", 1500000.0, UnitType.Frequency);
        /// <summary>
        /// The filter type is a plain enum field, not a named property object like the other
        /// settings.
        /// </summary>
        FilterTypeE m_FilterType;

        /// <summary>   Constructor. </summary>
        public VFScopeTieFilterSetup(string name): base(name)
        {
            this.Properties.Add(m_State);
            this.Properties.Add(m_StartFrequ);
            this.Properties.Add(m_StopFrequ);
            this.Properties.Add(m_FilterType);
        }

        /// <summary> Gets or sets a value indicating whether this object is on. </summary>
        /// <value> The on. </value>
        public bool State
        {
            get { return m_State.Value; }
            set { m_State.Value = value; }
        }

        /// <summary>   Gets or sets the start frequency. </summary>
        /// <value> The start frequency in Hertz. </value>
        public double StartFrequency
        {
            get { return m_StartFrequ.Value; }
            set { m_StartFrequ.Value = value; }
        }

        /// <summary>   Gets or sets the stop frequency. </summary>
        /// <value> The stop frequency in Hertz. </value>
        public double StopFrequency
        {
            get { return m_StopFrequ.Value; }
            set { m_StopFrequ.Value = value; }
        }

        /// <summary>   Gets or sets the type of the filter. </summary>
        /// <value> The type of the filter. </value>
        public FilterTypeE FilterType
        {
            // Reads and writes the enum field directly, without going through a property object.
            get { return m_FilterType; }
            set { m_FilterType = value; }
        }

        
    }
}
