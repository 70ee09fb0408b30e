using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Helpers for enums, assemblies, resources and collections.
    /// </summary>
    public static class VFUtilities
    {
        public static IEnumerable<T> GetEnumValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Parses the name of an enum member, ignoring case; throws for a name that is not a member.
        /// </summary>
        public static T ParseEnum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value.Trim(), true);
        }

        /// <summary>
        /// Parses an instrument's reply into the enum member whose SCPI mnemonic it is, in the short
        /// form (the upper-case letters and the digits, "CHAN1" for CHANnel1) or the long form
        /// ("CHANNEL1"), ignoring case.
        /// </summary>
        public static TEnum ParseScpiStringToEnum<TEnum>(this string value)
        {
            string reply = value.Trim().Trim('"').ToUpperInvariant();
            foreach (string name in Enum.GetNames(typeof(TEnum)))
            {
                string shortForm = new string(name.Where(c => char.IsUpper(c) || char.IsDigit(c)).ToArray());
                if (reply == name.ToUpperInvariant() || reply == shortForm)
                {
                    return (TEnum)Enum.Parse(typeof(TEnum), name);
                }
            }
            throw new ArgumentException("\"" + value + "\" is not a SCPI mnemonic of " + typeof(TEnum).Name);
        }

        public static string GetExecutingAssemblyDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Reads a text resource embedded in the calling assembly.
        /// </summary>
        public static string GetStringFromEmbeddedResource(string resourceName)
        {
            Assembly assembly = Assembly.GetCallingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("Resource \"" + resourceName + "\" is not embedded in " + assembly.GetName().Name);
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Joins the lists in array order into one list.
        /// </summary>
        public static List<T> ArrayofEnumerablesToList<T>(IEnumerable<T>[] enumerables)
        {
            return enumerables.SelectMany(e => e).ToList();
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            return enumerable == null || !enumerable.Any();
        }
    }
}

namespace VFBase
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }
    }
}
