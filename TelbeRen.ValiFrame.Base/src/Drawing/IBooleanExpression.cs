using System.Collections.Generic;


namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Defines the interface for a Boolean expression representation.
    /// </summary>
    public interface IBooleanExpression
    {
        /// <summary>
        /// Gets the names.
        /// </summary>
        ICollection<string> GetNames();

        /// <summary>
        /// Evaluates the specified <paramref name="values"/> in this instance and obtain a Boolean result.
        /// </summary>
        /// <param name="values">Values for the variables within this expression.</param>
        /// <returns>The result of the valuation.</returns>
        bool Evaluate(IDictionary<string, bool> values);

        /// <summary>
        /// Converts this instance to a string in the specified language.
        /// </summary>
        /// <param name="language">Specifies the language.</param>
        /// <returns>
        /// A string representation of the expression.
        /// </returns>
        string ToString(string language);
    }
}
