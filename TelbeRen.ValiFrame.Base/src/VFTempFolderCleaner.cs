using System;
using System.IO;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Deletes old temporary files, such as log files, from the company's application data
    /// folders.
    /// </summary>
    public class VFTempFolderCleaner
    {
        private static readonly Lazy<VFTempFolderCleaner> s_Instance = new Lazy<VFTempFolderCleaner>(() => new VFTempFolderCleaner());

        public static VFTempFolderCleaner Instance
        {
            get { return s_Instance.Value; }
        }

        /// <summary>
        /// Deletes the files below VFDirectories.CompanyRoot whose names match the pattern and that
        /// were last written longer ago than maxAge. A file that can't be deleted is logged and
        /// kept.
        /// </summary>
        public void DeleteOldFiles(string searchPattern, TimeSpan maxAge)
        {
            if (!Directory.Exists(VFDirectories.CompanyRoot))
            {
                return;
            }
            DateTime oldest = DateTime.Now - maxAge;
            foreach (string file in Directory.GetFiles(VFDirectories.CompanyRoot, searchPattern, SearchOption.AllDirectories))
            {
                if (File.GetLastWriteTime(file) >= oldest)
                {
                    continue;
                }
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    VFLogger.Instance.Internal("Could not delete old file " + file + ": " + e.Message);
                }
            }
        }
    }
}
