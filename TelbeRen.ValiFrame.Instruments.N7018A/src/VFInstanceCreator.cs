/*
 * Framework factory: builds a VFN7018A and runs its OnCreate hook before returning it.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFInstanceCreator : VFComponent
    {
        public override IVFComponentClass CreateInstance()
        {
            IVFComponentClass result = new VFN7018A();
            result.OnCreate();
            return result;
        }
    }
}
