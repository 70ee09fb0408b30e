/*
 * Hosts a log list view inside the panel, gives the run a timestamped log file name and points the
 * shared VFLogger at that file under the common application data folder. The verbose checkbox
 * switches whether internal log items are shown. A user close only hides the window.
 */
using System;
using System.IO;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Instruments
{
	public partial class RemoteInstrumentsServerLogWindow : Form
	{
		//
		// constants
		//

		private const string m_LogFilePattern = "RIS_*_Logfile.txt";

		//
		// private members
		//

		private VFLogListView m_logListView;
		private VFLogFileWriter m_LogFileWriter;
		private string m_LogFileName;

		public RemoteInstrumentsServerLogWindow()
		{
			InitializeComponent();

			m_logListView = new VFLogListView();
			m_logListView.Dock = DockStyle.Fill;
			m_logListView.ShowInternalItems = false;
			m_logListView.Parent = panelLogMessage;

			m_LogFileName = CreateLogFilename();
			m_LogFileWriter = new VFLogFileWriter(m_LogFileName, true);

			// Must run after m_LogFileName is set, because the path it builds ends with that name.
			InitLogFileWriter();

			chkInternalMessages.Checked = false;
		}

		private void RemoteInstrumentsServerLogWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				// Cancelling keeps the form and its listed entries alive for reuse; closes for
				// other reasons, such as shutdown, still proceed.
				this.Hide();
				e.Cancel = true;
			}
		}

		private void chkInternalMessages_Click(object sender, EventArgs e)
		{
			m_logListView.ShowInternalItems = chkInternalMessages.Checked;
		}

		private string CreateLogFilename()
		{
			string created;

			// The asterisk becomes the local time, giving RIS_yyyy_MM_dd_HH_mm_ss_Logfile.txt.
			created = m_LogFilePattern.Replace(@"*", DateTime.Now.ToString(@"yyyy_MM_dd_HH_mm_ss"));

			return created;
		}
		private void InitLogFileWriter()
		{
			string logFilePath;

			String appCommonDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

			String dirName;

			dirName = Path.Combine(appCommonDataPath, @"TelbeRen");
			dirName = dirName + Path.DirectorySeparatorChar + @"Remote Instruments Server";
			dirName = dirName + Path.DirectorySeparatorChar + @"Logs";

			logFilePath = Path.Combine(dirName, m_LogFileName);
			try
			{
				// The folder must exist before the logger writes there; a failure is logged, not
				// thrown.
				Directory.CreateDirectory(dirName);
				VFLogger.Instance.Filename = logFilePath;
			}
			catch (Exception e)
			{
				VFLogger.Instance.Critical("Could not create log file " + logFilePath + "!", e);
			}

			// cleanup
			VFTempFolderCleaner.Instance.DeleteOldFiles(m_LogFilePattern, TimeSpan.FromDays(10));
		}
	}
}
