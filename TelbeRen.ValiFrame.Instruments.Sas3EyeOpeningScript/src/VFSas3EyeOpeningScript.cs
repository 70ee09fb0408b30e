/*
 * Exposes the eye-opening script as a framework instrument. Each operation logs a progress line
 * and forwards the call to a client object. That client is either the remote client or the offline
 * one that does nothing. The offline flag picks it at construction, and Connect may replace it.
 */
using System;
using System.Runtime.InteropServices;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    [GuidAttribute("AB304BC7-AAB8-41C1-B3D9-C89CDA3EF689")]
    public class VFSas3EyeOpeningScript : VFBaseInstrument
    {
        public const string DeviceName = "Sas3EyeOpeningScript";

        private ISas3EyeOpeningScriptClient m_Client;

        public VFSas3EyeOpeningScript(bool offline)
            : base("Sas3EyeOpeningScript")
        {
            if (offline)
            {
                m_Client = new OfflineClient();
            }
            else
            {
                m_Client = new Sas3EyeOpeningScriptClient();
            }
        }

        public override string Model
        {
            get { return DeviceName; }
        }

        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            // The client is replaced by a new remote client unless DoNotConnect is set and the
            // current client is the offline one. An offline instance without DoNotConnect
            // therefore still ends up remote.
            if (!DoNotConnect || !(m_Client is OfflineClient))
            {
                m_Client = new Sas3EyeOpeningScriptClient();
            }
            m_Client.ConnectToServer(address);

            // Only a remote client runs the base connect, and always without a reset. The offline
            // client skips it, and both paths set the connected flag.
            if (m_Client is Sas3EyeOpeningScriptClient)
            {
                base.Connect(address, timeOut, queryIdentity, false);
            }
            m_Connected = true;
        }

        public override void Disconnect()
        {
            m_Client.DisconnectFromServer();
            m_Connected = false;
        }

        public void AcquireWaveform(TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningDsoParameters parameters)
        {
            LogOperation("Acquire Waveform");
            m_Client.AcquireWaveform(parameters);
        }

        public void CalculateResult(TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningParameters parameters)
        {
            LogOperation("Started Calculation");
            m_Client.CalculateResult(parameters);
            LogOperation("Finished Calculation");
        }

        public TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningResults GetResults()
        {
            LogOperation("Get Results");
            return m_Client.GetResults();
        }

        private static void LogOperation(string message)
        {
            Logging.VFLogger.Instance.Progress(string.Format("{0}: {1}", DeviceName, message));
        }
    }
}
