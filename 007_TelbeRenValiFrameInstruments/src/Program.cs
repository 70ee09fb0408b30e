using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.Instruments
{
    public static class Program
    {
        /// <summary>
        /// Serves the remote instruments of this machine on TCP port VFRemoting.Port and shows their
        /// log.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            VFCulture.SetCultureEnglishOnCurrentThread();
            Services.RegisterUserInteraction(new VisualUserInteraction());
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ProgramInformation.ProgramType = ProgramTypeE.RemoteInstrumentServer;

            var logWindow = new RemoteInstrumentsServerLogWindow();
            VFRemoting.StartServer();
            Application.Run(logWindow);
        }
    }
}
