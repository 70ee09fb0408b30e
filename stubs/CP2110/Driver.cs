// Stand-in for the CP2110Driver library (Silicon Labs CP2110 USB bridge) and the N7016A board
// behind it. There is one board: every Driver talks to it, so its state is static. Connect opens
// the board and starts a new session, Disconnect closes it; each GPIO configuration or control
// line operation written while open is kept, in order, in Written until the next Connect. A write
// to a closed board is refused with 2 (invalid handle). BoardIsLp2 says which board revision is
// attached (false: version one, GPIO; true: version two, control lines).
using System.Collections.Generic;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController.CP2110Driver
{
    public enum GpioConfiguration { SetM1Dfp, SetM2Dfp, SetM1Ufp, SetM2Ufp, SetPort12, SetPort1PowerSupply }

    public enum ControlLineOperation { Set1U1, Set1U2, Set1D1, Set1D2, Set2MvBus, Set1200MvBus }

    public class Driver
    {
        private const int Success = 0, InvalidHandle = 2;

        public static bool BoardIsLp2 { get; set; }
        public static bool IsOpen { get; private set; }
        public static int Connects { get; private set; }
        public static List<object> Written { get; } = new List<object>();

        public bool IsLp2 => BoardIsLp2;

        public int Connect()
        {
            Written.Clear();
            Connects++;
            IsOpen = true;
            return Success;
        }

        public void Disconnect() => IsOpen = false;

        public int WriteGpioConfiguration(GpioConfiguration configuration) => Write(configuration);

        public int WriteControlLineConfiguration(ControlLineOperation operation) => Write(operation);

        private static int Write(object setting)
        {
            if (!IsOpen)
                return InvalidHandle;
            Written.Add(setting);
            return Success;
        }
    }
}
