/*
 * Routes dialogs through one shared instance, which can hand each dialog to a subscribed
 * ShowDialogEvent handler, suppress it, or show it itself with a sound chosen by the dialog's
 * type. ShowDialog runs modally and moves onto the owner's thread first. Show runs modelessly and
 * hooks FormClosed to call StopSound. SetSound sets the three names that GetSoundName picks from,
 * and the static PlaySound loads the matching embedded .wav and plays it asynchronously from
 * memory.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using TelbeRen.ValiFrame.Logging;
using System.Runtime.InteropServices;

namespace TelbeRen.ValiFrame.UserInterface
{
	public class VFDialogManager
	{
		[DllImport("Winmm.dll")]
		private static extern bool PlaySound(byte[] data, IntPtr hMod, uint dwFlags);

        public const uint SND_ASYNC = 0x0001; // Play asynchronously
		public const uint SND_MEMORY = 0x0004; // lpszSoundName points to a memory file

		public event VFDialogHandler ShowDialogEvent;

		static VFDialogManager m_Me;
		/// <summary>
		/// Pins the bytes of the sound now playing, because asynchronous playback from memory keeps
		/// reading the buffer after PlaySound returns; the buffer stays pinned until the next sound
		/// replaces it.
		/// </summary>
		private static GCHandle s_soundHandle;
		private string m_sequenceEndSound = "";
		private string m_dialogSound = "";
		private string m_connectionSound = "";
		private bool m_SuppressAllDialogs;
		private bool m_SuppressConnectionDialogs;

		protected VFDialogManager()
		{
		}

		/// <summary>
		/// Creates the single instance on the first call under lockObject, so concurrent first
		/// calls share one object.
		/// </summary>
		public static VFDialogManager GetInstance()
		{ 
			lock (lockObject)
			{
				if (m_Me == null)
				{
                    m_Me = new VFDialogManager();
				}
			}

			return m_Me;
		}

		public void SetSound(string endSound, string connectionSound, string otherSound)
		{
			m_sequenceEndSound = endSound;
			m_connectionSound = connectionSound;
			m_dialogSound = otherSound;
		}

		public bool SuppressAllDialogs
		{
			get {return m_SuppressAllDialogs;}
			set {m_SuppressAllDialogs = value;}
		}

		public DialogResult ShowDialog(Form dialog)
		{
            // Modal display must run on the owner's thread, so the call reruns itself there
            // through Invoke and returns the result it captured.
            if (dialog.Owner != null && dialog.Owner.InvokeRequired)
            {
                DialogResult drLocal = DialogResult.None;
                dialog.Owner.Invoke(new MethodInvoker(delegate
                {
                    drLocal = ShowDialog(dialog);
                }));
                return drLocal;
            }

            // Shows the dialog itself only when no handler is subscribed and dialogs are not
            // suppressed; when dialogs are suppressed and no handler is subscribed, the dialog is
            // never shown and its current DialogResult is returned.
            if (ShowDialogEvent == null && !m_SuppressAllDialogs)
            {
                // Suppressed connection dialogs count as accepted.
                if (dialog is ConnectionSetupDialog && m_SuppressConnectionDialogs)
                {
                    return DialogResult.OK;
                }

                PlaySound(GetSoundName(dialog));
                DialogResult result = dialog.ShowDialog(dialog.Owner);

                StopSound();
                return result;
            }
            else if (ShowDialogEvent != null)
            {
                // Passes false here, where Show passes true to the same handler.
                ShowDialogEvent(this, dialog, false);
            }

            return dialog.DialogResult;
        }

		public void Show(Form dialog)
		{
			if (ShowDialogEvent == null && !m_SuppressAllDialogs)
			{
				if (dialog is ConnectionSetupDialog && m_SuppressConnectionDialogs)
				{
					return;
				}

				// Show returns at once, so this handler stops the sound later, when the modeless
				// dialog closes.
				dialog.FormClosed += new FormClosedEventHandler(dialog_FormClosed);

				PlaySound(this.GetSoundName(dialog));
				dialog.Show();
			}
			else if (ShowDialogEvent != null)
			{
				ShowDialogEvent(this, dialog, true);
			}
		}

		private void dialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			Form form = (Form)sender;

			StopSound();

			// A new delegate for the same method and instance equals the one added, so this
			// removes it and the form keeps no reference to the handler.
			form.FormClosed -= new FormClosedEventHandler(dialog_FormClosed);
		}

		private string GetSoundName(Form dialog)
		{
			string soundName = "";
			if (dialog is VFSequenceResultDialog)
			{
				soundName = m_sequenceEndSound;
			}
			else if (dialog is ConnectionSetupDialog)
			{
				soundName = m_connectionSound;
			}
			else
			{
				soundName = m_dialogSound;
			}
			return soundName;
		}

		public static void PlaySound(string soundName)
		{
			// "none" in any letter case, or an empty name, means play nothing.
			if(String.Equals(soundName, "none", StringComparison.InvariantCultureIgnoreCase)) return;
			if(String.Equals(soundName, "", StringComparison.InvariantCultureIgnoreCase)) return;

			// A name without the extension gets ".wav", so "Alarm" becomes resource
			// "TelbeRen.ValiFrame.UserInterface.Alarm.wav"; the check is case-sensitive, so
			// "Alarm.WAV" becomes "Alarm.WAV.wav".
			if (!soundName.EndsWith(".wav"))
				soundName += ".wav";
			
			const string namespaceName = "TelbeRen.ValiFrame.UserInterface";			
			Assembly uiAssembly = typeof(VFDialogManager).Assembly;
			
			Stream myStream=null;
			
			try
			{
				myStream = uiAssembly.GetManifestResourceStream(namespaceName + "." + soundName);
				// A missing resource comes back as a null stream, which fails here and is logged
				// as a missing sound by the NullReferenceException handler.
				byte[] soundData = new byte[myStream.Length];
				myStream.Read(soundData, 0, (int)myStream.Length);
				lock (lockObject)
				{
					// Stops any current sound before its pinned buffer is freed, so playback never
					// reads released memory.
					PlaySound(null, IntPtr.Zero, 0);
					if (s_soundHandle.IsAllocated) s_soundHandle.Free();
					s_soundHandle = GCHandle.Alloc(soundData, GCHandleType.Pinned);
					PlaySound(soundData, IntPtr.Zero, SND_ASYNC | SND_MEMORY);
				}
			}
			catch(System.NullReferenceException)
			{
				VFLogger.Instance.Critical(String.Format("Could not find sound file <{0}>, ", soundName));
				return;
			}
			catch(System.Exception ex)
			{
				VFLogger.Instance.Critical("PlaySound threw the following exception:", ex);
				return;
			}
			finally
			{
				if(myStream != null) myStream.Close();
			}

		}

		public void StopSound()
		{
			// stop not supported for memory streams with a playsound call
		}

		public bool SuppressConnectionDialogs
		{
			get {return m_SuppressConnectionDialogs;}
			set {m_SuppressConnectionDialogs = value;}
		}

		private static string lockObject = "myLock";
	}
}
