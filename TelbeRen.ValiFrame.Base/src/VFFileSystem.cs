using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Resolves install-folder paths independently of the bitness of the current process.
    /// </summary>
    public static class VFFileSystem
    {
        /// <summary>
        /// Path to Program Files(x86) is not set by the process if it runs as x86.
        /// This function checks OS Bit depth and returns correct path in any case.
        /// </summary>
        public static string ProgramFilesx86
        {
            get
            {
                // A 64-bit process, or a 32-bit process on a 64-bit OS (PROCESSOR_ARCHITEW6432 is
                // set only then), sees the x86 folder under "ProgramFiles(x86)".
                if (8 == IntPtr.Size
                    || (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
                {
                    return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                }
                // On a 32-bit OS, "ProgramFiles" is the only program folder.
                return Environment.GetEnvironmentVariable("ProgramFiles");
            }
        }

        /// <summary>
        /// Splits on "\r" and "\n" separately, so CRLF, LF and CR endings all work. The empty piece
        /// between "\r" and "\n" is dropped with the real blank lines. Lines holding only
        /// whitespace are kept.
        /// </summary>
        public static string[] ReadAllNonEmptyLines(string filePath)
        {
            return File.ReadAllText(filePath)
                .Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        #region Directory Copy

        /// <summary>
        /// Copy a directory from one place to another.
        /// </summary>
        /// <remarks>
        /// Example from MSDN, added "overwrite" functionality.
        /// https://msdn.microsoft.com/EN-US/library/bb762914.aspx
        /// </remarks>
        /// <param name="sourcePath">Full path to the directory to be copied.</param>
        /// <param name="targetPath">Full path to where the directory should be copied. This
        /// must not exist unless overwrite is true.</param>
        /// <param name="recursive">When true, also copies sub directories.</param>
        public static void CopyDirectory(string sourcePath, string targetPath,
            bool recursive, bool overwrite)
        {
            // Throws before anything is created, so a missing source leaves no partial target
            // behind.
            if (!Directory.Exists(sourcePath))
            {
                throw new DirectoryNotFoundException("Source directory does not exist " +
                    "or could not be found: " + sourcePath);
            }

            // With overwrite true, an existing target is merged into: matching files are replaced
            // and extra files stay.
            if (Directory.Exists(targetPath) && !overwrite)
            {
                throw new IOException("Target directory already exists: " + targetPath);
            }

            DirectoryInfo sourceDirInfo = new DirectoryInfo(sourcePath);

            // Subdirectories are copied first. CopyDirectory on a child creates the child target
            // along with any missing parents, so the target may already exist when the check below
            // runs.
            if (recursive)
            {
                CopySubDirectories(sourceDirInfo, targetPath, overwrite);
            }

            // Needed when recursion did not run or the source has no subdirectories.
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            CopyFiles(sourceDirInfo, targetPath, overwrite);
        }

        /// <summary>
        /// Copies all sub directories from a give directory to another.
        /// </summary>
        private static void CopySubDirectories(DirectoryInfo sourceDirInfo,
            string targetPath, bool overwrite)
        {
            // Each subdirectory goes through CopyDirectory again, so its own source and target
            // checks apply at every level.
            DirectoryInfo[] sourceSubDirs = sourceDirInfo.GetDirectories();

            foreach (DirectoryInfo sourceSubDir in sourceSubDirs)
            {
                string fullPath = sourceSubDir.FullName;
                string subTargetPath = Path.Combine(targetPath, sourceSubDir.Name);
                // Always recursive here; the caller's flag only decides whether this method is
                // entered at all.
                CopyDirectory(fullPath, subTargetPath, true, overwrite);
            }
        }

        /// <summary>
        /// Copies all files from a given directory.
        /// </summary>
        private static void CopyFiles(DirectoryInfo sourceDirInfo,
            string targetPath, bool overwrite)
        {
            FileInfo[] sourceFiles = sourceDirInfo.GetFiles();

            foreach (FileInfo sourceFile in sourceFiles)
            {
                string targetFilePath = Path.Combine(targetPath, sourceFile.Name);

                // Clears read-only and similar flags so an overwrite of an existing target file
                // can succeed.
                if (File.Exists(targetFilePath))
                {
                    File.SetAttributes(targetFilePath, FileAttributes.Normal);
                }

                // A failing file is logged and skipped, so the rest of the tree is still copied
                // and the caller gets no exception.
                try
                {
                    sourceFile.CopyTo(targetFilePath, overwrite);
                }
                catch (Exception e)
                {
                    VFLogger.Instance.Internal("File copy failed with " + e);
                }
            }
        }

        #endregion

        #region Directory Move

        /// <summary>
        /// Moves all sub-directories and files from the source directory to a target directory.
        /// </summary>
        /// <remarks>
        /// Only supports moving if all files go onto the same disk.
        /// </remarks>
        public static void MoveDirectoryContents(string sourcePath, string targetPath)
        {
            if (!Directory.Exists(sourcePath))
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: "
                    + sourcePath);
            }

            // Unlike CopyDirectory there is no overwrite mode: the target must not exist yet.
            if (Directory.Exists(targetPath))
            {
                throw new IOException("Target directory already exists: " + targetPath);
            }

            DirectoryInfo sourceDirInfo = new DirectoryInfo(sourcePath);
            // Subdirectories are listed before the target is created. This keeps a target inside
            // the source out of the list.
            DirectoryInfo[] sourceSubDirInfos = sourceDirInfo.GetDirectories();

            Directory.CreateDirectory(targetPath);

            // Directories are moved whole with Directory.Move, then the top-level files one by
            // one.
            MoveDirectories(sourceSubDirInfos, targetPath);
            MoveFiles(sourceDirInfo, targetPath);
        }

        private static void MoveDirectories(DirectoryInfo[] sourceDirInfos,
            string targetPath)
        {
            foreach (DirectoryInfo sourceSubDir in sourceDirInfos)
            {
                string fullPath = sourceSubDir.FullName;
                string subTargetPath = Path.Combine(targetPath, sourceSubDir.Name);
                // Directory.Move does not catch errors here, so a failure aborts the operation
                // with part of the tree already moved.
                Directory.Move(fullPath, subTargetPath);
            }
        }

        public static void MoveFiles(DirectoryInfo sourceDirInfo, string targetPath,
            string searchPattern = "*")
        {
            // Only files directly in the directory are moved. The search pattern uses the usual
            // wildcard syntax, "*" meaning all files.
            FileInfo[] sourceFiles = sourceDirInfo.GetFiles(searchPattern);

            foreach (FileInfo sourceFile in sourceFiles)
            {
                string targetFilePath = Path.Combine(targetPath, sourceFile.Name);

                if (File.Exists(targetFilePath))
                {
                    // Clears read-only and similar flags on an existing target file before the
                    // move is tried.
                    File.SetAttributes(targetFilePath, FileAttributes.Normal);
                }

                // Failures are logged as warnings and skipped, so the source can keep files that
                // were not moved.
                try
                {
                    sourceFile.MoveTo(targetFilePath);
                }
                catch (Exception e)
                {
                    VFLogger.Instance.Warning("File move failed with " + e);
                }
            }
        }

        /// <summary>
        /// Works like Directory.Delete, but attempts to ignore read-only
        /// files and repeats on errors if necessary.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            // Keeps the most recent failure so it can be rethrown if the directory survives every
            // attempt.
            Exception lastError = null;

            int maxRepetition = 2;
            // Runs at most three attempts (count 0, 1 and 2) and stops early once the directory is
            // gone.
            for (int count = 0; Directory.Exists(path) && count <= maxRepetition; ++count)
            {
                try
                {
                    // Recursing first clears read-only flags in nested folders too, which a plain
                    // recursive Directory.Delete would fail on.
                    foreach (string subDirectory in Directory.GetDirectories(path))
                    {
                        DeleteDirectory(subDirectory);
                    }

                    foreach (string file in Directory.GetFiles(path))
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                    }

                    Directory.Delete(path, true);
                }
                catch (Exception exception)
                {
                    lastError = exception;
                    // Short pause before retrying, giving handles held by other processes a moment
                    // to close.
                    Thread.Sleep(1);
                }
            }

            // Throws only if the directory still exists. Errors from attempts that ended in
            // success are discarded.
            if (Directory.Exists(path))
            {
                if (lastError == null)
                {
                    // Covers the case where the loop ended without an exception but the directory
                    // reappeared or was never removed.
                    lastError = new Exception("Directory deletion failed for unknown reasons.");
                }
                throw lastError;
            }
        }

        #endregion

        /// <summary>
        /// Retrieves a list containing all paths of entries (i.e. files and directories)
        /// below the current path, relative to that path.
        /// </summary>
        public static System.Collections.Generic.IList<string> GetAllEntryPaths(
            string path, SearchOption searchOption)
        {
            // Directories come first, then files. Both lists are relative to the given path.
            System.Collections.Generic.List<string> allElements
                = new System.Collections.Generic.List<string>();

            allElements.AddRange(GetAllDirectoryPaths(path, searchOption));
            allElements.AddRange(GetAllFilePaths(path, searchOption));

            return allElements;
        }

        /// <summary>
        /// Retrieves a list containing all directories below the current path,
        /// relative to that path.
        /// </summary>
        public static System.Collections.Generic.IList<string> GetAllDirectoryPaths(
            string path, SearchOption searchOption)
        {
            string[] directories = Directory.GetDirectories(path, "*", searchOption);
            for (int index = 0; index < directories.Length; index++)
            {
                // Cuts off only the length of the given path. Without a trailing separator the
                // result keeps a leading one: path "C:\a" and entry "C:\a\b" give "\b".
                directories[index] = directories[index].Substring(path.Length);
            }

            return directories;
        }

        /// <summary>
        /// Retrieves a list containing all files below the current path,
        /// relative to that path.
        /// </summary>
        public static System.Collections.Generic.IList<string> GetAllFilePaths(
            string path, SearchOption searchOption)
        {
            string[] files = Directory.GetFiles(path, "*", searchOption);
            for (int index = 0; index < files.Length; index++)
            {
                // Same trimming as for directories: "C:\a" and "C:\a\x.txt" give "\x.txt".
                files[index] = files[index].Substring(path.Length);
            }

            return files;
        }

        #region Directory Search

        /// <summary>
        /// Controls how deep GetDirectories descends below the root.
        /// </summary>
        public enum DirectorySearchDepthE
        {
            FirstLevel, /**< Search only the first directory level for any matches. */
            FirstMatch, /**< Search recursively until the first match is found. */
            AllLevels /**< Search recursively through all levels. */
        }

        /// <summary>
        /// Searches for directories matching the search term exactly.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetDirectoriesExactMatch(
            string rootPath, string searchTerm,
            DirectorySearchDepthE searchDepth = DirectorySearchDepthE.FirstMatch)
        {
            // Exact, case-sensitive comparison of the directory name only, not the full path.
            return GetDirectories(rootPath, directoryName => directoryName == searchTerm, searchDepth);
        }

        /// <summary>
        /// Searches for directories containing the search term.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetDirectoriesContaining(
            string rootDirectoryPath, string searchTerm,
            DirectorySearchDepthE searchDepth = DirectorySearchDepthE.FirstMatch)
        {
            // Ordinal, case-sensitive substring test on the directory name.
            return GetDirectories(rootDirectoryPath, directoryName => directoryName.Contains(searchTerm), searchDepth);
        }

        /// <summary>
        /// Searches for directories starting with the search term.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetDirectoriesStartingWith(
            string rootDirectoryPath, string searchTerm,
            DirectorySearchDepthE searchDepth = DirectorySearchDepthE.FirstMatch)
        {
            // Culture-sensitive prefix test on the directory name.
            return GetDirectories(rootDirectoryPath, directoryName => directoryName.StartsWith(searchTerm), searchDepth);
        }

        /// <summary>
        /// Searches for directories ending with the search term.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetDirectoriesEndingWith(
            string rootDirectoryPath, string searchTerm,
            DirectorySearchDepthE searchDepth = DirectorySearchDepthE.FirstMatch)
        {
            // Culture-sensitive suffix test on the directory name.
            return GetDirectories(rootDirectoryPath, directoryName => directoryName.EndsWith(searchTerm), searchDepth);
        }

        /// <summary>
        /// Searches for directories using the search term delegate criterion.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> GetDirectories(
            string rootPath, Predicate<string> isMatch,
            DirectorySearchDepthE searchDepth = DirectorySearchDepthE.FirstMatch)
        {
            // The predicate receives only the last path segment, and the result contains full
            // paths in depth-first order.
            try
            {
                System.Collections.Generic.List<string> matchingDirectoryPaths
                    = new System.Collections.Generic.List<string>();

                // A missing root gives an empty result, not an exception.
                if (Directory.Exists(rootPath))
                {
                    string[] subDirectoryPaths = Directory.GetDirectories(rootPath);
                    foreach (string directoryPath in subDirectoryPaths)
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath);
                        string directoryName = directoryInfo.Name;

                        bool isMatchForDirectory = isMatch(directoryName);
                        if (isMatchForDirectory)
                        {
                            matchingDirectoryPaths.Add(directoryPath);
                        }

                        // With FirstMatch, the search stops going down below a match, but sibling
                        // directories are still searched. FirstLevel never descends.
                        bool searchNextLevel = ((searchDepth == DirectorySearchDepthE.FirstMatch)
                            && (!isMatchForDirectory));
                        searchNextLevel = searchNextLevel || (searchDepth == DirectorySearchDepthE.AllLevels);

                        if (searchNextLevel)
                        {
                            System.Collections.Generic.IEnumerable<string> newMatches
                                = GetDirectories(directoryPath, isMatch, searchDepth);
                            matchingDirectoryPaths.AddRange(newMatches);
                        }
                    }
                }

                return matchingDirectoryPaths;
            }
            catch (Exception e)
            {
                VFLogger.Instance.Warning("Exception while searching for directories.");
                VFLogger.Instance.Critical(e);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Changes file's access rights to Everyone.
        /// </summary>
        public static void ChangeFileRightsToEveryone(string filename)
        {
            // Grants Everyone full control on the file itself only.
            try
            {
                FileInfo fi = new FileInfo(filename);
                System.Security.AccessControl.FileSecurity fileAcl = File.GetAccessControl(fi.FullName);

                System.Security.Principal.SecurityIdentifier everyone
                    = new System.Security.Principal.SecurityIdentifier
                        (System.Security.Principal.WellKnownSidType.WorldSid, null);

                fileAcl.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(everyone,
                    System.Security.AccessControl.FileSystemRights.FullControl,
                    System.Security.AccessControl.AccessControlType.Allow));

                // Failures, such as missing rights, are logged and not thrown, so the caller
                // cannot tell whether this worked.
                File.SetAccessControl(fi.FullName, fileAcl);
            }
            catch (Exception e)
            {
                VFLogger.Instance.Warning("Failed to change file rights for " + filename);
                VFLogger.Instance.Internal(e);
            }
        }

        /// <summary>
        /// Best effort: read-only files are deleted too, and any error is swallowed.
        /// </summary>
        public static void DeleteFile(FileInfo fileInfo)
        {
            try
            {
                fileInfo.Attributes = FileAttributes.Normal;
                fileInfo.Delete();
            }
            catch
            {
                // Ignore errors.
            }
        }


        #region Sanitize Path names

        /// <summary>
        /// This method sanitizes a string so that it can be used as a file or directory name.
        /// This includes avoiding system devices names.
        /// </summary>
        public static string SanitizeFileNameComponent(string str,
            char defaultIllegalStringReplacement = '_')
        {
            // The device-name check runs on the raw input, before characters are replaced.
            str = ReplaceIllegalName(str, defaultIllegalStringReplacement);
            // The readable replacements run before the general pass, so for example "/" becomes
            // "-" instead of the default replacement.
            str = SmartSanitizeNameComponent(str);

            foreach (char invalidFileNameChar in System.IO.Path.GetInvalidFileNameChars())
            {
                str = str.Replace(invalidFileNameChar, defaultIllegalStringReplacement);
            }

            return str;
        }

        /// <summary>
        /// This method sanitizes a string so that it can be used as a file or directory name.
        /// This includes avoiding system devices names.
        /// </summary>
        public static string SanitizePathNameComponent(string str,
            char defaultIllegalStringReplacement = '_')
        {
            str = ReplaceIllegalName(str, defaultIllegalStringReplacement);
            str = SmartSanitizeNameComponent(str);

            // The set of invalid path characters is smaller than the set of invalid file-name
            // characters. Separators were already replaced above.
            foreach (char invalidPathChars in System.IO.Path.GetInvalidPathChars())
            {
                str = str.Replace(invalidPathChars, defaultIllegalStringReplacement);
            }

            return str;
        }

        /// <summary>
        /// This replaces names which aren't allowed as Windows file or directory names, like system
        /// device names.
        /// </summary>
        private static string ReplaceIllegalName(string str,
            char defaultIllegalStringReplacement = '_')
        {
            // The patterns are anchored, so only the whole name matches: "con" and "COM1" match,
            // "console" does not.
            string[] illegalNames = new[]
            {
                "^CON$",
                "^PRN$",
                "^AUX$",
                "^NUL$",
                "^COM\\d$",
                "^LPT\\d$"
            };

            foreach (string illegalName in illegalNames)
            {
                if (Regex.IsMatch(str, illegalName, RegexOptions.IgnoreCase))
                {
                    // Prefixing the name, for example "NUL" becoming "_NUL", keeps it readable and
                    // makes it no longer a device name.
                    return defaultIllegalStringReplacement + str;
                }
            }

            return str;
        }

        /// <summary>
        /// Replaces allowed but less ideal characters. This preserves a path which seems somewhat
        /// human-readable.
        /// </summary>
        private static string SmartSanitizeNameComponent(string str)
        {
            str = str.Replace('/', '-');
            str = str.Replace('\\', '-');
            // Double quotes become single quotes, and angle brackets become round brackets below.
            str = str.Replace('\"', '\'');

            str = str.Replace('<', '(');
            str = str.Replace('>', ')');

            return str;
        }

        #endregion
    }
}
