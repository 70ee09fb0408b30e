/*
 * Starts the Remote Instruments Server. It sets English culture and the visual user-interaction
 * service, starts the remoting listener, registers the remote singleton types and then runs the
 * log window until it is closed. If the listener cannot start, the reason is logged as critical,
 * shown to the user, and the process exits with code 1.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Logging;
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
            try
            {
                VFRemoting.StartServer();
            }
            catch (Exception e)
            {
                string message = "The Remote Instruments Server could not listen on TCP port " + VFRemoting.Port
                    + "; is another server running on this machine? (" + e.Message + ")";
                VFLogger.Instance.Critical(message);
                Services.UserInteraction.ShowMessage(message, "Remote Instruments Server");
                // Exits the whole process, so no type is registered and the window never runs.
                Environment.Exit(1);
            }
            VFRemoting.RegisterSingletonType<RemoteConnectionTotalPhaseAardvark>();
            VFRemoting.RegisterSingletonType<RemoteConnectionAllionScdcController>();
            VFRemoting.RegisterSingletonType<VFSerialPortRemoteServer>();
            VFRemoting.RegisterSingletonType<VFN7016AServer>();
            VFRemoting.RegisterSingletonType<N7018A.VFN7018AServer>();
            VFRemoting.RegisterSingletonType<Sas3EyeOpeningScriptServer>();
            // Blocks here until the log window is closed.
            Application.Run(logWindow);
        }
    }
}
