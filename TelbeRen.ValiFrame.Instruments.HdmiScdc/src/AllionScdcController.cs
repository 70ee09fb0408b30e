/*
 * Talks to a USB serial instrument over a COM port whose number is found in the Windows registry
 * rather than configured. Connect looks up the port names registered for a fixed VID/PID pair,
 * takes the first currently present port that matches, and opens it at 9600 baud, 8 data bits, no
 * parity, one stop bit. SendCommand writes a carriage-return-terminated command and then calls
 * GetReceived to collect the reply. All members share m_SerialPort. Connect must succeed before
 * SendCommand or GetReceived return anything but an empty string.
 */
using System;
using TelbeRen.ValiFrame.Base;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Logging;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO.Ports;

namespace TelbeRen.ValiFrame.Instruments
{
    public class AllionScdcController : IAllionScdcController
    {
        public SerialPort m_SerialPort = new SerialPort();
        const int m_BaudRate = 9600;
        const int m_DataBits = 8;
        const StopBits m_StopBits = StopBits.One;
        const Parity m_Parity = Parity.None;
        private bool m_Connected = false;
        private VFLogger Log { get { return VFLogger.Instance; } }

        /// <summary>
        /// Calling this while the port is already open changes nothing. If no registered port is
        /// currently present, it returns without opening anything and without throwing, so callers
        /// must check Connected afterwards.
        /// </summary>
        public void Connect()
        {
            SerialPort.GetPortNames();
            bool found = false;

            if (m_SerialPort.IsOpen == false)
            {
                // Collects every PortName recorded under the registry for this VID/PID, including
                // devices that are not plugged in now. Intersecting with the live names below
                // filters those out.
                List<string> portNames = ComPortNames("0AE3", "0483");

                if (portNames.Count > 0)
                {
                    string[] livePortNames = SerialPort.GetPortNames();
                    // The sort is ordinal string order, so the pick does not depend on enumeration
                    // order. For example, "COM10" sorts before "COM3" and wins if both match.
                    Array.Sort(livePortNames);
                    foreach (string portName in livePortNames)
                    {
                        if (portNames.Contains(portName))
                        {
                            m_SerialPort.PortName = portName;
                            found = true;
                            break;
                        }
                    }
                }

                if (found)
                {
                    m_SerialPort.BaudRate = m_BaudRate;
                    m_SerialPort.DataBits = m_DataBits;
                    m_SerialPort.Parity = m_Parity;
                    m_SerialPort.StopBits = m_StopBits;
                    try
                    {
                        m_SerialPort.Open();
                        m_Connected = true;
                    }
                    catch (Exception e)
                    {
                        // The failure is logged and then rethrown, so m_Connected stays false and
                        // the caller still sees the original exception.
                        Log.Critical("Can not Connect to Allion SCDC Controller! Instrument error message: " + e.Message);
                        throw;
                    }
                }
            }
        }
        public bool Connected
        {
            get
            {
                return m_Connected;
            }
        }
        /// <summary>
        /// Exceptions are only logged, never rethrown. If Close throws, m_Connected keeps its
        /// previous value.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (m_SerialPort.IsOpen)
                {
                    m_SerialPort.Close();
                    m_Connected = false;
                }
            }
            catch (Exception e)
            {
                Log.Critical("Can not disconnect Allion SCDC Controller! Instrument error message: " + e.Message);
            }
        }
        /// <summary>
        /// Walks Enum\&lt;bus&gt;\&lt;instance&gt;\&lt;device&gt;\Device Parameters and gathers
        /// each PortName value found there. The result may hold duplicates or entries for absent
        /// devices.
        /// </summary>
        private List <string> ComPortNames(string VID, string PID)  //to receive the port name based on VID and PID
        {
            // The unescaped '.' between the two IDs matches any single character, so names such as
            // VID_xxxx&PID_yyyy followed by anything still match.
            var vidPidPattern = new Regex(string.Format("^VID_{0}.PID_{1}", VID, PID), RegexOptions.IgnoreCase);
            List<string> portNames = new List<string>();

            var usbDevices = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum");
            foreach (var subKey in usbDevices.GetSubKeyNames())
            {
                // Let's find a matching USB Device
                var currentSubKey = usbDevices.OpenSubKey(subKey);
                foreach (var instanceKeyName in currentSubKey.GetSubKeyNames())
                {
                    if (vidPidPattern.Match(instanceKeyName).Success)
                    {
                        var instanceKey = currentSubKey.OpenSubKey(instanceKeyName);
                        foreach (var deviceKeyName in instanceKey.GetSubKeyNames())
                        {
                            // And finally, open the device key
                            var device = instanceKey.OpenSubKey(deviceKeyName).OpenSubKey("Device Parameters");
                            portNames.Add((string)device.GetValue("PortName"));
                        }
                    }
                }
            }
            return portNames;
        }
        public string SendCommand(string command)
        {
            string result = "";

            if(!m_SerialPort.IsOpen)
            {
                return result;
            }
            if (string.IsNullOrEmpty(command))
            {
                return result;
            }

            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                m_SerialPort.Write(command + '\r');
                result = GetReceived();
            }
            catch (Exception e)
            {
                Log.Critical("Can not send command to DUT! Instrument error message: " + e.Message);
                throw;
            }

            stopwatch.Stop();
            // Math.Min keeps Substring in range for commands shorter than 50 characters.
            Log.Tracing("Duration of sending command is: " + command.Substring(0, Math.Min(command.Length, 50)) + " to the instrument is: " + stopwatch.Elapsed.ToString());
            return result;
        }
        public string GetReceived()
        {            
            string data = "";
            
            if (!m_SerialPort.IsOpen)
            {
                return data;
            }
   
            // Each attempt replaces data with whatever ReadExisting has buffered. The query
            // reports success once that text is non-empty. If nothing arrives, the last empty read
            // is what gets returned.
            SerialBusUtilities.RepeatQueryUntilTrue(RealTimeService.Get(), TimeSpan.FromMilliseconds(1000), () =>
            {
                data = m_SerialPort.ReadExisting();
                return !string.IsNullOrEmpty(data);
            });
            return data;
        }
    }
}
