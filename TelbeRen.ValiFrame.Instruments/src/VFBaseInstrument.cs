/*
 * Abstract base for instrument drivers that keeps identification values and connection settings as
 * named VF values and supplies default behaviour for subclasses to override. The constructor
 * registers the identification values with Add, and registers the DLL name, offline flag, address
 * and timeout in Properties with SaveProperty set. GetSettings loads settings from a registry key
 * and records that key in RegistryParentKey, which is where the parameterless StoreSettings
 * writes. Connection and instrument operations here only record values or return success. Revision
 * checking picks the RequiredRevisions entry for the current Model and compares dotted version
 * strings part by part through CompareVersion and CompareSubversions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Instrument componenet class
    /// </summary>
    public abstract class VFBaseInstrument : VFComponentClass, IVFInstrument
    {
        #region Data members

        /// <summary>
        /// Returned by Connected; no code in this class sets it to true, so CheckInstrumentRevision
        /// accepts any revision until a subclass sets it.
        /// </summary>
        protected bool m_Connected = false;
        /// <summary>
        /// These connection flags are read-only through their properties, so only subclasses can
        /// change the defaults (false, false, empty, true).
        /// </summary>
        protected bool m_ConnectionCheckSequentialRequired = false;
        protected bool m_ConnectionOnDemandAllowed = false;
        protected string m_Options = "";
        protected bool m_ConnectionAtStartupRequired = true;

        /// <summary>
        /// Saved only by StoreSettings(string); GetSettings never loads it back.
        /// </summary>
        private VFString m_dllName = new VFString("Dll", "");
        /// <summary>
        /// Defaults to true, so an instrument counts as offline until the setting is loaded or
        /// changed.
        /// </summary>
        protected VFBoolean m_DoNotConnect = new VFBoolean("Offline", true);
        protected VFString m_address = new VFString("Address", "Unknown"); // Address how to communicate with the equipment
        protected VFString m_description = new VFString("Description", "Unknown");
        /// <summary>
        /// Thirty seconds until GetSettings or Connect replaces it.
        /// </summary>
        protected VFTimeSpan m_timeOut  = new VFTimeSpan("Timeout", TimeSpan.FromSeconds(30));
        protected VFString m_model = new VFString("Model", "Unknown");

        protected VFString m_company = new VFString("Company", "Unknown");
        protected VFString m_driverRevision = new VFString("Driver Revision", "Unknown");
        protected VFString m_instrumentRevision = new VFString("Instrument Revision", "Unknown");
        /// <summary>
        /// Both lists are handed out by reference through SubProductNumbers and SubSerialNumbers,
        /// so callers can change them in place.
        /// </summary>
        protected ArrayList m_subProductNumbers = new ArrayList();
        protected ArrayList m_subSerialNumbers = new ArrayList();
        /// <summary>
        /// An entry with an empty Model serves as a default, and the first entry is the fallback
        /// when no Model matches.
        /// </summary>
        protected List<RevisionInfo> m_requiredRevisions = new List<RevisionInfo>();

        protected VFString m_serialNumber = new VFString("Serial Number", "Unknown");

        #endregion

        #region Methods

        /// <summary>
        /// Identification values, plus the description, are registered with Add, while the four
        /// connection settings go into Properties with SaveProperty set.
        /// </summary>
        public VFBaseInstrument(string name) : base(name)
        {
#region Add parameter(s)
            Add( m_model );
            Add( m_company );
            Add( m_driverRevision );
            Add( m_instrumentRevision );
            Add( m_serialNumber );

            Add( m_description ); 
#endregion

#region Add identification(s) and properties(s)
            m_dllName.SaveProperty = true;
            Properties.Add( m_dllName );

            m_DoNotConnect.SaveProperty = true;
            Properties.Add(m_DoNotConnect);

            m_address.SaveProperty = true;
            Properties.Add( m_address );

            m_timeOut.SaveProperty = true;
            Properties.Add(m_timeOut);
#endregion
        }

        #region IVFInstrument members
        /// <summary>
        /// DLL name of the driver.
        /// </summary>
        public string DllName
        {
            get{ return m_dllName.Value; }
            set{ m_dllName.Value = value; }
        }

        public virtual bool Connected 
        {
            get { return m_Connected; }
        }

        /// <summary>
        /// The installed options of the instrument.
        /// </summary>
        public string Options
        {
            get { return m_Options; }
        }

        /// <summary>
        /// Gets the settings from the registry.
        /// </summary>
        /// <param name="registryParentKey">The registry location</param>
        /// <returns>The result</returns>
        public virtual bool GetSettings(string registryParentKey)
        {
            // Save the registry parent key
            RegistryParentKey = registryParentKey;

#region Get the parameter(s) from the registry
            // Offline flag, address and timeout must load; the first one that fails logs Critical
            // and returns false, and values loaded before it stay set.
            if (!m_DoNotConnect.Load(registryParentKey))
            {
                Log.Critical( "Could not get offline flag from registry at \"" + registryParentKey + "\"" );
                return false;
            }

            if (!m_address.Load(registryParentKey))
            {
                Log.Critical( "Could not get address from registry at \"" + registryParentKey + "\"" );
                return false;
            }

            // It is not critical to load the description
            m_description.Load(registryParentKey);

            if (!m_timeOut.Load(registryParentKey))
            {
                Log.Critical( "Could not get timeout from registry at \"" + registryParentKey + "\"" );
                return false;
            }
#endregion
            return true;
        }

        /// <summary>
        /// Stored the settings in the registry
        /// </summary>
        /// <returns>The result</returns>
        public virtual bool StoreSettings()
        {
#region Save the parameter(s) to the registry
            // Saves only the offline flag, address and timeout, unlike the overload that takes a
            // key, and uses the key recorded by GetSettings.
            if (!m_DoNotConnect.Save(RegistryParentKey))
            {
                Log.Critical("Could not store offline flag to registry under \"" + RegistryParentKey + "\"");
                return false;
            }
            
            if (!m_address.Save( RegistryParentKey ))
            {
                Log.Critical( "Could not store address to registry under \"" + RegistryParentKey + "\"" );
                return false;
            }

            if (!m_timeOut.Save( RegistryParentKey ))
            {
                Log.Critical( "Could not store timeout to registry under \"" + RegistryParentKey + "\"" );
                return false;
            } 
#endregion

            return true;
        }

        /// <summary>
        /// Stores the settings in the registry
        /// </summary>
        /// <param name="registryParentKey">The location to store in the registry</param>
        /// <returns>The result</returns>
        public virtual bool StoreSettings( string registryParentKey )
        {
#region Save the parameter(s) to the registry
            // Saves five values in this order and stops at the first failure; values saved before
            // that failure stay written.
            if (!m_DoNotConnect.Save(registryParentKey))
            {
                Log.Critical("Could not store offline flag to registry under \"" + registryParentKey + "\"");
                return false;
            }

            if (!m_address.Save(registryParentKey))
            {
                Log.Critical("Could not store address to registry under \"" + registryParentKey + "\"");
                return false;
            }

            if (!m_timeOut.Save(registryParentKey))
            {
                Log.Critical("Could not store timeout to registry under \"" + registryParentKey + "\"");
                return false;
            }

            if (!m_description.Save(registryParentKey))
            {
                Log.Critical("Could not store description to registry under \"" + registryParentKey + "\"");
                return false;
            }

            if (!m_dllName.Save(registryParentKey))
            {
                Log.Critical("Could not store DLL name to registry under \"" + registryParentKey + "\"");
                return false;
            }

#endregion

            return true;
        }

        /// <summary>
        /// Whether to connect to the real instrumens or not.
        /// </summary>
        public virtual bool DoNotConnect
        {
            get { return m_DoNotConnect.Value; }
            set { m_DoNotConnect.Value = value; }
        }

        /// <summary>
        /// Address how to communicate with the equipment
        /// </summary>
        public virtual string Address
        {
            get{ return m_address.Value; }
            set{ m_address.Value = value; }
        }

        /// <summary>
        /// Example: "TCPIP0::host::inst0::INSTR" splits into 4 fields, field 0 contains "TCPIP" and
        /// field 2 contains "inst", so the result is TcpIp_inst; "TCPIP0::host::port::SOCKET" gives
        /// TcpIp_socket; "GPIB0::5::INSTR" has 3 fields and stays Other.
        /// </summary>
        public static VisaInstrumentConnectionTypeE GetVisaConnectionType(string address)
        {
            VisaInstrumentConnectionTypeE result = VisaInstrumentConnectionTypeE.Other;
            string Delimiter = "::";
            // Splits on "::" only, so a VISA resource string must have four fields, or five or six for USB,
            // to get past Other. Any other count, including an empty address, always yields Other.
            string[] addressFields = address.Split(new string[] { Delimiter }, StringSplitOptions.None);
            if (addressFields.Length == 4 || ((addressFields.Length == 5 || addressFields.Length == 6) && addressFields[0].Contains("USB")))//It's a socket, tcpip, usb
            {
                // A "USB" field 0 gives Usb whether there are 4, 5 or 6 fields; a 4-field address
                // that is neither USB nor TCPIP stays Other.
                if (addressFields[0].Contains("USB"))
                {
                    result = VisaInstrumentConnectionTypeE.Usb;
                }
                else if (addressFields[0].Contains("TCPIP"))
                {
                    // Contains is case-sensitive, and "inst" is tested before "hislip", so a field
                    // 2 holding both gives TcpIp_inst.
                    if (addressFields[2].Contains("inst"))
                    {
                        result = VisaInstrumentConnectionTypeE.TcpIp_inst;
                    }
                    else if (addressFields[2].Contains("hislip"))
                    {
                        result = VisaInstrumentConnectionTypeE.TcpIp_hislip;
                    }
                    else if (addressFields[3] == "SOCKET")
                    {
                        result = VisaInstrumentConnectionTypeE.TcpIp_socket;
                    }
                }
            }

            return result;
        }

        public override string Description
        {
            get { return m_description.Value; }
            set { m_description.Value = value; }
        }

        public virtual TimeSpan TimeOut
        {
            get { return m_timeOut.Value; }
            set { m_timeOut.Value = value; }
        }

        public virtual string Model
        {
            get { return m_model.Value; }
        }

        public virtual string Company
        {
            get { return m_company.Value; }
        }

        public virtual string DriverRevision
        {
            get { return m_driverRevision.Value; }
        }

        public virtual string InstrumentRevision
        {
            get { return m_instrumentRevision.Value; }
        }

        public virtual List<RevisionInfo> RequiredRevisions
        {
            get { return m_requiredRevisions; }
        }

        public virtual string SerialNumber
        {
            get { return m_serialNumber.Value; }
        }

        public virtual ArrayList SubProductNumbers
        {
            get{ return m_subProductNumbers; }
        }

        public virtual ArrayList SubSerialNumbers
        {
            get{ return m_subSerialNumbers; }
        }

        /// <summary>
        /// An empty address keeps the current one, and the timeout is always overwritten. This
        /// version ignores queryIdentity and performReset and does not change m_Connected.
        /// </summary>
        public virtual void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            if( address != "" )
                m_address.Value = address;
            m_timeOut.Value = timeOut;
        }

        public virtual bool ConnectionCheckSequentialRequired
        {
            get { return m_ConnectionCheckSequentialRequired; }
        }

        public virtual bool ConnectionOnDemandAllowed
        {
            get { return m_ConnectionOnDemandAllowed; }
        }

        public virtual bool ConnectionAtStartupRequired
        {
            get { return m_ConnectionAtStartupRequired; }
        }

        /// <summary>
        /// Default no-op; Clear, Disconnect, ClearErrorQueue and CheckForError also do nothing
        /// here, while SelfTest and Identify report success.
        /// </summary>
        public virtual void Reset()
        {
            return;
        }

        public virtual void Clear()
        {
            return;
        }

        public virtual bool SelfTest()
        {
            return true;
        }

        /// <summary>
        /// Returns true without checking when the instrument is offline or has no required
        /// revisions. Example: revision "2.10" against {"2.5","3.0"} gives 2 = 2 and then 10 &gt;
        /// 5, so it passes; "1.0" fails both and yields the message ending "2.5, 3.0 or higher.".
        /// </summary>
        public virtual bool CheckInstrumentRevision(bool showLog, out string errorMsg)
        {
            errorMsg = "";

            if (this.Connected == false)
            {
                return true;
            }

            if (RequiredRevisions.Count < 1)
            {
                return true;
            }

            string[] supportedRev = null;

            // Does this model need a special rev?
            foreach (RevisionInfo revisionInfo in RequiredRevisions)
            {
                // Default entries with an empty Model are skipped while searching by model and can
                // only be chosen through the first-entry fallback.
                if (revisionInfo.Model == "")
                {
                    continue;
                }

                // Substring match, so an entry for "ABC" also matches a Model of "ABC-2"; the
                // first entry that matches wins.
                if (this.Model.Contains(revisionInfo.Model))
                {
                    supportedRev = revisionInfo.SupportedRevisions;
                    break;
                }
            }

            // With no model match, the first entry is used even if it names a different model.
            if( supportedRev == null && RequiredRevisions.Count > 0)
            {
                supportedRev = RequiredRevisions[0].SupportedRevisions;
            }

            errorMsg = "Invalid instrument revision \"" + InstrumentRevision + "\" for " + Model + ". Required instrument revisions are \"";
            foreach (string supRev in supportedRev)
            {
                // An empty supported revision accepts any instrument revision.
                if (supRev == "")
                {
                    return true;
                }

                VersionCompResultE comRes = CompareVersion( InstrumentRevision, supRev );
                // A pass needs the instrument revision to be equal to or above one listed
                // revision; CannotCompare, for example from an "Unknown" revision, counts as not
                // supported.
                if (comRes == VersionCompResultE.VersionsAreEqual || comRes == VersionCompResultE.Version1IsGreater)
                {
                    // Current rev = supported rev OR current rev > supported rev 
                    return true;
                }
                else
                {
                    errorMsg = errorMsg + supRev + ", ";
                }
            }

            // Remove last added ", "
            errorMsg = errorMsg.Remove(errorMsg.Length - 2);

            // The message is logged only on failure and only when showLog is set, and it is
            // returned through errorMsg either way.
            errorMsg = errorMsg + " or higher.";
            if( showLog )
                Log.Warning(errorMsg);

            return false;
        }

        public virtual string[] GetRequiredInstrumentRevisions()
        {
            // Looks up revisions for the instance's own Model.
            return GetRequiredInstrumentRevisions( this.Model );
        }

        /// <summary>
        /// Default entries are returned only when the model argument is "", while named entries are
        /// matched by substring against the instance's Model property. The last resort is a
        /// single-element { "" }, which CheckInstrumentRevision treats as accepting any revision.
        /// </summary>
        public virtual string[] GetRequiredInstrumentRevisions(string model)
        {
            foreach (RevisionInfo revisionInfo in RequiredRevisions)
            {
                // Is it a default model?
                if (revisionInfo.Model == "")
                {
                    if (model == "")
                    {
                        return revisionInfo.SupportedRevisions;
                    }
                }
                else if (Model.Contains(revisionInfo.Model))
                {
                    return revisionInfo.SupportedRevisions;
                }
            }

            if (RequiredRevisions.Count > 0)
            {
                return RequiredRevisions[0].SupportedRevisions;
            }

            return new string[1] { "" };
        }

        public virtual bool Identify()
        {
            return true;
        }

        public virtual void Disconnect()
        {
            return;
        }

        public virtual void ClearErrorQueue()
        {
            return;
        }

        public virtual void CheckForError()
        {
            return;
        }

        #endregion

        /// <summary>
        /// Walks every frame of the current call stack, starting with this method, and for each
        /// frame looks up the declaring type's members that have the frame's method name. Only the
        /// first member with that name is checked for an InstrumentOptionAttribute, including
        /// inherited ones. A frame that throws, for example one with no declaring type, is skipped,
        /// and the list keeps the order from innermost frame to outermost.
        /// </summary>
        protected List<InstrumentOptionAttribute> GetInstrumentOptionAttributes()
        {
            StackTrace stackTrace = new StackTrace(true);

            List<InstrumentOptionAttribute> listOption = new List<InstrumentOptionAttribute>();

            for (int i = 0; i < stackTrace.FrameCount; i = i + 1)
            {
                try
                {
                    StackFrame sf = stackTrace.GetFrame(i);

                    MethodBase mi = sf.GetMethod();

                    string methodName = mi.Name;
                    Type C = mi.DeclaringType;

                    MemberInfo[] Finfo = C.GetMember(methodName, (BindingFlags)0xFF);

                    if (Finfo.Length == 0)
                    {
                        continue;
                    }

                    InstrumentOptionAttribute metAttr = System.Attribute.GetCustomAttribute(Finfo[0], typeof(InstrumentOptionAttribute), true) as InstrumentOptionAttribute;

                    if (metAttr != null)
                    {
                        listOption.Add(metAttr);
                    }
                }
                catch (Exception)
                {
                }
            }

            return listOption;
        }

        /// <summary>
        /// Joins the options' ToString results with "; " and trims the end, so options A and B give
        /// "A; B" and an empty list gives "". The trim also removes any ';' or ' ' at the end of
        /// the last option's own text.
        /// </summary>
        protected string ConvertOptionListToString(List<InstrumentOptionAttribute> list)
        {

            StringBuilder sb = new StringBuilder();
            foreach (InstrumentOptionAttribute option in list)
            {
                sb.Append(option.ToString() + "; ");
            }

            return sb.ToString().TrimEnd(new char[] { ';', ' ' });
        }

        /// <summary>
        /// CannotCompare covers unknown or empty versions and parts that are not numeric and
        /// differ.
        /// </summary>
        protected enum VersionCompResultE
        {
            VersionsAreEqual = 0,
            Version1IsGreater = 1,
            Version2IsGreater = 2,
            CannotCompare = 3
        }

        /// <summary>
        /// Checks if two versions are different, if version1 is greater than version2 or if version2 is greater than version1.
        /// In case of an alpha numeric version number the versions are either equal or they cannot be compared.
        /// </summary>
        /// <param name="version1">First version number of version number to compare</param>
        /// <param name="version2">Second version number of version number to compare</param>
        /// <returns></returns>
        protected VersionCompResultE CompareVersion(string version1, string version2)
        {
            // Empty strings and both capitalisations of "Unknown" cannot be compared; other
            // casings go on to the part-by-part comparison.
            if (version1 == "" || version2 == "" ||
                version1 == "Unknown" || version2 == "Unknown" ||
                version1 == "unknown" || version2 == "unknown")
            {
                return (VersionCompResultE.CannotCompare);
            }

            // Dots and spaces both separate parts, so "1.2 B" becomes {"1","2","B"}.
            string[] version1Array = version1.Split(new char[] { '.', ' ' });
            string[] version2Array = version2.Split(new char[] { '.', ' ' });

            // Only as many parts as the shorter version has are compared, so "1.2" against "1.2.3"
            // ends as VersionsAreEqual.
            int maxIdx = 1;
            if (version1Array.Length < version2Array.Length)
            {
                maxIdx = version1Array.Length;
            }
            else
            {
                maxIdx = version2Array.Length;
            }

            VersionCompResultE res = VersionCompResultE.CannotCompare;
            for (int idx = 0; idx < maxIdx; idx++)
            {
                res = CompareSubversions(version1Array[idx], version2Array[idx]);

                if (res != VersionCompResultE.VersionsAreEqual)
                {
                    // If the first subversion is not equal we know the versions are different and return the result.
                    // Otherwise we continue with the next subversion.
                    return (res);
                }
            }

            return (res);
        }

        /// <summary>
        /// Checks if the subversions are the same, if subversion1 is greater than subversion2 or if subversion2 is greater than subversion1
        /// </summary>
        /// <param name="subversion1">First subversion to compare</param>
        /// <param name="subversion2">Second subversion to compare</param>
        /// <returns></returns>
        private VersionCompResultE CompareSubversions(string subversion1, string subversion2)
        {
            // Digit-only parts are compared as integers, so "10" is greater than "9"; a digit run
            // beyond Int32 range makes Int32.Parse throw OverflowException.
            if (IsWholeNumber(subversion1) && IsWholeNumber(subversion2))
            {
                if (Int32.Parse(subversion1) > Int32.Parse(subversion2))
                {
                    return (VersionCompResultE.Version1IsGreater);
                }
                else if (Int32.Parse(subversion1) == Int32.Parse(subversion2))
                {
                    return (VersionCompResultE.VersionsAreEqual);
                }
                else
                {
                    return (VersionCompResultE.Version2IsGreater);
                }
            }
            else
            {
                // Non-numeric parts are compared only for exact equality: "A1" with "A1" is equal,
                // and "A1" with "A2" cannot be compared.
                if (subversion1 == subversion2)
                {
                    return (VersionCompResultE.VersionsAreEqual);
                }
                else
                {
                    return (VersionCompResultE.CannotCompare);
                }
            }
        }

        private bool IsWholeNumber(string strNumber)
        {
            // Matches any non-digit. An empty string, such as the "" part that "1..2" produces,
            // is not counted as a whole number.
            Regex objNotWholePattern = new Regex("[^0-9]");
            return strNumber != "" && !objNotWholePattern.IsMatch(strNumber);
        }

        /// <summary>
        /// An empty string counts as hexadecimal because nothing in it can fail the pattern.
        /// </summary>
        private bool IsHexadecimal(string strToCheck)
        {
            Regex objNotHexPattern = new Regex("[^a-fA-F0-9]");
            return !objNotHexPattern.IsMatch(strToCheck);
        }

        #endregion

    }
}
