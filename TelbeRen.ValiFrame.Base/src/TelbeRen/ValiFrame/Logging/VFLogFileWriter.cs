/*
 * Writes log text lines to a file, opened for appending or overwriting. Each line is flushed as
 * soon as it is written. Dispose flushes and closes the file.
 */
using System;
using System.IO;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Logging
{
    public class VFLogFileWriter : IDisposable
    {
        private StreamWriter m_Writer;

        public VFLogFileWriter(string filename, bool append)
        {
            Init(filename, append);
        }

        private void Init(string filename, bool append)
        {
            m_Writer = new StreamWriter(filename, append);
            // Runs after the StreamWriter has created or opened the file, so the file exists when
            // its rights are changed.
            VFFileSystem.ChangeFileRightsToEveryone(filename);
        }

        public void WriterLine(string text)
        {
            if (m_Writer.BaseStream.CanWrite)
            {
                m_Writer.WriteLine(text);
                // Flushing every line keeps the file current, at the cost of one write per line.
                m_Writer.Flush();
            }
        }

        public void Dispose()
        {
            m_Writer.Flush();
            m_Writer.Close();
        }
    }

}
