// Part of the serial device stand-ins (stubs/SerialDevice, and stubs/AllionBox compiles it too): a
// pseudo-terminal pair (Linux, libc) whose terminal side is linked to a path that a program opens
// as its serial port; the stand-in reads and writes the other side.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SerialDevice
{
    class PseudoTerminal
    {
        const int O_RDWR = 2, O_NOCTTY = 0x100;

        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int ptsname_r(int fd, byte[] buf, IntPtr buflen);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern int symlink(string target, string linkpath);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buf, IntPtr count);

        readonly int m_Master;

        /// <summary>
        /// Opens the pair and links <paramref name="link"/> to its terminal side; throws IOException
        /// with the errno where that fails.
        /// </summary>
        public PseudoTerminal(string link)
        {
            m_Master = posix_openpt(O_RDWR | O_NOCTTY);
            var name = new byte[128];
            if (m_Master < 0 || grantpt(m_Master) != 0 || unlockpt(m_Master) != 0 || ptsname_r(m_Master, name, (IntPtr)name.Length) != 0)
                throw Error("cannot open a pseudo-terminal");
            Terminal = Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
            // Held open so that the terminal side stays up while programs open and close the port.
            if (open(Terminal, O_RDWR | O_NOCTTY) < 0)
                throw Error("cannot open " + Terminal);
            File.Delete(link);
            if (symlink(Terminal, link) != 0)
                throw Error("cannot link " + link);
        }

        /// <summary>The terminal side, such as /dev/pts/3.</summary>
        public string Terminal { get; private set; }

        /// <summary>Waits for bytes written to the port; returns their count, or -1 on an error.</summary>
        public int Read(byte[] buffer)
        {
            return (int)read(m_Master, buffer, (IntPtr)buffer.Length);
        }

        public void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            write(m_Master, bytes, (IntPtr)bytes.Length);
        }

        static IOException Error(string what)
        {
            return new IOException(what + " (errno " + Marshal.GetLastWin32Error() + ")");
        }
    }
}
