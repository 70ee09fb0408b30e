/*
 * Named property owner implementing IVFComponentClass; OnCreate reports success unless a subclass
 * overrides it.
 */
namespace TelbeRen.ValiFrame.Base
{
    public class VFComponentClass : VFPropertyOwner, IVFComponentClass
    {
        public VFComponentClass(string name)
            : base(name)
        {
        }

        public virtual bool OnCreate()
        {
            return true;
        }
    }

}
