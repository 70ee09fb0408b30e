/*
 * Provides a linked-list node that carries a child list named Properties, together with one
 * settings XML document shared by the whole process. The load methods fill that document from a
 * file, and Settings lazily gives it a ValiFrame root element. ClearSettings empties the document
 * and re-arms that root creation, and SaveSettingsFile writes it back to the fixed file name.
 */
using TelbeRen.ValiFrame.Logging;
using System;
using System.IO;
using System.Xml;

namespace TelbeRen.ValiFrame.Base
{
    public class VFPropertyOwner : VFBidirectionalLinkedList
    {
        /// <summary>
        /// The field initializer for m_properties runs before the base constructor, so the list
        /// already exists when it is named and added as a child here.
        /// </summary>
        public VFPropertyOwner(string name)
       : base(name)
        {
            this.Properties.Name = "Properties";
            this.Add(m_properties);
        }


        private VFObjectListForPropertyGrid m_properties = new VFObjectListForPropertyGrid();

        public VFObjectList Properties
        {
            get
            {
                return m_properties;
            }
        }

        private const string m_settingsFileName = "ValiFrame.xml";
        private static XmlDocument m_settings = new XmlDocument();
        /// <summary>
        /// A missing file only shows a message and still returns true, so startup continues with
        /// the empty document. False comes only when loading throws, which is logged. The relative
        /// file name is resolved against the current working directory.
        /// </summary>
        public static bool LoadSettingsFile()
        {
            try
            {
                if (!File.Exists(m_settingsFileName))
                {
                    const string message = "Could not find the file ValiFrame.xml. Starting with default settings.";
                    Services.UserInteraction.ShowMessage(message, "File Error", TelbeRen.ValiFrame.Base.UserInteraction.OptionsE.OK, TelbeRen.ValiFrame.Base.UserInteraction.IconE.Error);
                    return true;
                }
                // XmlDocument.Load replaces the document's content, including any root element
                // that Settings has just created.
                Settings.Load(m_settingsFileName);
            }
            catch (Exception ex)
            {
                VFLogger.Instance.Critical(ex);
                VFLogger.Instance.Critical("Failed to load settings file ValiFrame.xml");
                return false;
            }
            return true;
        }

        public static bool LoadSettingsFile(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    string message = "Could not find the file " + path + ". Starting with default settings.";
                    Services.UserInteraction.ShowMessage(message, "File Error", TelbeRen.ValiFrame.Base.UserInteraction.OptionsE.OK, TelbeRen.ValiFrame.Base.UserInteraction.IconE.Error);
                    return true;
                }
                Settings.Load(path);
            }
            catch (Exception ex)
            {
                VFLogger.Instance.Critical(ex);
                VFLogger.Instance.Critical("Failed to load settings file ValiFrame.xml");
                return false;
            }
            return true;
        }

        private static bool m_firstAccess = true;

        /// <summary>
        /// The root element is appended only on the first access after start or after
        /// ClearSettings, which m_firstAccess tracks.
        /// </summary>
        public static XmlDocument Settings
        {
            get
            {
                if (m_firstAccess)
                {
                    m_firstAccess = false;
                    XmlNode rootElement = m_settings.CreateElement("ValiFrame");
                    m_settings.AppendChild(rootElement);
                }
                return m_settings;
            }
        }

        public static void ClearSettings()
        {
            m_settings.RemoveAll();
            m_firstAccess = true;
        }

        public static bool SaveSettingsFile()
        {
            try
            {
                Settings.Save(m_settingsFileName);
            }
            catch (Exception ex)
            {
                VFLogger.Instance.Critical(ex);
                VFLogger.Instance.Critical("Failed to save settings file ValiFrame.xml");
                return false;
            }
            return true;
        }


    }
}
