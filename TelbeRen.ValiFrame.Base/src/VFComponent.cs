/*
 * Abstract factory for components: subclasses supply CreateInstance, the offline variant falls
 * back to it, and product configuration succeeds unless overridden.
 */
namespace TelbeRen.ValiFrame.Base
{
    public abstract class VFComponent : VFObject
    {
        /// <summary>
        /// Static, so one startup mode value, starting at 0, is shared by every component.
        /// </summary>
        private static VFInteger m_startupModeObject = new VFInteger("Startup Mode", 0);

        public VFComponent()
        {
            Name = "Base Component";
        }

        public virtual IVFComponentClass CreateOfflineInstance()
        {
            return CreateInstance();
        }

        public abstract IVFComponentClass CreateInstance();


        public virtual bool ConfigureProduct(IVFComponentClass procedureConfigurator)
        {
            return true;
        }

        public static VFInteger StartupModeObject { get { return m_startupModeObject; } }
    }

}
