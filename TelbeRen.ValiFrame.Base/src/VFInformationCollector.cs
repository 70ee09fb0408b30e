/*
 * Gathers diagnostics after a failure into a staging folder and packs them into one zip. The
 * contents are screenshots of each screen, exception, system and version text files, log files
 * from the temp tree, an export of the product registry key and a zip of the product root.
 * SaveInformationToFiles runs the steps in a fixed order, each in its own try/catch, so one
 * failing step does not stop the rest. The individual methods can also be called alone, and each
 * overwrites an existing target.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using System.Drawing;
using System.Diagnostics;

namespace TelbeRen.ValiFrame.Base
{
    public class VFInformationCollector
    {
        public void MakeScreenshots(string filePathWithoutEnding)
        {
            // Captures each screen at its own bounds into a 24-bit bitmap. The file name is the
            // prefix plus the screen index, so prefix Screen_ with two screens gives Screen_0.png
            // and Screen_1.png.
            for (int i = 0; i < Screen.AllScreens.Length; i++)
            {
                Screen screen = Screen.AllScreens[i];
                Size size = new Size(screen.Bounds.Width, screen.Bounds.Height);

                Bitmap bitmap = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                Graphics g = Graphics.FromImage(bitmap);
                g.CopyFromScreen(screen.Bounds.X, screen.Bounds.Y, 0, 0, size);
                string path = filePathWithoutEnding + i + ".png";
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        public void CopyLogFiles(string targetDirectoryPath)
        {
            string rootTempDirectory = VFDirectories.Temp;
            // Searches all subfolders for names containing logfile but copies them flat into the
            // target. Same-named files from different folders therefore overwrite each other, and
            // the last one copied remains.
            string[] logFiles = Directory.GetFiles(rootTempDirectory, "*logfile*", SearchOption.AllDirectories);
            foreach (string file in logFiles)
            {
                string fileName = Path.GetFileName(file);
                File.Copy(file, Path.Combine(targetDirectoryPath, fileName), true);
            }
        }

        public void SaveVersionInformation(string targetFilePath)
        {
            StreamWriter strw = new StreamWriter(targetFilePath);
            strw.WriteLine(ProgramInformation.Name + ": " + ProgramInformation.Version.VersionString);
            strw.Close();
        }

        public void SaveExceptionInformation(string targetFilePath, object exceptionObject)
        {
            // With no exception object, no file is written.
            if (exceptionObject == null)
            { return; }
            StreamWriter strw = new StreamWriter(targetFilePath);
            Exception exception = exceptionObject as Exception;
            // An object that is not an Exception is recorded by its type and its ToString instead.
            if (exception == null)
            {
                strw.WriteLine("Exception object of unexpected type: " + exceptionObject.GetType());
                strw.WriteLine("Details: " + exceptionObject.ToString());
            }
            else
            {
                strw.WriteLine(exception.ToString());
                strw.WriteLine("Source: " + exception.Source);
            }
            strw.Close();
        }

        /// <param name="targetFilePath">This should be in an existing folder.</param>
        public void ZipFiles(string sourceDirectoryPath, string targetFilePath)
        {
            // ZipFile.CreateFromDirectory fails when the target file exists, so an old archive is
            // removed first.
            if (File.Exists(targetFilePath))
            {
                File.Delete(targetFilePath);
            }
            ZipFile.CreateFromDirectory(sourceDirectoryPath, targetFilePath);
        }

        public void SaveRegistry(string targetFilePath)
        {
            // The path is wrapped in double quotes in the reg.exe arguments, so a path containing
            // a quote is rejected and nothing is exported.
            if (targetFilePath != null && targetFilePath.IndexOf('"') >= 0)
            { return; }
            string KeyName = "HKEY_LOCAL_MACHINE\\SOFTWARE\\TelbeRen\\ValiFrame";
            using (Process process = new Process())
            {
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.FileName = "reg.exe";
                // The /y switch lets reg.exe overwrite an existing file without prompting.
                // WaitForExit makes the export finish before a later zip step reads it.
                process.StartInfo.Arguments = "export \"" + KeyName + "\" \"" + targetFilePath + "\" /y";
                process.Start();
                process.WaitForExit();
            };
        }

        public void SaveCalibrationFiles(string targetFilePath)
        {
            ZipFiles(VFDirectories.ProductRoot, targetFilePath);
        }

        public void SaveSystemInformation(string targetFilePath)
        {
            StreamWriter strw = new StreamWriter(targetFilePath);
            strw.WriteLine("Exception Information for TelbeRen Software");
            strw.WriteLine("-------------------------------------------");
            // The "s" format gives a sortable local timestamp without a time zone.
            strw.WriteLine("Exception created: " + DateTime.Now.ToString("s"));
            strw.WriteLine("Current Directory: " + Environment.CurrentDirectory);
            strw.WriteLine("User: " + Environment.UserDomainName + "\\" + Environment.UserName);
            strw.WriteLine("Computer name: " + Environment.MachineName);
            strw.WriteLine("System Uptime: " + TimeSpan.FromMilliseconds(Environment.TickCount));
            strw.WriteLine("Stack Trace: " + Environment.StackTrace);
            strw.WriteLine(".NET-Framework Version: " + Environment.Version);
            strw.WriteLine("Working Set (used memory): " + Environment.WorkingSet);
            strw.WriteLine("Exe path: " + Application.ExecutablePath);
            strw.WriteLine("Operating system: " + Environment.OSVersion);
            strw.WriteLine("Number of processors:" + Environment.ProcessorCount);
            strw.Close();
        }

        public void SaveInformationToFiles(string stagingDirectoryPath, object exceptionObject, string targetZipFilePath)
        {
            try
            {
                // Clearing the staging folder first keeps files from an earlier run out of the
                // archive. Failures here are ignored, and CreateDirectory then makes the folder
                // exist.
                VFFileSystem.DeleteDirectory(stagingDirectoryPath);
            }
            catch { }
            try
            {
                Directory.CreateDirectory(stagingDirectoryPath);
            }
            catch { }

            try
            {
                MakeScreenshots(Path.Combine(stagingDirectoryPath,"Screen_"));                
            }
            catch { }
            try
            {
                SaveExceptionInformation(Path.Combine(stagingDirectoryPath,"ExceptionInfo.txt"), exceptionObject);
            }
            catch { }
            try
            {
                SaveSystemInformation(Path.Combine(stagingDirectoryPath,"System_Information.txt"));                
            }
            catch { }
            try
            {
                SaveVersionInformation(Path.Combine(stagingDirectoryPath,"Version_Information.txt"));                
            }
            catch { }
            try
            {
                CopyLogFiles(stagingDirectoryPath);                
            }
            catch { }
            try
            {
                SaveRegistry(Path.Combine(stagingDirectoryPath,"Registry.reg"));                
            }
            catch { }
            try
            {
                // The calibration archive is written inside the staging folder, so the final zip
                // contains it as a nested zip.
                SaveCalibrationFiles(Path.Combine(stagingDirectoryPath, "Calibrations.zip"));
            }
            catch { }
            try
            {
                // Zipping runs last so the archive includes every file the earlier steps produced.
                // A failure here is swallowed too, so the caller gets no error.
                ZipFiles(stagingDirectoryPath, targetZipFilePath);
            }
            catch { }            
        }
    }
}
