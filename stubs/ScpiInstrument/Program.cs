// Stand-in for a SCPI instrument reached as TCPIP0::127.0.0.1::<port>::SOCKET (e.g. the oscilloscope
// that VFAgDso in TelbeRen.ValiFrame.Instruments.AgDso drives). It knows no instrument's command set, only these general rules:
// - one program message per line ('\n'); commands in it are joined by ';'; a header without a leading
//   ':' continues the path of the command before it in the same message;
// - headers are case-insensitive and long and short forms are the same key (WAVeform = WAV, CHANnel1 = CHAN1);
// - "HEADER value" stores value (text, or the bytes of a #NLLL... definite-length block);
//   "HEADER? [args]" answers the stored value (ON/OFF as 1/0);
// - "HEADER target, value" (a first parameter that is a name, such as CHANnel3) also stores value for
//   that target: "HEADER? target" answers it; a query with any other args answers the whole stored text;
// - a query of a header ending in :DATA that holds nothing answers the bytes of the block file
//   (read at each query) as a #NLLL... block;
// - *IDN? answers "STAND-IN,<model>,0,<firmware>", *OPT? the --opt text ("0" without it), *TST? 0,
//   *OPC? 1, *STB? 4 while errors are queued else 0; *CLS empties the error queue; *RST forgets the
//   stored values and runs the --set commands again;
// - SYST:ERR? [args] answers the oldest queued error, or 0,"No error"; a query that can't be answered
//   gets no reply and queues -113,"Undefined header;<query>";
// - a header named with --undefined is one the instrument lacks (e.g. a missing option): a command
//   or query to it is not run and queues -113,"Undefined header;<text>".
// Answers to several queries in one message are joined by ';' and end with '\n'.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ScpiInstrument
{
    static class Program
    {
        const string Usage = "usage: ScpiInstrument.exe <port, 0 = any free> <model> <firmware> [blockfile] [--opt \"<*OPT? reply>\"] [--set \"<SCPI command>\"]... [--undefined \"<header>\"]...";

        static string model, firmware, blockFile, options = "0";
        static readonly List<string> presets = new List<string>();
        static readonly HashSet<string> undefined = new HashSet<string>();
        static readonly Dictionary<string, object> stored = new Dictionary<string, object>();
        static readonly Queue<string> errors = new Queue<string>();
        static readonly object state = new object();

        static int Main(string[] args)
        {
            if (args.Length < 3) { Console.Error.WriteLine(Usage); return 2; }
            int port = int.Parse(args[0]);
            model = args[1];
            firmware = args[2];
            for (int i = 3; i < args.Length; i++)
            {
                if (args[i] == "--opt" && i + 1 < args.Length) options = args[++i];
                else if (args[i] == "--set" && i + 1 < args.Length) presets.Add(args[++i]);
                else if (args[i] == "--undefined" && i + 1 < args.Length) undefined.Add(Key(args[++i]));
                else if (blockFile == null && !args[i].StartsWith("--")) blockFile = args[i];
                else { Console.Error.WriteLine(Usage); return 2; }
            }
            Reset();

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("ScpiInstrument listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            Console.Out.Flush();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream net = client.GetStream();
                    var input = new BufferedStream(net);
                    List<Command> message;
                    while ((message = ReadMessage(input)) != null)
                    {
                        byte[] reply;
                        lock (state) reply = Execute(message);
                        if (reply != null) net.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException) { } // the client went away
                catch (FormatException) { Console.Error.WriteLine("bad block length; connection dropped"); }
            }
        }

        class Command
        {
            public string Text;
            public byte[] Block;
        }

        // Reads one program message up to '\n'; a #NLLL... block is read raw and ends the message.
        // Returns null at the end of the stream.
        static List<Command> ReadMessage(Stream s)
        {
            var commands = new List<Command>();
            var text = new StringBuilder();
            bool quoted = false;
            int b, pending = -1;
            while ((b = pending >= 0 ? pending : s.ReadByte()) >= 0)
            {
                pending = -1;
                char c = (char)b;
                if (c == '"') quoted = !quoted;
                if (!quoted && (c == '\n' || c == ';'))
                {
                    commands.Add(new Command { Text = text.ToString() });
                    text.Clear();
                    if (c == '\n') return commands;
                    continue;
                }
                if (!quoted && c == '#')
                {
                    int digits = s.ReadByte();
                    if (digits >= '1' && digits <= '9')
                    {
                        int length = int.Parse(Encoding.ASCII.GetString(ReadExactly(s, digits - '0')));
                        commands.Add(new Command { Text = text.ToString(), Block = ReadExactly(s, length) });
                        return commands;
                    }
                    pending = digits;
                }
                text.Append(c);
            }
            if (text.Length == 0 && commands.Count == 0) return null;
            commands.Add(new Command { Text = text.ToString() });
            return commands;
        }

        static byte[] ReadExactly(Stream s, int count)
        {
            byte[] data = new byte[count];
            for (int done = 0, n; done < count; done += n)
                if ((n = s.Read(data, done, count - done)) == 0) throw new IOException("stream ended inside a block");
            return data;
        }

        // Runs one message and returns the reply line, or null when it holds no answered query.
        static byte[] Execute(List<Command> message)
        {
            var answers = new List<byte[]>();
            string path = "";
            foreach (Command command in message)
            {
                string text = command.Text.Trim();
                if (text.Length == 0 && command.Block == null) continue;
                int space = text.IndexOfAny(new[] { ' ', '\t' });
                string header = space < 0 ? text : text.Substring(0, space);
                string value = space < 0 ? "" : text.Substring(space + 1).Trim();
                bool query = header.EndsWith("?");
                header = header.TrimEnd('?');

                string key;
                if (header.StartsWith("*")) key = header.ToUpperInvariant();
                else
                {
                    key = Key(header.StartsWith(":") || path == "" ? header : path + ":" + header);
                    path = key.Contains(":") ? key.Substring(0, key.LastIndexOf(':')) : "";
                }

                if (undefined.Contains(key)) errors.Enqueue("-113,\"Undefined header;" + text + "\"");
                else if (query)
                {
                    string target = TargetKey(key, value);
                    byte[] answer = Answer(value.Length > 0 && stored.ContainsKey(target) ? target : key);
                    if (answer != null) answers.Add(answer);
                    else errors.Enqueue("-113,\"Undefined header;" + text + "\"");
                }
                else if (key == "*RST") Reset();
                else if (key == "*CLS") errors.Clear();
                else if (command.Block != null) stored[key] = command.Block;
                else if (value.Length > 0)
                {
                    stored[key] = value;
                    int comma = value.IndexOf(',');
                    if (comma > 0 && char.IsLetter(value[0]))
                        stored[TargetKey(key, value.Substring(0, comma).Trim())] = value.Substring(comma + 1).Trim();
                }
            }
            if (answers.Count == 0) return null;

            var reply = new List<byte>();
            foreach (byte[] answer in answers)
            {
                if (reply.Count > 0) reply.Add((byte)';');
                reply.AddRange(answer);
            }
            reply.Add((byte)'\n');
            return reply.ToArray();
        }

        static byte[] Answer(string key)
        {
            switch (key)
            {
                case "*IDN": return Text("STAND-IN," + model + ",0," + firmware);
                case "*OPT": return Text(options);
                case "*TST": return Text("0");
                case "*OPC": return Text("1");
                case "*STB": return Text(errors.Count > 0 ? "4" : "0");
                case "SYST:ERR": return Text(errors.Count > 0 ? errors.Dequeue() : "0,\"No error\"");
            }
            object value;
            if (stored.TryGetValue(key, out value))
            {
                if (value is byte[]) return Block((byte[])value);
                string text = (string)value;
                return Text(text.Equals("ON", StringComparison.OrdinalIgnoreCase) ? "1"
                    : text.Equals("OFF", StringComparison.OrdinalIgnoreCase) ? "0" : text);
            }
            if (blockFile != null && (key == "DATA" || key.EndsWith(":DATA")))
            {
                try { return Block(File.ReadAllBytes(blockFile)); }
                catch (Exception e)
                {
                    errors.Enqueue("-200,\"Execution error;" + e.Message.Replace("\"", "'") + "\"");
                    return null;
                }
            }
            return null;
        }

        // SCPI key of a header: upper case, no leading ':', each node in its short form (a word longer
        // than four letters keeps four, or three when the fourth is a vowel; a numeric suffix stays).
        static string Key(string header)
        {
            return string.Join(":", header.TrimStart(':').ToUpperInvariant().Split(':').Select(node =>
            {
                int end = node.Length;
                while (end > 0 && char.IsDigit(node[end - 1])) end--;
                string word = node.Substring(0, end);
                if (word.Length > 4) word = word.Substring(0, "AEIOU".IndexOf(word[3]) >= 0 ? 3 : 4);
                return word + node.Substring(end);
            }));
        }

        // Key of the value that "HEADER target, value" stores for its target.
        static string TargetKey(string key, string target)
        {
            return key + " " + Key(target);
        }

        static void Reset()
        {
            stored.Clear();
            foreach (string preset in presets)
                Execute(ReadMessage(new MemoryStream(Encoding.GetEncoding(28591).GetBytes(preset + "\n"))));
        }

        static byte[] Text(string text)
        {
            return Encoding.GetEncoding(28591).GetBytes(text);
        }

        static byte[] Block(byte[] data)
        {
            string length = data.Length.ToString();
            return Text("#" + length.Length + length).Concat(data).ToArray();
        }
    }
}
