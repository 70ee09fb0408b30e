/*
 * Supplies the program's default folder layout as a lazily created singleton implementing
 * IDirectories. Data folders are built under VFDirectories.CompanyRoot plus the product group name
 * from ProgramInformation, mostly with a standard name and a fixed subfolder appended.
 * Installation folders sit under the 32-bit Program Files folder or under
 * VFDirectories.ProgramFiles. Paths are recomputed on every call, and no folder is created here.
 */
using System;
using System.IO;

namespace TelbeRen.ValiFrame.Base
{
    internal class DirectoriesDefault : IDirectories
    {
        internal static DirectoriesDefault Instance { get { return m_LazyInstance.Value; } }
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates the instance once, even when it is first
        /// accessed from several threads at the same time.
        /// </summary>
        static System.Lazy<DirectoriesDefault> m_LazyInstance = new Lazy<DirectoriesDefault>(() =>
        {
            return new DirectoriesDefault();
        });
        private DirectoriesDefault() { }

        public string ProgramFilesDefault(string standardName)
        {
            // Layout: Program Files (x86), then CompanyName, product group, standardName and
            // parent program type as nested folders.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                VFDirectories.CompanyName,
                ProgramInformation.ProductGroup.ToString(), standardName,
                ProgramInformation.ParentProgramType.ToString());
        }

        private string ProductGroupRoot => Path.Combine(VFDirectories.CompanyRoot, ProgramInformation.ProductGroup.ToString());
        
        public string ProductRoot => Path.Combine(VFDirectories.CompanyRoot, ProgramInformation.ProductGroup.ToString());

        /// <summary>
        /// Returns the first folder below ProductRoot after every 'Calibrations' and 'Offline' text
        /// is removed. For example, with \ as separator, ProductRoot\PCIe\CalibrationsOffline\a.cal
        /// becomes \PCIe\\a.cal, is trimmed to PCIe\\a.cal and yields PCIe.
        /// </summary>
        public string GetStandardNameFromCalibrationPath(string path)
        {
            // Only rooted paths are checked against ProductRoot; a relative path is processed as
            // if it already started below it.
            if (Path.IsPathRooted(path))
            {
                if(!path.StartsWith(ProductRoot))
                    throw new ArgumentException($"Standard name can not be retrieved from path {path}, because it is not located in the directory of this program {ProductRoot}");
            }

            string relative = path.Replace(ProductRoot, "");
            string clean = relative.Replace("Calibrations", "").Replace("Offline", "");
            string trimmed = clean.Trim(Path.DirectorySeparatorChar);
            return trimmed.Split(Path.DirectorySeparatorChar)[0];
        }
        
        public string CalibrationsOffline(string standardName) { return Path.Combine(ProductRoot, standardName, "CalibrationsOffline"); }
        public string Calibrations() { return Path.Combine(ProductRoot, "Calibrations"); }
        public string Calibrations(string standardName) { return Path.Combine(ProductRoot, standardName, "Calibrations"); }
        public string Data(string standardName) { return Path.Combine(ProductRoot, standardName, "Data"); }
        public string EnvironmentalControl => Path.Combine(ProductRoot, "EnvironmentalControl");
        public string Exception => Path.Combine(ProductRoot, "Exception");
        /// <summary>
        /// Always throws; callers must pass a standard name to get a History folder.
        /// </summary>
        public string History() { throw new NotSupportedException("Use the standard specific 'History' folder for everything but legacy products (N5990A)!");}
        public string History(string standardName) { return Path.Combine(ProductRoot, standardName, "History"); }
        /// <summary>
        /// Passes an empty standard name to VFDirectories.ProgramFiles to reach the shared Images
        /// folder.
        /// </summary>
        public string ImagesCommon() { return Path.Combine(VFDirectories.ProgramFiles(""), "Images"); }
        public string Images(string standardName) { return Path.Combine(VFDirectories.ProgramFiles(standardName), "Images"); }
        /// <summary>
        /// Licensing and SettingsCommon are built on ProductGroupRoot; the other data folders use
        /// ProductRoot.
        /// </summary>
        public string Licensing => ProductGroupRoot;

        public string Pattern(string standardName) { return Path.Combine(ProductRoot, standardName, "Pattern"); }
        public string SettingsCommon() { return Path.Combine(ProductGroupRoot, "Settings"); }
        public string Settings(string standardName) { return Path.Combine(ProductRoot, standardName, "Settings"); }
        public string SParameter(string standardName) { return Path.Combine(ProductRoot, standardName, "SParameter"); }
        public string Examples(string standardName) { return Path.Combine(ProductRoot, standardName, "Examples"); }
        public string ResultsExcel => Path.Combine(ProductRoot, "ResultsExcel");
        public string ResultsHtml => Path.Combine(ProductRoot, "ResultsHtml");
    }
}
