/*
 * Builds lookup tables between the values of enum type T and their display strings, once per T, on
 * the first access of Instance. Construction first validates the attributes on every value. It
 * then fills a value-to-display map and a case-sensitive string-to-value map, and finally copies
 * the latter into a case-insensitive map. A display name comes from EnumDisplayName, else
 * DisplayAttribute, else the value name with underscores turned into spaces. Reverse lookup also
 * accepts the raw name, the spaced name, legacy display names and legacy values, and it trims
 * input and throws ArgumentException when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TelbeRen.ValiFrame.Base
{
    public sealed class EnumNameResolver<T>
    {
        /// <summary>
        /// Lazy in its default mode builds the instance once even under concurrent first access,
        /// and an exception from the constructor is cached and rethrown on each later access.
        /// </summary>
        static readonly Lazy<EnumNameResolver<T>> m_LazyInstance = new Lazy
            <EnumNameResolver<T>>(() => new EnumNameResolver<T>());

        public static EnumNameResolver<T> Instance
        {
            get
            {
                return m_LazyInstance.Value;
            }
        }

        private readonly Dictionary<T, string> m_EnumToString = new Dictionary<T, string>();
        private readonly Dictionary<string, T> m_StringToEnum = new Dictionary
            <string, T>(StringComparer.InvariantCulture);
        private readonly Dictionary<string, T> m_StringToEnumIgnoreCase = new Dictionary
            <string, T>(StringComparer.InvariantCultureIgnoreCase);

        private EnumNameResolver()
        {
            // Validation runs first so a bad attribute mix throws before any map is filled. The
            // case-insensitive map must come last because it is copied from the case-sensitive
            // one.
            CheckAttributes();
            PopulateStringToEnumAndEnumToString();
            PopulateStringToEnumIgnoreCase();
        }

        private void CheckAttributes()
        {
            foreach (T enumValue in Enum.GetValues(typeof(T)))
            {
                CheckDuplicateNameAttributes(enumValue);
                CheckLegacyNameWithoutRegularName(enumValue);
            }
        }

        private void CheckDuplicateNameAttributes(T value)
        {
            const string duplicateAttributeMessage
                = "Enum value '{0}' has two display names defined.";

            // Carrying both display attribute kinds is rejected, because GetDisplayNameInternal
            // would otherwise use EnumDisplayName and ignore the other without notice.
            if (IsAttributeDefined<EnumDisplayName>(value)
                && IsAttributeDefined<System.ComponentModel.DataAnnotations.DisplayAttribute>(value))
            {
                throw new ArgumentException(string.Format(duplicateAttributeMessage, value));
            }
        }

        private void CheckLegacyNameWithoutRegularName(T value)
        {
            const string missingRegularNameMessage
                = "Enum value '{0}' has at least one legacy display name, " +
                "but no regular display name defined.";

            // A value with legacy display names must also carry one of the two regular display
            // attributes, or construction throws.
            if (IsAttributeDefined<EnumLegacyDisplayName>(value)
                && !HasNameAttribute(value))
            {
                throw new ArgumentException(string.Format(missingRegularNameMessage, value));
            }
        }

        private bool HasNameAttribute(T value)
        {
            return IsAttributeDefined<EnumDisplayName>(value)
                || IsAttributeDefined<System.ComponentModel.DataAnnotations.DisplayAttribute>(value);
        }

        private void PopulateStringToEnumAndEnumToString()
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                // Deal with missing UI display names.
                string uiString = GetDisplayNameInternal(value);
                string valueName = value.ToString();
                // For example, My_Value with no attributes gives uiString "My Value", valueName
                // "My_Value" and valueNameSpaces "My Value". The spaced form equals uiString, so
                // only two keys are added.
                string valueNameSpaces = value.ToString().Replace("_", " ");

                // Add the main UI string to both dictionaries.
                m_EnumToString.Add(value, uiString);
                // Add throws on any repeated key, so two values sharing a display string, or a
                // legacy name equal to another value's name, make construction fail.
                m_StringToEnum.Add(uiString, value);

                // Add the value name as alternative string.
                if (valueName != uiString)
                {
                    // The inequality guards matter because adding a key that is already present
                    // would throw.
                    m_StringToEnum.Add(valueName, value);
                }

                // Add the value name with spaces replacing underscores.
                if ((valueNameSpaces != uiString) && (valueNameSpaces != valueName))
                {
                    m_StringToEnum.Add(valueNameSpaces, value);
                }

                // Gather legacy display names.
                IEnumerable<string> legacyNames = GetLegacyDisplayNamesInternal(value);
                foreach (string legacyName in legacyNames)
                {
                    m_StringToEnum.Add(legacyName, value);
                }

                // Gather legacy values.
                IEnumerable<string> legacyValues = GetLegacyValuesInternal(value);
                foreach (string legacyValue in legacyValues)
                {
                    m_StringToEnum.Add(legacyValue, value);
                }
            }
        }

        // More efficient than assembling a new dictionary due to considerably faster insertion
        // of individual items.
        private void PopulateStringToEnumIgnoreCase()
        {
            // The indexer is used instead of Add, so keys that differ only in case collapse into
            // one entry instead of throwing.
            foreach (KeyValuePair<string, T> pair in m_StringToEnum)
            {
                m_StringToEnumIgnoreCase[pair.Key] = pair.Value;
            }
        }

        private string GetDisplayNameInternal(T value)
        {
            IEnumerable<EnumDisplayName> nameAttributes = GetAttributes<EnumDisplayName>(value);
            if (nameAttributes.Any())
            {
                // If several attributes are present, the first one returned wins.
                return nameAttributes.First().Name;
            }

            IEnumerable<System.ComponentModel.DataAnnotations.DisplayAttribute> displayAttributes
                = GetAttributes<System.ComponentModel.DataAnnotations.DisplayAttribute>(value);

            if (displayAttributes.Any())
            {
                return displayAttributes.First().Name;
            }

            // This is the fallback when no attribute exists: underscores become spaces and the
            // ends are trimmed, so Low_Speed gives "Low Speed".
            return value.ToString().Replace('_', ' ').Trim();
        }

        private IEnumerable<string> GetLegacyDisplayNamesInternal(T value)
        {
            return from attribute in GetAttributes<EnumLegacyDisplayName>(value)
                   select attribute.Value;
        }

        private IEnumerable<string> GetLegacyValuesInternal(T value)
        {
            return from attribute in GetAttributes<EnumLegacyValue>(value)
                   select attribute.Value;
        }

        private bool IsAttributeDefined<TAttribute>(T value)
        {
            MemberInfo[] member = typeof(T).GetMember(value.ToString());
            // The field named by value.ToString() is used; values reaching here come from
            // Enum.GetValues.
            bool isDefined = member[0].IsDefined(typeof(TAttribute), false);
            return isDefined;
        }

        private IEnumerable<TAttribute> GetAttributes<TAttribute>(T value)
        {
            var attributes = typeof(T)
                .GetMember(value.ToString())[0]
                .GetCustomAttributes(typeof(TAttribute), false);

            return attributes.Cast<TAttribute>();
        }

        /// <summary>
        /// Converts a value to a string suitable for user interface display.
        /// </summary>
        public string GetDisplayName(T value)
        {
            // Throws KeyNotFoundException for a value outside the map, which holds only values
            // from Enum.GetValues.
            return m_EnumToString[value];
        }

        /// <summary>
        /// Returns all name strings for all values in the enum.
        /// </summary>
        public IEnumerable<string> GetAllDisplayNames()
        {
            return GetDisplayNames(VFUtilities.GetEnumValues<T>());
        }

        /// <summary>
        /// Converts a values to strings suitable for user interface display.
        /// </summary>
        public IEnumerable<string> GetDisplayNames(IEnumerable<T> values)
        {
            // The query is deferred, so an unknown value throws only when the sequence is
            // enumerated.
            return from value in values
                   select m_EnumToString[value];
        }

        /// <summary>
        /// Converts a name back to value.
        /// </summary>
        public T GetValueFromName(string name)
        {
            return GetValueFromNameInternal(m_StringToEnum, name);
        }

        /// <summary>
        /// Converts a name back to value, ignoring the case.
        /// </summary>
        public T GetValueFromNameIgnoreCase(string name)
        {
            return GetValueFromNameInternal(m_StringToEnumIgnoreCase, name);
        }

        /// <summary>
        /// Converts a name back to value, using the given dictionary.
        /// </summary>
        private T GetValueFromNameInternal(Dictionary<string, T> dictionary, string name)
        {
            // Surrounding whitespace is ignored, so " Low Speed " finds "Low Speed"; a null name
            // throws here before any lookup.
            name = name.Trim();
            if (dictionary.ContainsKey(name))
            {
                return dictionary[name];
            }

            throw new ArgumentException("Could not find <" + name + "> in enum type <" + typeof(T).Name + ">");
        }
    }
}
