namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// The interface IVFEqualizer        
    /// </summary>
    public interface IVFEqualizer
    {
        /// <summary>
        /// Sets CTLE equalizer source 
        /// </summary>
        void SetEqualCtleSource(ScopeSourceE ctleSource, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// Sets CTLE equalizer DC gain (EQualizer:CTLE:DC <value> command)
		/// </summary>
        void SetEqualCtleDcGain(double dcGain, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// Sets CTLE equalizer data rate (EQualizer:CTLE:DRATe <value> command)
		/// </summary>
        void SetEqualCtleDataRate(double dataRate, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// Sets the CTLE function at the frequency (EQualizer:CTLE:FFRequency <value> command)
		/// </summary>
        void SetEqualCtlePole1(double pole1 , EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// Sets the CTLE function at the frequency (EQualizer:CTLE:FFRequency <value> command)
		/// </summary>
        void SetEqualCtlePole2(double pole2, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// Sets the CTLE function at the frequency (EQualizer:CTLE:FFRequency <value> command)
		/// </summary>
		void SetEqualCtlePole3(double pole3, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// sets number of poles (EQualizer:CTLE:NPoles <value> command)
		/// </summary>
        void SetEqualCtleNumberOfPoles(int nPoles, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// Sets the CTLE function at the frequency (EQualizer:CTLE:FFRequency <value> command)
		/// </summary>
        void SetEqualCtleZero(double zero, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// Sets CTLE vertical convert mode. (EQualizer:CTLE:MODE M1 | RATIo command command)
		/// </summary>
        void SetEqualCtleVerticalMode(VerticalScaleModeE mode, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// Sets offset for the CTLE vertical convert mode. (EQualizer:CTLE:OFFSet <value> command)
		/// </summary>
        void SetEqualCtleVerticalOffset(double offset, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// Sets range for the CTLE vertical convert mode. (EQualizer:CTLE:RANGe <value> command)
		/// </summary>
        void SetEqualCtleVerticalRange(double range, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// Gets range for the CTLE vertical convert mode. (EQualizer:CTLE:RANGe? <value> command)
		/// </summary>
        double GetEqualCtleVerticalRange(EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        /// <summary>
        /// Sets the state of the ctle equalizer (EQualizer:CTLE:STATe ON | OFF command)
		/// </summary>
        void SetCtleState(bool ctleState, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
    }

}
