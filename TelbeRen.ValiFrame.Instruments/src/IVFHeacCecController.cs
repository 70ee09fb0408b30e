using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFHeacCecController interface for all instruments derived from VFAgBase with function HEACCEC.
    /// </summary>
    public interface IVFHeacCecController
    {
        /// <summary>Sets the Dut address (cec_l)</summary>
        void SetDutAddress(string address);

        /// <summary>Activates the given mode</summary>
        void ActivateMode(HeacCecModeE mode);

        /// <summary>Deactivates all modes</summary>
        void DeactivateAllModes();
    }
}
