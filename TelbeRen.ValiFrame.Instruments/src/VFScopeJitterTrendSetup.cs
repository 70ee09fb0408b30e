#region Using directives

using System;
using TelbeRen.ValiFrame.Base;

#endregion

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Class for collecting jitter tredn related settings
    /// </summary>
    public class VFScopeJitterTrendSetup : VFPropertyOwner
    {
        /// <summary>
        /// Each setting is a named property object, so it can be enumerated through Properties
        /// after the constructor registers it.
        /// </summary>
        private VFBoolean m_State = new VFBoolean("State", false);
        private VFBoolean m_Smoothing = new VFBoolean("Smoothing", false);
        /// <summary>
        /// The default of 1 smoothing point is what the getter returns until a value is set.
        /// </summary>
        private VFInteger m_SmoothingPoints = new VFInteger("Smoothing Points", 1);
        private VFBoolean m_ManualScaling = new VFBoolean("Manual Scaling", false);
        private VFValue m_Range = new VFValue("Range", 1.0, UnitType.NoUnit);
        private VFValue m_Offset = new VFValue("Offset", 0.0, UnitType.NoUnit);


        /// <summary>   Constructor. </summary>
        public VFScopeJitterTrendSetup(string name): base(name)
        {
            // Only members added to Properties are visible through the owner's property
            // collection.
            this.Properties.Add(m_State);
            this.Properties.Add(m_Smoothing);
            this.Properties.Add(m_SmoothingPoints);
            this.Properties.Add(m_ManualScaling);
            this.Properties.Add(m_Range);
            this.Properties.Add(m_Offset);
        }

        /// <summary>   Gets or sets a value indicating whether this object is on. </summary>
        public bool State
        {
            get { return m_State.Value; }
            set { m_State.Value = value; }
        }

        /// <summary>   Gets or sets a value indicating whether the smoothing. </summary>
        public bool Smoothing
        {
            get { return m_Smoothing.Value; }
            set { m_Smoothing.Value = value; }
        }

        /// <summary>   Gets or sets the number of smoothing points. </summary>
        public int SmoothingPoints
        {
            get { return m_SmoothingPoints.Value; }
            set { m_SmoothingPoints.Value = value; }
        }

        /// <summary>   Gets or sets a value indicating whether the manual scaling. </summary>
        public bool ManualScaling
        {
            get { return m_ManualScaling.Value; }
            set { m_ManualScaling.Value = value; }
        }

        /// <summary>   Gets or sets the range. </summary>
        public double Range
        {
            get { return m_Range.Value; }
            set { m_Range.Value = value; }
        }

        /// <summary>   Gets or sets the offset. </summary>
        public double Offset
        {
            get { return m_Offset.Value; }
            set { m_Offset.Value = value; }
        }
    }
}
