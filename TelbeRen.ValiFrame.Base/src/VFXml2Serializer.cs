using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Collections;
using Microsoft.Win32;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// This singleton class is used to serialize and deserialize instances of <see cref="VFObject"/> class. Serialization as in used as in your program is opened and started. The <see cref="VFObject"/> instances for example the <see cref="TestRunner"/> that handles the test scripts are deserialized (read from a file to initialize the values of all members).
    /// The values of the <see cref="VFObject"/> are serialized (written to a file) as the program is closed.
    /// </summary>
    public class VFXml2Serializer
    {
        /// <summary>
        /// Gets the only instance of this class.
        /// </summary>
        public static VFXml2Serializer Instance { get { return m_LazyInstance.Value; } }

        /// <summary>
        /// This is the setting file name inclusive extension.
        /// </summary>
        const string m_VSetFileName = "ValiFrame.vset";

        /// <summary>
        /// m_Settings is the working document that Load and Save read and write. m_RegistrySettings
        /// is the registry-derived base, kept apart so it can be cloned again.
        /// </summary>
        XmlDocument m_Settings = new XmlDocument();
        XmlDocument m_RegistrySettings = new XmlDocument();
        string m_SettingFilePath = "";

        /// <summary>
        /// Set only by the outermost SaveRecursive call, so nested calls can tell they are inside
        /// one save.
        /// </summary>
        private bool m_TransactionInProgress = false;

        /// <summary>
        /// Runtime IDs already visited during one Load or Save; it is null outside those calls.
        /// This stops an object that is reachable twice, or through a cycle, from being processed
        /// again.
        /// </summary>
        List<long> m_ProcessedItemsList;

        /// <summary>
        /// Gets the common setting file path.
        /// </summary>
        public string GetSettingsFilePathCommon()
        {
            return Path.Combine(VFDirectories.SettingsCommon(), m_VSetFileName);
        }

        private string GetSettingsFilePath(string path)
        {
            // A rooted path with an extension is taken as the file itself. A rooted path without
            // one is a directory that gets the default file name. A relative path throws.
            if (Path.IsPathRooted(path) && Path.HasExtension(path))
            {
                return path;
            }
            else if (Path.IsPathRooted(path))
            {
                return Path.Combine(path, m_VSetFileName);
            }
            else
            {
                throw new Exception("Invalid settings file path '" + path + "'. Path has to be rooted.");
            }
        }

        /// <summary>
        /// Loads local settings.
        /// </summary>
        /// <param name="path"></param>
        public void LoadSettingsFile(string path)
        {
            m_SettingFilePath = GetSettingsFilePath(path);
            LoadSettingsFileInternal(m_SettingFilePath);
        }
        /// <summary>
        /// Loads the common settings file.
        /// </summary>
        public void LoadSettingsFileCommon()
        {
            // Load registry key first to act as a base
            EnsureRegistrySettingsAreLoaded();
            m_Settings = new XmlDocument();
            // The registry settings are the base. Line 649 only replaces them if the common file
            // exists, so without the file m_Settings stays a registry copy.
            m_Settings = (XmlDocument)m_RegistrySettings.Clone();
            LoadSettingsFileInternal(GetSettingsFilePathCommon());
        }

        private void LoadSettingsFileInternal(string path)
        { 
            EnsureRegistrySettingsAreLoaded();
            
            // A missing file creates its directory so a later save can write there. m_Settings is
            // left as it was.
            if (File.Exists(path)==false)
            {
                //Generate intended filedir
                string pathFile = new FileInfo(path).DirectoryName;
                //If not existing
                if (!Directory.Exists(pathFile))
                {
                    //Create it
                    Directory.CreateDirectory(pathFile);
                }
                else
                {
                    //do nothing, file and directory exists
                }
            }
            else
            {
                XmlDocument newSetting = new XmlDocument();
                try
                {
                    // A file that fails to load is logged and left empty. MergeSettings then gets
                    // a null root and keeps a copy of the base.
                    newSetting.Load(path);
                }
                catch (Exception ex)
                {
                    TelbeRen.ValiFrame.Logging.VFLogger.Instance.Critical("Failed to load settings file '" + path + ".", ex);
                }

                // The merge starts again from the registry base, so settings from a previously
                // loaded file are not carried over.
                m_Settings = (XmlDocument)m_RegistrySettings.Clone();
                MergeSettings(newSetting);
            }
        }

        private void EnsureRegistrySettingsAreLoaded()
        {
            // Load registry key first to act as a base
            if (m_RegistrySettings.ChildNodes == null || m_RegistrySettings.ChildNodes.Count == 0)
            {
                // LiteShell might not be installed
                try
                {
                    m_RegistrySettings.LoadXml(LoadXmlFromRegistry(VFObject.RegistryRootKey));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        private void MergeSettings(XmlDocument newSetting)
        {
            XmlNode mergedXmlNode = MergeSettings(newSetting.DocumentElement, m_Settings.DocumentElement);

            // A null result only happens when both roots are null.
            if (mergedXmlNode == null)
            {
                m_Settings = newSetting;
            }
            else
            {
                XmlDocument mergedDocument = new XmlDocument();
                XmlDeclaration xmldecl = mergedDocument.CreateXmlDeclaration("1.0", "utf-8", "yes");
                mergedDocument.AppendChild(xmldecl);

                // The merged node can come from a different document, so it must be imported
                // before it is appended.
                XmlNode importedNode = mergedDocument.ImportNode(mergedXmlNode, true);
                mergedDocument.AppendChild(importedNode);

                m_Settings = mergedDocument;
            }
        }

        /// <summary>
        /// The file's values override the base. Folders merge child by child; a non-folder matching
        /// node is taken whole from the file. A side that is missing gives a deep copy of the other
        /// side.
        /// </summary>
        private XmlNode MergeSettings(XmlNode xmlNode, XmlNode baseXmlNode)
        {
            if(baseXmlNode == null && xmlNode == null)
            {
                return null;
            }

            if(baseXmlNode == null)
            {
                return xmlNode.CloneNode(true);
            }

            if(xmlNode == null)
            {
                return baseXmlNode.CloneNode(true);
            }

            // Nodes match by element name and first attribute value; see AreSameXmlNode.
            if(baseXmlNode.Name == "Folder")
            {
                XmlNode mergedFolder = baseXmlNode.CloneNode(false);

                foreach(XmlNode baseChild in baseXmlNode.ChildNodes)
                {
                    if(baseChild.Name == "Folder")
                    {
                        // New settings might not have a base child
                        bool baseChildExistsInNewSettings = false;
                        
                        foreach(XmlNode xmlChild in xmlNode.ChildNodes)
                        {
                            if(AreSameXmlNode(baseChild, xmlChild))
                            {
                                XmlNode mergedChild = MergeSettings(xmlChild, baseChild);

                                if(mergedChild != null)
                                {
                                    mergedFolder.AppendChild(mergedChild);
                                }

                                baseChildExistsInNewSettings = true;
                                break;
                            }
                        }

                        if(!baseChildExistsInNewSettings )
                        {
                            // Copy base child into merged settings if not found in the new settings
                            mergedFolder.AppendChild(baseChild.CloneNode(true));
                        }
                    }
                    else
                    {
                        // For non-folder base children, the search starts from the file folder's
                        // first child, and line 811 scans that node's siblings for a match. If the
                        // file folder has no children, the base child is copied unchanged.
                        XmlNode mergedChild = MergeSettings(xmlNode.FirstChild, baseChild);

                        if(mergedChild != null)
                        {
                            mergedFolder.AppendChild(mergedChild);
                        }
                    }
                }

                // Second pass: children that exist only in the file are appended after all
                // base-derived children. Merged output therefore keeps the base order first.
                foreach(XmlNode xmlChild in xmlNode.ChildNodes)
                {
                    bool xmlChildExistsInBaseNode = false;

                    foreach (XmlNode baseChild in baseXmlNode.ChildNodes)
                    {
                        if (AreSameXmlNode(xmlChild, baseChild))
                        {
                            xmlChildExistsInBaseNode = true;
                            break;
                        }
                    }

                    if (!xmlChildExistsInBaseNode)
                    {
                        // Imported into m_Settings so the node belongs to the document the merged
                        // folder is built against.
                        XmlNode xmlChildInMergedNode = m_Settings.ImportNode(xmlChild, true);
                        mergedFolder.AppendChild(xmlChildInMergedNode);
                    }
                }

                return mergedFolder;
            }

            // The only differences are in properties so just return the new settings since they overrule the base settings. 
            foreach(XmlNode xmlChild in xmlNode.ParentNode.ChildNodes)
            {
                if(AreSameXmlNode(xmlChild, baseXmlNode))
                {
                    XmlNode newSetting = m_Settings.ImportNode(xmlChild, true);
                    return newSetting;
                }
            }

            return baseXmlNode.CloneNode(true);
        }

        /// <summary>
        /// Saves local settings.
        /// </summary>
        public void SaveSettingsFile()
        {
            SaveSettingsFileInternal(m_Settings, m_SettingFilePath);
        }
        /// <summary>
        /// Saves the common settings file.
        /// </summary>
        public void SaveSettingsFileCommon()
        {
            // The copy is trimmed so the in-memory settings keep the removed nodes.
            lock (m_Settings)
            {
                XmlDocument localSettings = (XmlDocument)m_Settings.Clone();
                if (localSettings.FirstChild != null)
                {
                    //Remove not global settings
                    RemoveNode("Families", localSettings.DocumentElement);
                    RemoveNode("Stations", localSettings.DocumentElement);
                    //Remove local settings
                    RemoveNode("Log List View Visible", localSettings.DocumentElement);
                    RemoveNode("Window Position", localSettings.DocumentElement);
                }
                SaveSettingsFileInternal(localSettings, GetSettingsFilePathCommon());
            }
        }
        /// <summary>
        /// Saves settings file.
        /// </summary>
        /// <param name="settings"><see cref="XmlDocument"/></param>
        /// <param name="path">is the path of the to be saved file</param>
        private void SaveSettingsFileInternal(XmlDocument settings, string path)
        {
            try
            {
                // Locks the document being saved. Through SaveSettingsFileCommon this is a clone,
                // not m_Settings.
                lock (settings)
                {
                    try
                    {
                        SaveIfValid(settings, path);
                    }
                    catch (IOException)
                    {
                        // One retry after 600 ms for IO errors such as the file being in use. A
                        // second failure, or any other error, is logged and not rethrown.
                        System.Threading.Thread.Sleep(600);

                        SaveIfValid(settings, path);
                    }

                }
            }
            catch (Exception ex)
            {
                TelbeRen.ValiFrame.Logging.VFLogger.Instance.Critical(ex);
                TelbeRen.ValiFrame.Logging.VFLogger.Instance.Critical("Failed to save settings file " + path);
            }
        }

        private void SaveIfValid(XmlDocument settings, string path)
        {
            // A document with no nodes deletes the file instead of writing an empty one.
            if (settings.FirstChild != null) //if  document contains data
            {
                //save file
                settings.Save(path);
                VFFileSystem.ChangeFileRightsToEveryone(path);
            }
            else //else
            {
                if (File.Exists(path)) //if file exists
                    File.Delete(path); //delete file
            }

        }

        /// <summary>
        /// Searches direct children only, comparing the first attribute value, not the attribute
        /// named "name".
        /// </summary>
        private XmlNode GetSettingsFileNode(string folderName, XmlNode parentNode)
        {
            foreach (XmlNode xmlElement in parentNode.ChildNodes)
            {
                if (xmlElement.Name == "Folder" || xmlElement.Name == "Property")
                {
                    if (xmlElement.Attributes.Count>0 && xmlElement.Attributes[0].Value == folderName)
                    {
                        return xmlElement;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes every Folder or Property child whose first attribute equals folderName, and
        /// recurses into the others.
        /// </summary>
        private void RemoveNode(string folderName, XmlNode xmlElement)
        {
            foreach (XmlNode childNode in xmlElement.ChildNodes.Cast<XmlNode>().ToList())
            {
                if (childNode.Name == "Folder" || childNode.Name == "Property")
                {
                    if (childNode.Attributes.Count > 0 && childNode.Attributes[0].Value == folderName)
                    {
                        xmlElement.RemoveChild(childNode);
                    }
                    else
                    {
                        RemoveNode(folderName, childNode);
                    }
                }
            }
        }

        /// <summary>
        /// Removes singular instruments of all stations but the one for a specified station
        /// </summary>
        public void RemoveStationsInstrumentsFromXmlExcept(string stationName)
        {
            // A blank station name keeps every station's instruments.
            if (String.IsNullOrWhiteSpace(stationName))
                return;

            //Get valiFrame folder
            XmlNode mainnode = m_Settings.DocumentElement;
            //Get settingsFile node
            XmlNode xmlElement = GetSettingsFileNode("Stations", mainnode);
            //if it exists
            if (xmlElement != null)
            {
                //For all childnodes
                foreach (XmlNode stationfolderNode in xmlElement.ChildNodes.Cast<XmlNode>().ToList())
                {
                    //if it is not a station with singular instruments
                    if (stationfolderNode.Attributes.Count > 0 && stationfolderNode.Attributes[0].Value != stationName)
                    {
                        //Get instruments
                        XmlNode singularInstrumentsFolder = GetSettingsFileNode("Instruments", stationfolderNode);
                        //if it exists
                        if (singularInstrumentsFolder != null && singularInstrumentsFolder.ChildNodes.Count > 0)
                        {
                            //remove all childnodes
                            singularInstrumentsFolder.RemoveAll();
                            //remove the whole node
                            stationfolderNode.RemoveChild(singularInstrumentsFolder);

                        }
                    }
                    //if no info is stored anymore
                    if (stationfolderNode.Attributes.Count == 0 && stationfolderNode.ChildNodes.Count==0)
                    {
                        //remove it
                        xmlElement.RemoveChild(stationfolderNode);
                    }
            }
        }
        }

        /// <summary>
        /// Loads a <see cref="VFObject"/> based on the object name an optionally the parent key filter.
        /// </summary>
        /// <param name="obj"><see cref="VFObject"/></param>
        /// <param name="parentKeyName">In some complicated cases the parent key might be required to clearly identify the object in the xml file.</param>
        public void Load(VFObject obj, string parentKeyName)
        {
            m_ProcessedItemsList = new List<long>();
            LoadRecursive(obj, parentKeyName);
            m_ProcessedItemsList = null;
        }

        private void LoadRecursive(VFObject obj, string parentKeyName)
        {
            // Outside Load or Save the list is null, so no duplicate check happens.
            if (m_ProcessedItemsList != null)
            {
                if (m_ProcessedItemsList.Contains(obj.UniqueRuntimeID))
                    return;
                m_ProcessedItemsList.Add(obj.UniqueRuntimeID);
            }


            if (obj is VFObjectList)
            {
                LoadObjectList((VFObjectList)obj, parentKeyName);
                return;
            }
            else
            {
                LoadObject(obj, parentKeyName);
            }
        }

        /// <summary>
        /// The default text is captured before loading so a failed parse can put the object back to
        /// it.
        /// </summary>
        private void LoadObject(VFObject obj, string parentKeyName)
        {
            // Default string used if no serialized settings is found
            string defaultString = obj.ToSerializationString();
            // Load serialized string
            var selectedXmlNode = m_Settings.SelectSingleNode(GetSettingsNodePath(obj.Name, parentKeyName));
            if (selectedXmlNode != null)
            {
                var serializedString = selectedXmlNode.InnerText;
                // Check if serialized string has any content
                if (serializedString.Length > 0)
                {
                    if(!obj.FromString(serializedString))
                    {
                        // This might occur if serialization format has changed. Return to default string in an attempt to make sure the object isn't left in a half initialized state.
                        obj.FromString(defaultString);
                        TelbeRen.ValiFrame.Logging.VFLogger.Instance.Critical("Could not initialize object \"" + obj.Name + "\" content from settings file string \"" + serializedString + "\"");
                    }
                }
            }
        }

        private void LoadObjectList(VFObjectList obj, string parentKeyName)
        {
            //for all members
            foreach (VFObject v in obj)
            {
                if (v == null)
                    continue;
                string path;
                // "/" is used here and "\\" in Save. The path builders turn both into "/", so the
                // two resolve the same.
                if (parentKeyName.Length > 0)
                    path = parentKeyName + "/" + obj.Name;
                else
                    path = obj.Name;
                LoadRecursive(v, path); //load object items
            }
        }

        /// <summary>
        /// Saves a <see cref="VFObject"/> based on the object name an optionally the parent key filter.
        /// </summary>
        /// <param name="obj"><see cref="VFObject"/></param>
        /// <param name="parentKeyName">In some complicated cases the parent key might be required to clearly identify the object in the xml file.</param>
        public void Save(VFObject obj, string parentKeyName)
        {
            m_ProcessedItemsList = new List<long>();
            SaveRecursive(obj, parentKeyName);
            m_ProcessedItemsList = null;
        }

        private void SaveRecursive(VFObject obj, string parentKeyName)
        {
            if (m_ProcessedItemsList != null)
            {
                if (m_ProcessedItemsList.Contains(obj.UniqueRuntimeID))
                    return;
                m_ProcessedItemsList.Add(obj.UniqueRuntimeID);
            }


            // Only the outermost call clears the flag. The finally block also clears it after the
            // early return and after exceptions.
            bool isLocalTransactionStarter = false;
            if (!m_TransactionInProgress)
            {
                m_TransactionInProgress = true;
                isLocalTransactionStarter = true;
            }
            try
            {
                if (obj is VFObjectList)
                {
                    SaveObjectList((VFObjectList)obj, parentKeyName);
                    return;
                }
                else
                {
                    SaveObject(obj, parentKeyName);
                }
            }
            finally
            {
                if(isLocalTransactionStarter)
                    m_TransactionInProgress = false;
            }
        }

        private void SaveObjectList(VFObjectList obj, string parentKeyName)
        {
            //generate path to item
            string path;
            if (parentKeyName.Length > 0)
                path = parentKeyName + "\\" + obj.Name;
            else
                path = obj.Name;

            //find object folder
            XmlNode itemFolder = m_Settings.SelectSingleNode(GetSettingsNodePathFolder(path));
            //if folder does not exist
            if (itemFolder == null)
            {
                CreateMainNodeIfMissing();

                //create folder
                XmlElement newPropertyFolder = m_Settings.CreateElement("Folder");
                //Set folder name and add to folder
                XmlAttribute newName = m_Settings.CreateAttribute("name");
                newName.Value = obj.Name;
                newPropertyFolder.SetAttributeNode(newName);

                //find parent folder 
                XmlNode parentFolder = m_Settings.SelectSingleNode(GetSettingsNodePathFolder(parentKeyName));
                //if parent does not exist
                if (parentFolder == null)
                {
                    //create parent
                    parentFolder = CreateParentNode(parentKeyName);
                }

                //add new folder to parent folder
                parentFolder.AppendChild(newPropertyFolder);


            }

            //for all members


            foreach (VFObject v in obj)
            {
                if (v != null)
                {
                    //check ListstorageMode
                    bool skipSaving = false;
                    // In ExternalProperties mode, only members flagged SaveProperty, or named
                    // "Properties", are written.
                    if (obj.ListStorageMode == ListStorageModeType.ExternalProperties && !v.SaveProperty && v.Name != "Properties") skipSaving = true;
                    if (!skipSaving) SaveRecursive(v, path); //save object items
                }
            }
        }

        /// <summary>
        /// Creates the main node of a document that has none, so a save into an empty document has a root.
        /// </summary>
        private void CreateMainNodeIfMissing()
        {
            if (m_Settings.DocumentElement == null)
            {
                XmlElement rootFolder = m_Settings.CreateElement("Folder");
                rootFolder.SetAttribute("name", "ValiFrame");
                m_Settings.AppendChild(rootFolder);
            }
        }

        private void SaveObject(VFObject obj, string parentKeyName)
        {
            //find setting
            XmlNode itemFolder = m_Settings.SelectSingleNode(GetSettingsNodePath(obj.Name, parentKeyName));//folder with name obj.Name
            //if setting doesn't exist
            if (itemFolder == null)
            {
                CreateMainNodeIfMissing();

                //create setting
                XmlNode xmlElement = null;

                //if parent is valid
                if (parentKeyName.Length > 0)
                {
                    //find parent folder 
                    xmlElement = m_Settings.SelectSingleNode(GetSettingsNodePathFolder(parentKeyName));
                    //if parent does not exist
                    if (xmlElement == null)
                    {
                        //create parent
                        xmlElement = CreateParentNode(parentKeyName);
                    }
                }
                //if parent is invalid
                if (xmlElement == null)
                {
                    //use xml document root
                    xmlElement = m_Settings.DocumentElement;
                }

                //create setting
                XmlNode newProperty = m_Settings.CreateElement("Property");
                XmlAttribute newName = m_Settings.CreateAttribute("name");
                newProperty.Attributes.Append(newName);
                newProperty.Attributes[0].Value = obj.Name;
                newProperty.InnerText = obj.ToSerializationString();
                xmlElement.AppendChild(newProperty);
            }
            else//setting exists
            {
                //modify setting
                itemFolder.InnerText = obj.ToSerializationString();
            }
        }

        /// <summary>
        /// Creates a parent node in the path <see cref="XmlNode"/>, independent whether any of the parent nodes exists or not.
        /// </summary>
        private XmlNode CreateParentNode(string path)
        {
            //split path
            string[] folderName = path.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            //set default values
            string parentName = "";
            string newFolderName = "";
            //for all folder names
            for (int i = 0; i < folderName.Length; i++)
            {
                newFolderName = newFolderName + folderName[i] + "/";
                //find folder
                XmlNode item = m_Settings.SelectSingleNode(GetSettingsNodePathFolder(newFolderName));
                //if folder doesn't exist
                if (item == null)
                {
                    //create node
                    XmlElement newPropertyFolder = m_Settings.CreateElement("Folder");
                    //Set name and add to folder
                    XmlAttribute newName = m_Settings.CreateAttribute("name");
                    newName.Value = folderName[i];
                    newPropertyFolder.SetAttributeNode(newName);

                    //Find parent
                    XmlNode parent = m_Settings.SelectSingleNode(GetSettingsNodePathFolder(parentName));
                    //if parent exists
                    if (parent != null)
                    {
                        //add node
                        parent.AppendChild(newPropertyFolder);
                    }
                }
                parentName = newFolderName;
            }

            //return foldernode for path
            return m_Settings.SelectSingleNode(GetSettingsNodePathFolder(path));
        }

        /// <summary>
        /// Gets settings node path for a certain <see cref="VFObject"/>.
        /// </summary>
        /// <param name="nodeName"><see cref="VFObject.Name"/> of which the <see cref="VFObject"/> a settings node is to be found in the parent key path</param>
        /// <param name="parentKeyName">is the parent key path. As in \\property0\\vobject1\\parentKeyName\\ </param>
        private string GetSettingsNodePath(string nodeName, string parentKeyName)
        {
            //Replace \\ with /
            parentKeyName = parentKeyName.Replace("\\", "/");
            //Create the string builder start string to gather information
            StringBuilder settingPath = new StringBuilder();
            // the first node in the settings file contains all information
            settingPath.Append("Folder[@name='ValiFrame']/");
            //if the parent key is not empty
            if (string.IsNullOrEmpty(parentKeyName) == false)
            {
                //split the path
                string[] folderNames = parentKeyName.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                //loop all subpaths
                foreach (string foldername in folderNames)
                {
                    //append subpath
                    settingPath.Append("Folder[@name='" + foldername + "']/");
                }
            }

            //At the end the property with name obj.Name is referenced. Meaning its values will be returned
            settingPath.Append("Property[@name='" + nodeName + "']");
            //return result
            return settingPath.ToString();
        }

        /// <summary>
        /// Gets settings node path for a certain <see cref="VFObject"/> list.
        /// </summary>
        private string GetSettingsNodePathFolder(string parentKeyName)
        {
            //get parentkeyname
            string result = parentKeyName;

            //Replace all \\ with /
            result = result.Replace("\\", "/");

            //Path is the parent key
            StringBuilder settingPath = new StringBuilder();

            //the main valiframe folder // the first node in the settings file contains all information
            settingPath.Append("Folder[@name='ValiFrame']/");

            //split the path to parentkeyname
            string[] foldernames = result.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            //for all parts
            foreach (string fname in foldernames)
            {
                //append subpath
                settingPath.Append("Folder[@name='" + fname + "']/");
            }

            //trim result and return
            return settingPath.ToString().TrimEnd(new char[] { '/' });
        }   

        private string RemoveStringFromRightEnd(string inString, string removePart)
        {
            inString = inString.Trim();
            // The match is case-insensitive in the current culture. ("Abc.XML ", ".xml") gives
            // "Abc".
            if (inString.EndsWith(removePart, StringComparison.CurrentCultureIgnoreCase))
                return inString.Substring(0, inString.Length - removePart.Length).Trim();
            return inString;
        }

        /// <summary>
        /// Saved settings to a standalone file independent of the currently opened settings file.
        /// </summary>
        /// <param name="settings"><see cref="VFLogic"/></param>
        /// <param name="filename">is the filename for storing the settings at.</param>
        public void SaveStandaloneFile(VFObject settings, string filename)
        {
            //Generate intended filedir
            string path = new FileInfo(filename).DirectoryName;
            //create path to file
            Directory.CreateDirectory(path);
            //set rights
            VFFileSystem.ChangeFileRightsToEveryone(path);

            //Keep the working settings to restore them afterwards
            XmlDocument previousSettings = m_Settings;
            //Create standalone xml
            m_Settings = new XmlDocument();
            //Create main node
            XmlElement xmlElement = m_Settings.CreateElement("Folder");
            //Set folder name and add to folder
            XmlAttribute newName = m_Settings.CreateAttribute("name");
            newName.Value = "ValiFrame";
            xmlElement.SetAttributeNode(newName);
            m_Settings.AppendChild(xmlElement);

            //save settings
            Save(settings, "");

            //Save document
            SaveSettingsFileInternal(m_Settings, filename);
            //Restore working settings
            m_Settings = previousSettings;
        }
        /// <summary>
        /// Loads settings from a standalone file independent of the currently opened settings file.
        /// </summary>
        /// <param name="settings">is a <see cref="VFLogic"/>.</param>
        /// <param name="filename">is the filename for loading the settings from.</param>
        public void LoadStandaloneFile(VFObject settings, string filename)
        {
            // Replaces the working document and records the file path, so a later SaveSettingsFile
            // writes back to this file. Load errors propagate to the caller.
            m_Settings = new XmlDocument();
            m_Settings.Load(filename);
            //Store filepath
            m_SettingFilePath = filename;

            Load(settings, "");
        }
        
        #region Instruments and stations
        /// <summary>
        /// Loads instrument dll file names and their storage locations from the settings file.
        /// </summary>
        /// <param name="parentKey"></param>
        /// <param name="dllFileNames"></param>
        /// <param name="offlineFlags"></param>
        /// <param name="registryKeyNames"></param>
        /// <param name="descriptions"></param>
        public void LoadInstruments(string parentKey, ref IList<String> dllFileNames, ref IList<bool> offlineFlags, ref IList<string> registryKeyNames, ref IList<string> descriptions)
        {
            // Folders are read in the order Instrument0, Instrument1, up to the folder count. With
            // folders Instrument0 and Instrument2, only Instrument0 is read.
            XmlNodeList selectedXmlNodes = m_Settings.SelectNodes(GetSettingsNodePathFolder(parentKey) + "/Folder");
            for (int i = 0; i < selectedXmlNodes.Count; i++)
            {
                foreach (XmlNode node in selectedXmlNodes)
                {
                    if ("Instrument" + i.ToString() == node.Attributes[0].Value)
                    {
                        dllFileNames.Add(TryReadXmlProperty(node, "Dll", ""));
                        // A missing Offline property counts as offline. Text other than true or
                        // false throws FormatException.
                        offlineFlags.Add(Boolean.Parse(TryReadXmlProperty(node, "Offline", "true")));
                        descriptions.Add(TryReadXmlProperty(node, "Description", ""));
                        string subpath = parentKey + "/" + node.Attributes["name"].Value;

                        registryKeyNames.Add((subpath).Replace("\\", "/"));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A missing property yields defaultText; an existing empty property yields "".
        /// </summary>
        private string TryReadXmlProperty(XmlNode node, string propertyName, string defaultText)
        {
            if (node.SelectSingleNode("Property[@name='" + propertyName + "']") == null)
                return defaultText;
            return node.SelectSingleNode("Property[@name='" + propertyName + "']").InnerText;
        }

        #endregion

        #region Registry functions
        private string LoadXmlFromRegistry(string m_RegistryRootKey)
        {
            string path = m_RegistryRootKey;
            // A 64-bit process reads the 32-bit registry view. The replacement is case-sensitive
            // and only matches "SOFTWARE".
            if (Environment.Is64BitProcess)
                path = m_RegistryRootKey.Replace("SOFTWARE", @"SOFTWARE\Wow6432Node");
            RegistryKey regkey = Registry.LocalMachine.OpenSubKey(path);
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter xw = new XmlTextWriter(stringWriter);
            xw.Formatting = Formatting.Indented;
            xw.WriteStartDocument();
            ConvertRegistryToXml2(xw, regkey, "ValiFrame");
            xw.WriteEndDocument();
            xw.Close();
            string xml = stringWriter.GetStringBuilder().ToString();
            return xml;
        }

        /// <summary>
        /// Convert from registry to XML
        /// </summary>
        /// <param name="key">Registry hive/key to analyze</param>
        private void ConvertRegistryToXml2(XmlTextWriter m_XmlWriter, RegistryKey key, string currentKeyName)
        {
            // A missing key writes nothing, so the whole subtree is absent from the XML.
            if (m_XmlWriter == null || key == null)
                return;

            // Each key becomes a Folder and each value a Property, with the value's ToString() as
            // its text.
            m_XmlWriter.WriteStartElement("Folder");
            m_XmlWriter.WriteAttributeString("name", currentKeyName);

            string[] names;

            // read info
            string[] vnames = key.GetValueNames();
            foreach (string name in vnames)
            {
                m_XmlWriter.WriteStartElement("Property");
                m_XmlWriter.WriteAttributeString("name", name);
                // write text
                m_XmlWriter.WriteString(key.GetValue(name).ToString());
                m_XmlWriter.WriteEndElement();
            }
            // read subkeys
            names = key.GetSubKeyNames();
            foreach (string name in names)
            {
                //create new folder
                ConvertRegistryToXml2(m_XmlWriter, key.OpenSubKey(name), name);
            }
            //close current folder
            m_XmlWriter.WriteEndElement();
        }

        

        #endregion

        #region Variables
        /// <summary>
        /// Lazy creates the single instance on first access, and its default mode is thread-safe.
        /// </summary>
        private static readonly Lazy<VFXml2Serializer> m_LazyInstance = new Lazy<VFXml2Serializer>(() => new VFXml2Serializer());

        private VFXml2Serializer()
        {
        }
        #endregion
        /// <summary>
        /// Compares 2 <see cref="XmlNode"/> instances. True if type and name are equal otherwise false.
        /// </summary>
        private static bool AreSameXmlNode(XmlNode nodeA, XmlNode nodeB)
        {
            // Nodes without attributes compare as "", so two unnamed nodes with the same element
            // name count as the same.
            return nodeA.Name == nodeB.Name && GetFirstAttribute(nodeA) == GetFirstAttribute(nodeB);
        }

        /// <summary>
        /// Gets first attribute in <see cref="XmlNode"/>.
        /// </summary>
        private static string GetFirstAttribute(XmlNode node)
        {
            if (node == null || node.Attributes == null || node.Attributes.Count == 0)
                return "";

            return node.Attributes[0].Value;
        }
    }
}
