/*
 * Carries one set of separated jitter results, together with an error code and a flag that says
 * whether measured values are present.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public struct VFSeparatedJitterData
    {
        public VFSeparatedJitterErrorCodeE ErrorCode;
        public bool ContainsMeasuredValues;
        public double TotalJitter;
        public double TotalJitterBitErrorRate;
        public double RandomJitterRootMeanSquare;
        public double DeterministicJitterDualDiracDelta;
        public double PeriodicJitterRootMeanSquare;
        public double PeriodicJitterDualDiracDelta;
        public double BoundedUncorrelatedJitterDualDiracDelta;
        public double DataDependentJitterPeakToPeak;
        public double DutyCycleDistortion;
        public double InterSymbolInterferencePeakToPeak;
        public int Transitions;
        public double ScopeRJrms;
        public double F2_Jitter;

        /// <summary>
        /// Fills every jitter double with initValue, including F2_Jitter, except ScopeRJrms.
        /// ScopeRJrms and Transitions are set to 0, ContainsMeasuredValues to false and ErrorCode
        /// to No_Data. A default(VFSeparatedJitterData) skips this constructor and leaves every
        /// field zero or false.
        /// </summary>
        public VFSeparatedJitterData(double initValue)
        {
            ContainsMeasuredValues = false;
            TotalJitter = initValue;
            TotalJitterBitErrorRate = initValue;
            RandomJitterRootMeanSquare = initValue;
            DeterministicJitterDualDiracDelta = initValue;
            PeriodicJitterRootMeanSquare = initValue;
            PeriodicJitterDualDiracDelta = initValue;
            BoundedUncorrelatedJitterDualDiracDelta = initValue;
            DataDependentJitterPeakToPeak = initValue;
            DutyCycleDistortion = initValue;
            InterSymbolInterferencePeakToPeak = initValue;
            Transitions = 0;
            ErrorCode = VFSeparatedJitterErrorCodeE.No_Data;
            ScopeRJrms = 0;
            F2_Jitter = initValue;
        }
    }
}
