using System;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Interface for class that build a descriptive string of connections.
    /// </summary>
    public interface IDescriptionBuilder
    {
        /// <summary>
        /// Appends a description for a connection.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="sink">The sink.</param>
        /// <param name="comment">The comment.</param>
        void AppendDifferentialConnection(ISmaDataTransmitter source, ISmaDataReceiver sink, string comment = null);

        /// <summary>
        /// Appends a connection.
        /// </summary>
        /// <param name="sourceDescription">The source description.</param>
        /// <param name="sinkDescription">The sink description.</param>
        /// <param name="comment">The comment.</param>
        void AppendDifferentialConnection(string sourceDescription, string sinkDescription, string comment = null);

        /// <summary>
        /// Appends a line in neutral color.
        /// </summary>
        /// <param name="text">The text.</param>
        void AppendLineNeutral(string text);

        /// <summary>
        /// Appends a line highlighted.
        /// </summary>
        /// <param name="text">The text.</param>
        void AppendLineHighlighted(string text);

        /// <summary>
        /// Appends a line differential.
        /// </summary>
        /// <param name="text">The text.</param>
        void AppendLineDifferential(string text);

        /// <summary>
        /// Appends a line with trigger.
        /// </summary>
        /// <param name="text">The text.</param>
        void AppendLineTrigger(string text);

        /// <summary>
        /// Appends a line in termination color.
        /// </summary>
        /// <param name="text">The text.</param>
        void AppendLineTermination(string text);

        /// <summary>
        /// Appends a output de-emphasis line.
        /// </summary>
        /// <param name="text">The text.</param>
        void AppendLineDeEmphasis(string text);

        /// <summary>
        /// Appends a line.
        /// </summary>
        /// <param name="text">The text.</param>
        void AppendLine(string text);

        /// <summary>
        /// Appends the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        void Append(string text);

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents this instance.
        /// </returns>
        string ToString();

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        int GetHashCode();

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="T:System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        bool Equals(object obj);
    }
}
