/*
 * Reports start-up progress on the VFSplashScreen singleton: Begin shows the splash screen, the
 * two setters pass the program name and status text to it, and End closes it.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.UserInteraction;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VisualStartUpProgress : IStartUpProgress
    {

        #region IStartUpProgress Members

        public void Begin()
        {
            VFSplashScreen.Instance.ShowSplashScreen();
        }

        public void SetProgramName(string programName)
        {
            VFSplashScreen.Instance.SetProgramName(programName);
        }

        public void SetStatusMessage(string message)
        {
            VFSplashScreen.Instance.SetStatusMessage(message);
        }

        public void End()
        {
            // Every member uses the same Instance, so text set between Begin and End goes to the
            // screen Begin showed.
            VFSplashScreen.Instance.CloseSplashScreen();
        }

        #endregion
    }
}
