/*
 * Builds VFN7016A instruments for the component framework, passing true to the constructor for
 * offline mode, and calls OnCreate on each before returning it.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFInstanceCreator : VFComponent
    {
        public override IVFComponentClass CreateInstance()
        {
            var instance = new VFN7016A(false);
            instance.OnCreate();
            return instance;
        }

        public override IVFComponentClass CreateOfflineInstance()
        {
            var instance = new VFN7016A(true);
            instance.OnCreate();
            return instance;
        }
    }
}
