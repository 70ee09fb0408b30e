/*
 * Holds the settings for one oscilloscope measurement: the edges that start and stop it, a
 * horizontal window, a hit count, a signal source, and thresholds given as absolute voltages,
 * relative percentages or a hysteresis range and level. Each setting lives in a named VF* property
 * object that the constructor registers in Properties. The typed properties read and write that
 * object's Value, so the registered objects and the accessors always show the same state. The
 * Set... helpers change several related settings in one call, and GetSCPIforTransitions turns an
 * edge direction into a short SCPI keyword.
 */
using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFScopeMeasurementSetup
        : VFPropertyOwner
    {
        /// <summary>
        /// Measurement parameter types that go with this setup. The caller's array reference is
        /// kept as given and is not registered in Properties.
        /// </summary>
        DsoMeasParTypeE[] m_ParameterList;
        /// <summary>
        /// A new setup starts with both edges rising and both edge numbers at 1.
        /// </summary>
        VFTransition m_StartEdgeDirection = new VFTransition("Start Edge Direction", TransitionType.Rising);
        VFTransition m_StopEdgeDirection = new VFTransition("Stop Edge Direction", TransitionType.Rising);
        VFInteger m_StartEdgeNumber = new VFInteger("Start Edge Number", 1);
        VFInteger m_StopEdgeNumber = new VFInteger("Stop Edge Number", 1);
        /// <summary>
        /// The horizontal window defaults to 40 for the start and 60 for the stop.
        /// </summary>
        VFInteger m_HorizontalStartingPoint = new VFInteger("Horizontal Starting Point", 40);
        VFInteger m_HorizontalStoppingPoint = new VFInteger("Horizontal Stopping Point", 60);
        VFInteger m_NumberOfHitsBeforeStart = new VFInteger("Number of Hits before Start", 1);
        /// <summary>
        /// The absolute thresholds start at 0 V. SetVoltageThreshold fills them and clears
        /// ThresholdRelative.
        /// </summary>
        VFValue m_ThresholdUpperVoltage = new VFValue("Threshold Upper Voltage", 0.0, UnitType.Voltage);
        VFValue m_ThresholdMiddleVoltage = new VFValue("Threshold Middle Voltage", 0.0, UnitType.Voltage);
        VFValue m_ThresholdLowerVoltage = new VFValue("Threshold Lower Voltage", 0.0, UnitType.Voltage);
        VFEnum<ScopeSourceE> m_Source = new VFEnum<ScopeSourceE>("Source", ScopeSourceE.CHANnel1);
        /// <summary>
        /// The percentage thresholds default to 60, 50 and 40. ThresholdRelative starts true, so a
        /// fresh setup is in relative mode.
        /// </summary>
        VFInteger m_ThresholdUpperPercentage = new VFInteger("Threshold Upper Percentage", 60);
        VFInteger m_ThresholdMiddlePercentage = new VFInteger("Threshold Middle Percentage", 50);
        VFInteger m_ThresholdLowerPercentage = new VFInteger("Threshold Lower Percentage", 40);
        VFBoolean m_ThresholdRelative = new VFBoolean("Threshold Relative", true);
        VFEnum<ThresholdMethodE> m_ThresholdMethod = new VFEnum<ThresholdMethodE>("Threshold Method", ThresholdMethodE.Standard);
        /// <summary>
        /// The hysteresis range defaults to 0.1 V and the level to 0 V. Only SetHysteresisThreshold
        /// and the two matching properties change them.
        /// </summary>
        VFValue m_ThresholdHysteresisRange = new VFValue("Threshold Hysteresis Range", 0.1, UnitType.Voltage);
        VFValue m_ThresholdHysteresisLevel = new VFValue("Threshold Hysteresis level", 0.0, UnitType.Voltage);

        /// <summary>
        /// Registers each property object in Properties once. The registration order differs from
        /// the field order: Source comes after ThresholdRelative. parameterList is stored as given,
        /// so a null array, or any later change the caller makes to it, shows through
        /// ParameterList.
        /// </summary>
        public VFScopeMeasurementSetup(string name, DsoMeasParTypeE[] parameterList)
            : base(name)
        {
            m_ParameterList = parameterList;
            Properties.Add(m_StartEdgeDirection);
            Properties.Add(m_StopEdgeDirection);
            Properties.Add(m_StartEdgeNumber);
            Properties.Add(m_StopEdgeNumber);
            Properties.Add(m_HorizontalStartingPoint);
            Properties.Add(m_HorizontalStoppingPoint);
            Properties.Add(m_NumberOfHitsBeforeStart);
            Properties.Add(m_ThresholdUpperVoltage);
            Properties.Add(m_ThresholdMiddleVoltage);
            Properties.Add(m_ThresholdLowerVoltage);
            Properties.Add(m_ThresholdUpperPercentage);
            Properties.Add(m_ThresholdMiddlePercentage);
            Properties.Add(m_ThresholdLowerPercentage);
            Properties.Add(m_ThresholdRelative);
            Properties.Add(m_Source);
            Properties.Add(m_ThresholdMethod);
            Properties.Add(m_ThresholdHysteresisRange);
            Properties.Add(m_ThresholdHysteresisLevel);
        }

        public DsoMeasParTypeE[] ParameterList
        {
            get { return m_ParameterList; }
        }
        /// <summary>
        /// Sets both edge directions and both edge counts in one call, writing straight into the
        /// registered property objects.
        /// </summary>
        public void SetTransitions(TransitionType startEdgeDirection,
            TransitionType stopEdgeDirection, int startNumber, int stopNumber)
        {
            StartEdgeDirection = startEdgeDirection;
            StopEdgeDirection = stopEdgeDirection;
            StartEdgeNumber = startNumber;
            StopEdgeNumber = stopNumber;
        }
        public TransitionType StartEdgeDirection
        {
            get { return m_StartEdgeDirection.Value; }
            set { m_StartEdgeDirection.Value = value; }
        }
        public TransitionType StopEdgeDirection
        {
            get { return m_StopEdgeDirection.Value; }
            set { m_StopEdgeDirection.Value = value; }
        }
        public int StartEdgeNumber
        {
            get { return m_StartEdgeNumber.Value; }
            set { m_StartEdgeNumber.Value = value; }
        }
        public int StopEdgeNumber
        {
            get { return m_StopEdgeNumber.Value; }
            set { m_StopEdgeNumber.Value = value; }
        }

        /// <summary>
        /// Maps a transition to its SCPI slope keyword: Rising gives "RIS", Falling gives "FALL"
        /// and CrossOver gives "EITH". Any other value falls back to "RIS", the same as Rising. No
        /// instance state is read.
        /// </summary>
        public string GetSCPIforTransitions(TransitionType transititon)
        {
            switch (transititon)
            {
                case TransitionType.Rising:
                    return "RIS";
                case TransitionType.Falling:
                    return "FALL";
                case TransitionType.CrossOver:
                    return "EITH";
                default:
                    return "RIS";
            }
        }
        /// <summary>
        /// Stores the window start and stop as given. For example, (40, 60) restores the defaults.
        /// </summary>
        public void SetHorizontalWindow(int horizontalStartingPoint, int horizontalStoppingPoint)
        {
            HorizontalStartingPoint = horizontalStartingPoint;
            HorizontalStoppingPoint = horizontalStoppingPoint;
        }
        public int HorizontalStartingPoint
        {
            get { return m_HorizontalStartingPoint.Value; }
            set { m_HorizontalStartingPoint.Value = value; }
        }
        public int HorizontalStoppingPoint
        {
            get { return m_HorizontalStoppingPoint.Value; }
            set { m_HorizontalStoppingPoint.Value = value; }
        }
        /// <summary>
        /// No helper here sets this. Only this property changes the hit count.
        /// </summary>
        public int NumberOfHitsBeforeStart
        {
            get { return m_NumberOfHitsBeforeStart.Value; }
            set { m_NumberOfHitsBeforeStart.Value = value; }
        }

        /// <summary>
        /// Switches to absolute thresholds: clears ThresholdRelative, stores the three voltages and
        /// the source, and resets the method to Standard. The percentage fields keep their old
        /// values.
        /// </summary>
        public void SetVoltageThreshold(ScopeSourceE source, double upperVoltage,
            double middleVoltage, double lowerVoltage)
        {
            ThresholdRelative = false;
            ThresholdUpperVoltage = upperVoltage;
            ThresholdMiddleVoltage = middleVoltage;
            ThresholdLowerVoltage = lowerVoltage;
            Source = source;
            ThresholdMethod = ThresholdMethodE.Standard;
        }
        /// <summary>
        /// Same as the overload above, except the caller chooses the threshold method instead of it
        /// being reset to Standard.
        /// </summary>
        public void SetVoltageThreshold(ScopeSourceE source, double upperVoltage,
            double middleVoltage, double lowerVoltage,
            ThresholdMethodE method)
        {
            ThresholdRelative = false;
            ThresholdUpperVoltage = upperVoltage;
            ThresholdMiddleVoltage = middleVoltage;
            ThresholdLowerVoltage = lowerVoltage;
            Source = source;
            ThresholdMethod = method;
        }

        public double ThresholdUpperVoltage
        {
            get { return m_ThresholdUpperVoltage.Value; }
            set { m_ThresholdUpperVoltage.Value = value; }
        }
        public double ThresholdMiddleVoltage
        {
            get { return m_ThresholdMiddleVoltage.Value; }
            set { m_ThresholdMiddleVoltage.Value = value; }
        }
        public double ThresholdLowerVoltage
        {
            get { return m_ThresholdLowerVoltage.Value; }
            set { m_ThresholdLowerVoltage.Value = value; }
        }

        public bool ThresholdRelative
        {
            get { return m_ThresholdRelative.Value; }
            set { m_ThresholdRelative.Value = value; }
        }
        public ScopeSourceE Source
        {
            get { return m_Source.Value; }
            set { m_Source.Value = value; }
        }

        /// <summary>
        /// Switches to relative thresholds: sets ThresholdRelative, stores the three percentages
        /// and the source, and resets the method to Standard. For example, (CHANnel1, 90, 50, 10)
        /// gives 90, 50 and 10 percent. The voltage fields keep their old values.
        /// </summary>
        public void SetRelativeThreshold(ScopeSourceE source, int upperPercentage,
            int middlePercentage, int lowerPercentage)
        {
            ThresholdRelative = true;
            ThresholdUpperPercentage = upperPercentage;
            ThresholdMiddlePercentage = middlePercentage;
            ThresholdLowerPercentage = lowerPercentage;
            Source = source;
            ThresholdMethod = ThresholdMethodE.Standard;
        }
        /// <summary>
        /// Same as the overload above, except the given method is stored instead of Standard.
        /// </summary>
        public void SetRelativeThreshold(ScopeSourceE source, int upperPercentage,
            int middlePercentage, int lowerPercentage,
            ThresholdMethodE method)
        {
            ThresholdRelative = true;
            ThresholdUpperPercentage = upperPercentage;
            ThresholdMiddlePercentage = middlePercentage;
            ThresholdLowerPercentage = lowerPercentage;
            Source = source;
            ThresholdMethod = method;
        }

        public ThresholdMethodE ThresholdMethod
        {
            get { return m_ThresholdMethod.Value; }
            set { m_ThresholdMethod.Value = value; }
        }
        public int ThresholdUpperPercentage
        {
            get { return m_ThresholdUpperPercentage.Value; }
            set { m_ThresholdUpperPercentage.Value = value; }
        }
        public int ThresholdMiddlePercentage
        {
            get { return m_ThresholdMiddlePercentage.Value; }
            set { m_ThresholdMiddlePercentage.Value = value; }
        }
        public int ThresholdLowerPercentage
        {
            get { return m_ThresholdLowerPercentage.Value; }
            set { m_ThresholdLowerPercentage.Value = value; }
        }

        /// <summary>
        /// Stores only the hysteresis range, the level and the source. ThresholdRelative and
        /// ThresholdMethod keep whatever values they held before.
        /// </summary>
        public void SetHysteresisThreshold(ScopeSourceE source,
            double range, double level)
        {
            ThresholdHysteresisRange = range;
            ThresholdHysteresisLevel = level;
            Source = source;
        }
        public double ThresholdHysteresisRange
        {
            get { return m_ThresholdHysteresisRange.Value; }
            set { m_ThresholdHysteresisRange.Value = value; }
        }
        public double ThresholdHysteresisLevel
        {
            get { return m_ThresholdHysteresisLevel.Value; }
            set { m_ThresholdHysteresisLevel.Value = value; }
        }
    }
}
