using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Creates the oscilloscope driver when VFInstrumentManager loads this assembly. The offline
    /// path creates the same driver; the manager marks it DoNotConnect.
    /// </summary>
    public class VFInstanceCreator : VFComponent
    {
        public override IVFComponentClass CreateInstance()
        {
            IVFComponentClass result = new VFAgDso();
            result.OnCreate();
            return result;
        }
    }
}
