namespace TelbeRen.ValiFrame.Base.UserInteraction
{
    /// <summary>
    /// Null-Object, could be usefull for futur-ignor
    /// </summary>
    public class IgnoreStartUpProgress : IStartUpProgress
    {
        /// <summary>
        /// Ignores the assigned status message.
        /// </summary>
        /// <param name="message">
        /// The fixed message.
        /// </param>
        public void SetStatusMessage(string message)
        {
        }

        /// <summary>
        /// Ignores the possibility to hide/close the window.
        /// </summary>
        public void End()
        {
        }

        /// <summary>
        /// Ignore Set Programe Name
        /// </summary>
        /// <param name="programName"> not being set</param>
        public void SetProgramName(string programName)
        {
        }

        /// <summary>
        /// Ignores the possibility to open the window.
        /// </summary>
        public void Begin()
        {
        }
    }
}
