/*
 * Collects appended pattern text in a StringBuilder and, once that grows past a limit, moves whole
 * fixed-size pieces out to VFPatternBlockChunk objects keyed by file path. Those paths sit under
 * BaseWorkingDirectory, then the VFPatternBlock folder, then a folder named after the current
 * process name and id. Length tracks the text held both in memory and in chunks. Replace runs over
 * every chunk and the memory part, then recomputes Length. Dispose, also called from the
 * finalizer, disposes and forgets every chunk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace TelbeRen.ValiFrame.Base {
    public class VFPatternBlock : IDisposable {

        /// <summary>
        /// Shared by all instances so that the static file counter and the directory creation in
        /// CreateNewFile are not raced between threads.
        /// </summary>
        private static Object m_Locker       = new Object();
        private static Int64  m_NumberOfCreatedFiles;
        private        Int32  m_MaxLengthInMemory = 10000000;
        private        Int32  m_MaxFileLength = 10000000;
        private        Int32  m_Length;
        private StringBuilder m_ChunkInMemory;
        private Dictionary<String, VFPatternBlockChunk> m_PatternChunks;
        private string m_BaseWorkingDirectory = @"C:\temp\";
        private const String m_MainDirectory = @"VFPatternBlock";
        private        String m_AppDirectory;

        public String BaseWorkingDirectory {
            get { return  m_BaseWorkingDirectory; }
            set { m_BaseWorkingDirectory = value; }
        }

        public String AppWorkingDirectory {
            get {
                return m_AppDirectory;
            }
        }

        public Int32 MaxFileLength {
            get { return m_MaxFileLength; }
            set { m_MaxFileLength = value; }
        }

        public Int32 MaxLengthInMemory {
            get { return m_MaxLengthInMemory; }
            set { m_MaxLengthInMemory = value; }
        }

        public Int32 Length {
            get {
                return m_Length;
            }
        }

        public VFPatternBlock() {
            m_ChunkInMemory = new StringBuilder();
            m_PatternChunks = new Dictionary<String, VFPatternBlockChunk>();

            // Runs before any caller can set BaseWorkingDirectory, so it scans only the default
            // base path.
            FreeOldResources();

            Process myProcess = Process.GetCurrentProcess();
            m_AppDirectory = myProcess.ProcessName + myProcess.Id;
        }

        ~VFPatternBlock() {
            Dispose();
        }

        /// <summary>
        /// Recursively deletes each app folder whose name is not the name plus id of a currently
        /// running process.
        /// </summary>
        private void FreeOldResources() {
            String mainDirectory = Path.Combine(m_BaseWorkingDirectory, m_MainDirectory);
            if (Directory.Exists(mainDirectory)) {
                var appDirectories = new List<String>(Directory.GetDirectories(mainDirectory));

                List<Process> processList = new List<Process>(Process.GetProcesses());

                foreach (Process p in processList) {
                    appDirectories.Remove(Path.Combine(mainDirectory, p.ProcessName + p.Id));
                }

                foreach (string dir in appDirectories) {
                    Directory.Delete(dir, true);
                }
            }
        }

        public void Append(String pattern) {
            m_ChunkInMemory.Append(pattern);

            if (m_ChunkInMemory.Length > m_MaxLengthInMemory) {
                // Only whole pieces of MaxFileLength leave memory, and the remainder stays. E.g.
                // MaxLengthInMemory 10, MaxFileLength 4 and 11 buffered chars give floor(11/4) = 2
                // pieces: chars 0–3 and 4–7 each go to a new file, and the last 3 chars are kept.
                Int32 numberOfChunks = (Int32)(Math.Floor(((Double)m_ChunkInMemory.Length / m_MaxFileLength)));
                Int32 lengthOfRest = m_ChunkInMemory.Length - (numberOfChunks * m_MaxFileLength);

                Int32 startIndex = 0;
                String fileName;

                for (int i = 0; i < numberOfChunks; i++) {
                    startIndex = i * m_MaxFileLength;
                    String chunk = m_ChunkInMemory.ToString(startIndex, m_MaxFileLength);
                    fileName = CreateNewFile();
                    m_PatternChunks[fileName].Write(chunk);
                }

                String restString = m_ChunkInMemory.ToString(m_ChunkInMemory.Length - lengthOfRest, lengthOfRest);

                m_ChunkInMemory = new StringBuilder();
                m_ChunkInMemory.Append(restString);
            }

            // Counts only the appended text, so after pieces move out, Length still equals the
            // memory text plus the chunk text.
            m_Length += pattern.Length;
        }

        public void Replace(String oldValue, String newValue) {
            // Length is rebuilt piece by piece because a replacement can change the size of each
            // piece.
            m_Length = 0;

            IList<String> keys = new List<string>(m_PatternChunks.Keys);

            foreach (String key in keys) {
                m_PatternChunks[key].Replace(oldValue, newValue);
                m_Length += m_PatternChunks[key].Length;
            }

            m_ChunkInMemory = m_ChunkInMemory.Replace(oldValue, newValue);
            m_Length += m_ChunkInMemory.Length;
        }

        private String CreateNewFile() {
            String returnValue = String.Empty;
            lock (m_Locker) {
                String guid = DateTime.Now.Ticks.ToString().Replace(" ", "_");
                String directory = Path.Combine(m_BaseWorkingDirectory, m_MainDirectory);
                directory = Path.Combine(directory, m_AppDirectory);
                Directory.CreateDirectory(directory);


                // The static counter, incremented under the lock, keeps apart the names of files
                // created within the same tick.
                returnValue = Path.Combine(directory, "File" + guid + m_NumberOfCreatedFiles + ".txt");
                m_PatternChunks.Add(returnValue, new VFPatternBlockChunk(returnValue));
                m_NumberOfCreatedFiles++;
            }

            return returnValue;
        }

        private void DeleteFile(String fileName) {
            m_PatternChunks[fileName].Dispose();
            m_PatternChunks.Remove(fileName);
        }

        public void Dispose() {
            // Keys are copied first because DeleteFile removes entries, and changing a Dictionary
            // while enumerating it throws.
            IList<String> keys = new List<string>(m_PatternChunks.Keys);

            foreach (String key in keys) {
                DeleteFile(key);
            }

            m_Length = 0;
            m_ChunkInMemory = null;
        }
    }
}
