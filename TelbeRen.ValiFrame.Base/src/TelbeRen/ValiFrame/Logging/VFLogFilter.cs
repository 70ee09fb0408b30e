/*
 * A per-severity on/off map for log filtering that can be stored in and restored from the current
 * user's registry. The bool constructor fills it with every VFLogSeverityE value, so Get and Set
 * work for any severity. Because it is a struct holding a dictionary reference, copies share and
 * change the same states. A default-constructed value has no dictionary.
 */
using System;
using System.Collections.Generic;

using Microsoft.Win32;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Logging
{
    [Serializable]
    public struct VFLogFilter
    {
        private const string m_RegistryRootKey = @"SOFTWARE\TelbeRen\ValiFrame";
        private Dictionary<VFLogSeverityE, bool> m_Filter;

        public VFLogFilter(bool filterActive)
        {
            m_Filter = new Dictionary<VFLogSeverityE, bool>();
            foreach (VFLogSeverityE severity in Enum.GetValues(typeof(VFLogSeverityE)))
            {
                m_Filter.Add(severity, filterActive);
            }
        }

        public void SetState(VFLogSeverityE severity, bool state)
        {
            m_Filter[severity] = state;
        }

        public bool GetState(VFLogSeverityE severity)
        {
            return m_Filter[severity];
        }

        public void SaveToRegistry()
        {
            string settingsPath = m_RegistryRootKey + @"\Settings\Log\";
            // CreateSubKey opens the key, or creates it if missing, under HKEY_CURRENT_USER.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(settingsPath);
            foreach (KeyValuePair<VFLogSeverityE, bool> kv in m_Filter)
            {
                // Each state is stored as the severity name with a string value of "True" or
                // "False".
                key.SetValue(kv.Key.ToString(), kv.Value.ToString());
            }
        }

        public void LoadFromRegistry()
        {
            string settingsPath = m_RegistryRootKey + @"\Settings\Log\";
            // Creating the key when it is missing lets loading succeed on first use. The filter
            // then keeps its constructor defaults.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(settingsPath);
            foreach (string valueName in key.GetValueNames())
            {
                // Any value that is not a string, not a severity name or not a parsable bool makes
                // loading fail partway, and states set before that point stay changed.
                string stateString = (string)key.GetValue(valueName);
                VFLogSeverityE severity = VFUtilities.ParseEnum<VFLogSeverityE>(valueName);
                m_Filter[severity] = bool.Parse(stateString);
            }
        }
    }
}
