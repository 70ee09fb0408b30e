using System.IO.Ports;
using TelbeRen.ValiFrame.Instruments;
using TotalPhase;

// ReSharper disable CA1806, InconsistentNaming

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Allion Test Labs SCDC Controller for electrical HDMI testing of sources and sinks.
    /// </summary>
    public interface IAllionScdcController
    {
        /// <summary>
        /// True if controller is connected and TMDS (termination and power) is enabled.
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Opens the link to the controller, after which Connected reports whether TMDS termination
        /// and power are enabled.
        /// </summary>
        void Connect();
        /// <summary>
        /// Closes the link opened by Connect, after which Connected no longer reports true.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Get the latest received message.
        /// </summary>
        string GetReceived();

        /// <summary>
        /// Sends the specified command to the HDMI SCDC controller.
        /// </summary>
        /// <param name="command">Command string</param>
        /// <returns>Response from HDMI SCDC controller</returns>
        string SendCommand(string command);
    }
}
