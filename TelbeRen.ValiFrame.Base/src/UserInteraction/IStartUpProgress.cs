namespace TelbeRen.ValiFrame.Base.UserInteraction
{
    /// <summary>
    /// Defines an interface that shows startup progress to the user.
    /// </summary>
    public interface IStartUpProgress
    {
        /// <summary>
        /// Begins startup progress.
        /// </summary>
        void Begin();

        /// <summary>
        /// Sets the program name.
        /// </summary>
        /// <param name="programName">Name of the program.</param>
        void SetProgramName(string programName);

        /// <summary>
        /// Sets status message.
        /// </summary>
        /// <param name="message">The message.</param>
        void SetStatusMessage(string message);

        /// <summary>
        /// Ends startup progress.
        /// </summary>
        void End();
    }
}
