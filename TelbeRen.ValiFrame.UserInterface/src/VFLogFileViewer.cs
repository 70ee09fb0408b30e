/*
 * Shows a log file in a monospaced, non-wrapping text box and highlights either the line that
 * mentions a given entry number or, when the number is negative, the end of the file. LoadLogFile
 * reads the whole file with shared access, keeps the name for later reloads and snapshots, and
 * calls SelectLine, which turns a line index into character offsets. SelectLine also keeps the
 * entry number so the Load handler can select and scroll again once the form is shown. The menu
 * reloads the file, saves the current text under another name or toggles line wrapping, and a
 * double click in the text also reloads.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.UserInteraction;
using TelbeRen.ValiFrame.Logging;
using System;
using System.IO;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFLogFileViewer : Form
    {
        private TextBox m_logFileText;
        private MainMenu m_mainMenu;
        private MenuItem m_itemFile;
        private MenuItem m_itemReload;
        private MenuItem m_itemSaveAs;
        private MenuItem m_itemOptions;
        private MenuItem m_itemWrapLines;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Path passed to the last LoadLogFile call; Reload, a double click and Save As all reuse
        /// it.
        /// </summary>
        private string m_fileName;
        /// <summary>
        /// Entry number kept by SelectLine for the Load handler; -1 selects the end of the file.
        /// </summary>
        private long m_entryID = -1;

        #region construction/destruction

        public VFLogFileViewer(
            )
        {
            InitializeComponent();
        }

        protected override void Dispose(
                bool disposing
                )
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region display

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFLogFileViewer));
            this.m_logFileText = new System.Windows.Forms.TextBox();
            this.m_mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.m_itemFile = new System.Windows.Forms.MenuItem();
            this.m_itemReload = new System.Windows.Forms.MenuItem();
            this.m_itemSaveAs = new System.Windows.Forms.MenuItem();
            this.m_itemOptions = new System.Windows.Forms.MenuItem();
            this.m_itemWrapLines = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // m_logFileText
            // 
            this.m_logFileText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_logFileText.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_logFileText.Location = new System.Drawing.Point(0, 0);
            this.m_logFileText.Multiline = true;
            this.m_logFileText.Name = "m_logFileText";
            this.m_logFileText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.m_logFileText.Size = new System.Drawing.Size(592, 725);
            this.m_logFileText.TabIndex = 0;
            this.m_logFileText.WordWrap = false;
            this.m_logFileText.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            // 
            // m_mainMenu
            // 
            this.m_mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_itemFile,
            this.m_itemOptions});
            // 
            // m_itemFile
            // 
            this.m_itemFile.Index = 0;
            this.m_itemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_itemReload,
            this.m_itemSaveAs});
            this.m_itemFile.Text = "&File";
            // 
            // m_itemReload
            // 
            this.m_itemReload.Index = 0;
            this.m_itemReload.Text = "&Reload";
            this.m_itemReload.Click += new System.EventHandler(this.OnItemReloadClick);
            // 
            // m_itemSaveAs
            // 
            this.m_itemSaveAs.Index = 1;
            this.m_itemSaveAs.Text = "Save &As...";
            this.m_itemSaveAs.Click += new System.EventHandler(this.OnItemSaveAsClick);
            // 
            // m_itemOptions
            // 
            this.m_itemOptions.Index = 1;
            this.m_itemOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_itemWrapLines});
            this.m_itemOptions.Text = "&Options";
            // 
            // m_itemWrapLines
            // 
            this.m_itemWrapLines.Index = 0;
            this.m_itemWrapLines.Text = "&Wrap Lines";
            this.m_itemWrapLines.Click += new System.EventHandler(this.OnItemWrapLinesClick);
            // 
            // VFLogFileViewer
            // 
            this.ClientSize = new System.Drawing.Size(592, 725);
            this.Controls.Add(this.m_logFileText);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.m_mainMenu;
            this.Name = "VFLogFileViewer";
            this.Text = "Log File Viewer";
            this.Load += new System.EventHandler(this.OnLogFileViewerLoad);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void OnLogFileViewerLoad(
            object  sender,
            EventArgs e
            )
        {
            // Repeats the selection made by LoadLogFile with the kept entry number now that the
            // form is being shown, then scrolls the caret into view.
            Hide();
            base.Show();

            m_logFileText.Select(0, 0);
            SelectLine(m_entryID);
            m_logFileText.ScrollToCaret();

            // Cleared so the stored number is used only for this showing.
            m_entryID = -1;
        }

        #endregion

        #region functions

        // public functions

        public bool LoadLogFile(
                string              fileName,
                long                entryID
                )
        {
            // Stored before opening, so Reload and Save As use this name even when the open below
            // fails.
            m_fileName = fileName;

            StreamReader reader;
            try
            {
                // FileShare.ReadWrite lets the file be opened while another process still has it
                // open for writing.
                FileStream is_ = new FileStream(m_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                reader = new StreamReader(is_);
            }
            catch (Exception exc)
            {
                VFLogger.Instance.Critical(exc);
                Services.UserInteraction.ShowMessage("Could not open log file: " + exc.Message, "Error", OptionsE.OK, IconE.Error);
                return false;
            }

            try
            {
                // A read or selection failure is only reported: the reader is still closed and the
                // method returns true.
                m_logFileText.Text = reader.ReadToEnd();
                m_logFileText.Select(0, 0);
                SelectLine(entryID);
                m_logFileText.ScrollToCaret();
            }
            catch (Exception exc)
            {
                VFLogger.Instance.Critical(exc);
                Services.UserInteraction.ShowMessage("Could not load log file: " + exc.Message, "Error", OptionsE.OK, IconE.Error);
            }

            // Only a failure to open or to close the file makes the result false.
            try { reader.Close(); }
            catch (Exception exc)
            {
                VFLogger.Instance.Critical(exc);
                Services.UserInteraction.ShowMessage("Could not close log file: " + exc.Message, "Error", OptionsE.OK, IconE.Error);
                return false;
            }

            return true;
        }

        // private functions

        private void SelectLine(
                long                entryID
                )
        {
            // Kept for the Load handler, which selects again once the form is shown.
            m_entryID = entryID;

            string[] lines = m_logFileText.Lines;
            int n_lines = lines.GetLength(0);
            int start, end;
            // Offsets count each line break as two characters. For a negative id, start sums every
            // line but the last two, so the selection runs from the start of the next-to-last line
            // to the end of the text; with lines "a", "bb", "c", start is 1 + 2 = 3.
            if (entryID < 0)
            {
                start = 0;
                for (int i = 0; i < n_lines - 2; ++i)
                {
                    start += lines[i].Length;
                    start += 2;
                }
                end = m_logFileText.Text.Length;
            }
            else
            {
                // The id as a whole number, not digits inside another number, a date or a time.
                var id = new System.Text.RegularExpressions.Regex(@"(?<![\d.:/])" + entryID + @"(?![\d.:/])");
                // The loop stops at the first line whose match starts after column 0, since a
                // failed Match reports Index 0; if no earlier line qualifies, i ends on the last
                // line, which is selected. For lines "ab", "x 42", "c" and id 42, start is 2 + 2 =
                // 4 and end is 4 + 4 + 2 = 10.
                start = 0;
                int i;
                for (i = 0; i < n_lines - 1; ++i)
                {
                    if (id.Match(lines[i]).Index > 0)
                        break;
                    start += lines[i].Length;
                    start += 2;
                }
                // With no lines the selection is empty at offset 0.
                end = (n_lines > 0) ? start + lines[i].Length + 2 : start;
            }

            m_logFileText.Select(start, end - start);
        }

        #endregion

        #region event handling

        private void OnItemSaveAsClick(
            object sender,
            EventArgs e
            )
        {
            SaveFileDialog save_file_dlg = new SaveFileDialog();
            // The proposed name drops the last four characters, the extension in a name like
            // run.log, and appends _SnapShot.txt, giving run_SnapShot.txt.
            save_file_dlg.FileName = m_fileName.Substring(0, m_fileName.Length - 4) + "_SnapShot.txt";
            save_file_dlg.AddExtension = true;
            save_file_dlg.DefaultExt = "txt";
            if (save_file_dlg.ShowDialog() != DialogResult.OK)
                return;
            string file_name = save_file_dlg.FileName;

            // Plain string comparison: only the exact path last loaded is refused.
            if (file_name == m_fileName)
            {
                Services.UserInteraction.ShowMessage("Cannot overwrite existing logfile", "Error", OptionsE.OK, IconE.Error);
                return;
            }

            StreamWriter writer;
            try
            {
                // FileMode.Create replaces any existing file of that name.
                FileStream os_ = new FileStream(file_name, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                writer = new StreamWriter(os_);
            }
            catch (Exception exc)
            {
                VFLogger.Instance.Critical(exc);
                Services.UserInteraction.ShowMessage("Could not save log file: " + exc.Message, "Error", OptionsE.OK, IconE.Error);
                return;
            }

            try
            {
                // Saves the text as it currently stands in the box.
                writer.Write(m_logFileText.Text);
            }
            catch (Exception exc)
            {
                VFLogger.Instance.Critical(exc);
                Services.UserInteraction.ShowMessage("Could not write log file: " + exc.Message, "Error", OptionsE.OK, IconE.Error);
            }

            // The writer is closed even after a failed write.
            try { writer.Close(); }
            catch (Exception exc)
            {
                VFLogger.Instance.Critical(exc);
                Services.UserInteraction.ShowMessage("Could not close log file: " + exc.Message, "Error", OptionsE.OK, IconE.Error);
            }
        }

        private void OnItemReloadClick(
            object sender,
            EventArgs e
            )
        {
            // Passes -1, so the end of the file is selected rather than an entry.
            LoadLogFile(m_fileName, -1);
        }

        private void OnMouseDown(
                object sender,
                System.Windows.Forms.MouseEventArgs e
                )
        {
            // Any multiple click, such as a double click, reloads the file and jumps to its end.
            if (e.Clicks > 1)
                LoadLogFile(m_fileName, -1);
        }

        private void OnItemWrapLinesClick(
            object  sender,
            EventArgs e
            )
        {
            // The check mark and the text box wrapping are flipped together so the mark matches
            // the mode.
            if (m_itemWrapLines.Checked)
            {
                m_itemWrapLines.Checked = false;
                m_logFileText.WordWrap = false;
            }
            else
            {
                m_itemWrapLines.Checked = true;
                m_logFileText.WordWrap = true;
            }
            // Keeps the caret in view after the lines reflow.
            m_logFileText.ScrollToCaret();
        }

        #endregion
    }
}
