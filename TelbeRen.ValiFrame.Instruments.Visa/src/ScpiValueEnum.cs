/*
 * Sends enum values by their .NET name and parses the instrument's string reply back into the enum
 * through VFUtilities.ParseScpiStringToEnum.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using TelbeRen.ValiFrame.Base;

    public struct ScpiValueEnum<TEnum>: IScpiValue<TEnum>
    {
        public string ToScpiString(TEnum value)
        {
            return value.ToScpiString();
        }

        public TEnum FromInstrument(VFVisaInstrument instrument, string query)
        {
            return VFUtilities.ParseScpiStringToEnum<TEnum>(instrument.QueryString(query));
        }
    }

    public static class ScpiValueEnumExtension
    {
        public static string ToScpiString<TEnum>(this TEnum value)
        {
            // This extension is unconstrained, so it applies to any type, but the non-generic
            // bool, int, double and array overloads win where they match. An enum member is sent
            // exactly as its name is spelled.
            return value.ToString();
        }
    }
}
