using System;
using System.Linq;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
     /// <summary>
     /// IVFAuxController interface for all instruments derived from VFAgBase with function DPPHY.
     /// </summary>
     public interface IVFAuxController : IVFInstrument
    {
        #region Function declarations

        /// <summary>Gets the current state of the frequency link</summary>
        bool GetFrequencyLockState(int lane);

        /// <summary>Gets the current state of the symbol link</summary>
        bool GetSymbolLockState(int lane);

        /// <summary>Gets the current value of the specified error counter</summary>
        int ReadErrorCounter(int lane);

        /// <summary>Sets the counter state on the specified lane</summary>
        void EnableErrorCounter(int lane);

        /// <summary>Resets the counter state on the specified lane</summary>
        void ResetErrorCounter(int lane);

        /// <summary>
        /// Gets the state of the error counter.
        /// 'True' if ok, 'False' otherwise.
        /// </summary>
        bool ReadErrorCounterState();

        /// <summary>Resets the error counter on both lanes.</summary>
        void InitAuxController();

        /// <summary>Reads the error counter state and shows a dialog if enabled.</summary>
        bool ReadErrorCounterState(bool showDialog);

        /// <summary>Determines if aux controller is offline</summary>
        bool IsOffline();

        /// <summary>Sets the training pattern</summary>
        void SetTrainingPattern(DPAuxTrainingPatternE pattern, bool scramblingDiabled);

        /// <summary>Sets the link quality pattern</summary>
        void SetLinkQualityPattern(DPAuxLinkQualityPatternE pattern, bool scramblingDiabled);

        /// <summary>Set the value of the DP_LINK_QUAL_LANEX_SET register</summary>
        void SetLinkQualityPattern12(DPAuxLinkQualityPattern12E pattern, int lane);

        /// <summary>Method forGet the current state of the equalization according to the lane</summary>
        /// <param name="lane">lane parameter</param>
        bool GetEqualizationState(int lane);

        /// <summary>Uses DPCD to read the capability fields of the device</summary>
        DPAuxSinkCapability ReadReceiverCapabilityField();

        /// <summary>Sets the DP_LINK_BW customRate 1 value</summary>
        void SetLinkBwValueCustomRate1(byte value);

        /// <summary>Sets the DP_LINK_BW customRate 2 value</summary>
        void SetLinkBwValueCustomRate2(byte value);

        /// <summary>Sets the DP_LINK_BW customRate 3 value</summary>
        void SetLinkBwValueCustomRate3(byte value);

        /// <summary>Sets the DP_LINK_BW customRate 4 value</summary>
        void SetLinkBwValueCustomRate4(byte value);

        /// <summary>Sets the DP_LINK_BW customRate 5 value</summary>
        void SetLinkBwValueCustomRate5(byte value);

        /// <summary>Writes the link configuration to the byte array obtained from ReadReceiverCapabilityField</summary>
        void WriteLinkConfiguration(DPAuxDataRateE highestsupportedDatarate, int laneCount, bool eDp);

        /// <summary>Writes the Training Lane Set</summary>
        void WriteTrainingLaneSet(int laneCount, int voltageLevel, int PreEmphasisLevel);

        /// <summary>Writes data from provided buffer to the DPCD</summary>
        void DpcdWrite(uint address, byte[] buffer);

        /// <summary>Reads from DPCD</summary>
        byte[] DpcdRead(uint address, uint length);

        /// <summary>Reads from EDID</summary>
        byte[] EdidRead(uint address, uint length);

        /// <summary>Set phy Test Sink on Specified Lane</summary>
        void SetPhySinkTestState(bool state, int lane);

        /// <summary>Configures the frequency of the output signal of the auxiliary controller</summary>
        /// <param name="SscEnabled">True or false to periodically modulate the frequency to ease on EMI</param>
        void SetDownSpreadControlState(bool SscEnabled);                

        /// <summary>Returns the actual state of the adjustment requested by the Sink from CR</summary>
        byte[] ReadLaneAdjustRequest(int laneCount);
        /// <summary>
        /// Switches the sink power state on or off through the auxiliary channel. This goes with
        /// SetDpPwr and GetDpPwr below, which take and return a raw ushort value. Tests that read
        /// link status or error counters after this call should expect the sink to need time before
        /// it answers again. The interface states no wait and no return status, so any settle time
        /// or check belongs to the caller. Calling it while the controller reports IsOffline is not
        /// covered by this contract.
        /// </summary>
        void SetDpPwrState(bool state);
        /// <summary>
        /// Writes the raw power value as an unsigned 16-bit number, so only 0 through 65535 can be
        /// passed. The contract gives no meaning or scaling for the value, so callers should pass
        /// only values that the concrete driver documents. Using GetDpPwr afterwards is the only
        /// way this interface offers to see what was actually applied.
        /// </summary>
        void SetDpPwr(ushort something);
        /// <summary>
        /// Reads back the raw power value in the same ushort form that SetDpPwr takes, so a caller
        /// can save it and restore it after a test step.
        /// </summary>
        ushort GetDpPwr();

        /// <summary>Read the time that should be waited before querying the link status register in EQ phase (DP_TRAINING_AUX_RD_INTERVAL)</summary>
        TimeSpan ReadLinkTrainingWaitTime();
        #endregion
    }
}
