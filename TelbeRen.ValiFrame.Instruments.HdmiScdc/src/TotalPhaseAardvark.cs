/*
 * Wraps the Aardvark API as an I2C host adapter. It keeps the settings for target power, pullups,
 * bitrate and bus timeout in fields, applies them all when a port is opened, and pushes later
 * changes to hardware only while connected. The parameterless Connect discovers attached adapters
 * and insists on exactly one before opening its port through Connect(port). I2cRead and I2cWrite
 * use the handle stored in m_Aardvark, do nothing when disconnected, and throw IOException when
 * fewer bytes are acknowledged than requested.
 */
using System;
using System.Runtime.Remoting;
using TotalPhase;
using TelbeRen.ValiFrame.Logging;
using TelbeRen.ValiFrame.Base;
using System.Collections.Generic;
using System.IO;

namespace TelbeRen.ValiFrame.Instruments
{
    public class TotalPhaseAardvark : ITotalPhaseAardvark
    {
        private byte m_TargetPower = AardvarkApi.AA_TARGET_POWER_BOTH;
        /// <summary>
        /// Holds the handle returned by aa_open. A negative value is an error code, and Disconnect
        /// puts it back to 0.
        /// </summary>
        private int m_Aardvark = 0;
        private TotalPhaseAardvarkDevice m_Device;

        private byte m_I2CPullUp = AardvarkApi.AA_I2C_PULLUP_BOTH;
        /// <summary>
        /// Created with default 100 and bounds 100 and 400. Every constructor and setter writes
        /// through Value.
        /// </summary>
        private VFInteger m_BitRate = new VFInteger("I2C bitrate", 100, 100, 400); ///* I2C bitrate in kHz */
        private ushort m_Timeout = 1000; /* timeout in [ms] */
        private string m_Description = "I2C Host Adapter";

        private bool m_Connected = false;
        private bool m_Offline = false;

        public int I2Cbitrate
        {
            set
            {
                // The value is stored before the connection check, so a change made while
                // disconnected is applied by the next Connect(port).
                m_BitRate.Value = value;
                if (Connected == false)
                {
                    return;
                }
                AardvarkApi.aa_i2c_bitrate(m_Aardvark, m_BitRate.Value);
            }
            get
            { return m_BitRate.Value; }
        }

        public TotalPhaseAardvarkPullUpE I2CpullUp
        {
            set
            {
                // Every value other than I2cPullUp_None selects both pullups.
                if (value == TotalPhaseAardvarkPullUpE.I2cPullUp_None)
                {
                    m_I2CPullUp = AardvarkApi.AA_I2C_PULLUP_NONE;
                }
                else
                {
                    m_I2CPullUp = AardvarkApi.AA_I2C_PULLUP_BOTH; 
                }

                if (Connected == false)
                {
                    return;
                }
                AardvarkApi.aa_i2c_pullup(m_Aardvark, m_I2CPullUp);
            }
            get
            {
                // Any nonzero raw byte, including one passed straight into a constructor, is
                // reported as I2cPullUp_Both.
                if (m_I2CPullUp == 0)
                {
                    return TotalPhaseAardvarkPullUpE.I2cPullUp_None;
                }
                return TotalPhaseAardvarkPullUpE.I2cPullUp_Both;
            }
        }
        public bool Connected { get { return m_Connected; } }
        public bool Offline { get { return m_Offline; } set { m_Offline = value; } }
        public string Name { get { return "TotalPhaseAardvark"; } }
        public string Description { get { return m_Description; } set { m_Description = value; } }

        public TimeSpan TimeOut
        {
            set
            {
                // The value is converted to whole milliseconds, dropping fractions. For example,
                // 2.5 s is 25,000,000 ticks / 10,000 = 2500. The ushort cast wraps above 65535 ms
                // in an unchecked context, so 70 s becomes 70000 − 65536 = 4464.
                m_Timeout = (ushort)(value.Ticks / TimeSpan.TicksPerMillisecond);
                if (Connected == false)
                {
                    return;
                }
                AardvarkApi.aa_i2c_bus_timeout(m_Aardvark, m_Timeout);
            }
            get
            { return new TimeSpan(m_Timeout * TimeSpan.TicksPerMillisecond); }
        }

        public string Model { get { return "Aardvark I2C/SPI Host Adapter"; } }
        public string Company { get { return "Totalphase"; } }
        /// <summary>
        /// m_Device is assigned only in the parameterless Connect, when discovery found exactly one
        /// adapter.
        /// </summary>
        public string SerialNumber { get { return m_Device.SerialNumber; } }
        /// <summary>
        /// A disconnected adapter counts as success. Otherwise the result is true only when
        /// aa_i2c_free_bus returns 0.
        /// </summary>
        public bool FreeBus()
        {
            if (Connected == false)
            {
                return true;
            }
            return AardvarkApi.aa_i2c_free_bus(m_Aardvark) == 0;
        }

        /// <summary>
        /// The constructors only record settings. No hardware is touched until a Connect overload
        /// runs.
        /// </summary>
        public TotalPhaseAardvark() { }

        public TotalPhaseAardvark(int bitrate)
        {
            m_BitRate.Value = bitrate;
        }

        public TotalPhaseAardvark(byte aardvarkApiTargetPower)
        {
            m_TargetPower = aardvarkApiTargetPower;
        }

        public TotalPhaseAardvark(byte aardvarkApiTargetPower, byte aardvarkApiI2cPullup, int bitrate, ushort instrumentTimeout)
        {
            m_TargetPower = aardvarkApiTargetPower;
            m_I2CPullUp = aardvarkApiI2cPullup;
            m_BitRate.Value = bitrate;
            m_Timeout = instrumentTimeout;
        }

        public void Connect()
        {
            List<TotalPhaseAardvarkDevice> devices = DiscoverDevices();

            if (devices.Count == 1)
            {
                // Bit 15 of the port number marks an adapter already held open; the connect is
                // refused only when that bit is set and closing the port reports that it closed
                // nothing.
                if ((((devices[0].Port & AardvarkApi.AA_PORT_NOT_FREE) >> 15) == 1) && (AardvarkApi.aa_close((int)(devices[0].Port)) <= 0))
                {
                    // This is reached only when bit 15 is set and aa_close returned 0 or less.
                    throw new Exception ("Controller already in use (port: " + devices[0].Port + "). Cannot close port, please disconnect or unplug/plug USB cable and try again");
                }
                // The device record is kept before opening, so SerialNumber works even if the open
                // in Connect(port) then fails.
                m_Device = devices[0];
                Connect(devices[0].Port);
            }
            else if (devices.Count > 0)
            {
                throw new Exception("Multiple controller instruments are not supported (found: " + devices.Count.ToString() + ").  Please only connect one controller");
            }
            else
            {
                throw new Exception("No controller detected");
            }
        }

        /// <summary>
        /// On failure m_Aardvark keeps the negative error code, the status text is logged at Info
        /// level, and the method returns without throwing. Callers must therefore read Connected.
        /// </summary>
        public void Connect(ushort port)
        {
            m_Aardvark = AardvarkApi.aa_open(port);

            if (m_Aardvark < 0)
            {
                m_Connected = false;
                string errorMessage = AardvarkApi.aa_status_string(m_Aardvark);
                if ((errorMessage == null) || (errorMessage == ""))
                {
                    errorMessage = "Undefined error occurred.";
                }
                VFLogger.Instance.Info("Error, " + errorMessage);
                AardvarkApi.aa_close(m_Aardvark); 
                return;
            }

            // The stored settings are applied in a fixed order: target power, pullups, SPI+I2C
            // mode, bitrate, bus timeout, then a bus free. Connected becomes true only after all
            // of them.
            AardvarkApi.aa_target_power(m_Aardvark, m_TargetPower);
            AardvarkApi.aa_i2c_pullup(m_Aardvark, m_I2CPullUp);
            AardvarkApi.aa_configure(m_Aardvark, AardvarkConfig.AA_CONFIG_SPI_I2C);
            AardvarkApi.aa_i2c_bitrate(m_Aardvark, m_BitRate.Value);
            AardvarkApi.aa_i2c_bus_timeout(m_Aardvark, m_Timeout);
            AardvarkApi.aa_i2c_free_bus(m_Aardvark);

            m_Connected = true;
        }

        /// <summary>
        /// The settings are stored first so that the discovery path's Connect(port) applies them.
        /// </summary>
        public void Connect(byte aardvarkApiTargetPower, byte aardvarkApiI2cPullup, int bitrate, ushort instrumentTimeout)
        {
            m_TargetPower = aardvarkApiTargetPower;
            m_I2CPullUp = aardvarkApiI2cPullup;
            m_BitRate.Value = bitrate;
            m_Timeout = instrumentTimeout;
            Connect();
        }

        public void Connect(ushort port, byte aardvarkApiTargetPower, byte aardvarkApiI2cPullup, int bitrate, ushort instrumentTimeout)
        {
            m_TargetPower = aardvarkApiTargetPower;
            m_I2CPullUp = aardvarkApiI2cPullup;
            m_BitRate.Value = bitrate;
            m_Timeout = instrumentTimeout;

            Connect(port);
        }

        /// <summary>
        /// Only a positive handle is closed. Whether or not closing works, the handle and Connected
        /// are reset, so the object always reports itself disconnected afterwards.
        /// </summary>
        public void Disconnect()
        {
            if ((m_Aardvark > 0) && (AardvarkApi.aa_close(m_Aardvark) == 0))
            {
                VFLogger.Instance.Internal("Could not close specified Aardvark port, freeing all connected Aardvark handles.");
                AardvarkApi.aa_close(0); // Try close all Aardvark ports
            }
            m_Aardvark = 0;
            m_Connected = false;
        }
        /// <summary>
        /// Up to 100 ports are found. Each one is opened only long enough to read its version and
        /// unique ID, then closed. Any exception is logged at Internal level, and the devices
        /// gathered so far are returned.
        /// </summary>
        private List<TotalPhaseAardvarkDevice> DiscoverDevices()
        {
            List<TotalPhaseAardvarkDevice> devices = new List<TotalPhaseAardvarkDevice>();
            ushort[] ports = new ushort[100];
            try
            {
                int nelem = AardvarkApi.aa_find_devices(ports.Length, ports);
                for (int i = 0; i < nelem; ++i)
                {
                    int aardvark = AardvarkApi.aa_open(ports[i]);
                    AardvarkApi.AardvarkVersion aardvarkVersion = new AardvarkApi.AardvarkVersion();

                    AardvarkApi.aa_version(aardvark, ref aardvarkVersion);

                    string serialNumber = AardvarkApi.aa_unique_id(aardvark).ToString();
                    // The high byte is printed in hex and the low byte as two decimal digits. For
                    // example, 0x0A14 gives "a.20".
                    string hardwareInfo = ((aardvarkVersion.hardware & 0xFF00) >> 8).ToString("x") + "." + (aardvarkVersion.hardware & 0x00FF).ToString("d2");
                    string firmwareInfo = ((aardvarkVersion.firmware & 0xFF00) >> 8).ToString("x") + "." + (aardvarkVersion.firmware & 0x00FF).ToString("d2");

                    TotalPhaseAardvarkDevice device = new TotalPhaseAardvarkDevice
                    {
                        HardwareInfo = hardwareInfo,
                        FirmwareInfo = firmwareInfo,
                        SerialNumber = serialNumber,
                        Port = ports[i]
                    };

                    devices.Add(device);

                    // The device has already been added by this point, so a port that failed to
                    // open still appears in the list and still counts toward the one-device rule.
                    if (aardvark < 0)
                    {
                        string errorMessage = AardvarkApi.aa_status_string(aardvark);
                        if ((errorMessage == null) || (errorMessage == ""))
                        {
                            errorMessage = "Undefined error occurred.";
                        }
                        VFLogger.Instance.Info("Error, " + errorMessage);
                    }
                    AardvarkApi.aa_close(aardvark);
                }
            }
            catch(Exception e)
            {
                VFLogger.Instance.Internal(e.Message);
            }
            
            return devices;
        }

        //  The flag AA_I2C_NO_STOP can be used to perform repeated start conditions on the I2C bus.
        //  Using the flag AA_I2C_NO_FLAGS will close I2C transactions with stop conditions.
        //  Multiple I2C transactions using repeated start conditions work like this:
        //  1. To start the repeated start condition, specify the flag AA_I2C_NO_STOP.
        //  2. Keep specifying the flag AA_I2C_NO_STOP for all subsequent I2C transactions (register reads/writes).
        //  3. To stop repeated starts and terminate with a standard I2C stop,
        //     specify the flag AA_I2C_NO_FLAGS for the last I2C transaction (last register read).

        public void I2cWrite(ushort address, byte[] data, AardvarkI2cFlags flags = AardvarkI2cFlags.AA_I2C_NO_FLAGS)
        {
            // When disconnected, nothing is written and no error is raised.
            if (Connected == false)
            {
                return;
            }

            ushort numberOfBytesWritten = 0;
            // The length is cast to ushort, so the count passed to the API wraps for arrays longer
            // than 65535 bytes.
            int result = AardvarkApi.aa_i2c_write_ext(m_Aardvark, address, flags, (ushort)(data.Length), data, ref numberOfBytesWritten);
            // Both a short acknowledge count and a nonzero status raise IOException, so a partial
            // write is never silently accepted.
            if ((numberOfBytesWritten != data.Length) || (result != 0))
            {
                string errorMessage = "Sent " + data.Length + " byte(s) via I2C, but received only " + numberOfBytesWritten + " acknowledge(s).";
                string deviceErrMessage = AardvarkApi.aa_status_string(result);
                if ((deviceErrMessage != null) && (deviceErrMessage != ""))
                {
                    errorMessage += "Instrument reported error: " + deviceErrMessage;
                }
                throw new IOException(errorMessage);
            }
        }

        public byte[] I2cRead(ushort address, int nBytes, AardvarkI2cFlags flags = AardvarkI2cFlags.AA_I2C_NO_FLAGS)
        {
            // When disconnected, the result is an empty array rather than nBytes bytes.
            if (Connected == false)
            {
                return new byte[0];
            }
            byte[] data = new byte[nBytes];
            for (int i = 0; i < nBytes; ++i)
            {
                data[i] = 0xFF;
            }

            ushort numberOfBytesRead = 0;
            int result = AardvarkApi.aa_i2c_read_ext(m_Aardvark, address, flags, (ushort)(nBytes), data, ref numberOfBytesRead);
            // A partial read throws, so the buffer is returned only when all nBytes arrived and
            // the status is 0.
            if ((numberOfBytesRead != nBytes) || (result != 0))
            {
                string errorMessage = "Read " + nBytes + " byte(s) via I2C, but received only " + numberOfBytesRead + " acknowledge(s).";
                string deviceErrMessage = AardvarkApi.aa_status_string(result);
                if ((deviceErrMessage != null) && (deviceErrMessage != ""))
                {
                    errorMessage += "Instrument reported error: " + deviceErrMessage;
                }
                throw new IOException(errorMessage);
            }
            return data;
        }
        public void SetTargetPower(bool enable)
        {
            // The early return comes before m_TargetPower is updated. Unlike I2Cbitrate and
            // I2CpullUp, a choice made while disconnected is therefore not remembered for the next
            // Connect.
            if (Connected == false)
            {
                return;
            }
            if (enable == true)
            {
                m_TargetPower = AardvarkApi.AA_TARGET_POWER_BOTH;
            }
            else
            {
                m_TargetPower = AardvarkApi.AA_TARGET_POWER_NONE;
            }

            AardvarkApi.aa_target_power(m_Aardvark, m_TargetPower);
        }
    }
}
