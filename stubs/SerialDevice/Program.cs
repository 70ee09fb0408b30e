// Stand-in for a device behind a serial port (e.g. the Arduino fixture that VFSerialPortInstrument in
// TelbeRen.ValiFrame.Instruments.SerialPort drives). It opens a pseudo-terminal pair (Linux, libc), links <link path> to the terminal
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
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SerialDevice.exe <link path> \"<*IDN? answer>\"");
                return 2;
            }
            string link = args[0], identity = args[1];

            PseudoTerminal port;
            try
            {
                port = new PseudoTerminal(link);
            }
            catch (IOException e)
            {
                Console.Error.WriteLine("SerialDevice: " + e.Message);
                return 1;
            }
            Console.WriteLine("SerialDevice on " + link + " (" + port.Terminal + ")");
            Console.Out.Flush();

            var values = new Dictionary<string, string>();
            var line = new List<byte>();
            var buffer = new byte[256];
            while (true)
            {
                int n = port.Read(buffer);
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
                    port.Write(Answer(request, identity, values) + "\n");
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
