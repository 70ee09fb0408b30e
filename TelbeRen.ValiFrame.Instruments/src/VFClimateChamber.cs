using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Climate Chamber instrument class
    /// </summary>
    public class VFClimateChamber : VFBaseInstrument
    {
        #region Data members
        /// <summary>
        /// The temperature and humidity limits default to 0. The derived class is expected to set
        /// the real range.
        /// </summary>
        private VFValue m_minTemperature            = new VFValue("Min Temperature", 0.000, UnitType.Temperature);
        private VFValue m_maxTemperature            = new VFValue("Max Temperature", 0.000, UnitType.Temperature);

        private VFValue m_minHumidity               = new VFValue("Min Humidity", 0.000, UnitType.Percentage);
        private VFValue m_maxHumidity               = new VFValue("Max Humidity", 0.000, UnitType.Percentage);

        /// <summary>
        /// The array length must always match NumberOfDigitalChannels. The setter reallocates it,
        /// and every index access relies on that.
        /// </summary>
        protected bool[] m_digitalChannelStateList;
        protected int m_numberOfDigitalChannels     = 32;

        protected VFInteger m_baudRate               = new VFInteger  ("baud rate", 19200);

        private VFMeasurementResult m_temperature    = new VFMeasurementResult("temperature", 25, 1, UnitType.Temperature);
        private VFValue m_targetTemperature          = new VFValue("target temperature", 25, UnitType.Temperature);

        private VFMeasurementResult m_humidity       = new VFMeasurementResult("humidity", 50, 1, UnitType.Percentage);
        private VFValue m_targetHumidity             = new VFValue("target humidity", 50, UnitType.Percentage);

        #endregion

        #region Methods


        public VFClimateChamber ()
            : base("Climate Chamber")
        {
            // Starts offline by default, so the chamber is simulated until settings say otherwise.
            m_DoNotConnect.Value = true;

            // Reads the property instead of the field. This gives the same value here, since the
            // setter is not used in the constructor.
            m_digitalChannelStateList = new bool[NumberOfDigitalChannels];
        }

        /// <summary>
        /// Minimum temperature
        /// </summary>
        public virtual VFValue MinTemperature
		{
            get{ return m_minTemperature; }
		}

        /// <summary>
        /// Maximum temperature
        /// </summary>
        public virtual VFValue MaxTemperature
		{
            get{ return m_maxTemperature; }
		}

        /// <summary>
        /// Minimum humidity
        /// </summary>
        public virtual VFValue MinHumidity
        {
            get { return m_minHumidity; }
        }

        /// <summary>
        /// Maximum humidity
        /// </summary>
        public virtual VFValue MaxHumidity
        {
            get { return m_maxHumidity; }
        }

        /// <summary>
        /// Number of digital channels which can control external equipment etc.
        /// </summary>
        public int NumberOfDigitalChannels
        {
            get { return m_numberOfDigitalChannels; }
            set
            {
                m_numberOfDigitalChannels = value;
                // Reallocating clears every channel to false. Any states set before a resize are
                // lost.
                m_digitalChannelStateList = new bool[m_numberOfDigitalChannels];
            }
        }

        public VFInteger BaudRate
        {
            get { return m_baudRate; }
        }

        protected VFMeasurementResult Temperature
        {
            get { return m_temperature; }
            set { m_temperature = value; }
        }

        protected VFValue TargetTemperature
        {
            get { return m_targetTemperature; }
            set { m_targetTemperature = value; }
        }

        protected VFMeasurementResult Humidity
        {
            get { return m_humidity; }
            set { m_humidity = value; }
        }

        protected VFValue TargetHumidity
        {
            get { return m_targetHumidity; }
            set { m_targetHumidity = value; }
        }


        /// <summary>
        /// Turns on the climate chamver.
        /// </summary>
        /// <returns>Result</returns>
        public virtual bool Start(DigitalChannelType digitalChannel)
        {
            // The enum value is used directly as the array index. Any value at or above
            // NumberOfDigitalChannels throws IndexOutOfRangeException.
            m_digitalChannelStateList[(int)digitalChannel] = true;

            Log.Info( string.Format( "Starting '{0}'", digitalChannel.ToString() ) );
            return true;
        }

        /// <summary>
        /// Turns off the climate chamber.
        /// </summary>
        /// <returns>Result</returns>
        public virtual bool Stop(DigitalChannelType digitalChannel)
        {
            m_digitalChannelStateList[(int)digitalChannel] = false;

            Log.Info( string.Format( "Stopping '{0}'", digitalChannel.ToString() ) );
            return true;
        }

        /// <summary>
        /// Measures the temperature inside the climate chamber.
        /// </summary>
        /// <param name="temperature">The temperatuer inside the climate chamber.</param>
        /// <returns>Result</returns>
        public virtual bool GetTemperature(out VFMeasurementResult temperature)
        {
            // Simulated settling: each reading moves halfway toward the target before noise is
            // added. For example, target 85 and last reading 25 give 55, then 70, then 77.5.
            m_temperature.Value = (m_targetTemperature.Value + m_temperature.Value)/2.0;
            m_temperature.ApplyGaussianDistribution();

            // Returns the internal object itself, so a later GetTemperature call changes a result
            // the caller still holds.
            temperature = m_temperature;
            return true;
        }

        /// <summary>
        /// Gets the target temperature.
        /// </summary>
        /// <param name="targetTemperature">The target temperature.</param>
        /// <returns>Result</returns>
        public virtual bool GetTargetTemperature(out VFValue targetTemperature)
        {
            targetTemperature = m_targetTemperature;
            return true;
        }

        /// <summary>
        /// Measures the humidity inside the climate chamber.
        /// </summary>
        /// <param name="humidity">The humidity inside the climate chamber.</param>
        /// <returns>Resut</returns>
        public virtual bool GetHumidity(out VFMeasurementResult humidity)
        {
            // Humidity settles halfway toward its target on each reading, the same way as
            // temperature. For example, target 90 and last 50 give 70.
            m_humidity.Value = (m_targetHumidity.Value + m_humidity.Value) / 2.0;
            m_humidity.ApplyGaussianDistribution();

            humidity = m_humidity;
            return true;
        }

        /// <summary>
        /// Gets the target humidity.
        /// </summary>
        /// <param name="targetHumidity">The target humidity.</param>
        /// <returns>Result</returns>
        public virtual bool GetTargetHumidity(out VFValue targetHumidity)
        {
            targetHumidity = m_targetHumidity;
            return true;
        }

        /// <summary>
        /// Sets the target temperature and waits for it to reach the wished value.
        /// </summary>
        /// <param name="temperature">The wished temperature.</param>
        /// <returns>Result</returns>
        public virtual bool SetTemperature(VFValue temperature)
        {
            // Stores the caller's object by reference, not a copy. Changing the passed VFValue
            // later also moves the target, and no waiting is simulated.
            m_targetTemperature = temperature;

            Log.Info(string.Format("Setting temperature: {0}", temperature.ToFormattedNumberString()));
            return true;
        }

        /// <summary>
        /// Sets the target temperature and waits for it to reach the wished temperature with delta temperature limit.
        /// </summary>
        /// <param name="temperature">The wished temperature.</param>
        /// <param name="deltaTemperatureLimit">The delta temperature limit.</param>
        /// <returns>Result</returns>
        public virtual bool SetTemperature(VFValue temperature, VFValue deltaTemperatureLimit)
        {
            // The delta limit is only logged. The simulation does not use it.
            m_targetTemperature = temperature;

            Log.Info(string.Format("Setting temperature: {0} with delta temperature limit: {1}", temperature.ToFormattedNumberString(), deltaTemperatureLimit.ToFormattedNumberString()));
            return true;
        }

        /// <summary>
        /// Sets the target humidity and waits for it to reach the wished value.
        /// </summary>
        /// <param name="humidity">The wished humidity.</param>
        /// <returns>Result</returns>
        public virtual bool SetHumidity(VFValue humidity)
        {
            m_targetHumidity = humidity;

            Log.Info(string.Format("Setting humidity: {0}", humidity.ToFormattedNumberString()));
            return true;
        }

        /// <summary>
        /// Sets the target humidity and waits for it to reach the wished humidity with delta humidity limit.
        /// </summary>
        /// <param name="humidity">The wished humidity.</param>
        /// <param name="deltaHumidityLimit">The delta humidity limit.</param>
        /// <returns>Result</returns>
        public virtual bool SetHumidity(VFValue humidity, VFValue deltaHumidityLimit)
        {
            // The delta humidity limit is only logged and has no effect on the simulated value.
            m_targetHumidity = humidity;

            Log.Info(string.Format("Setting humididty: {0} with delta humidity limit: {1}", humidity.ToFormattedNumberString(), deltaHumidityLimit.ToFormattedNumberString()));
            return true;
        }

        /// <summary>
        /// Sets the target temperature and humidity and waits for it/them to reach the wished values.
        /// </summary>
        /// <param name="temperature">The wished temperature.</param>
        /// <param name="humidity">The wished humidity.</param>
        /// <returns>Result</returns>
        public virtual bool SetTemperatureAndHumidity(VFValue temperature, VFValue humidity)
        {
            m_targetTemperature = temperature;
            m_targetHumidity = humidity;

            Log.Info(string.Format("Setting temperature: {0}   humidity: {1}", temperature.ToFormattedNumberString(), humidity.ToFormattedNumberString()));
            return true;
        }

        /// <summary>
        /// Sets the target temperature and humidity and waits for it/them to reach the wished temperature/humidity with delta temperature/humidity limit.
        /// </summary>
        /// <param name="temperature">The wished temperature.</param>
        /// <param name="deltaTemperatureLimit">The delta temperature limit.</param>
        /// <param name="humidity">The wished humidity.</param>
        /// <param name="deltaHumidityLimit">The delta humidity limit.</param>
        /// <returns>Result</returns>
        public virtual bool SetTemperatureAndHumidity(VFValue temperature, VFValue deltaTemperatureLimit, VFValue humidity, VFValue deltaHumidityLimit)
        {
            m_targetTemperature = temperature;
            m_targetHumidity = humidity;

            Log.Info(string.Format("Setting temperature: {0} with delta temperature limit: {1}   humidity: {2} with delta humidity limit: {3}",
                temperature.ToFormattedNumberString(), deltaTemperatureLimit.ToFormattedNumberString(),
                humidity.ToFormattedNumberString(), deltaHumidityLimit.ToFormattedNumberString()));
            return true;
        }

        /// <summary>
        /// Sets a digital channel on or off.
        /// </summary>
        /// <param name="digitalChannel">The digital channel to set.</param>
        /// <param name="state">Indicates if the digital channel should be: true = On or false = Off.</param>
        /// <returns>Result</returns>
        public virtual bool SetDigitalChannel(int digitalChannel, bool state)
        {
            // An index outside 0 to NumberOfDigitalChannels-1 throws IndexOutOfRangeException.
            m_digitalChannelStateList[digitalChannel] = state;

            Log.Info(string.Format("Setting digital channel: {0}   state:  {1}", digitalChannel, (state? "On" : "Off")));
            return true;
        }

        /// <summary>
        /// Sets a digital channels state.
        /// </summary>
        /// <param name="states">List with states on the digital channelse (true = On/high, false = Off/low).</param>
        /// <returns>Result</returns>
        public virtual bool SetDigitalChannels(bool[] states)
        {
            // A shorter states array sets only the first channels; a longer one is truncated.
            for (int i=0; i<System.Math.Min(states.Length, m_digitalChannelStateList.Length); i++)
            {
                m_digitalChannelStateList[i] = states[i];
            }

            if (states.Length > m_digitalChannelStateList.Length)
            {
                Log.Warning(string.Format("Too much digital channel states passed, truncating to {0} digital channels", m_digitalChannelStateList.Length));
            }

            return true;
        }

        /// <summary>
        /// Gets all the digital channels states.
        /// </summary>
        /// <param name="digitalChannelsStatesList">The desired digital channels states</param>
        /// <returns>Result</returns>
        public virtual bool GetDigitalChannelStates(out bool[] digitalChannelsStatesList)
        {
            // Hands out the live internal array, so changes the caller makes alter the chamber's
            // channel state.
            digitalChannelsStatesList = m_digitalChannelStateList;

            return true;
        }
        /// <summary>
        /// Gets the state of the specified digital channel.
        /// </summary>
        /// <param name="digitalChannel">The desired digital channel</param>
        /// <param name="state">The desired state</param>
        /// <returns>Result</returns>
        public virtual bool GetDigitalChannelState(int digitalChannel, out bool state)
        {
            state = m_digitalChannelStateList[digitalChannel];

            return true;
        }

        #endregion
    }

}
