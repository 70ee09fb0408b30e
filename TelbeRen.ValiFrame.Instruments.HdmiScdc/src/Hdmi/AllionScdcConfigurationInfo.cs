/*
 * Holds I2C slave addresses, an FRL rate, an SCDC check flag and a 5V-off time. As a struct, its
 * fields stay zero or false until InitDefault sets 0x50, 0x54, 0, false and 1500.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    public struct AllionScdcConfigurationInfo
    {
        public byte EdidSlaveAdress;
        public byte ScdcSlaveAdress;
        public byte FrlRate;
        public bool CheckScdcAvailibility;
        public int Cycle5VoffTime;

        public void InitDefault()
        {
            EdidSlaveAdress = 0x50;
            ScdcSlaveAdress = 0x54;
            FrlRate = 0;
            CheckScdcAvailibility = false;
            Cycle5VoffTime = 1500;
        }
    }
}
