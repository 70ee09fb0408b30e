// Stand-in for Total Phase's .NET binding of the Aardvark I2C/SPI host adapter (TotalPhase.AardvarkApi,
// which calls the adapter's native DLL): only the constants and aa_* functions that TelbeRen.ValiFrame.Instruments.HdmiScdc calls.
// It simulates one adapter, on port 0, whose I2C bus holds an HDMI sink fed by the adapter's target
// power: the sink's SCDC registers at address 0x54 and its EDID at 0x50 (E-DDC segment pointer at 0x30).
// The adapter is plugged in while the environment variable AARDVARK_EDID names the sink's EDID file;
// AARDVARK_SCDC may name a file with the SCDC registers the sink starts with (else all zero). Both hold
// bytes as hex text (samples: sample-sink-edid.txt, sample-sink-scdc.txt). Written registers are kept;
// each time the target power goes on, the sink starts again from those files. Unpowered, it does not
// acknowledge.
using System;
using System.IO;
using System.Linq;

namespace TotalPhase
{
    public enum AardvarkConfig
    {
        AA_CONFIG_SPI_I2C = 3
    }

    [Flags]
    public enum AardvarkI2cFlags
    {
        AA_I2C_NO_FLAGS = 0x00,
        /// <summary>Ends the transfer without a stop, so that the next one starts with a repeated start.</summary>
        AA_I2C_NO_STOP = 0x04
    }

    public static class AardvarkApi
    {
        public const ushort AA_PORT_NOT_FREE = 0x8000;
        public const byte AA_TARGET_POWER_NONE = 0x00;
        public const byte AA_TARGET_POWER_BOTH = 0x03;
        public const byte AA_I2C_PULLUP_NONE = 0x00;
        public const byte AA_I2C_PULLUP_BOTH = 0x03;

        public struct AardvarkVersion
        {
            public ushort hardware;
            public ushort firmware;
        }

        const int Ok = 0, UnableToOpen = -1, InvalidHandle = -2, NotAcknowledged = -3;
        const int Handle = 1;
        const ushort SegmentPointerAddress = 0x30, EdidAddress = 0x50, ScdcAddress = 0x54;

        static readonly object s_Lock = new object();
        static bool s_Open, s_Powered;
        static byte[] s_Scdc = new byte[256], s_Edid = new byte[0];
        static byte s_ScdcOffset, s_EdidOffset, s_Segment;

        static bool PluggedIn { get { return Environment.GetEnvironmentVariable("AARDVARK_EDID") != null; } }

        public static int aa_find_devices(int num_devices, ushort[] devices)
        {
            lock (s_Lock)
            {
                if (!PluggedIn)
                {
                    s_Open = s_Powered = false;
                    return 0;
                }
                if (num_devices > 0)
                    devices[0] = s_Open ? AA_PORT_NOT_FREE : (ushort)0;
                return 1;
            }
        }

        public static int aa_open(int port_number)
        {
            lock (s_Lock)
            {
                if (port_number != 0 || !PluggedIn || s_Open)
                    return UnableToOpen;
                s_Open = true;
                return Handle;
            }
        }

        /// <summary>Handle 0 closes every handle; returns the number closed.</summary>
        public static int aa_close(int aardvark)
        {
            lock (s_Lock)
            {
                if (!s_Open || (aardvark != Handle && aardvark != 0))
                    return 0;
                s_Open = false;
                return 1;
            }
        }

        public static int aa_version(int aardvark, ref AardvarkVersion version)
        {
            if (!IsOpen(aardvark))
                return InvalidHandle;
            version.hardware = 0x0150;
            version.firmware = 0x0350;
            return Ok;
        }

        public static uint aa_unique_id(int aardvark)
        {
            return IsOpen(aardvark) ? 2237000001u : 0u;
        }

        public static string aa_status_string(int status)
        {
            switch (status)
            {
                case UnableToOpen: return "unable to open the adapter (none plugged in, or already open)";
                case InvalidHandle: return "invalid handle";
                case NotAcknowledged: return "slave address not acknowledged";
                default: return "";
            }
        }

        public static int aa_configure(int aardvark, AardvarkConfig config)
        {
            return IsOpen(aardvark) ? (int)config : InvalidHandle;
        }

        public static int aa_target_power(int aardvark, byte power_mask)
        {
            lock (s_Lock)
            {
                if (!IsOpen(aardvark))
                    return InvalidHandle;
                if (power_mask != AA_TARGET_POWER_NONE && !s_Powered)
                    StartSink();
                s_Powered = power_mask != AA_TARGET_POWER_NONE;
                return power_mask;
            }
        }

        public static int aa_i2c_pullup(int aardvark, byte pullup_mask)
        {
            return IsOpen(aardvark) ? pullup_mask : InvalidHandle;
        }

        public static int aa_i2c_bitrate(int aardvark, int bitrate_khz)
        {
            return IsOpen(aardvark) ? bitrate_khz : InvalidHandle;
        }

        public static int aa_i2c_bus_timeout(int aardvark, ushort timeout_ms)
        {
            return IsOpen(aardvark) ? timeout_ms : InvalidHandle;
        }

        public static int aa_i2c_free_bus(int aardvark)
        {
            return IsOpen(aardvark) ? Ok : InvalidHandle;
        }

        /// <summary>The first byte written to the sink's SCDC or EDID sets its register offset; further bytes
        /// are stored in the SCDC registers (the EDID is read-only). The segment pointer takes one byte.</summary>
        public static int aa_i2c_write_ext(int aardvark, ushort slave_addr, AardvarkI2cFlags flags, ushort num_bytes, byte[] data_out, ref ushort num_written)
        {
            lock (s_Lock)
            {
                num_written = 0;
                if (!IsOpen(aardvark))
                    return InvalidHandle;
                if (!s_Powered || (slave_addr != ScdcAddress && slave_addr != EdidAddress && slave_addr != SegmentPointerAddress))
                    return NotAcknowledged;
                for (int i = 0; i < num_bytes; i++)
                {
                    if (slave_addr == SegmentPointerAddress)
                        s_Segment = data_out[i];
                    else if (i == 0 && slave_addr == EdidAddress)
                        s_EdidOffset = data_out[i];
                    else if (i == 0)
                        s_ScdcOffset = data_out[i];
                    else if (slave_addr == ScdcAddress)
                        s_Scdc[s_ScdcOffset++] = data_out[i];
                }
                num_written = num_bytes;
                EndTransfer(flags);
                return Ok;
            }
        }

        /// <summary>Reads on from the register offset; EDID bytes past its end read as 0xFF.</summary>
        public static int aa_i2c_read_ext(int aardvark, ushort slave_addr, AardvarkI2cFlags flags, ushort num_bytes, byte[] data_in, ref ushort num_read)
        {
            lock (s_Lock)
            {
                num_read = 0;
                if (!IsOpen(aardvark))
                    return InvalidHandle;
                if (!s_Powered || (slave_addr != ScdcAddress && slave_addr != EdidAddress))
                    return NotAcknowledged;
                for (int i = 0; i < num_bytes; i++)
                {
                    if (slave_addr == ScdcAddress)
                        data_in[i] = s_Scdc[s_ScdcOffset++];
                    else
                    {
                        int index = s_Segment * 256 + s_EdidOffset++;
                        data_in[i] = index < s_Edid.Length ? s_Edid[index] : (byte)0xFF;
                    }
                }
                num_read = num_bytes;
                EndTransfer(flags);
                return Ok;
            }
        }

        static bool IsOpen(int aardvark)
        {
            return s_Open && aardvark == Handle;
        }

        /// <summary>A stop condition resets the E-DDC segment pointer.</summary>
        static void EndTransfer(AardvarkI2cFlags flags)
        {
            if ((flags & AardvarkI2cFlags.AA_I2C_NO_STOP) == 0)
                s_Segment = 0;
        }

        static void StartSink()
        {
            s_Edid = ReadHexFile(Environment.GetEnvironmentVariable("AARDVARK_EDID"));
            string scdcFile = Environment.GetEnvironmentVariable("AARDVARK_SCDC");
            byte[] scdc = scdcFile == null ? new byte[0] : ReadHexFile(scdcFile);
            s_Scdc = new byte[256];
            Array.Copy(scdc, s_Scdc, Math.Min(scdc.Length, s_Scdc.Length));
        }

        static byte[] ReadHexFile(string path)
        {
            return File.ReadAllText(path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(b => Convert.ToByte(b, 16)).ToArray();
        }
    }
}
