/*
 * Lazily created singleton that answers licensing questions through a protection tool chosen at
 * construction from ProgramInformation.ProtectionTool; construction also logs a license summary.
 * FeatureAvailable checks in this order: DemoAll2 is rejected, trial mode grants everything,
 * development mode consults a separate feature list, and otherwise the protection tool decides.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Base
{
	public sealed class VFFeatureManager
	{
		private static readonly Lazy<VFFeatureManager> m_LazyInstance = new Lazy<VFFeatureManager>(() => new VFFeatureManager());
		public static VFFeatureManager Instance => m_LazyInstance.Value;

        /// <summary>
        /// Static, though it is assigned in the instance constructor; since Lazy runs that
        /// constructor once, the tool is set before any property reads it.
        /// </summary>
        private static IProtectionTool m_ProtectionTool;
        public bool LicenseValid
        {
            get
            {
                return m_ProtectionTool.LicenseValid;
            }
        }
        public bool TrialMode
        {
            get
            {
                // Any positive number of days left counts as trial mode, which makes
                // FeatureAvailable return true for every feature except DemoAll2.
                return m_ProtectionTool.TrialDaysLeft > 0;
            }
        }
        public int TrialDaysLeft
        {
            get
            {
                return m_ProtectionTool.TrialDaysLeft;
            }
        }
        public string ComputerID
        {
            get
            {
                return m_ProtectionTool.ComputerID;
            }
        }
        private bool m_DevAllWarningMessageLogged;
        private DevFeatureList m_DevAllFeatureList;
        #region constructor
        private VFFeatureManager()
		{
            switch (ProgramInformation.ProtectionTool)
            {
                case ProtectionToolE.Wibu:
                    m_ProtectionTool = new ProtectionToolWibu();
                    break;
                default:
                    // Only one protection tool kind is handled; any other setting makes the first
                    // read of Instance throw.
                    throw new System.NotSupportedException($"Unsupported protection tool '{ProgramInformation.ProtectionTool.ToString()}'");
            }
            // The returned list is discarded; the call is made for the log lines it writes.
            GetSummary();
		}
		#endregion

		#region public

        public List<string> GetSummary()
        {
            List<string> summaryList = new List<string>();
            List<string> licenseList = GetFeatures();

            summaryList.Add("Product: " + ProgramInformation.Name);
            summaryList.Add("Version: " + ProgramInformation.Version.VersionString);
			// The release date uses the fixed yyyy-MM-dd pattern.
			summaryList.Add("Release date: " + ProgramInformation.ReleaseDate.ToString("yyyy-MM-dd"));
			summaryList.Add("Computer Identifier: \"" + ComputerID + "\"");

            summaryList.Add("");
            if (licenseList.Count == 0)
            {
                summaryList.Add("No feature available on this machine.");
            }
            else
            {
                summaryList.Add("Licensed Features:");
                foreach (string licenseItem in licenseList)
                {
                    summaryList.Add(" - " + licenseItem);
                }
            }

            if (TrialMode)
            {
                summaryList.Add("");
                summaryList.Add("Demo days left: " + TrialDaysLeft);
            }
            summaryList.Add("");
            summaryList.Add("ValiFrame uses software components which are distributed under OpenSource licenses.");
            summaryList.Add("The license information can be found in the installation directory of ValiFrame.");

            // Every line, blank ones included, is written to the internal log on each call.
            foreach (string str in summaryList)
            {
                VFLogger.Instance.Internal(str);
            }
            return summaryList;
        }

        public bool ApplicationStartLicensed(ProductGroupE productGroup, ProgramTypeE programType)
        {
            if (!LicenseValid) return false;

            // Only a ValiFrameK0 test sequencer needs an extra feature; every other product group
            // and program type starts whenever the license is valid.
            if (productGroup == ProductGroupE.ValiFrameK0 && programType == ProgramTypeE.TestSequencer)
            {
                return FeatureAvailable(VFFeatureE.TestSequencer);
            }

            return true;
        }


        public bool FeatureAvailable(VFFeatureE feature)
        {
            if (feature == VFFeatureE.DemoAll2)
            {
                // Callers must ask for ordinary features; DemoAll2 is queried only internally, by
                // IsDevelopersAll and IsDevFeatureEnabled.
                throw new Exception("Checking directly the special development license is not allowed");
            }
            if(TrialMode)
            {
                return true;
            }
            if(IsDevelopersAll())
            {
                return IsDevFeatureEnabled(feature);
            }
            return m_ProtectionTool.FeatureAvailable(feature);
        }
        #endregion

        #region private
        private bool IsDevelopersAll()
        {
            bool devAll = false;
            devAll = m_ProtectionTool.FeatureAvailable(VFFeatureE.DemoAll2);
            // The warning is logged only the first time development mode is detected on this
            // instance, though the tool is queried on every call.
            if (devAll && !m_DevAllWarningMessageLogged)
            {
                VFLogger.Instance.Warning("This software is running in development mode. Usage is limited to the employees of TelbeRen");
                m_DevAllWarningMessageLogged = true;
            }
            return devAll;
        }

        private List<string> GetFeatures()
        {
            return m_ProtectionTool.GetFeatures();
        }
        private bool IsDevFeatureEnabled(VFFeatureE feature)
        {
            // A feature counts only if the development list enables it and DemoAll2 is still
            // available from the tool.
            return this.DevFeatureList.IsDevFeatureEnabled(feature) && m_ProtectionTool.FeatureAvailable(VFFeatureE.DemoAll2);
        }
        private DevFeatureList DevFeatureList
        {
            get
            {
                // Created on first use and reused afterwards.
                if (m_DevAllFeatureList == null)
                {
                    m_DevAllFeatureList = new DevFeatureList();
                }
                return m_DevAllFeatureList;
            }
        }
        #endregion
    }
}
