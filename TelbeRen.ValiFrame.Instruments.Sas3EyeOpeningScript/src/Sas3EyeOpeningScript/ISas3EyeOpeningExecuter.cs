/*
 * Declares the script runner the server uses: Initialize is called from Ping, and the execute
 * method from CalculateResult with parameters already filled in.
 */
using Microsoft.Win32;

using TelbeRen.ValiFrame.Logging;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript
{
    internal interface ISas3EyeOpeningExecuter
    {
        void Initialize();
        void ExecuteSasEyeOpeningAndWaitForTerminate(Sas3EyeOpeningParameters parameters);
    }
}
