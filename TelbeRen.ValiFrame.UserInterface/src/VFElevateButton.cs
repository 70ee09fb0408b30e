/*
 * Button that shows the system shield icon when the process lacks administrator rights, and that
 * can start a program with a request for elevation.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security.Principal;
using System.ComponentModel;

namespace TelbeRen.ValiFrame.UserInterface {
	public class VFElevateButton : Button
	{
		public bool HasAdminRights
		{
			get 
			{
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                // Under UAC a filtered token reports false here until the process runs elevated.
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
			} 
		}

		public void RunElevated(string path)
		{
			ProcessStartInfo proc = new ProcessStartInfo();
			// The "runas" verb asks Windows to start the program elevated, which raises the UAC
			// prompt.
			proc.Verb = "runas";
			proc.FileName = path;

			try
			{
				Process.Start(proc);
			}
			catch (Win32Exception)
			{
				//Do nothing. Probably the user canceled the UAC window
			}
		}
		[DllImport("User32.dll")]
		static extern uint SendMessage(IntPtr handle, 
                                    uint message, uint wparameter, uint lparameter);
		const uint BCM_SETSHIELD = 0x0000160C;

		public VFElevateButton() 
		{
			if (!HasAdminRights) {
				// The system button draws the shield, so the system flat style must be set before
				// BCM_SETSHIELD with lParam 1 turns it on.
				this.FlatStyle = FlatStyle.System;
				SendMessage(this.Handle, BCM_SETSHIELD, 0, 1);
			}
		}
	}
}
