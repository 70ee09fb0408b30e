using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Logging;


namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Basic calibration table functionality
    /// </summary>
    public abstract class VFCalTable
    {
        private VFString m_ExternalCalTableName;
        private VFInstrumentManager m_InstrumentManager;
        private bool m_SkipParameterChecks;
        private const string OfflineParameterName = "Offline";

        /// <summary>
        /// Clear all cal table parameters, data and initial data.
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// Clear initial cal data of this cal table instance.
        /// </summary>
        public abstract void ClearInitial();

        /// <summary>
        /// Export cal table data to a file
        /// </summary>
        /// <param name="fileName">Absolute path of the file</param>
        /// <returns></returns>
        public abstract bool ExportToTextFile(string fileName);

        /// <summary>
        /// Import cal table data from a file
        /// </summary>
        /// <param name="fileName">Absolute path of the file</param>
        /// <returns></returns>
        public abstract bool ImportFromTextFile(string fileName);

        /// <summary>
        /// Parse cal table data from a string
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public abstract bool FromString(string str);

        /// <summary>
        /// Does this cal table contain any data?
        /// </summary>
        public abstract bool ContainsData();

        /// <summary>
        /// Does this cal table contain any initial data?
        /// </summary>
        /// <returns></returns>
        public abstract bool ContainsInitialData();

        protected static ILogger Log
        {
            get { return VFLogger.Instance; }
        }

        /// <summary>
        /// These defaults hold until a file import or FromString overwrites them.
        /// </summary>
        private VFInteger m_Reserved     = new VFInteger("Reserved",             0);
        private DateTime  m_TimeStamp    = DateTime.Now;
        private VFLongInteger m_ExternalCalTableNumber = new VFLongInteger("External Cal Table Number", -1L);
        private VFString m_InternalCalTableName = new VFString("Internal Cal Table Name", "");
        private VFInteger m_CalTableType = new VFInteger("Cal Table Type", 12);

        public VFCalTable(string externalCalTableName)
        {
            Setup(externalCalTableName);
        }

        public VFCalTable(string externalCalTableName, VFInstrumentManager instrumentManager)
        {
            m_InstrumentManager = instrumentManager;
            Setup(externalCalTableName);
        }

        /// <summary>
        /// Set initial data with user-supplied string.
        /// </summary>
        /// <param name="name"></param>
        private void Setup(string name)
        {
            m_ExternalCalTableName = new VFString("External Cal Table Name", name);
            m_InternalCalTableName = new VFString("Internal Cal Table Name", name);

            // The name becomes a file name (Name + ".txt") on save and load, so characters that
            // are invalid in file names are rejected.
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                throw new ArgumentException("There are invalid characters in the cal table name '" + name +
                                            "'. Only characters that are valid in a file name are allowed.");
            }
        }

        public int Reserved        
        {
            get { return m_Reserved.Value; }
            set { m_Reserved.Value = value; }
        }
        /// <summary>
        /// Last time cal table data was generated. Set at the time of calibration.
        /// </summary>
        public DateTime   TimeStamp
        {
            get { return m_TimeStamp; }
            set { m_TimeStamp = value; }
        }

        /// <summary>
        /// Name of the cal table. Same as external cal table name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            // Name is the external name. Changing it changes the file name used by CalData, but
            // not InternalCalTableName.
            get { return ExternalCalTableName; }
            set { ExternalCalTableName = value; }
        }

        /// <summary>
        /// Name of the cal table. Same as internal cal table name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string ExternalCalTableName
        {
            get { return m_ExternalCalTableName.Value; }
            set { m_ExternalCalTableName.Value = value; }
        }

        /// <summary>
        /// Identification number of the cal table for VF_Kernel.exe
        /// </summary>
        protected long ExternalCalTableNumber
        {
            get { return m_ExternalCalTableNumber.Value; }
            set { m_ExternalCalTableNumber.Value = value; }
        }

        /// <summary>
        /// VF_Kernel.exe cal table name.
        /// </summary>
        /// <value>
        /// The name of the internal cal table.
        /// </value>
        public string InternalCalTableName
        {
            get { return m_InternalCalTableName.Value; }
            set { m_InternalCalTableName.Value = value; }
        }

        /// <summary>
        /// Dimensionality of calibration data as defined in VF_Kernel.exe
        /// </summary>
        public CalTableType TableType
        {
            get { return (CalTableType) m_CalTableType.Value; }
            set { m_CalTableType.Value = (int) value; }
        }

        /// <summary>
        /// Basic dimensionality of calibration data.
        /// </summary>
        /// <value>
        /// The basic type of the table.
        /// </value>
        public CalTableBasicType TableBasicType
        {
            get { return GetCalTableBasicType(TableType); }
        }

        /// <summary>
        /// List of all cal table parameters.
        /// </summary>
        protected List<VFString> m_ParameterList = new List<VFString>();

        public VFInstrumentManager InstrumentManager
        {
            get { return m_InstrumentManager; }
            set { m_InstrumentManager = value; }
        }

        /// <summary>
        /// Get cal table type directly from a text file without parsing all the calibration data.
        /// Used only for loading the cal table by CalTableStorageItem::Load
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="calTableType"></param>
        /// <param name="externalCalTableName"></param>
        /// <returns></returns>
        public static bool GetTypeFromTextFile(string fileName, out CalTableType calTableType, out CalTableBasicType calTableBasicType, out string externalCalTableName)
        {
            // Outputs get defaults first so that they are defined when false is returned.
            calTableType = CalTableType.NotDefined;
            calTableBasicType = CalTableBasicType.NotDefined;
            externalCalTableName = "Unknown"; //Default name
			
            try
            {
                // This relies on a fixed line layout: line 3 holds the external name and line 10
                // starts with the table type.
                StreamReader sr = new StreamReader(fileName);
                string line = sr.ReadLine();
                line = sr.ReadLine();
                string str = sr.ReadLine();
                externalCalTableName = str; //Set external cal table name
                line = sr.ReadLine();
                line = sr.ReadLine();
                line = sr.ReadLine();
                line = sr.ReadLine();
                line = sr.ReadLine();
                line = sr.ReadLine();
                str = sr.ReadLine();
                // Only the first two characters are used, parsed as a decimal number, e.g. "12..."
                // gives 12.
                calTableType = (CalTableType) Convert.ToInt32(str.Substring(0, 2));
                sr.Close();
                calTableBasicType = GetCalTableBasicType(calTableType);
            }
            catch (Exception e)
            {
                Log.Critical(e);
                Log.Critical("Could not get cal table info from text file \"" + fileName + "\"");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get cal table type directly from a cal table string without parsing all the calibration data.
        /// </summary>
        /// <param name="calTable"></param>
        /// <param name="calTableType"></param>
        /// <returns></returns>
        public static bool GetTypeFromCalTableString(string calTable, out CalTableType calTableType, out CalTableBasicType calTableBasicType)
        {
            calTableType = CalTableType.NotDefined;
            calTableBasicType = CalTableBasicType.NotDefined;
			
            try
            {
                var data = GetEntries(calTable);
                int n;
                // The position of the type entry depends on a version marker: with "version2" in
                // the first entry the type is the third entry, otherwise it is the second.
                if (data[0].Contains("version2"))
                {
                    n = 2;
                }
                else
                {
                    n = 1;
                }

                calTableType = (CalTableType) CalTableHexToInt(data[n]);
                calTableBasicType = GetCalTableBasicType(calTableType);
            }
            catch (Exception e)
            {
                Log.Critical(e);
                Log.Critical("Could not get cal table info from string \"" + calTable + "\"");
                return false;
            }

            return true;
        }

        protected static string[] GetEntries(string calTable)
        {
            // All leading and trailing parentheses are trimmed. Empty entries are dropped, so ",,"
            // does not shift the indexes of later entries.
            string tmpCalTable = calTable.Trim(new char[] {'(', ')'});
            return tmpCalTable.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
        }

        protected static int CalTableHexToInt(string str)
        {
            // Drops two leading characters and one trailing character, then parses the rest as
            // hex, e.g. a 5-character entry "abFFz" gives "FF", which is 255.
            string str2 = str.Substring(2, str.Length - 3);
            return int.Parse(str2, NumberStyles.HexNumber);
        }

        protected  uint CalTableHexToUnsignedInt(string str)           
        {                                      
            string str2 = str.Substring(2, str.Length-3);           
            return UInt32.Parse(str2, System.Globalization.NumberStyles.HexNumber);
        }                                               
        
        protected double CalTableFloatToDouble(string str)
        {
            string str2 = str.Substring(0, str.Length-1);
		    return Convert.ToDouble(str2);	        
        }                                         
        
        protected DateTime CalTableStringToDateTime(string str)
        {
            DateTime dt;
            if (DateTime.TryParse(str, out dt))
            {
                return dt;
            }
            // Unparsable text yields the current time instead of an error.
            return DateTime.Now;
        }

        protected string CalTableStringToString(string str)
        {
		    // Strips the first and last character. Input shorter than two characters throws.
		    return str.Substring(1, str.Length-2);	        
        }

        /// <summary>
        /// Any type not listed maps to NotDefined.
        /// </summary>
        protected static CalTableBasicType GetCalTableBasicType(CalTableType calTableType)
        {
            CalTableBasicType calTableBasicType;
            switch (calTableType)
            {
                case CalTableType.INT_VALUES:
                case CalTableType.FLOAT_VALUES:
                    calTableBasicType = CalTableBasicType.CalTable0dim;
                    break;
                case CalTableType.DAC_CAL1:
                case CalTableType.FLOAT_CAL1:
                case CalTableType.DAC_CAL1_UINT16:
                case CalTableType.DAC_CAL1_UINT32:
                    calTableBasicType = CalTableBasicType.CalTable1dim;
                    break;
                case CalTableType.DAC_CAL2:
                case CalTableType.FLOAT_CAL2:
                case CalTableType.DAC_CAL2_NEW:
                case CalTableType.DAC_CAL2_UINT16:
                case CalTableType.DAC_CAL2_UINT32:
                    calTableBasicType = CalTableBasicType.CalTable2dim;
                    break;
                default:
                    calTableBasicType = CalTableBasicType.NotDefined;
                    break;
            }
            return calTableBasicType;
        }

        /// <summary>
        /// Should parameter checks be skipped (e.g. skip instrument checks)?
        /// </summary>
        public bool SkipParameterChecks
        {
            get { return m_SkipParameterChecks; }
            set { m_SkipParameterChecks = value; }
        }

        protected void ImportLineToParameter(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return;
            }

            // The split happens only at the first colon, so "A: b:c" gives name "A" and value
            // "b:c". Lines with no colon, or with nothing before or after it, are ignored.
            var elements = line.Split(new[] { ":" }, 2, StringSplitOptions.RemoveEmptyEntries);

            if (elements.Length != 2)
            {
                return;
            }

            string parameterName = elements[0].Trim();
            string parameterValue = elements[1].Trim();
            AddParameter(parameterName, parameterValue);
        }

        /// <summary>
        /// Add a parameter to the cal table.
        /// </summary>
        /// <param name="name">Name of the parameter</param>
        /// <param name="value">Value of the parameter</param>
        public void AddParameter(string name, string value)
        {
            // An existing name (case-sensitive) is updated in place, which keeps the list order
            // and prevents duplicates.
            for (int i = 0; i < m_ParameterList.Count; i++)
            {
                if (m_ParameterList[i].Name == name)
                {
                    m_ParameterList[i].Value = value;
                    return;
                }
            }

            m_ParameterList.Add(new VFString(name, value));
        }

        /// <summary>
        /// Add a parameter to the cal table.
        /// </summary>
        public void AddParameter(VFString parameter)
        {
            for (int i = 0; i < m_ParameterList.Count; i++)
            {
                if (m_ParameterList[i].Name == parameter.Name)
                {
                    m_ParameterList[i].Value = parameter.Value;
                    return;
                }
            }

            m_ParameterList.Add(new VFString(parameter));
        }

        /// <summary>
        /// Clears all cal table parameters.
        /// </summary>
        public void ClearParameters()
        {
            m_ParameterList.Clear();
        }

        /// <summary>
        /// Copy all cal table parameters.
        /// </summary>
        /// <param name="parameters"></param>
        public void GetParameters(out List<VFString> parameters)
        {
            // Returns new VFString objects, so changes made by the caller do not reach this table.
            parameters = new List<VFString>(m_ParameterList.Count);
            foreach (VFString p in m_ParameterList)
            {
                parameters.Add(new VFString(p.Name, p.Value));
            }
        }

        /// <summary>
        /// Returns a single parameter with requested name or null if it doesn't exist.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public VFString GetParameter(string name)
        {
            foreach (VFString p in m_ParameterList)
            {
                if (name == p.Name)
                {
                    return new VFString(p);
                }
            }
            return null;
        }

        /// <summary>
        /// Sets value of a current cal table parameter with requested name, value if found.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void SetParameter(string name, string value)
        {
            // Unknown names are ignored; unlike AddParameter, nothing is added.
            foreach (VFString p in m_ParameterList)
            {
                if (name == p.Name)
                {
                    p.Value = value;
                    return;
                }
            }
        }

        /// <summary>
        /// Do the supplied parameters match our current parameters?
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public bool DoParametersMatch(IList<VFString> parameters)
        {
            // An empty list matches. Parameters this table lacks also count as matches (see
            // ContainsMatchingParameter).
            foreach (VFString param in parameters)
            {
                if (!ContainsMatchingParameter(param))
                {
                    return false;
                }
            }
            return true;
        }

        private bool NormalizeAndCompare(string input1, string input2)
        {
            var normalized1 = NormalizeInstrumentString(input1);
            var normalized2 = NormalizeInstrumentString(input2);
            return normalized1 == normalized2;
        }

        /// <summary>
        /// Leading apostrophes are stripped; stored values carry one, as SetOffline shows. The
        /// replacements map known compatible spellings to a single form. The first replacement
        /// inserts a vendor word that the next replacement then rewrites, so their order matters.
        /// </summary>
        private string NormalizeInstrumentString(string input)
        {
            var trimmedInput = input.TrimStart('\'');

            // Replacements of things that are known to not be an issue

            // Originally mixed AWG / PPG
            trimmedInput = trimmedInput.Replace("JBERT, N49", "Agilent N4903B J-BERT, N49");

            // Different driver names for Agilent/Keysight, compatible
            trimmedInput = trimmedInput.Replace("Agilent", "Keysight");

            // Original M8070A and existing M8070B are compatible
            trimmedInput = trimmedInput.Replace("M8070A", "M8070");
            trimmedInput = trimmedInput.Replace("M8070B", "M8070");

            return trimmedInput;
        }

        /// <summary>
        /// Does this cal table contain a parameter with a matching name and matching value?
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool ContainsMatchingParameter(VFString param)
        {
            VFString p = GetParameter(param.Name);

            if (p == null)
            {
                Log.Internal(Name + " data, parameter '" + param.Name + "' was not found.");
                return true; // parameter not found - ignore
            }

            if (NormalizeAndCompare(p.Value, param.Value))
            {
                return true;
            }

            Log.Warning(Name + " data is inconsistent. '" + p.Name + "' used for cal: " + p.Value + "; Current '" + param.Name + "': " + param.Value);
            return false;
        }

        /// <summary>
        /// Converts instruments to parameter strings for comparison
        /// </summary>
        /// <param name="instrument"></param>
        public static string InstrumentToParameter(IVFInstrument instrument)
        {
            return CalDataInstrument.InstrumentToParameter(instrument);
        }

        public static string MeasurementInstrumentToParameter(IVFInstrument instrument)
        {
            return CalDataInstrument.MeasurementInstrumentToParameter(instrument);
        }
        
        /// <summary>
        /// Declare this cal table as offline.
        /// </summary>
        /// <param name="isOffline"></param>
        public void SetOffline(bool isOffline)
        {
            // Stored as "'True" or "'False". IsOffline looks for the substring "True".
            AddParameter(OfflineParameterName, "'" + isOffline);
        }

        /// <summary>
        /// Is this an offline cal table?
        /// </summary>
        /// <returns></returns>
        public virtual bool IsOffline()
        {
            foreach (VFString p in m_ParameterList)
            {
                if (p.Name == OfflineParameterName)
                {
                    string value = p.Value;
                    // A substring test, so the leading apostrophe does not matter. The test is
                    // case-sensitive.
                    return value.Contains(true.ToString());
                }
            }

            return false; //Some (old) calibrations might not have this parameter at all
        }

        /// <summary>
        /// Only parameters that parse as three-field instrument strings are checked, and those
        /// naming instruments unknown to the manager are skipped. Returns false at the first
        /// mismatch.
        /// </summary>
        public bool CheckInstruments(VFInstrumentManager instrumentManager, bool verbose = true)
        {
            foreach (VFString p in m_ParameterList)
            {
                CalDataInstrument parsedInstrument;
                if (CalDataInstrument.TryParseCalibratedInstrument(p.Value, out parsedInstrument))
                {

                    // only check for instruments that the parsed parameter will be recognized as an instrument at all
                    if (!IsInstrumentKnown(instrumentManager, parsedInstrument.Name))
                    {
                        continue;
                    }

                    var matchingInstruments = instrumentManager.InstrumentInUseList.FindAll(instr => NormalizeAndCompare(parsedInstrument.Name, instr.Name));

                    // True when no in-use instrument has this name.
                    var anyMatchingInstrumentInList = matchingInstruments.Count == 0;

                    if (anyMatchingInstrumentInList)
                    {
                        LogInstrumentMismatch(verbose, p.Value, "not found");
                        return false;
                    }

                    if (!ContainsMatchingOnlineInstrument(matchingInstruments, parsedInstrument.Model, parsedInstrument.SerialNumber))
                    {
                        // The mismatch message reports only the first in-use instrument with that
                        // name.
                        LogInstrumentMismatch(verbose, p.Value, InstrumentToParameter(matchingInstruments[0]));
                        return false;
                    }

                }
            }

            return true;
        }

        private bool IsInstrumentKnown(VFInstrumentManager instrumentManager, string name)
        {
            var matchingInstrumentsInMap = instrumentManager.InstrumentList.FindAll(instr => NormalizeAndCompare(name, instr.Name));
            return matchingInstrumentsInMap.Count != 0;
        }

        private bool ContainsMatchingOnlineInstrument(List<IVFInstrument> matchingInstruments, string model, string serialNumber)
        {
            // allow connections to DoNotconnect devcies, because we just do not know their previous serial number or model
            var indexOfMatchingInstrument = matchingInstruments.FindIndex(instr => (NormalizeAndCompare(model, instr.Model) && serialNumber == instr.SerialNumber) || instr.DoNotConnect);

            return indexOfMatchingInstrument != -1;
        }

        private void LogInstrumentMismatch(bool verbose, string instrumentUsedForCal, string currentInstrument)
        {
            var message = Name + " data is inconsistent. Instrument used for cal: " + instrumentUsedForCal + "; Current instrument: " + currentInstrument;
            if (verbose)
            {
                Log.Warning(message);
            }
            else
            {
                Log.Internal(message);
            }
        }

        /// <summary>
        /// Cal table specific monotony check, virtual function which is implemented in the dev kernel files.
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckMonotony()
        {
            return true;
        }

        public virtual bool CheckInitialMonotony()
        {
            return true;
        }

        /// <summary>
        /// Check whether this cal table is valid for the supplied instruments and settings.
        ///
        /// True is returned only if following conditions are met:
        /// 1. Depending on allowEmtpy, there must be cal data (ContainsInitialData() == true) or it is allowed to not have cal data.
        /// 2. Monotony matches
        /// 3. If SkipParameterChecks is false:
        ///        Parameters matches isntruments and settings
        ///        There are internal instruments in manager, and those match this calibration and are currently in use.
        /// </summary>
        public virtual bool IsValid(IList<VFString> parameters, bool allowEmpty = false, bool verbose = true)
        {
            // 1.
            if (!ContainsInitialData())
            {
                return allowEmpty;
            }

            // 2.
            if (!CheckInitialMonotony())
            {
                return false;
            }

            // 3.
            if (SkipParameterChecks)
            {
                return true;
            }

            if (!DoParametersMatch(parameters))
            {
                return false;
            }

            if (m_InstrumentManager != null)
            {
                if (!CheckInstruments(m_InstrumentManager, verbose))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check whether this cal table is valid for any supplied instruments/settings.
        /// </summary>
        public bool IsValid(bool allowEmpty = false, bool verbose = true)
        {
            // An empty list makes the parameter comparison always pass, but the instrument check
            // still applies.
            return IsValid(new List<VFString>(0), allowEmpty, verbose);
        }

        /// <summary>
        /// Used after calibration to copy (initial) cal table data to 'initial' data of this instance.
        /// </summary>
        public virtual void CopyToInitialCalTable()
        {
        }
    }
}
