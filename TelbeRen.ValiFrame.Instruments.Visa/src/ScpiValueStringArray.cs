/*
 * Joins string arrays with commas for sending and splits parenthesised, comma-separated replies
 * into arrays.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;

    public struct ScpiValueStringArray : IScpiValue<string[]>
    {
        public string ToScpiString(string[] value)
        {
            return value.ToScpiString();
        }

        public string[] FromInstrument(VFVisaInstrument instrument, string query)
        {
            // The outer parentheses are trimmed and empty entries are dropped, so "(A,,B)" gives
            // {A, B} and "()" gives an empty array. Spaces and quotes inside entries are kept.
            return instrument.QueryString(query).Trim('(', ')').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    public static class ScpiValueStringArrayExtension
    {
        public static string ToScpiString(this string[] value)
        {
            // Elements are joined exactly as they are, without quoting.
            return string.Join(",", value);
        }
    }
}
