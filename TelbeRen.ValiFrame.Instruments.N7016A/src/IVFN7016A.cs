namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Commands that the remote service exposes. Here cc is 1 or 2, as produced by
    /// SetConfiguration.
    /// </summary>
    public interface IVFN7016A
    {
        void Ping();
        void SetDownstreamFacingPort(int cc);
        void SetUpstreamFacingPort(int cc);
        void SetVbusFromPowerSupply();
        void SetVbusFromPort2();
        void FlipCC();
    }

    /// <summary>
    /// Client side of the service. It adds connection state to the same command set, so offline and
    /// network clients can be swapped behind one interface.
    /// </summary>
    public interface IVFN7016AClient : IVFN7016A
    {
        /// <summary>
        /// Determines wether client is connected to server or not
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Connect to VF server
        /// </summary>
        /// <param name="ipAddress">Ip address of VF server in "w.x.y.z" notation</param>
        /// <returns>true if connected successfully or already connected, otherwise throws an exception</returns>
        bool ConnectToServer(string ipAddress);

        /// <summary>
        /// Disconnect from VF server (do nothing if not currently connected)
        /// </summary>
        void DisconnectFromServer();
    }
}
