/*
 * Holds program identity and display labels for the whole process, read from a
 * ProductConfiguration. The static constructor sets a default protection tool. Setup stores the
 * configuration, checks it against the product group and program type already set, and builds
 * Version from the configured numbers plus the assembly file's last write time. Most label
 * properties read straight from the stored configuration, so they can only be used after Setup.
 */
using TelbeRen.ValiFrame.Logging;
using System;
using System.IO;
using System.Reflection;

namespace TelbeRen.ValiFrame.Base
{
    public static class ProgramInformation
    {
        private static ProductConfiguration Config;
        private static ProductGroupE? m_ProductGroup;

        static ProgramInformation()
        {
            ProtectionTool = ProtectionToolE.Wibu;
        }

        /// <summary>
        /// ProgramType must be set before this call, because the configured type must equal it or
        /// its parent; a DiagnosticAutomation program therefore accepts a TestAutomation
        /// configuration. The first product group seen, whether from the setter or an earlier
        /// Setup, is kept, and any later different value throws.
        /// </summary>
        public static void Setup(ProductConfiguration config)
        {
            Config = config;
            if(!m_ProductGroup.HasValue)
            {
                m_ProductGroup = Config.Identity.ProductGroup;
            }
            else if (ProductGroup != Config.Identity.ProductGroup)
            {
                throw new Exception("Inconsistent ProductGroup");
            }

            if((ProgramType != Config.Identity.ProgramType) && (ParentProgramType != Config.Identity.ProgramType))
            {
                throw new Exception("Inconsistent ProgramType");
            }

            Version = new VFVersion(config.Version.Major, config.Version.Minor, config.Version.Patch, config.Version.Revision, GetBuildDateTime(), config.Version.Comment, config.Version.BuildType);            
        }
        /// <summary>
        /// The build time is the last write time of the executing assembly's file, so rebuilding or
        /// touching that file changes it.
        /// </summary>
        private static DateTime GetBuildDateTime()
        {
            var location = Assembly.GetExecutingAssembly().Location;
            var assemblyInfo = new FileInfo(location);
            
            return assemblyInfo.LastWriteTime;
        }

        public static string CompanyLabelShort => Config.Display.CompanyLabelShort;
        public static string CompanyLabelLong => Config.Display.CompanyLabelLong;

        public static ProductGroupE ProductGroup
        {
            // Reading this before a value is set, by the setter or by Setup, throws because the
            // nullable is empty.
            get { return m_ProductGroup.Value; }
            set { m_ProductGroup = value; }
        }
        public static string Standard => Config.Identity.Standard;
        public static string StandardLabelLong => Config.Display.StandardLabelLong;
        public static string StandardLabelShort => Config.Display.StandardLabelShort;
        
        public static string PartnerProgramLabel => Config.Display.PartnerProgramLabel;
        public static ProgramTypeE ProgramType { get; set; }
        public static ProgramTypeE ParentProgramType
        {
            get
            {
                switch (ProgramType)
                {
                    case ProgramTypeE.DiagnosticAutomation:                        
                    case ProgramTypeE.DevelopmentAutomation:
                        return ProgramTypeE.TestAutomation;
                    default:
                        return ProgramType;
                }
            }
        }

        public static string ProgramLabel => Config.Display.ProgramLabel;
        public static GuiStyleE GuiStyle => Config.Display.GuiStyle;

        /// <summary>
        /// Joining with single spaces leaves a double space when a label is empty, and the Replace
        /// collapses it, so the labels "A", "" and "C" give "A C".
        /// </summary>
        public static string Name => (StandardLabelLong + " " + PartnerProgramLabel + " " + ProgramLabel).Replace("  ", " ");

        public static VFVersion Version { get; private set; }

        public static DateTime ReleaseDate => Config.Version.ReleaseDate;
        public static uint GroupKey => Config.Identity.GroupKey;
        public static ProtectionToolE ProtectionTool { get; set; }
    }
}
