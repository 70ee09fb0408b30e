using System;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Network server wrapper class for serial port instruments,
    /// allowing serial port control from a remote PC.
    /// </summary>
    public class VFSerialPortRemoteServer : MarshalByRefObject
    {
        /// <summary>
        /// Serial port instrument to be controlled by this object
        /// </summary>
        VFSerialPortInstrument m_SerialPortInstrument;


        /// <summary>
        /// Check if remote instrument is connected
        /// </summary>
        public bool Connected
        {
            get { return m_SerialPortInstrument != null && m_SerialPortInstrument.Connected; }
        }

        ////////////////////////////////////////////////////////
        // forwarders for instrument class
        ////////////////////////////////////////////////////////
        public void Connect(string name, string serialPortDisplayName, string address,
            TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            m_SerialPortInstrument = new VFSerialPortInstrument(name, serialPortDisplayName);
            m_SerialPortInstrument.DoNotConnect = false;
            m_SerialPortInstrument.Connect(address, timeOut, queryIdentity, performReset);
        }
        public void Disconnect()
        {
            m_SerialPortInstrument.Disconnect();
        }
        ////////////////////////////////////////////////////////
        // forwarders for instrument class
        ////////////////////////////////////////////////////////

        ////////////////////////////////////////////////////////
        // forwarders for our class
        ////////////////////////////////////////////////////////
        public void OpenPort()
        {
            m_SerialPortInstrument.OpenPort();
        }
        public string ReadLine()
        {
            return m_SerialPortInstrument.ReadLine();
        }
        public void WriteLine(string command)
        {
            m_SerialPortInstrument.WriteLine(command);
        }
        ////////////////////////////////////////////////////////
        // forwarders for our class
        ////////////////////////////////////////////////////////

        /// <summary>
        /// Infinite lifetime for instrument remote servers.
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // this makes the object last "forever"
            return null;
        }
    }
}
