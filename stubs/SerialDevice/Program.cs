// Stand-in for a device behind a serial port (e.g. the Arduino fixture that VFSerialPortInstrument in
// folder 017 drives). It opens a pseudo-terminal pair (Linux, libc), links <link path> to the terminal
// side, so that a program opens that path as its serial port, and answers each line it receives
// ('\n' ends a line, a '\r' before it is dropped) with one line:
// - "*IDN?" answers the identity given on the command line;
// - "SET <name> <value>" stores value under name and answers "OK";
// - "GET <name>" answers the stored value, or "ERROR no value for <name>";
// - anything else answers "ERROR unknown command: <line>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SerialDevice
{
    static class Program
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

        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SerialDevice.exe <link path> \"<*IDN? answer>\"");
                return 2;
            }
            string link = args[0], identity = args[1];

            int master = posix_openpt(O_RDWR | O_NOCTTY);
            var name = new byte[128];
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0 || ptsname_r(master, name, (IntPtr)name.Length) != 0)
                return Fail("cannot open a pseudo-terminal");
            string terminal = Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
            // Held open so that the terminal side stays up while programs open and close the port.
            if (open(terminal, O_RDWR | O_NOCTTY) < 0)
                return Fail("cannot open " + terminal);
            File.Delete(link);
            if (symlink(terminal, link) != 0)
                return Fail("cannot link " + link);
            Console.WriteLine("SerialDevice on " + link + " (" + terminal + ")");
            Console.Out.Flush();

            var values = new Dictionary<string, string>();
            var line = new List<byte>();
            var buffer = new byte[256];
            while (true)
            {
                int n = (int)read(master, buffer, (IntPtr)buffer.Length);
                if (n < 0)
                    return Fail("read failed");
                for (int i = 0; i < n; i++)
                {
                    if (buffer[i] != '\n')
                    {
                        line.Add(buffer[i]);
                        continue;
                    }
                    string request = Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
                    line.Clear();
                    byte[] answer = Encoding.ASCII.GetBytes(Answer(request, identity, values) + "\n");
                    write(master, answer, (IntPtr)answer.Length);
                }
            }
        }

        static string Answer(string request, string identity, Dictionary<string, string> values)
        {
            string[] words = request.Split(new[] { ' ' }, 3);
            if (request == "*IDN?")
                return identity;
            if (words[0] == "SET" && words.Length == 3)
            {
                values[words[1]] = words[2];
                return "OK";
            }
            if (words[0] == "GET" && words.Length == 2)
                return values.TryGetValue(words[1], out string value) ? value : "ERROR no value for " + words[1];
            return "ERROR unknown command: " + request;
        }

        static int Fail(string what)
        {
            Console.Error.WriteLine("SerialDevice: " + what + " (errno " + Marshal.GetLastWin32Error() + ")");
            return 1;
        }
    }
}
