using System;
using System.Linq;
using TotalPhase;


// ReSharper disable CA1806, InconsistentNaming

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// ValiFrame instrument 'TotalPhaseAardvark'.
    /// </summary>
    public interface ITotalPhaseAardvark
    {
        /// <summary>
        /// Company associated with the device.
        /// </summary>
        string Company { get; }

        /// <summary>
        /// True if the device is connected.
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Device description.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// I2C communication bitrate in kHz.
        /// </summary>
        int I2Cbitrate { get; set; }

        /// <summary>
        /// Pull-up resistors enabled on the two I2C lines.
        /// </summary>
        TotalPhaseAardvarkPullUpE I2CpullUp { get; set; }

        /// <summary>
        /// Model associated with the device.
        /// </summary>
        string Model { get; }

        /// <summary>
        /// Device identification name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// True if the instrument is offline.
        /// </summary>
        bool Offline { get; set; }

        /// <summary>
        /// SerialNumber associated with the device.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Instrument timeout.
        /// </summary>
        TimeSpan TimeOut { get; set; }

        /// <summary>
        /// Connect to Aardvark instrument with default settings.
        /// </summary>
        void Connect();

        /// <summary>
        /// Connect to Aardvark instrument.
        /// </summary>
        /// <param name="aardvarkApiTargetPower">Target power mode.</param>
        /// <param name="aardvarkApiI2cPullup">I2C pull-up resistors.</param>
        /// <param name="bitrate">I2C bitrate in kHz.</param>
        /// <param name="instrumentTimeout">Instrument time-out.</param>
        void Connect(byte aardvarkApiTargetPower, byte aardvarkApiI2cPullup, int bitrate, ushort instrumentTimeout);

        /// <summary>
        /// Connect to Aardvark instrument.
        /// </summary>
        /// <param name="port">Port number of requested device. If port is 0, first available adapter will be used.</param>
        /// <param name="aardvarkApiTargetPower">Target power mode.</param>
        /// <param name="aardvarkApiI2cPullup">I2C pull-up resistors.</param>
        /// <param name="bitrate">I2C bitrate in kHz.</param>
        /// <param name="instrumentTimeout">Instrument time-out.</param>
        void Connect(ushort port, byte aardvarkApiTargetPower, byte aardvarkApiI2cPullup, int bitrate, ushort instrumentTimeout);

        /// <summary>
        /// Disconnect from instrument.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Frees the bus if the master lost the arbitration in the previous transaction.
        /// </summary>
        bool FreeBus();

        /// <summary>
        /// Read an array of bytes from an I2C slave.<br></br>
        /// The byte format of a typical I2C read is &lt;START&gt; &lt;Slave Addr with RD bit&gt; &lt;Data&gt; &lt;STOP&gt;
        /// </summary>
        /// <param name="address">Slave address to write to.</param>
        /// <param name="nBytes">Number of bytes to be read.</param>
        /// <param name="flags">I2c flag. Default is AA_I2C_NO_FLAGS.</param>
        /// <returns>Bytes read from slave.</returns>
        byte[] I2cRead(ushort address, int nBytes, AardvarkI2cFlags flags = AardvarkI2cFlags.AA_I2C_NO_FLAGS);

        /// <summary>
        /// Write an array of bytes to an I2C slave.<br></br>
        /// The byte format of a typical I2C write is &lt;START&gt; &lt;Slave Addr with WR bit&gt; &lt;Data&gt; &lt;STOP&gt;
        /// </summary>
        /// <param name="address">Slave address to write to.</param>
        /// <param name="data">Data to write to slave.</param>
        /// <param name="flags">I2c flag. Default is AA_I2C_NO_FLAGS.</param>
        void I2cWrite(ushort address, byte[] data, AardvarkI2cFlags flags = AardvarkI2cFlags.AA_I2C_NO_FLAGS);

        /// <summary>
        /// Enable or disable target power using the USB 3.3V or 5V line.
        /// </summary>
        /// <param name="enable">True if enabling target power.</param>
        void SetTargetPower(bool enable);
    }

    /// <summary>
    /// Possible values of pull-up resistor configurations.
    /// </summary>
    public enum TotalPhaseAardvarkPullUpE
    {
        /// <summary>
        /// These numbers do not follow the bit pattern of the Aardvark pull-up mask, so any mapping
        /// to the native byte in Connect must translate them instead of casting.
        /// </summary>
        I2cPullUp_Both = 0,
        /// <summary>
        /// Query is listed with the configurations but reads the current pull-up state rather than
        /// selecting one, so it is not a setting to store.
        /// </summary>
        I2cPullUp_Query = 1,
        /// <summary>
        /// With no pull-ups enabled, the I2C lines need external resistors on the target, or they
        /// will not rise to a high level.
        /// </summary>
        I2cPullUp_None = 2,
    }

    /// <summary>
    /// Possible values of I2C bit rates in kHz.
    /// </summary>
    public enum TotalPhaseAardvarkBitRateE
    {
        /// <summary>
        /// The enum values equal the bitrate in kHz, so casting a member to int gives the number
        /// that I2Cbitrate and the bitrate argument of Connect take, for example 100 or 400.
        /// </summary>
        _100_kHz = 100,
        /// <summary>
        /// Only the two standard I2C speeds are named, but I2Cbitrate takes any int, so values
        /// outside these two can still be passed.
        /// </summary>
        _400_kHz = 400,
    }

    /// <summary>
    /// Describes one detected adapter, and the port it holds is what the port argument of Connect
    /// expects when a specific adapter must be chosen.
    /// </summary>
    public struct TotalPhaseAardvarkDevice
    {
        /// <summary>
        /// Port numbers start at 1 in practice, because a port of 0 passed to Connect means the
        /// first available adapter.
        /// </summary>
        public ushort Port;
        /// <summary>
        /// Hardware and firmware information are kept as display text, not numbers, so comparing
        /// versions needs parsing first.
        /// </summary>
        public string HardwareInfo;
        public string FirmwareInfo;
        /// <summary>
        /// The serial number distinguishes adapters whose port numbers can change between sessions.
        /// </summary>
        public string SerialNumber;

    }
}
