// Stand-in for the VISA library: the Visa32/AgVisa32 declarations of the native visa32/agvisa32 DLLs
// and their constants, with only the functions, overloads and attributes that VFVisa32 (TelbeRen.ValiFrame.Instruments.Visa)
// calls. Written from those callers. It does real I/O for TCPIP<n>::<host>::<port>::SOCKET resources
// over a TCP socket; every other resource kind is reported as not found. Status codes are the VISA
// codes that VFVisa32 knows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

public class VisaConstants
{
    protected VisaConstants() { }

    public const int VI_ATTR_TERMCHAR = 0x3FFF0018;
    public const int VI_ATTR_TMO_VALUE = 0x3FFF001A;
    public const int VI_ATTR_TERMCHAR_EN = 0x3FFF0038;
}

/// <summary>The same constants under the Agilent binding's name.</summary>
public class AgVisaConstants : VisaConstants { }

/// <summary>The same functions and sessions under the Agilent binding's name.</summary>
public class AgVisa32 : Visa32 { }

public class Visa32
{
    protected Visa32() { }

    const int VI_SUCCESS = 0;
    const int VI_ERROR_INV_OBJECT = -1073807346;
    const int VI_ERROR_RSRC_NFOUND = -1073807343;
    const int VI_ERROR_TMO = -1073807339;
    const int VI_ERROR_IO = -1073807298;
    const int VI_ERROR_NSUP_FMT = -1073807295;
    const int VI_ERROR_CONN_LOST = -1073807194;
    const int VI_ERROR_NSUP_ATTR = -1073807331;

    class Session
    {
        public Session Rm;           // resource manager the session was opened through; null for a manager
        public TcpClient Client;     // null for a resource manager
        public NetworkStream Stream;
        public byte[] Buf = new byte[65536];
        public int Pos, Len;
        public Dictionary<int, int> Attr = new Dictionary<int, int>
        {
            { VisaConstants.VI_ATTR_TMO_VALUE, 2000 },
            { VisaConstants.VI_ATTR_TERMCHAR, '\n' },
            { VisaConstants.VI_ATTR_TERMCHAR_EN, 0 },
        };
    }

    static readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();
    static int lastId;

    static int Add(Session s)
    {
        lock (sessions) { sessions[++lastId] = s; return lastId; }
    }

    static Session Get(int vi)
    {
        Session s;
        lock (sessions) return sessions.TryGetValue(vi, out s) ? s : null;
    }

    public static int viOpenDefaultRM(out int sesn)
    {
        sesn = Add(new Session());
        return VI_SUCCESS;
    }

    /// <summary>Opens TCPIP[board]::host::port::SOCKET; openTimeout bounds the TCP connect (ms).</summary>
    public static int viOpen(int sesn, string rsrcName, int accessMode, int openTimeout, out int vi)
    {
        vi = 0;
        Session rm = Get(sesn);
        if (rm == null || rm.Client != null) return VI_ERROR_INV_OBJECT;

        string[] f = (rsrcName ?? "").Split(new[] { "::" }, StringSplitOptions.None);
        int port, board;
        string kind = f[0].ToUpperInvariant();
        if (f.Length != 4 || !kind.StartsWith("TCPIP") || f[3].ToUpperInvariant() != "SOCKET"
            || !(kind == "TCPIP" || int.TryParse(kind.Substring(5), out board)) || !int.TryParse(f[2], out port))
            return VI_ERROR_RSRC_NFOUND;

        var client = new TcpClient();
        try
        {
            if (!client.ConnectAsync(f[1], port).Wait(openTimeout))
            {
                client.Close();
                return VI_ERROR_RSRC_NFOUND;
            }
        }
        catch (Exception)
        {
            client.Close();
            return VI_ERROR_RSRC_NFOUND;
        }
        client.NoDelay = true;
        vi = Add(new Session { Rm = rm, Client = client, Stream = client.GetStream() });
        return VI_SUCCESS;
    }

    /// <summary>Closes a session; closing a resource manager also closes the sessions opened through it.</summary>
    public static int viClose(int vi)
    {
        var closed = new List<Session>();
        lock (sessions)
        {
            Session s;
            if (!sessions.TryGetValue(vi, out s)) return VI_ERROR_INV_OBJECT;
            foreach (var kv in new List<KeyValuePair<int, Session>>(sessions))
                if (kv.Key == vi || kv.Value.Rm == s)
                {
                    sessions.Remove(kv.Key);
                    closed.Add(kv.Value);
                }
        }
        foreach (var c in closed)
            if (c.Client != null) c.Client.Close();
        return VI_SUCCESS;
    }

    /// <summary>Socket resources can't be discovered, so a search finds nothing.</summary>
    public static int viFindRsrc(int sesn, string expr, out int findList, out int retCount, StringBuilder desc)
    {
        findList = 0;
        retCount = 0;
        return Get(sesn) == null ? VI_ERROR_INV_OBJECT : VI_ERROR_RSRC_NFOUND;
    }

    public static int viFindNext(int findList, StringBuilder desc)
    {
        return VI_ERROR_RSRC_NFOUND;
    }

    public static int viSetAttribute(int vi, int attrName, int attrValue)
    {
        Session s = Get(vi);
        if (s == null) return VI_ERROR_INV_OBJECT;
        s.Attr[attrName] = attrValue;
        return VI_SUCCESS;
    }

    public static int viGetAttribute(int vi, int attrName, out int attrValue)
    {
        attrValue = 0;
        Session s = Get(vi);
        if (s == null) return VI_ERROR_INV_OBJECT;
        return s.Attr.TryGetValue(attrName, out attrValue) ? VI_SUCCESS : VI_ERROR_NSUP_ATTR;
    }

    /// <summary>Sends the format string after turning its backslash escapes and "%%" into characters.</summary>
    public static int viPrintf(int vi, string writeFmt)
    {
        var text = new StringBuilder();
        for (int i = 0; i < writeFmt.Length; i++)
        {
            char c = writeFmt[i];
            if ((c == '\\' || c == '%') && i + 1 < writeFmt.Length)
            {
                char n = writeFmt[i + 1];
                string esc = c == '%' ? (n == '%' ? "%" : null)
                    : n == 'n' ? "\n" : n == 'r' ? "\r" : n == 't' ? "\t" : n == '\\' ? "\\" : n == '"' ? "\"" : null;
                if (esc != null)
                {
                    text.Append(esc);
                    i++;
                    continue;
                }
            }
            text.Append(c);
        }
        byte[] bytes = Latin1(text.ToString());
        int written;
        return viWrite(vi, bytes, bytes.Length, out written);
    }

    public static int viWrite(int vi, byte[] buf, int count, out int retCount)
    {
        retCount = 0;
        Session s = Get(vi);
        if (s == null || s.Client == null) return VI_ERROR_INV_OBJECT;
        try
        {
            s.Client.SendTimeout = SocketTimeout(s);
            s.Stream.Write(buf, 0, count);
            retCount = count;
            return VI_SUCCESS;
        }
        catch (Exception e)
        {
            return IoError(e);
        }
    }

    /// <summary>Writes go straight to the socket, so there is no write buffer left to flush.</summary>
    public static int viFlush(int vi, int mask)
    {
        return Get(vi) == null ? VI_ERROR_INV_OBJECT : VI_SUCCESS;
    }

    /// <summary>"%c": reads one byte.</summary>
    public static int viScanf(int vi, string readFmt, out byte arg)
    {
        arg = 0;
        int width;
        if (!Spec(readFmt, 'c', out width) || width != 1) return VI_ERROR_NSUP_FMT;
        byte[] one = new byte[1];
        int status = viScanf(vi, readFmt, one);
        arg = one[0];
        return status;
    }

    /// <summary>"%Nc": reads exactly N bytes (N = 1 when left out) into arg.</summary>
    public static int viScanf(int vi, string readFmt, byte[] arg)
    {
        int width;
        if (!Spec(readFmt, 'c', out width) || width > arg.Length) return VI_ERROR_NSUP_FMT;
        Session s = Get(vi);
        if (s == null || s.Client == null) return VI_ERROR_INV_OBJECT;
        for (int i = 0; i < width; i++)
        {
            int status = Fill(s);
            if (status != VI_SUCCESS) return status;
            arg[i] = s.Buf[s.Pos++];
        }
        return VI_SUCCESS;
    }

    /// <summary>
    /// "%#t": reads up to count characters, ending after the termination character (when enabled) or
    /// else after a line feed, which stands for END on a socket; count is set to the characters read.
    /// </summary>
    public static int viScanf(int vi, string readFmt, ref int count, StringBuilder arg)
    {
        int width;
        if (!Spec(readFmt, 't', out width) || !readFmt.Contains("#")) return VI_ERROR_NSUP_FMT;
        Session s = Get(vi);
        if (s == null || s.Client == null) return VI_ERROR_INV_OBJECT;
        char end = s.Attr[VisaConstants.VI_ATTR_TERMCHAR_EN] != 0 ? (char)s.Attr[VisaConstants.VI_ATTR_TERMCHAR] : '\n';
        int max = count;
        count = 0;
        while (count < max)
        {
            int status = Fill(s);
            if (status != VI_SUCCESS) return status;
            char c = (char)s.Buf[s.Pos++];
            arg.Append(c);
            count++;
            if (c == end) break;
        }
        return VI_SUCCESS;
    }

    /// <summary>Reads what has arrived, at least one byte and at most count.</summary>
    public static int viBufRead(int vi, byte[] buf, int count, out int retCount)
    {
        retCount = 0;
        Session s = Get(vi);
        if (s == null || s.Client == null) return VI_ERROR_INV_OBJECT;
        int status = Fill(s);
        if (status != VI_SUCCESS) return status;
        retCount = Math.Min(Math.Min(count, buf.Length), s.Len - s.Pos);
        Array.Copy(s.Buf, s.Pos, buf, 0, retCount);
        s.Pos += retCount;
        return VI_SUCCESS;
    }

    /// <summary>A socket has no status line, so the status byte is asked for with "*STB?".</summary>
    public static int viReadSTB(int vi, ref short status)
    {
        int st = viPrintf(vi, "*STB?\n");
        if (st != VI_SUCCESS) return st;
        var reply = new StringBuilder();
        int count = 100;
        st = viScanf(vi, "%#t", ref count, reply);
        if (st != VI_SUCCESS) return st;
        return short.TryParse(reply.ToString().Trim(), out status) ? VI_SUCCESS : VI_ERROR_IO;
    }

    // True when fmt is "%" + optional "#" or width + conv; width is 1 unless given.
    static bool Spec(string fmt, char conv, out int width)
    {
        width = 1;
        if (fmt == null || fmt.Length < 2 || fmt[0] != '%' || fmt[fmt.Length - 1] != conv) return false;
        string mid = fmt.Substring(1, fmt.Length - 2);
        return mid == "" || mid == "#" || (int.TryParse(mid, out width) && width > 0);
    }

    // Makes sure at least one received byte is buffered, waiting up to the session's timeout.
    static int Fill(Session s)
    {
        if (s.Pos < s.Len) return VI_SUCCESS;
        try
        {
            s.Client.ReceiveTimeout = SocketTimeout(s);
            int n = s.Stream.Read(s.Buf, 0, s.Buf.Length);
            if (n == 0) return VI_ERROR_CONN_LOST;
            s.Pos = 0;
            s.Len = n;
            return VI_SUCCESS;
        }
        catch (Exception e)
        {
            return IoError(e);
        }
    }

    // VISA timeouts: -1 (VI_TMO_INFINITE) waits forever, 0 (VI_TMO_IMMEDIATE) as short as the socket allows.
    static int SocketTimeout(Session s)
    {
        int tmo = s.Attr[VisaConstants.VI_ATTR_TMO_VALUE];
        return tmo < 0 ? 0 : Math.Max(tmo, 1);
    }

    static int IoError(Exception e)
    {
        var se = e.InnerException as SocketException ?? e as SocketException;
        if (se != null && (se.SocketErrorCode == SocketError.TimedOut || se.SocketErrorCode == SocketError.WouldBlock))
            return VI_ERROR_TMO;
        if (e is ObjectDisposedException || se != null) return VI_ERROR_CONN_LOST;
        return VI_ERROR_IO;
    }

    static byte[] Latin1(string text)
    {
        byte[] bytes = new byte[text.Length];
        for (int i = 0; i < text.Length; i++) bytes[i] = (byte)text[i];
        return bytes;
    }
}
