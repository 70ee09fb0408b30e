using TelbeRen.ValiFrame.Base;
using System.Runtime.InteropServices;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// A .NET component creator for SAS3 Eye opening instance.
    /// </summary>
    [GuidAttribute("9BDA4A6E-DFFD-4A26-9513-BDDFE10C1027")]
    public class VFInstanceCreator : VFComponent
    {
        /// <summary>
        /// Passes false here; CreateOfflineInstance passes true to get the offline instance.
        /// </summary>
        public override IVFComponentClass CreateInstance()
        {
            var offlineClient = new VFSas3EyeOpeningScript(false);
            // OnCreate runs before the instance is returned to the caller.
            offlineClient.OnCreate();
            return offlineClient;
        }

        /// <summary>
        /// Method callback to create some offline instances.
        /// </summary>
        /// <returns>The offline instance of the program.</returns>
        public override IVFComponentClass CreateOfflineInstance()
        {
            var offlineClient = new VFSas3EyeOpeningScript(true);
            offlineClient.OnCreate();
            return offlineClient;
        }
    }
}
