using System;

namespace TelbeRen.ValiFrame.Logging
{
    /// <summary>
    /// Defines a logger with a progress bar.
    /// </summary>
    public interface ILoggerProgressBar : ILogger
    {
        /// <summary>
        /// Logs a progress item and increments the logger's progress bar.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="increment">The progress bar increment.</param>
        void Progress(String message, double increment);

        /// <summary>
        /// Resets this logger's progress bar.
        /// </summary>
        void ResetProgress();

        /// <summary>
        /// Defines the format of the percentage counting
        /// </summary>
        /// <param name="message">The message.</param>
        void CompleteProgress(string message);

        /// <summary>
        /// This completes the progress bar without a message. The overload above does the same but
        /// also logs a message.
        /// </summary>
        void CompleteProgress();
    }
}
