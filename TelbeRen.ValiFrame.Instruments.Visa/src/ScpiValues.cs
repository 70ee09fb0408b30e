using System;
using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    public struct ScpiValueString : IScpiValue<string>
    {
        public string ToScpiString(string value)
        {
            return value.ToScpiString();
        }

        /// <summary>
        /// Single quotes are trimmed after double quotes, so a reply like "'abc'" loses both
        /// layers, and quote characters inside the value are kept.
        /// </summary>
        public string FromInstrument(VFVisaInstrument instrument, string query)
        {
            // strip away leading and trailing quote characters
            return instrument.QueryString(query).Trim('"').Trim('\'');
        }
    }

    public static class ScpiValueStringExtension
    {
        public static string ToScpiString(this string value)
        {
            // No escaping is done, so a value that itself contains a double quote produces a
            // string the instrument may split early.
            return "\"" + value + "\"";
        }
    }

    public struct ScpiValueByteArray : IScpiValue<byte[]>
    {
        public string ToScpiString(byte[] value)
        {
            return value.ToScpiString();
        }

        public byte[] FromInstrument(VFVisaInstrument instrument, string query)
        {
            // The query text is passed as both arguments to QueryUInt8Array.
            return instrument.QueryUInt8Array(query, query);
        }
    }

    internal class ScpiValue
    {
        /// <summary>
        /// Exact type lookup only; a derived or nullable type does not match here and falls through
        /// to the enum and interface checks below.
        /// </summary>
        static Dictionary<Type, object> SpecializationRegistry = new Dictionary<Type, object> {
            { typeof(bool), new ScpiValueBool() },
            { typeof(int), new ScpiValueInt() },
            { typeof(double), new ScpiValueDouble() },
            { typeof(string), new ScpiValueString() },
            { typeof(byte[]), new ScpiValueByteArray() },
            { typeof(int[]), new ScpiValueIntArray() },
            { typeof(double[]), new ScpiValueDoubleArray() },
            { typeof(string[]), new ScpiValueStringArray() }
        };

        /// <summary>
        /// Finds the instance a ScpiValue wrapper for a given type
        /// </summary>
        /// <typeparam name="TValue">A type</typeparam>
        /// <returns>An instance of IScpiValue</returns>
        public static IScpiValue<TValue> GetInstance<TValue>()
        {
            // Stays null if no rule below matches, which leads to the exception instead of a null
            // return.
            IScpiValue<TValue> instance = null;

            // Is a specialized IScpiValue available?
            if (SpecializationRegistry.ContainsKey(typeof(TValue)))
            {
                instance = (IScpiValue<TValue>)SpecializationRegistry[typeof(TValue)];
            }
            else
            {
                // If it's an enum, then use the ScpiValueEnum wrapper
                if (typeof(TValue).IsEnum)
                {
                    instance = new ScpiValueEnum<TValue>();
                }
                else if (typeof(TValue).GetInterfaces().Any(x => x == typeof(IScpiValue<TValue>)))
                {
                    instance = (IScpiValue<TValue>)Activator.CreateInstance(typeof(ScpiValueClass<>).MakeGenericType(typeof(TValue)));
                }
            }

            // Unsupported types fail at the first conversion call, not when a parameter is
            // declared.
            if (instance == null)
                throw new Exception(string.Format("Type '{0}' is not supported as a ScpiValue.", typeof(TValue)));

            return instance;
        }

        /// <summary>
        /// Converts a value to its SCPI string representation
        /// </summary>
        /// <typeparam name="TValue">A value type</typeparam>
        /// <param name="value">The value to convert</param>
        /// <returns>The SCPI string representation</returns>
        public static string ToScpiString<TValue>(TValue value)
        {
            // Each call looks the wrapper up again; enum and class wrappers are new instances
            // every time.
            return GetInstance<TValue>().ToScpiString(value);
        }

        /// <summary>
        /// Retrieves a value from an instrument using a query
        /// </summary>
        /// <typeparam name="TValue">The value type</typeparam>
        /// <param name="instrument">The instrument from which to read the value</param>
        /// <param name="query">The query</param>
        /// <returns>The value</returns>
        public static TValue FromInstrument<TValue>(VFVisaInstrument instrument, string query)
        {
            return GetInstance<TValue>().FromInstrument(instrument, query);
        }
    }
}
