/*
 * Base for objects that tie a WinForms control to a value and detach with Unbind. InvokeOnGui runs
 * a delegate on the thread that owns UserControl.
 */
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.UserInterface
{
    public abstract class VFBinding
    {
        protected VFBinding()
        {
        }

        protected abstract Control UserControl { get; }

        public abstract void Unbind();

        protected void InvokeOnGui(MethodInvoker delegateCode)
        {
            if (UserControl.InvokeRequired)
                UserControl.Invoke(delegateCode);
            else
                delegateCode();
        }
    }
}
