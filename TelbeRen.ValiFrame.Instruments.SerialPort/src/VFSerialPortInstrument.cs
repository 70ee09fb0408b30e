using TelbeRen.ValiFrame.Base;
using System;
using System.IO.Ports;
using System.Management;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Instrument subclass for controlling the fixture whose micro-controller has a virtual COM port, such as the Arduino.
    /// </summary>
    public class VFSerialPortInstrument : VFBaseInstrument
    {
        /// <summary>
        /// Serial port device name of the instrument to be controlled or ""
        /// </summary>
        string m_SerialPortDisplayName;

        /// <summary>
        /// Open serial port to the instrument or null
        /// </summary>
        SerialPort m_SerialPort;
        /// <summary>
        /// Make serial port operations thread-safe.
        /// </summary>
        static readonly object m_SerialPortLock = new object();

        //////////////////////////////////vvv Serial port settings vvv/////////////////////////////////
        // See the source code of the Arduino example sketch SerialInterface.ino for these settings.
        const int m_BaudRate = 19200;
        const int m_DataBits = 8;
        const StopBits m_StopBits = StopBits.One;
        const Parity m_Parity = Parity.None;
        const Handshake m_Handshake = Handshake.None;
        //////////////////////////////////^^^ Serial port settings ^^^/////////////////////////////////

        /// <summary>
        /// Buffer size for read operations.
        /// </summary>
        const int m_ReadBufferSize = 256;

        /// <summary>
        /// Reference to the open RemoteInstrumentServer or null
        /// </summary>
        VFSerialPortRemoteServer m_RemoteServer;


        public override bool Connected
        {
            get
            {
                return (m_RemoteServer != null && m_RemoteServer.Connected) || m_SerialPort != null;
            }
        }


        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="serialPortDisplayName"></param>
        public VFSerialPortInstrument(string name, string serialPortDisplayName)
            : base(name)
        {
            m_SerialPortDisplayName = serialPortDisplayName;
            m_SerialPort = null;
        }

        /// <summary>
        /// connect to the instrument, autodetect the serial port if Address is ""
        /// </summary>
        /// <param name="address">Address of RemoteInstrumentServer or serial port of instrument</param>
        /// <param name="timeOut">Maximum time to wait for the instrument to respond</param>
        /// <param name="queryIdentity">True=check instrument identity by querying ID from instrument, false=don't</param>
        /// <param name="performReset">True=do an instrument reset when the connection is established, false=don't</param>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            if (DoNotConnect)
                return;

            if (Connected)
                throw new InvalidOperationException("Cannot connect while being already connected");

            base.Connect(address, timeOut, queryIdentity, performReset);

            // split address into instrument server port and serial port
            string serialPortAddress;
            string instrumentServerAddress;
            if (address.Contains("@"))
            {
                serialPortAddress = address.Split('@')[0];
                instrumentServerAddress = address.Split('@')[1];
            }
            else
            {
                serialPortAddress = "autodetect";
                instrumentServerAddress = address;
            }

            if (VFRemoting.IsValidServerAddress(instrumentServerAddress))
            {
                // if there is a RemoteInstrumentServer at the specified host and port, 
                // open the serial port there.
                try
                {
                    m_RemoteServer = VFRemoting.GetRemoteObject<VFSerialPortRemoteServer>(instrumentServerAddress);
                    m_RemoteServer.Connect(Name, m_SerialPortDisplayName, serialPortAddress, timeOut, queryIdentity, performReset);
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    // use inner exception to report custom error message and preserve stack trace
                    if (e.ErrorCode == 10048) // address already in use
                        throw new Exception(e.Message + "  (Maybe on this PC, another RemoteInstrumentServer is running?)", e);
                    else
                        throw e;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            else
            {
                // use the local serial port
                lock (m_SerialPortLock)
                {
                    if (address.Equals("autodetect") || address == "")
                        address = AutodetectPort(); // this may take a while.

                    try
                    {
                        // open the serial port
                        Address = address;
                        m_SerialPort = new SerialPort();
                        m_SerialPort.PortName = Address;
                        m_SerialPort.BaudRate = m_BaudRate;
                        m_SerialPort.DataBits = m_DataBits;
                        m_SerialPort.StopBits = m_StopBits;
                        m_SerialPort.Parity = m_Parity;
                        m_SerialPort.Handshake = m_Handshake;
                        m_SerialPort.WriteTimeout = (int)TimeOut.TotalMilliseconds;
                        m_SerialPort.ReadTimeout = (int)TimeOut.TotalMilliseconds;
                        m_SerialPort.ReadBufferSize = m_ReadBufferSize;
                        m_SerialPort.Open();
                        Log.Internal(m_SerialPort.PortName + ": connected");
                    }
                    catch
                    {
                        Address = null;
                        m_SerialPort = null;
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// disconnect from the micro-controller, free resources
        /// </summary>
        public override void Disconnect()
        {
            if (!Connected)
                return;

            base.Disconnect();

            if (m_RemoteServer != null)
            {
                // close connection to RemoteInstrumentServer
                m_RemoteServer.Disconnect();
                m_RemoteServer = null;
            }
            else
            {
                // close serial port
                lock (m_SerialPortLock)
                {
                    m_SerialPort.Close();
                    Log.Internal(m_SerialPort.PortName + ": disconnected");
                    m_SerialPort = null;
                }
            }
        }

        /// <summary>
        /// Autodetect the COM port whose device name within DeviceManager is the one we are looking for.
        /// </summary>
        /// <returns>serial port name</returns>
        string AutodetectPort()
        {
            try
            {
                foreach (var p in SerialPort.GetPortNames())
                    if (GetPortDisplayName(p).Trim().ToLower().StartsWith(m_SerialPortDisplayName.ToLower()))
                        return p;
            }
            catch (Exception e)
            {
                throw new Exception("Could not autodetect virtual serial port, please " +
                    "make sure the " + Name + " is connected and the correct driver is installed (" + e.Message +
                    ") If you connected the " + Name + " to a different instrument, " +
                    "make sure that you are using the right IP address.", e);
            }

            throw new Exception("Could not autodetect virtual serial port, please make sure the " +
                Name + " is connected and the correct driver is installed. If you connected the " + Name +
                " to a different instrument, make sure that you are using the right IP address.");
        }

        /// <summary>
        /// Query device display name for a given port.
        /// </summary>
        /// <param name="portName">Port short name such as "COM56"</param>
        /// <returns>The port display name such as "Arduino Uno (COM56)" or the same as the port name if the port display name could not be determined</returns>
        string GetPortDisplayName(string portName)
        {
            try
            {
                System.Management.ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"\root\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0");

                foreach (ManagementObject obj in searcher.Get())
                    if (obj["Caption"].ToString().Contains(portName))
                        return obj["Caption"].ToString();
            }
            catch { }

            return portName;
        }


        /// <summary>
        /// Open the local or remote port. Guarantee that the serial port is open when this function returns normally. This function performs retries internally.
        /// </summary>
        public void OpenPort()
        {
            if (!Connected)
                throw new InvalidOperationException("Cannot open port (not connected)");

            if (m_RemoteServer != null)
            {
                m_RemoteServer.OpenPort();
                return;
            }
            else
            {
                Log.Internal("Flushing serial port buffers");

                if (m_SerialPort.IsOpen) // flush buffer
                {
                    m_SerialPort.DiscardOutBuffer();
                    m_SerialPort.DiscardInBuffer();
                    System.Threading.Thread.Sleep(100);
                }
                else
                { // open the port and flush it
                    try
                    {
                        m_SerialPort.Open();
                        m_SerialPort.DiscardOutBuffer();
                        m_SerialPort.DiscardInBuffer();
                        System.Threading.Thread.Sleep(100);
                    }
                    catch (Exception e)
                    {
                        Log.Internal("Failed to open serial port, will now try to close and re-open it.", e);
                        // need to close first
                        DateTime now = DateTime.UtcNow;
                        while (DateTime.UtcNow.Subtract(now).TotalMilliseconds <= (int)m_timeOut.Value.TotalMilliseconds)
                        {   // open retry loop
                            try
                            {
                                m_SerialPort.Close();
                            }
                            catch (Exception e2)
                            {
                                Log.Internal("Failed to close port, ignoring.", e2);
                            }

                            System.Threading.Thread.Sleep(1000);

                            try
                            {
                                // re-create and re-open
                                m_SerialPort = new SerialPort(Address, m_BaudRate, m_Parity, m_DataBits, m_StopBits);
                                m_SerialPort.Open();
                                m_SerialPort.DiscardOutBuffer();
                                m_SerialPort.DiscardInBuffer();
                            }
                            catch (Exception e2)
                            {
                                Log.Internal("Failed to open port, will now try to close and re-open it.", e2);
                                continue; // retry
                            }

                            // if we reached here, the port is open
                            return;
                        } // end of open retry loop

                        throw new Exception("Cannot open port");
                    }
                }
            }
        }

        /// <summary>
        /// Read a line from the local or remote instrument.
        /// </summary>
        /// <returns>One line</returns>
        public string ReadLine()
        {
            if (m_RemoteServer != null)
                return m_RemoteServer.ReadLine();

            string retVal = "";
            DateTime start = DateTime.UtcNow;
            // read chunks from the instrument until there's a new line
            do
            {
                if (DateTime.UtcNow.Subtract(start) > TimeOut)
                    throw new TimeoutException(m_SerialPort.PortName + ": no complete line read from " + Name + " within " + TimeOut);
                if (m_SerialPort.BytesToRead == 0)
                {
                    System.Threading.Thread.Sleep(10);
                    continue;
                }
                retVal += m_SerialPort.ReadExisting();
            }
            while (!retVal.Contains("\n"));

            Log.Internal(m_SerialPort.PortName + ": Read from " + Name + ": '" + retVal + "'");

            // return the full line
            return retVal;
        }

        /// <summary>
        /// Send one line to the local or remote instrument.
        /// </summary>
        /// <param name="line">One line</param>
        public void WriteLine(string line)
        {
            if (m_RemoteServer != null)
            {
                m_RemoteServer.WriteLine(line);
                return;
            }
            else
            {
                Log.Internal(m_SerialPort.PortName + ": Writing to " + Name + ": '" + line + "'");
                m_SerialPort.WriteLine(line);
            }
        }
    }
}
