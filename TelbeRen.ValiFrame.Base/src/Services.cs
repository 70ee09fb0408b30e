using TelbeRen.ValiFrame.Base.UserInteraction;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// The services that the program registers at its start and the libraries use: how the user is
    /// asked, and where start-up progress is shown.
    /// </summary>
    public static class Services
    {
        private static IStartUpProgress s_StartUpProgress = new IgnoreStartUpProgress();

        /// <summary>
        /// The registered user interaction; null until the program registers one.
        /// </summary>
        public static IUserInteraction UserInteraction { get; private set; }

        public static IStartUpProgress StartUpProgress
        {
            get { return s_StartUpProgress; }
        }

        public static void RegisterUserInteraction(IUserInteraction userInteraction)
        {
            UserInteraction = userInteraction;
        }
    }
}
