using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFEnvironmentalControl interface for all instruments derived from VFAgBase with function TEMPER.
    /// </summary>
    public interface IVFEnvironmentalControl : IVFLoopControl
    {
        #region Properties

        /// <summary>
        /// Reads the user defined label which uniquely defines the chamber
        /// This might seem equivalent to the Name property, but is not,
        /// because the Name is expected to be set during driver development.
        /// </summary>
        string UserLabel { get; }

        #endregion

        #region Function declarations

        /// <summary>
        /// Connects the instrument 
        /// </summary>
        void Connect();

        /// <summary>
        /// Disconnects the instrument 
        /// </summary>
        void Disconnect();

       
        /// <summary>
        /// Configures the environmental control system and prepares it
        /// as required for temperature cycling. For example, some
        /// chamber systems require initial heating or cooling to get
        /// down to a certain temperature before the test instrument
        /// can start the cycling.
        /// When the method returns, the caller can assume that the
        /// chamber has achieved the initial temperature.
        /// </summary>
        void Init();
        #endregion
    }
}
