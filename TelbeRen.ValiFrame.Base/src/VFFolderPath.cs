/*
 * String parameter whose constructor attaches a VFFolderPathEditor built around itself as its
 * custom UI editor.
 */
using System.Windows.Forms.Design;

namespace TelbeRen.ValiFrame.Base
{
    public class VFFolderPath : VFString
    {
        public VFFolderPath(string name, string value, string description = "")
            : base(name, value, description)
        {
            CustomUITypeEditor = new VFFolderPathEditor(this);
        }
    }
}
