// Stand-in for the Allion SCDC controller box (a USB serial device, VID 0AE3, PID 0483) with an HDMI
// sink on its DDC lines. It opens a pseudo-terminal pair (Linux, libc), links <link path> to the
// terminal side and records that path as the box's port in the registry (HKLM\SYSTEM\CurrentControlSet\
// Enum\USB\VID_0AE3&PID_0483\STANDIN\Device Parameters, PortName), where AllionScdcController looks.
// Mono's SerialPort lists only /dev/tty* ports, so the link path must be one (e.g. /dev/ttyUSBAllion),
// and opens a pseudo-terminal only with stubs/SerialDevice's preload shim (LD_PRELOAD=bin/libptyioctl.so).
// The sink: the EDID file and, if given, the SCDC registers it starts with (hex text, e.g.
// bin/sample-sink-edid.txt, bin/sample-sink-scdc.txt). Each command ends with '\r'; the box answers with
// the command, then its answer lines, each ending "\r\n", read from or written to the sink's registers.
// While the sink's +5V is off (5voff), it answers sink commands with "[ERROR] ..."; 5von starts the sink
// again from its SCDC file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace AllionBox
{
    static class Program
    {
        static byte[] s_Edid, s_StartScdc, s_Scdc;
        static bool s_Powered = true;
        static string s_Mode = "Slave";
        /// <summary>Commands that set (1) or clear (0) one bit: register offset and bit mask.</summary>
        static readonly Dictionary<string, int[]> s_Bits = new Dictionary<string, int[]>
        {
            { "flt_nr", new[] { 0x30, 0x02 } }, { "flt_update", new[] { 0x10, 0x20 } }, { "frl_start", new[] { 0x10, 0x10 } }
        };

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: AllionBox.exe <link path, /dev/tty...> <EDID file> [<SCDC file>]");
                return 2;
            }
            s_Edid = ReadHexFile(args[1]);
            s_StartScdc = new byte[256];
            byte[] scdc = args.Length > 2 ? ReadHexFile(args[2]) : new byte[0];
            Array.Copy(scdc, s_StartScdc, Math.Min(scdc.Length, 256));
            s_Scdc = (byte[])s_StartScdc.Clone();

            SerialDevice.PseudoTerminal port;
            try
            {
                port = new SerialDevice.PseudoTerminal(args[0]);
            }
            catch (IOException e)
            {
                Console.Error.WriteLine("AllionBox: " + e.Message);
                return 1;
            }
            using (var key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\VID_0AE3&PID_0483\STANDIN\Device Parameters"))
                key.SetValue("PortName", args[0]);
            Console.WriteLine("AllionBox on " + args[0] + " (" + port.Terminal + ")");
            Console.Out.Flush();

            var command = new List<byte>();
            var buffer = new byte[256];
            while (true)
            {
                int n = port.Read(buffer);
                if (n < 0)
                    return Fail("read failed");
                for (int i = 0; i < n; i++)
                {
                    if (buffer[i] == '\n')
                        continue;
                    if (buffer[i] != '\r')
                    {
                        command.Add(buffer[i]);
                        continue;
                    }
                    string text = Encoding.ASCII.GetString(command.ToArray()).Trim();
                    command.Clear();
                    port.Write(text + "\r\n" + string.Join("", Answer(text).Select(line => line + "\r\n")));
                }
            }
        }

        static IEnumerable<string> Answer(string command)
        {
            string[] words = command.Split(' ');
            switch (command)
            {
                case "mode?": return new[] { "Mode: " + s_Mode };
                case "master": s_Mode = "Master"; return new[] { "OK" };
                case "slave": s_Mode = "Slave"; return new[] { "OK" };
                case "5voff": s_Powered = false; return new[] { "OK" };
                case "5von":
                    if (!s_Powered)
                        s_Scdc = (byte[])s_StartScdc.Clone();
                    s_Powered = true;
                    return new[] { "OK" };
            }
            if (!s_Powered)
                return new[] { "[ERROR] no +5V at the sink" };
            switch (command)
            {
                case "sinkver?": return new[] { "Sink Version: " + s_Scdc[0x01] };
                case "scdcp?": return new[] { "SCDC Present: " + (ScdcPresent() ? 1 : 0) };
                case "scdc?": return new[] { "Sink SCDC registers" }.Concat(HexRows(s_Scdc, 0));
                case "edid?":
                    int segments = (s_Edid.Length + 255) / 256;
                    return new[] { "Segment Pointer Total Count: " + segments }
                        .Concat(Enumerable.Range(0, segments).SelectMany(s => new[] { "Segment Pointer: " + s }.Concat(HexRows(s_Edid, s * 256))));
                case "ced0123?":
                    int[] low = { 0x50, 0x52, 0x54, 0x57 };
                    return Enumerable.Range(0, 4).SelectMany(lane => new[]
                        {
                            "Lane" + lane + " Valid:\t" + (s_Scdc[low[lane] + 1] >> 7),
                            "Lane" + lane + " Error Count Bits:\t" + ((s_Scdc[low[lane] + 1] & 0x7F) << 8 | s_Scdc[low[lane]]).ToString("X4")
                        }).Concat(new[] { "Checksum:\t" + s_Scdc[0x56].ToString("X2") });
                case "ltp_req?":
                    return Enumerable.Range(0, 4).Select(lane => "Lane" + lane + " LTP_req: " + ((s_Scdc[0x41 + lane / 2] >> (lane % 2 * 4)) & 0x0F));
                case "scrambling_enable?": return new[] { "Scrambling_Enable: " + (s_Scdc[0x20] & 1) };
                case "tmds_bit_clock_ratio?": return new[] { "TMDS_Bit_Clock_Ratio: " + (s_Scdc[0x20] >> 1 & 1) };
                case "ss?": return new[] { "Scrambling_Status: " + (s_Scdc[0x21] & 1) };
                case "sd": s_Scdc[0x20] &= 0xFC; return new[] { "OK" };
                case "se": s_Scdc[0x20] |= 0x03; return new[] { "OK" };
                case "se1": s_Scdc[0x20] |= 0x01; return new[] { "OK" };
                case "cr": s_Scdc[0x20] |= 0x02; return new[] { "OK" };
                case "flt_update?": return new[] { "FLT_update: " + (s_Scdc[0x10] >> 5 & 1) };
                case "frl_start?": return new[] { "FRL_start: " + (s_Scdc[0x10] >> 4 & 1) };
                case "status_flags0?":
                    byte flags = s_Scdc[0x40];
                    return new[] { "Clock_Detected: " + (flags & 1), "Ch0_Ln0_Locked: " + (flags >> 1 & 1), "Ch1_Ln1_Locked: " + (flags >> 2 & 1),
                        "Ch2_Ln2_Locked: " + (flags >> 3 & 1), "Ln3_Locked: " + (flags >> 4 & 1), "FLT_ready: " + (flags >> 6 & 1) };
            }
            if (words[0] == "sink_config1" && words.Length == 3)
            {
                s_Scdc[0x31] = (byte)(byte.Parse(words[1]) & 0x0F | byte.Parse(words[2]) << 4);
                return new[] { "OK" };
            }
            int[] bit;
            if (words.Length == 2 && s_Bits.TryGetValue(words[0], out bit))
            {
                s_Scdc[bit[0]] = (byte)(words[1] == "1" ? s_Scdc[bit[0]] | bit[1] : s_Scdc[bit[0]] & ~bit[1]);
                return new[] { "OK" };
            }
            return new[] { "[ERROR] unknown command" };
        }

        /// <summary>A header and 16 rows of 16 bytes from offset on: a 4-character prefix, then the bytes
        /// (0xFF past the end).</summary>
        static IEnumerable<string> HexRows(byte[] bytes, int offset)
        {
            return new[] { "Off: " + string.Join(" ", Enumerable.Range(0, 16).Select(i => i.ToString("X2"))) }
                .Concat(Enumerable.Range(0, 16).Select(row => (row * 16).ToString("X2") + "  " + string.Join(" ",
                    Enumerable.Range(offset + row * 16, 16).Select(i => (i < bytes.Length ? bytes[i] : 0xFF).ToString("X2")))));
        }

        /// <summary>SCDC_Present: bit 7 of byte 6 of the HDMI Forum VSDB (OUI C4-5D-D8) of a CTA-861 extension.</summary>
        static bool ScdcPresent()
        {
            for (int block = 128; block + 128 <= s_Edid.Length; block += 128)
            {
                if (s_Edid[block] != 0x02)
                    continue;
                for (int i = block + 4; i < block + s_Edid[block + 2]; i += (s_Edid[i] & 0x1F) + 1)
                    if (s_Edid[i] >> 5 == 3 && (s_Edid[i] & 0x1F) >= 6 && s_Edid[i + 1] == 0xD8 && s_Edid[i + 2] == 0x5D && s_Edid[i + 3] == 0xC4)
                        return (s_Edid[i + 6] & 0x80) != 0;
            }
            return false;
        }

        static byte[] ReadHexFile(string path)
        {
            return File.ReadAllText(path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(b => Convert.ToByte(b, 16)).ToArray();
        }

        static int Fail(string what)
        {
            Console.Error.WriteLine("AllionBox: " + what + " (errno " + Marshal.GetLastWin32Error() + ")");
            return 1;
        }
    }
}
