namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// The EyeOpeningScript client interface definition
    /// </summary>
    public interface ISas3EyeOpeningScriptClient : ISas3EyeOpeningScriptRemote
    {
        /// <summary>
        /// Returns a bool for success; OfflineClient returns true without connecting.
        /// </summary>
        bool ConnectToServer(string ipAddress);
        void DisconnectFromServer();
    }
}
