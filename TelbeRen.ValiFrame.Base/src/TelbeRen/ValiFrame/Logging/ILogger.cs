using System;

namespace TelbeRen.ValiFrame.Logging
{
    /// <summary>
    /// Defines the interface for a logging tool.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs a tracing item.
        /// </summary>
        /// <param name="message">The message.</param>
        void Tracing(String message);

        /// <summary>
        /// Logs an internal item.
        /// </summary>
        /// <param name="message">The message.</param>
        void Internal(String message);

        /// <summary>
        /// Logs an internal item.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        void Internal(String message, Exception exception);

        /// <summary>
        /// Logs an internal item.
        /// </summary>
        /// <param name="exception">The exception.</param>
        void Internal(Exception exception);

        /// <summary>
        /// Logs an informational item.
        /// </summary>
        /// <param name="message">The message.</param>
        void Info(String message);

        /// <summary>
        /// Logs a progress item.
        /// </summary>
        /// <param name="message">The message.</param>
        void Progress(String message);

        /// <summary>
        /// Logs a warning item.
        /// </summary>
        /// <param name="message">The message.</param>
        void Warning(String message);

        /// <summary>
        /// Logs a warning item.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        void Warning(String message, Exception exception);

        /// <summary>
        /// Logs a critical item.
        /// </summary>
        /// <param name="message">The message.</param>
        void Critical(String message);

        /// <summary>
        /// Logs a critical item.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        void Critical(String message, Exception exception);

        /// <summary>
        /// Logs a critical item.
        /// </summary>
        /// <param name="exception">The exception.</param>
        void Critical(Exception exception);


        /// <summary>
        /// This logs at info level for debugging purposes. Whether the entry is kept is up to the
        /// implementation.
        /// </summary>
        void DebugInfo(string message);

        /// <summary>
        /// This is the debugging counterpart of Progress.
        /// </summary>
        void DebugProgress(string message);

        /// <summary>
        /// This is the debugging counterpart of Warning. Unlike Warning, it has no overload that
        /// takes an exception.
        /// </summary>
        void DebugWarning(string message);
    }
}
