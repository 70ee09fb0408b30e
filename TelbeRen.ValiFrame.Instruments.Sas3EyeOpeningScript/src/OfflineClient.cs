/*
 * Satisfies the client interface with calls that do no network or instrument work, so the
 * instrument can run its usual call sequence offline.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public class OfflineClient : ISas3EyeOpeningScriptClient
    {
        public OfflineClient()
        {
            // do nothing
        }

        #region ISas3EyeOpeningScriptClient Members

        public void Ping()
        {
        }

        public bool ConnectToServer(string ipAddress)
        {
            // Reports success for any address, so the instrument's Connect goes on as if a server
            // had answered.
            return true;
        }

        public void DisconnectFromServer()
        {
        }

        #endregion

        #region ISas3EyeOpeningScriptRemote Members       

        public void AcquireWaveform(TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningDsoParameters parameters)
        {
            
        }

        public void CalculateResult(TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningParameters parameters)
        {
            
        }

        public TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningResults GetResults()
        {
            // SetPropertiesToDefault is not called here, so all four values are 0 rather than NaN
            // and IsValid returns true.
            return new Sas3EyeOpeningScript.Sas3EyeOpeningResults();
        }
        #endregion
    }
}
