/*
 * Checks and reports software licenses that are held in CodeMeter containers, through the
 * CodeMeter.Api runtime. The constructor asks the runtime for its containers and keeps those that
 * accept access under the firm code chosen by ProgramInformation.ProductGroup. It also builds the
 * set of VFFeatureE values flagged as Wibu features, and every later query works from these two
 * pieces of state. FeatureAvailable opens one product code per call and caches failures.
 * GetFeatures scans the product items in the stored containers, turns their expiration and
 * maintenance dates into VFFeature copies, formats them as text and rebuilds that failure cache.
 * Every CmAccess2 request starts from GetCmAccess, and ReleaseHandle closes handles and throws if
 * the runtime refuses.
 */
namespace TelbeRen.ValiFrame.Base
{
    using TelbeRen.ValiFrame.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    internal class ProtectionToolWibu : IProtectionTool
    {
        /// <summary>
        /// Logging goes to the shared VFLogger instance, looked up on each use rather than stored.
        /// </summary>
        private TelbeRen.ValiFrame.Logging.ILogger Log => VFLogger.Instance;

        private const uint FirmCodeDemoDoNotUse = 6000010;
        /// <summary>
        /// GetFirmCode maps ProductGroupE.ValiFrameK0 to this code and ValiFrameK1 to the next one;
        /// any other group throws.
        /// </summary>
        private const uint FirmCodeK0 = 6000961;
        private const uint FirmCodeK1 = 6000966;

        /// <summary>
        /// Containers that accepted a firm-code access when the object was built. ComputerID,
        /// LicenseValid, GetAvailableFeatures and GetFirstValidCmHandleWithFeature all read this
        /// list, and nothing refreshes it later.
        /// </summary>
        private List<CodeMeter.CmBoxInfo> m_CodeMeterContainerListAtStartup = new List<CodeMeter.CmBoxInfo>();

        /// <summary>
        /// Negative cache read by FeatureAvailable. Failed accesses are appended to it, and
        /// GetAvailableFeatures replaces it wholesale.
        /// </summary>
        private List<VFFeature> m_UnavailableFeatures = new List<VFFeature>();
        /// <summary>
        /// Filled once by InitVFWibuFeatureList and keyed by enum value. A feature that is not in
        /// this dictionary is reported as unavailable without asking the runtime.
        /// </summary>
        private Dictionary<VFFeatureE, VFFeature> m_VFFeaturesConfiguredForWibu;

        /// <summary>
        /// Option passed to every CmAccess2 call, including the public FeatureAvailable check.
        /// </summary>
        private const CodeMeter.CmAccessOption AccessOption = CodeMeter.CmAccessOption.AllowAutomaticUpdate;
        private const CodeMeter.CmAccessOption AccessOptionForDeveloperAll = CodeMeter.CmAccessOption.AllowAutomaticUpdate;
        /// <summary>
        /// Major, minor and build of the minimum runtime version. GetCmAccess packs them with
        /// CmSetVersion into UsedRuntimeVersion on every request.
        /// </summary>
        private const int CodeMeterMinimumRuntineMajor = 6;
        private const int CodeMeterMinimumRuntineMinor = 20;
        private const int CodeMeterMinimumRuntineBuild = 0;

        private CodeMeter.Api m_WibuCodeMeterApi;

        /// <summary>
        /// Lower bound that GetReleaseDate applies to ProgramInformation.ReleaseDate before the
        /// date is compared or sent to the runtime.
        /// </summary>
        private static readonly DateTime MinimumReleaseDate = new DateTime(2000, 1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtectionToolWibu"/> class.
        /// </summary>
        public ProtectionToolWibu()
        {
            // The API object has to exist before the container queries below, because every helper
            // calls through it.
            m_WibuCodeMeterApi = new CodeMeter.Api();
            CodeMeter.CmBoxInfo[] container;
            container = GetListOfAvailableContainers();
            // A null result means the runtime itself refused access, so construction fails. An
            // empty array does not throw; it leaves the startup list empty, so LicenseValid
            // reports false.
            if (container == null)
            {
                throw new System.Exception(@"No BLM license containers are available. Please, check your license settings.");
            }

            // The dictionary is built after the container filter; FeatureAvailable and
            // GetAvailableFeatures both depend on it being present.
            m_CodeMeterContainerListAtStartup = FindContainersIncludingProductFirmCode(container);
            InitVFWibuFeatureList();
        }

        /// <summary>
        /// Opens a general system entry for the product's firm code, asks for every visible
        /// container and closes the entry again. Returns null only when the entry cannot be opened,
        /// and otherwise returns an array that may be empty.
        /// </summary>
        private CodeMeter.CmBoxInfo[] GetListOfAvailableContainers()
        {
            CodeMeter.CmAccess2 access2Type = GetCmAccess(ProgramInformation.ProductGroup);
            // Leaves out the network system driver and asks for product items and app datasets to
            // be included in the box info.
            access2Type.Ctrl |= CodeMeter.CmAccess.Option.DoNotIncludeCmNetCodeMeterSystemDriver;
            access2Type.Ctrl |= CodeMeter.CmAccess.Option.IncludeProductItemsAndAppDatasetInCmBoxInfo;
            CodeMeter.HCMSysEntry systemEntryHandle;
            systemEntryHandle = m_WibuCodeMeterApi.CmAccess2(AccessOption, access2Type);


            if (systemEntryHandle == null)
            {
                Log.Warning("No licensing service available");
                return null;
            }

            CodeMeter.CmBoxInfo[] containerList;
            containerList = m_WibuCodeMeterApi.CmGetBoxes(systemEntryHandle, 0);
            // An empty list is still returned. The error code only decides which warning is
            // logged: RuntimeNoLicense counts as no container found, and any other code as a read
            // error.
            if (containerList.Length == 0)
            {
                if ((int)CodeMeter.CmError.RuntimeNoLicense != (int)m_WibuCodeMeterApi.CmGetLastErrorCode2())
                {
                    Log.Warning("Error while reading the license information: " + m_WibuCodeMeterApi.CmGetLastErrorText());
                }
                else
                {
                    Log.Warning("No License container found on the computer (" + m_WibuCodeMeterApi.CmGetLastErrorText() + ")");
                }
            }

            // Released after CmGetBoxes, because the box array no longer needs the open entry.
            ReleaseHandle(systemEntryHandle);
            return containerList;
        }

        /// <summary>
        /// Tries a firm-code access on each container in turn by pinning BoxMask and SerialNumber
        /// on one reused CmAccess2. It keeps the runtime's fresh CmBoxInfo for each container that
        /// accepts and skips the rest without logging.
        /// </summary>
        private List<CodeMeter.CmBoxInfo> FindContainersIncludingProductFirmCode(CodeMeter.CmBoxInfo[] fullContainerList)
        {
            List<CodeMeter.CmBoxInfo> containerList = new List<CodeMeter.CmBoxInfo>();
            CodeMeter.CmAccess2 access2Type = GetCmAccess(ProgramInformation.ProductGroup);
            access2Type.Ctrl |= CodeMeter.CmAccess.Option.DoNotIncludeCmNetCodeMeterSystemDriver;

            foreach (CodeMeter.CmBoxInfo container in fullContainerList)
            {
                access2Type.BoxMask = container.BoxMask;
                access2Type.SerialNumber = container.SerialNumber;

                CodeMeter.HCMSysEntry systemEntryHandle = m_WibuCodeMeterApi.CmAccess2(AccessOption, access2Type);
                if (systemEntryHandle != null)
                {
                    // The info is read while the handle is still open and before it is released;
                    // reversing these two steps would query a closed handle.
                    containerList.Add((CodeMeter.CmBoxInfo)m_WibuCodeMeterApi.CmGetInfo(systemEntryHandle, CodeMeter.CmGetInfoOption.RetrieveCmBoxInfo));
                    ReleaseHandle(systemEntryHandle);
                }
            }

            return containerList;
        }

        /// <summary>
        /// Get the status of a specific feature.
        /// </summary>
        /// <param name="featureCode">The feature to be evaluated.</param>
        /// <returns><c>true</c> if the feature is available, <c>false</c> if it is missing.</returns>
        public bool FeatureAvailable(VFFeatureE featureCode)
        {
            // The public check asks for the handle to be held: with lockForExclusiveUse set to
            // true, the handle from a successful access is left open.
            return FeatureAvailable(featureCode, AccessOption, true);
        }

        /// <summary>
        /// True when any cached unavailable feature reports the same VFFeatureE from GetFeature().
        /// </summary>
        private bool WasFeatureAlreadyFoundUnavailable(VFFeatureE featureCode)
        {
            bool wasFeatureAlreadyFoundUnavailable = true;

            if (m_UnavailableFeatures.Any(_feature => _feature.GetFeature() == featureCode))
            {
                wasFeatureAlreadyFoundUnavailable = true;
            }
            else
            {
                wasFeatureAlreadyFoundUnavailable = false;
            }

            return wasFeatureAlreadyFoundUnavailable;
        }

        /// <summary>
        /// Compares the first two digits of the zero-padded eight-digit forms. Example with
        /// GroupKey 12000000: FeatureID 12345 becomes "00012345" and matches the fixed "00" prefix,
        /// so true. FeatureID 12000005 matches the "12" prefix of the group key, so true. FeatureID
        /// 34000001 matches neither, so false.
        /// </summary>
        private bool IsFeatureBelongingToStandardOfTheProduct(UInt32 FeatureID)
        {
            UInt32 groupKey = ProgramInformation.GroupKey;

            // A zero GroupKey is treated as a configuration error and throws. This check runs on
            // every FeatureAvailable call that gets past the caches, and in the feature scan.
            if (groupKey == 0)
            {
                throw new System.Exception("Group Key is not defined");
            }

            string groupKeyAsString = ProgramInformation.GroupKey.ToString("00000000");
            string candidateKeyAsString = FeatureID.ToString("00000000");

            // The product prefix is fixed at zero, so IDs whose eight-digit form starts with "00"
            // always pass this first test.
            UInt32 productKeyId = Convert.ToUInt32(0);
            string productKeyString = productKeyId.ToString("00");

            if (productKeyString[0] == candidateKeyAsString[0] &&
                productKeyString[1] == candidateKeyAsString[1])
            {
                return true;
            }
            else
            if (groupKeyAsString[0] == candidateKeyAsString[0] &&
                groupKeyAsString[1] == candidateKeyAsString[1])
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false without touching the runtime when the feature is not a configured Wibu
        /// feature, is already cached as unavailable, or fails the prefix test. Otherwise it opens
        /// the feature's product code with the clamped release date.
        /// </summary>
        private bool FeatureAvailable(VFFeatureE featureCode, CodeMeter.CmAccessOption accessOption, bool lockForExclusiveUse)
        {
            if (!m_VFFeaturesConfiguredForWibu.ContainsKey(featureCode))
            {
                return false;
            }

            // if the feature was not included in licensing
            // it may happen that it is asked many times
            // so we store the product in a list
            // and we check it here

            if (WasFeatureAlreadyFoundUnavailable(featureCode))
            {
                return false;
            }
            // Safe to index here because the ContainsKey check above has already passed.
            VFFeature feature = m_VFFeaturesConfiguredForWibu[featureCode];

            if (!IsFeatureBelongingToStandardOfTheProduct(feature.WibuFeatureID))
            {
                return false;
            }
            CodeMeter.CmAccess2 access2Type = GetCmAccess(ProgramInformation.ProductGroup);
            if (access2Type == null)
            {
                return false;
            }

            // Ctrl is replaced rather than OR-ed, so only effective-date-and-time handling and the
            // system-driver exclusion apply to this request.
            access2Type.Ctrl = CodeMeter.CmAccess.Option.UseEffectiveDateAndTimeAndDoNotIterateOnBoxEntries | CodeMeter.CmAccess.Option.DoNotIncludeCmNetCodeMeterSystemDriver;
            access2Type.ProductCode = feature.WibuFeatureID;
            DateTime releaseDate = GetReleaseDate();
            // The release date goes to the runtime with its fields copied one by one, with no
            // time-zone conversion.
            access2Type.ReleaseDate = GetCmTimeFromDateTime(releaseDate);

            CodeMeter.HCMSysEntry systemEntryHandle;
            systemEntryHandle = m_WibuCodeMeterApi.CmAccess2(accessOption, access2Type);


            if (systemEntryHandle == null)
            {
                // ModuleNotFound, meaning the product code is simply absent, is not logged; any
                // other error is logged with firm code, feature ID and runtime text. Both cases
                // add the feature to the negative cache, so later calls return false until
                // GetAvailableFeatures rebuilds the cache.
                if ((int)CodeMeter.CmError.ModuleNotFound != (int)m_WibuCodeMeterApi.CmGetLastErrorCode2())
                {
                    Log.Internal($"License check error for {GetFirmCode(ProgramInformation.ProductGroup)}:{feature.WibuFeatureID} => {m_WibuCodeMeterApi.CmGetLastErrorText()}");
                }

                m_UnavailableFeatures.Add(feature);
                return false;
            }

            // When the caller does not want the license held, the handle is released at once. A
            // failed release throws instead of returning a result.
            if (!lockForExclusiveUse)
            {
                bool success = m_WibuCodeMeterApi.CmRelease(systemEntryHandle);
                if (!success)
                {
                    throw new Exception($@"Impossible to release the feature {GetFirmCode(ProgramInformation.ProductGroup)}:{feature.WibuFeatureID}");
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the list of all available features (licenses) found in the licensing container.
        /// </summary>
        /// <returns></returns>
        public List<string> GetFeatures()
        {
            // The output is built from four buckets. First come features within maintenance with
            // no date limit, in scan order. Then date-limited features still valid, then
            // maintenance-expired features, then license-expired ones. Features whose GetName() is
            // null are skipped.
            List<string> licenseValid = new List<string>();
            List<string> licenseExpired = new List<string>();
            List<string> supportExpired = new List<string>();
            List<String> licenseList = new List<string>();
            List<VFFeature> availableFeatures = GetAvailableFeatures();
            foreach (VFFeature feature in availableFeatures)
            {
                string featureName = feature.GetName();
                if (featureName != null)
                {
                    // A date limit decides the bucket on its own, and the maintenance range is not
                    // checked for these features. A limit earlier than DateTime.Now gives "Name
                    // (License Expired yyyy-MM-dd)"; any other limit gives "Name (License Valid
                    // until yyyy-MM-dd)".
                    if (feature.EvaluationLimitType == EvaluationLimitTypeE.Date)
                    {
                        if (DateTime.Compare(feature.EvaluationLimitValue, DateTime.Now) < 0)
                        {
                            featureName += " (License Expired ";
                            featureName += feature.EvaluationLimitValue.ToString("yyyy-MM-dd") + ")";
                            licenseExpired.Add(featureName);
                            continue;
                        }
                        featureName += " (License Valid until ";
                        featureName += feature.EvaluationLimitValue.ToString("yyyy-MM-dd") + ")";
                        licenseValid.Add(featureName);
                        continue;
                    }

                    // The maintenance test comes first. A feature whose period does not enclose
                    // the release date gets "(Maintenance Expired ...)" even when its end date is
                    // DateTime.MaxValue.
                    if (IsInMaintenanceRange(feature) == false)
                    {
                        featureName += " (Maintenance Expired " + feature.MaintenanceEndDate.ToString("yyyy-MM-dd") + ")";
                        supportExpired.Add(featureName);
                        continue;
                    }
                    // DateTime.MaxValue is the sentinel for an entry with no maintenance period,
                    // so the text shows "(-)" instead of a date.
                    if (feature.MaintenanceEndDate == DateTime.MaxValue)
                    {
                        featureName += " (-)";
                        licenseList.Add(featureName);
                        continue;
                    }

                    featureName += " (Maintenance valid " + feature.MaintenanceEndDate.ToString("yyyy-MM-dd") + ")";
                    licenseList.Add(featureName);
                }
            }

            foreach (string item in licenseValid)
            {
                licenseList.Add(item);
            }

            foreach (string item in supportExpired)
            {
                licenseList.Add(item);
            }

            foreach (string item in licenseExpired)
            {
                licenseList.Add(item);
            }

            return licenseList;
        }


        private void InitVFWibuFeatureList()
        {
            // Builds a VFFeature for every enum value and keeps only those whose IsWibuFeature is
            // set. A duplicate key would make Add throw, which can happen if the enum has aliased
            // values.
            Array allFeatures = Enum.GetValues(typeof(VFFeatureE));
            m_VFFeaturesConfiguredForWibu = new Dictionary<VFFeatureE, VFFeature>();
            foreach (VFFeatureE vfFeature in allFeatures)
            {
                VFFeature feature = new VFFeature(vfFeature);
                if (feature.IsWibuFeature)
                {
                    m_VFFeaturesConfiguredForWibu.Add(vfFeature, feature);
                }
            }
        }

        /// <summary>
        /// Scans each startup container's product items under the product firm code. Each item
        /// whose product code equals a configured WibuFeatureID, and which passes the prefix test,
        /// becomes a new VFFeature carrying the item's maintenance and expiration data. It then
        /// rebuilds the negative cache from the result.
        /// </summary>
        private List<VFFeature> GetAvailableFeatures()
        {
            UInt32 firmCode = GetFirmCode(ProgramInformation.ProductGroup);

            List<VFFeature> availableFeatures = new List<VFFeature>();

            if (m_CodeMeterContainerListAtStartup == null)
            {
                return null;
            }

            CodeMeter.CmAccess2 access2Type = GetCmAccess(ProgramInformation.ProductGroup);
            // This first access targets only the firm item, locally, and ignores date and time
            // information, so that the box contents can be listed.
            access2Type.Ctrl = CodeMeter.CmAccess.Option.AccessFirmItemOnly | CodeMeter.CmAccess.Option.OpenProductItemAndSetRtcTimeIfPossibleAndIgnoreDateAndTimeInfo | CodeMeter.CmAccess.Option.Local;

            foreach (CodeMeter.CmBoxInfo container in m_CodeMeterContainerListAtStartup)
            {
                access2Type.BoxMask = container.BoxMask;
                access2Type.SerialNumber = container.SerialNumber;

                CodeMeter.HCMSysEntry systemEntryHandle = m_WibuCodeMeterApi.CmAccess2(AccessOption, access2Type);
                if (systemEntryHandle == null)
                {
                    Log.Warning($"Container not available for firmCode {firmCode}: {m_WibuCodeMeterApi.CmGetLastErrorText()}");
                    // A container that cannot be opened ends the scan, and later containers in the
                    // list are not visited.
                    break;
                }

                CodeMeter.CmBoxEntry2[] boxContentsList = m_WibuCodeMeterApi.CmGetBoxContents2(systemEntryHandle, CodeMeter.CmGetBoxContentsOption.RetrieveProductItems | CodeMeter.CmGetBoxContentsOption.DoNotIterateOnBoxEntries, firmCode, container);
                if (boxContentsList.Length == 0)
                {
                    Log.Warning($"Container {container.BoxMask}-{container.SerialNumber} is empty: {m_WibuCodeMeterApi.CmGetLastErrorText()}");
                    // An empty container also ends the scan of all remaining containers.
                    break;
                }

                ReleaseHandle(systemEntryHandle);
                foreach (CodeMeter.CmBoxEntry2 boxEntry in boxContentsList)
                {
                    if (IsFeatureItem(boxEntry))
                    {
                        // Each product item is reopened on its own using its product code and item
                        // reference, so that CmGetInfo returns that item's entry.
                        access2Type.Ctrl = CodeMeter.CmAccess.Option.UseEffectiveDateAndTimeAndDoNotIterateOnBoxEntries | CodeMeter.CmAccess.Option.OpenProductItemAndSetRtcTimeIfPossibleAndIgnoreDateAndTimeInfo | CodeMeter.CmAccess.Option.Local;
                        access2Type.ProductCode = boxEntry.ProductCode;
                        access2Type.ProductItemReference = boxEntry.ProductItemRef;
                        systemEntryHandle = m_WibuCodeMeterApi.CmAccess2(AccessOption, access2Type);

                        CodeMeter.CmBoxEntry2 cmContainerEntry = new CodeMeter.CmBoxEntry2();
                        cmContainerEntry =
                            (CodeMeter.CmBoxEntry2)m_WibuCodeMeterApi.CmGetInfo(systemEntryHandle,
                            CodeMeter.CmGetInfoOption.RetrieveCmBoxEntry2 |
                                CodeMeter.CmGetInfoOption.DoNotIterateOnCmBoxEntries);

                        VFFeature vfWibuFeature = m_VFFeaturesConfiguredForWibu.Values.Where(_p => _p.WibuFeatureID == cmContainerEntry.ProductCode).FirstOrDefault();
                        if (vfWibuFeature != null)
                        {
                            if (IsFeatureBelongingToStandardOfTheProduct(vfWibuFeature.WibuFeatureID))
                            {
                                // A copy is made so that the dates from this container are not
                                // written onto the shared instance held in
                                // m_VFFeaturesConfiguredForWibu.
                                VFFeature vfWibuFeatureSpecific = new VFFeature(vfWibuFeature);
                                vfWibuFeatureSpecific.MaintenanceStartDate = GetMaintenancePeriodStartDate(cmContainerEntry);
                                vfWibuFeatureSpecific.MaintenanceEndDate = GetMaintenancePeriodEndDate(cmContainerEntry);

                                DateTime expirationDate = GetExpirationDate(cmContainerEntry);
                                // GetExpirationDate returns DateTime.MaxValue when the entry has
                                // no expiration option; that case is marked
                                // EvaluationLimitTypeE.None.
                                if (expirationDate == DateTime.MaxValue)
                                {
                                    vfWibuFeatureSpecific.EvaluationLimitType = EvaluationLimitTypeE.None;
                                }
                                else
                                {
                                    vfWibuFeatureSpecific.EvaluationLimitType = EvaluationLimitTypeE.Date;
                                    vfWibuFeatureSpecific.EvaluationLimitValue = GetExpirationDate(cmContainerEntry);
                                }
                                availableFeatures.Add(vfWibuFeatureSpecific);
                            }
                        }

                        ReleaseHandle(systemEntryHandle);
                    }
                }
            }

            // Every configured feature not in the result, as judged by VFFeature equality, becomes
            // cached as unavailable. This overrides any failures recorded earlier by
            // FeatureAvailable.
            m_UnavailableFeatures = m_VFFeaturesConfiguredForWibu.Values.Except(availableFeatures).ToList();
            return availableFeatures;
        }

        /// <summary>
        /// Works from the entry's raw maintenance period. An entry without a period yields
        /// DateTime.MinValue and DateTime.MaxValue, which always enclose the release date.
        /// </summary>
        private bool IsInMaintenanceRange(CodeMeter.CmBoxEntry2 cmContainerEntry)
        {
            DateTime maintenanceStart = GetMaintenancePeriodStartDate(cmContainerEntry);
            DateTime maintenanceEnd = GetMaintenancePeriodEndDate(cmContainerEntry);
            return EnclosesReleaseDate(maintenanceStart, maintenanceEnd);
        }

        /// <summary>
        /// Uses the dates copied onto the feature by GetAvailableFeatures. Copies whose entry had
        /// no maintenance period carry MinValue and MaxValue and so pass.
        /// </summary>
        private bool IsInMaintenanceRange(VFFeature feature)
        {
            DateTime maintenanceStart = feature.MaintenanceStartDate;
            DateTime maintenanceEnd = feature.MaintenanceEndDate;
            return EnclosesReleaseDate(maintenanceStart, maintenanceEnd);
        }

        /// <summary>
        /// Both bounds are inclusive. With start and end on the same day as the release date, both
        /// comparisons give 0 and the result is true. For a release year before 1800, only the end
        /// bound is checked.
        /// </summary>
        private bool EnclosesReleaseDate(DateTime maintenanceStart, DateTime maintenanceEnd)
        {
            DateTime releaseDate = GetReleaseDate();
            int comparisonStart = DateTime.Compare(maintenanceStart, releaseDate);
            int comparisonEnd = DateTime.Compare(maintenanceEnd, releaseDate);

            if (releaseDate.Year < 1800)
            {
                return comparisonEnd >= 0;
            }

            return comparisonStart <= 0 && comparisonEnd >= 0;
        }

        /// <summary>
        /// An entry without an expiration option yields DateTime.MaxValue and is never expired. The
        /// comparison is against local time, matching the ToLocalTime conversion in
        /// GetExpirationDate.
        /// </summary>
        private bool IsExpired(CodeMeter.CmBoxEntry2 cmContainerEntry)
        {
            DateTime expirationDate = GetExpirationDate(cmContainerEntry);
            DateTime now = DateTime.Now;
            int comparison = DateTime.Compare(expirationDate, now);
            return comparison < 0;
        }

        private bool IsFeatureItem(CodeMeter.CmBoxEntry2 cmContainerEntry)
        {
            return HasOption(cmContainerEntry, Convert.ToUInt32(CodeMeter.CmBoxEntryOption.ProductItem));
        }

        /// <summary>
        /// All bits of boxEntryOption must be set in SetEffectivePios; a partial overlap returns
        /// false.
        /// </summary>
        private bool HasOption(CodeMeter.CmBoxEntry2 cmItem, UInt32 boxEntryOption)
        {
            return (cmItem.SetEffectivePios & boxEntryOption) == boxEntryOption;
        }

        /// <summary>
        /// Clamps ProgramInformation.ReleaseDate against MinimumReleaseDate using VFMath.Max. All
        /// maintenance comparisons and runtime requests use this value.
        /// </summary>
        private DateTime GetReleaseDate()
        {
            DateTime releaseDate = VFMath.Max(new DateTime[] { ProgramInformation.ReleaseDate, MinimumReleaseDate });
            return releaseDate;
        }

        private DateTime GetBuildDateTime_Local()
        {
            // Assembly.GetCallingAssembly gives the assembly of the method that called this one.
            // The file's LastWriteTime is already local time.
            string codebase = Assembly.GetCallingAssembly().Location;
            System.IO.FileInfo fi = new System.IO.FileInfo(codebase);
            return fi.LastWriteTime.ToLocalTime();
        }

        private DateTime GetActivationDateTime_Local(CodeMeter.CmBoxEntry2 cmItem)
        {
            // Without the ActivationTime option the CmTime fields are not read, and
            // DateTime.MaxValue is returned instead.
            if (HasOption(cmItem, Convert.ToUInt32(CodeMeter.CmBoxEntryOption.ActivationTime)))
            {
                return new DateTime((Int32)cmItem.ActivationTime.Year,
                                    (Int32)cmItem.ActivationTime.Month,
                                    (Int32)cmItem.ActivationTime.Day,
                                    (Int32)cmItem.ActivationTime.Hours,
                                    (Int32)cmItem.ActivationTime.Minutes,
                                    (Int32)cmItem.ActivationTime.Seconds).ToLocalTime();
            }

            // Means no activation time, so the activation time can be DateTime.Max
            return DateTime.MaxValue;
        }

        private DateTime GetExpirationDate(CodeMeter.CmBoxEntry2 cmItem)
        {
            if (HasOption(cmItem, Convert.ToUInt32(CodeMeter.CmBoxEntryOption.ExpirationTime)))
            {
                // The new DateTime has Kind Unspecified, so ToLocalTime treats it as UTC and
                // shifts it to local time. Invalid field values, such as month 0, make the
                // constructor throw.
                return new DateTime((Int32)cmItem.ExpirationTime.Year,
                                    (Int32)cmItem.ExpirationTime.Month,
                                    (Int32)cmItem.ExpirationTime.Day,
                                    (Int32)cmItem.ExpirationTime.Hours,
                                    (Int32)cmItem.ExpirationTime.Minutes,
                                    (Int32)cmItem.ExpirationTime.Seconds).ToLocalTime();
            }

            // Means no expiration date, so the expiration date can be DateTime.Max
            return DateTime.MaxValue;
        }

        /// <summary>
        /// Specifies the start date of the maintenance period. This date is included in the maintenance period.
        /// </summary>
        /// <param name="cmItem">CmItem create via amBoxContents2</param>
        /// <returns></returns>
        private DateTime GetMaintenancePeriodStartDate(CodeMeter.CmBoxEntry2 cmItem)
        {
            if (HasOption(cmItem, Convert.ToUInt32(CodeMeter.CmBoxEntryOption.MaintenancePeriod)))
            {
                // Only built when the MaintenancePeriod option is set; the end date is gated by
                // the same flag.
                return new DateTime((Int32)cmItem.MaintenancePeriodStart.Year,
                                    (Int32)cmItem.MaintenancePeriodStart.Month,
                                    (Int32)cmItem.MaintenancePeriodStart.Day,
                                    (Int32)cmItem.MaintenancePeriodStart.Hours,
                                    (Int32)cmItem.MaintenancePeriodStart.Minutes,
                                    (Int32)cmItem.MaintenancePeriodStart.Seconds).ToLocalTime();
            }
            // Means no maintenance period, so the start date can be Date.Min
            return DateTime.MinValue;
        }

        /// <summary>
        /// Specifies the end date of the maintenance period. This date is included in the maintenance period.
        /// </summary>
        /// <param name="cmItem">CmItem create via amBoxContents2</param>
        /// <returns></returns>
        private DateTime GetMaintenancePeriodEndDate(CodeMeter.CmBoxEntry2 cmItem)
        {
            if (HasOption(cmItem, Convert.ToUInt32(CodeMeter.CmBoxEntryOption.MaintenancePeriod)))
            {
                // Uses the same UTC-to-local conversion as the start date, so the two bounds stay
                // comparable with each other.
                DateTime toReturn = new DateTime((Int32)cmItem.MaintenancePeriodEnd.Year,
                                    (Int32)cmItem.MaintenancePeriodEnd.Month,
                                    (Int32)cmItem.MaintenancePeriodEnd.Day,
                                    (Int32)cmItem.MaintenancePeriodEnd.Hours,
                                    (Int32)cmItem.MaintenancePeriodEnd.Minutes,
                                    (Int32)cmItem.MaintenancePeriodEnd.Seconds).ToLocalTime();
                return toReturn;
            }

            // Means no maintenance period, so the end date can be Date.Max
            return DateTime.MaxValue;
        }

        /// <summary>
        /// Without the MinimumRuntimeVersion option the result is new Version(), which is 0.0.
        /// </summary>
        private Version GetMinimumVersion(CodeMeter.CmBoxEntry2 cmItem)
        {
            if (HasOption(cmItem, Convert.ToUInt32(CodeMeter.CmBoxEntryOption.MinimumRuntimeVersion)))
            {
                return new Version(cmItem.MinimumRuntimeVersion.Major, cmItem.MinimumRuntimeVersion.Minor, cmItem.MinimumRuntimeVersion.Build);
            }
            return new Version();
        }

        /// <summary>
        /// Copies the fields one by one with no time-zone conversion, so a local DateTime is sent
        /// as local clock values. Seconds within a minute fit UInt16, as do all the other fields.
        /// </summary>
        private CodeMeter.CmTime GetCmTimeFromDateTime(DateTime dateTime)
        {
            CodeMeter.CmTime cmTime = new CodeMeter.CmTime();

            cmTime.Day = System.Convert.ToUInt16(dateTime.Day);
            cmTime.Month = Convert.ToUInt16(dateTime.Month);
            cmTime.Year = Convert.ToUInt16(dateTime.Year);
            cmTime.Hours = Convert.ToUInt16(dateTime.Hour);
            cmTime.Minutes = Convert.ToUInt16(dateTime.Minute);
            cmTime.Seconds = Convert.ToUInt16(dateTime.Second);

            return cmTime;
        }

        /// <summary>
        /// Get the triple
        /// </summary>
        /// <param name="feature"></param>
        /// <returns>System entry handle, null if the feature is not available</returns>
        internal CodeMeter.HCMSysEntry GetFirstValidCmHandleWithFeature(VFFeature feature)
        {
            // Tries the startup containers in order and stops at the first one that grants the
            // feature's product code for the clamped release date. The returned handle stays open
            // until the caller passes it to ReleaseHandle. The result is null when the list is
            // empty or every container refuses.
            CodeMeter.HCMSysEntry systemEntryHandle = null;
            CodeMeter.CmAccess2 access2Type = GetCmAccess(ProgramInformation.ProductGroup);
            access2Type.ProductCode = feature.WibuFeatureID;
            access2Type.ReleaseDate = GetCmTimeFromDateTime(GetReleaseDate());

            foreach (CodeMeter.CmBoxInfo container in m_CodeMeterContainerListAtStartup)
            {
                access2Type.BoxMask = container.BoxMask;
                access2Type.SerialNumber = container.SerialNumber;

                systemEntryHandle = m_WibuCodeMeterApi.CmAccess2(AccessOption, access2Type);

                if (systemEntryHandle != null)
                {
                    break;
                }
            }

            return systemEntryHandle;
        }

        /// <summary>
        /// A null handle is ignored, so results of failed accesses can be passed in directly. A
        /// refused release throws with the runtime's error text.
        /// </summary>
        internal void ReleaseHandle(CodeMeter.HCMSysEntry cmHandle)
        {
            if (cmHandle == null)
            {
                return;
            }

            // Release the handle for the triple
            bool success = m_WibuCodeMeterApi.CmRelease(cmHandle);
            if (!success)
            {
                throw new System.Exception(@"Unable to release the feature handler(" + m_WibuCodeMeterApi.CmGetLastErrorText() + ")");
            }
        }

        public int TrialDaysLeft
        {
            // Always 0; this tool has no trial period.
            get { return 0; }
        }

        public string ComputerID
        {
            get
            {
                // Joins "BoxMask-SerialNumber" for each startup container with ", ". For example,
                // two containers (3, 1234567) and (3, 7654321) give "3-1234567, 3-7654321". With
                // no containers the result is an empty string.
                return string.Join(", ", m_CodeMeterContainerListAtStartup.Select(container => container.BoxMask + "-" + container.SerialNumber));
            }
        }

        public bool LicenseValid
        {
            // True when at least one container accepted the firm-code access at construction time.
            // Individual features are not checked.
            get { return m_CodeMeterContainerListAtStartup != null && m_CodeMeterContainerListAtStartup.Count > 0; }
        }

        /// <summary>
        /// Every request starts here. The firm code comes from the product group, and the packed
        /// minimum runtime version goes into UsedRuntimeVersion. Callers then add Ctrl flags, box
        /// identity or a product code.
        /// </summary>
        private static CodeMeter.CmAccess2 GetCmAccess(ProductGroupE productGroup)
        {
            CodeMeter.CmAccess2 cmAccess2 = new CodeMeter.CmAccess2();
            cmAccess2.FirmCode = GetFirmCode(productGroup);
            cmAccess2.UsedRuntimeVersion = Convert.ToUInt32(CodeMeter.Api.CmSetVersion(CodeMeterMinimumRuntineMajor, CodeMeterMinimumRuntineMinor, CodeMeterMinimumRuntineBuild));
            return cmAccess2;
        }

        /// <summary>
        /// Any product group other than the two listed throws, so every operation that builds a
        /// CmAccess2 fails for unknown groups.
        /// </summary>
        private static UInt32 GetFirmCode(ProductGroupE productGroup)
        {
            switch (productGroup)
            {
                case ProductGroupE.ValiFrameK0:
                    return FirmCodeK0;
                case ProductGroupE.ValiFrameK1:
                    return FirmCodeK1;
                default:
                    throw new System.Exception($"Unexpected {nameof(ProductGroupE)} '{productGroup}'");
            }
        }
    }
}
