/*
 * A ListView in details view that mirrors the logger's entries as rows with four columns:
 * severity, message, date and details. The constructor subscribes to the logger's filtered
 * new-entry event, loads display flags from the current user's registry, builds a context menu and
 * then copies in the entries the logger already holds. Every entry, old or new, goes through
 * InsertLogEntry, which filters it and builds the row. Add then inserts the row and trims old rows
 * past a limit, and the row is coloured and scrolled into view. Add, EnsureVisible and
 * SetItemBackgroundColor each move themselves to the UI thread with Invoke when needed. ShowIcons,
 * OnlySevereItems and SeverityBackgroundColor write all three flags back to the registry when set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Logging;
using Microsoft.Win32;

namespace TelbeRen.ValiFrame.Logging
{
	/// <summary>
	/// Zusammendfassende Beschreibung für LogListView.
	/// </summary>
	public class VFLogListView : ListView
	{
		/// <summary>
		/// Default column widths in pixels. m_DateWidth also acts as a marker: SetTextColumnWidth
		/// resizes the message column only while the date column still has this width.
		/// </summary>
		private const int m_SeverityWidth = 60;
		private const int m_TextWidth = 300;
		private const int m_DateWidth = 140;
		/// <summary>
		/// Longest possible LogEntry text shown in the VFLogListView, longer arguments produce information written in logfile
		/// </summary>
		private const int m_MaxLogEntryTextLength = 259;

		/// <summary>
		/// Columns are added in this order, so SubItems[0], which is the item's Text, holds the
		/// severity name that Add and SetItemBackgroundColorInner read back.
		/// </summary>
		private ColumnHeader m_SeverityColumnHeader;
		private ColumnHeader m_TextColumnHeader;
		private ColumnHeader m_DateColumnHeader;
		private ColumnHeader m_DetailsColumnHeader;

		/// <summary>
		/// Largest border width seen so far, meaning outer width minus client width. It only ever
		/// grows, so room once taken by a vertical scrollbar stays reserved.
		/// </summary>
		private int m_VScrollbarWidth;

		/// <summary>
		/// These are defaults until LoadFromRegistry overwrites them with stored values.
		/// </summary>
		protected bool m_ShowIcons = true;

		protected bool m_SeverityBackgroundColor = true;

		/// <summary>
		/// When false, InsertLogEntry skips entries of Internal severity. This flag is not stored
		/// in the registry, and changing it affects only entries inserted afterwards.
		/// </summary>
		protected bool m_ShowInternalItems;

		protected bool m_OnlySevereItems;

		/// <summary>
		/// Base key under HKEY_CURRENT_USER; SaveToRegistry and LoadFromRegistry append
		/// Settings\LogListView to it.
		/// </summary>
		private string m_RegistryRootKey = "SOFTWARE\\TelbeRen\\ValiFrame";

		[Category("Log")]
		[Description("Show Icons in front of each LogEntry")]
		public bool ShowIcons
		{
			get
			{
				return m_ShowIcons;
			}
			set
			{
				m_ShowIcons = value;
				// Saves on every set, even when the value did not change.
				SaveToRegistry();
				// Turning icons on builds a fresh image list and widens the severity column by 15
				// pixels. Turning them off undoes both, but only while an image list exists, so
				// repeated false sets do not keep shrinking the column.
				if (m_ShowIcons)
				{
					InitalizeImageList();
					m_SeverityColumnHeader.Width += 15;
				}
				else if (base.SmallImageList != null)
				{
					base.SmallImageList = null;
					// Sets ShowItemToolTips to its opposite and back, so it ends at its previous
					// value.
					bool showItemToolTips = base.ShowItemToolTips;
					base.ShowItemToolTips = !showItemToolTips;
					base.ShowItemToolTips = showItemToolTips;
					m_SeverityColumnHeader.Width -= 15;
				}
			}
		}

		[Category("Log")]
		[Description("Show only entries with high severity")]
		public bool OnlySevereItems
		{
			get
			{
				return m_OnlySevereItems;
			}
			set
			{
				// Acts only on a real change. It clears all rows and rebuilds them from the
				// logger's entries so the new filter also applies to older entries, then saves.
				// Rows removed earlier with Clear Log List come back.
				if (m_OnlySevereItems != value)
				{
					m_OnlySevereItems = value;
					base.Items.Clear();
					AddExistingItemsToListView();
					SaveToRegistry();
				}
			}
		}

		[Category("Log")]
		[Description("Show Internal items in list view")]
		public bool ShowInternalItems
		{
			get
			{
				return m_ShowInternalItems;
			}
			set
			{
				m_ShowInternalItems = value;
			}
		}

		[Category("Log")]
		[Description("Use Severity as Background Color")]
		public bool SeverityBackgroundColor
		{
			get
			{
				return m_SeverityBackgroundColor;
			}
			set
			{
				// Recolours every existing row at once, then saves.
				m_SeverityBackgroundColor = value;
				ChangeBackgroundColor();
				SaveToRegistry();
			}
		}

		public VFLogListView()
		{
			// Order matters here. The column headers must exist before LoadFromRegistry widens the
			// severity column for icons. The menu reads m_OnlySevereItems after it is loaded, and
			// existing entries are added last, under the loaded filters.
			InitalizeComponents();
			LoadFromRegistry();
			InitalizeContextMenuStrip();
			AddExistingItemsToListView();
		}

		private void InitalizeImageList()
		{
			// Image keys are severity names, matching the ImageKey that InsertLogEntry gives each
			// row; a severity with no key here shows no image.
			base.SmallImageList = new ImageList();
			base.SmallImageList.Images.Add(VFLogSeverityE.Info.ToString(), Icons.StatusInfo);
			base.SmallImageList.Images.Add(VFLogSeverityE.Progress.ToString(), Icons.StatusProgress);
			base.SmallImageList.Images.Add(VFLogSeverityE.Warning.ToString(), Icons.StatusWarning);
			base.SmallImageList.Images.Add(VFLogSeverityE.Critical.ToString(), Icons.StatusCritical);
			base.SmallImageList.ImageSize = new Size(16, 16);
		}

		/// <summary>
		/// Item positions are fixed: ContextMenu_VisibleChanged reaches Show Icons and Use Severity
		/// Color by index 3 and 4, so reordering or inserting items breaks it.
		/// </summary>
		private void InitalizeContextMenuStrip()
		{
			ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
			ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem("Show Log File");
			toolStripMenuItem.Click += ShowLogFile_Clicked;
			toolStripMenuItem.Image = Icons.ShowLog.ToBitmap();
			toolStripMenuItem.ImageScaling = ToolStripItemImageScaling.None;
			contextMenuStrip.Items.Add(toolStripMenuItem);
			ToolStripMenuItem toolStripMenuItem2 = new ToolStripMenuItem("Only Severe Messages");
			toolStripMenuItem2.Checked = m_OnlySevereItems;
			// CheckOnClick flips Checked before Click fires, so each handler reads the new state
			// from the sender.
			toolStripMenuItem2.CheckOnClick = true;
			toolStripMenuItem2.Click += OnlySevereItems_Clicked;
			contextMenuStrip.Items.Add(toolStripMenuItem2);
			ToolStripMenuItem toolStripMenuItem3 = new ToolStripMenuItem("Clear Log List");
			toolStripMenuItem3.Click += ClearLogList_Clicked;
			toolStripMenuItem3.Image = Icons.ClearLog.ToBitmap();
			contextMenuStrip.Items.Add(toolStripMenuItem3);
			ToolStripMenuItem toolStripMenuItem4 = new ToolStripMenuItem("Show Icons");
			toolStripMenuItem4.CheckOnClick = true;
			toolStripMenuItem4.Click += ShowIcons_Clicked;
			contextMenuStrip.Items.Add(toolStripMenuItem4);
			ToolStripMenuItem toolStripMenuItem5 = new ToolStripMenuItem("Use Severity Color");
			toolStripMenuItem5.Click += SeverityColor_Clicked;
			toolStripMenuItem5.CheckOnClick = true;
			contextMenuStrip.Items.Add(toolStripMenuItem5);
			contextMenuStrip.VisibleChanged += ContextMenu_VisibleChanged;
			base.ContextMenuStrip = contextMenuStrip;
		}

		private void InitalizeComponents()
		{
			m_SeverityColumnHeader = new ColumnHeader();
			m_TextColumnHeader = new ColumnHeader();
			m_DateColumnHeader = new ColumnHeader();
			m_DetailsColumnHeader = new ColumnHeader();
			base.AllowColumnReorder = true;
			base.Columns.AddRange(new ColumnHeader[4]
			{
				m_SeverityColumnHeader,
				m_TextColumnHeader,
				m_DateColumnHeader,
				m_DetailsColumnHeader
			});
			base.FullRowSelect = true;
			base.GridLines = false;
			base.Name = "LogListView";
			base.Size = new Size(600, 300);
			base.TabIndex = 0;
			base.UseCompatibleStateImageBehavior = false;
			base.View = View.Details;
			base.DoubleClick += LogListView_DoubleClick;
			m_SeverityColumnHeader.Text = "Severity";
			m_SeverityColumnHeader.Width = m_SeverityWidth;
			m_DateColumnHeader.Text = "Date";
			m_DateColumnHeader.Width = m_DateWidth;
			m_DetailsColumnHeader.Text = "Details";
			// The details column starts hidden at width zero; a double-click toggles it.
			m_DetailsColumnHeader.Width = 0;
			m_TextColumnHeader.Text = "Message";
			m_TextColumnHeader.Width = m_TextWidth;
			// Runs at the default 600-pixel width; SizeChanged recomputes the width whenever the
			// control is resized.
			SetTextColumnWidth();
			// Subscribes to the logger singleton; Dispose unsubscribes so the logger stops
			// referencing and calling this control.
			VFLogger.Instance.NewLogEntryInsertFiltered += NewLogEntryInsert;
			base.SizeChanged += VFLogListView_SizeChanged;
			base.ColumnClick += VFLogListView_ColumnClick;
		}

		private void SetTextColumnWidth()
		{
			// Once the user has resized the date column away from its default, the message column
			// is left alone.
			if (m_DateWidth != m_DateColumnHeader.Width)
			{
				return;
			}
			int borderWidth = base.Width - base.ClientSize.Width;
			if (borderWidth > m_VScrollbarWidth)
			{
				m_VScrollbarWidth = borderWidth;
			}
			// Example: a 600-pixel control with a 4-pixel border, icons off and details hidden
			// gives 600 - (60 + 140 + 0) - 4 = 396. Any result below 60 falls back to 300.
			int width = base.Width - (m_SeverityColumnHeader.Width + m_DateColumnHeader.Width + m_DetailsColumnHeader.Width) - m_VScrollbarWidth;
			if (width < 60)
			{
				m_TextColumnHeader.Width = m_TextWidth;
			}
			else
			{
				m_TextColumnHeader.Width = width;
			}
		}

		private void LogListView_DoubleClick(object sender, EventArgs e)
		{
			// Toggles the details column between hidden and 200 pixels. SetTextColumnWidth is not
			// rerun here, so the message column keeps its width until the next resize.
			if (m_DetailsColumnHeader.Width == 0)
			{
				m_DetailsColumnHeader.Width = 200;
			}
			else
			{
				m_DetailsColumnHeader.Width = 0;
			}
		}

		private void ContextMenu_VisibleChanged(object sender, EventArgs e)
		{
			// Fires on both show and hide. Only on show does it copy the current ShowIcons and
			// SeverityBackgroundColor values into the check marks, so changes made in code appear
			// in the menu.
			if (base.ContextMenuStrip.Visible)
			{
				((ToolStripMenuItem)base.ContextMenuStrip.Items[3]).Checked = ShowIcons;
				((ToolStripMenuItem)base.ContextMenuStrip.Items[4]).Checked = SeverityBackgroundColor;
			}
		}

		private void VFLogListView_SizeChanged(object sender, EventArgs e)
		{
			SetTextColumnWidth();
		}

		private void VFLogListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Each click sorts by the clicked column with a new sorter. Rows are then recoloured
			// because the alternating stripes depend on each row's new index.
			base.ListViewItemSorter = new VFListViewItemSorter(e.Column, this);
			base.Sort();
			ChangeBackgroundColor();
		}

		private void SeverityColor_Clicked(object sender, EventArgs e)
		{
			SeverityBackgroundColor = ((ToolStripMenuItem)sender).Checked;
		}

		private void ShowIcons_Clicked(object sender, EventArgs e)
		{
			ShowIcons = ((ToolStripMenuItem)sender).Checked;
		}

		private void ClearLogList_Clicked(object sender, EventArgs e)
		{
			// Clears only the view; the logger keeps its entries, and AddExistingItemsToListView
			// brings them back.
			base.Items.Clear();
		}

		private void OnlySevereItems_Clicked(object sender, EventArgs e)
		{
			OnlySevereItems = ((ToolStripMenuItem)sender).Checked;
		}

		private void ShowLogFile_Clicked(object sender, EventArgs e)
		{
			// Opens the log file with Process.Start. A missing file or a failed start is shown to
			// the user as a message instead of being thrown.
			if (System.IO.File.Exists(VFLogger.Instance.Filename))
			{
				try
				{
					Process.Start(VFLogger.Instance.Filename);
					return;
				}
				catch (Exception ex)
				{
					Services.UserInteraction.ShowMessage("Error while trying to open logfile!\n\nDetails: " + ex, "Logfile Open Error");
					return;
				}
			}
			Services.UserInteraction.ShowMessage("No logfile available!", "Logfile Open Error");
		}

		public void EnsureVisibilityForLogContext(string contextName)
		{
			// When called from another thread, it re-invokes itself on the UI thread and waits for
			// it to finish.
			if (base.InvokeRequired)
			{
				Invoke(new StringDelegate(EnsureVisibilityForLogContext), contextName);
				return;
			}
			// Stops at the first row whose LogContext equals the name; with no match, nothing
			// changes.
			IEnumerator enumerator = base.Items.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					VFListViewItem vFListViewItem = (VFListViewItem)enumerator.Current;
					if (!(vFListViewItem.LogContext == contextName))
					{
						continue;
					}
					// Scrolls to the last row before scrolling to the match, so the match is
					// reached by scrolling up from the bottom.
					base.Items[base.Items.Count - 1].EnsureVisible();
					vFListViewItem.EnsureVisible();
					vFListViewItem.Selected = true;
					Refresh();
					break;
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
		}

		public void AddExistingItemsToListView()
		{
			// Works on a copy of the logger's entries. An entry is inserted only when
			// Filter.GetState returns false for its severity, and it must still pass
			// InsertLogEntry's own checks. Nothing is cleared first, so calling this on a filled
			// list adds duplicates.
			VFLogEntry[] entriesCopy = VFLogger.Instance.GetEntriesCopy();
			VFLogEntry[] array = entriesCopy;
			foreach (VFLogEntry entry in array)
			{
				if (!VFLogger.Instance.Filter.GetState(entry.Severity))
				{
					InsertLogEntry(entry);
				}
			}
		}

		private void NewLogEntryInsert(object sender, VFLogEntryEventArgs e)
		{
			// Add, SetItemBackgroundColor and EnsureVisible check InvokeRequired themselves, so
			// this handler works even when the event is raised off the UI thread.
			InsertLogEntry(e.LogEntry);
		}

		protected virtual void InsertLogEntry(VFLogEntry entry)
		{
			// Internal entries are dropped unless ShowInternalItems is set. With OnlySevereItems,
			// Info and Progress entries are dropped too.
			if (!m_ShowInternalItems && entry.Severity == VFLogSeverityE.Internal)
			{
				return;
			}
			if (m_OnlySevereItems && (entry.Severity == VFLogSeverityE.Info || entry.Severity == VFLogSeverityE.Progress))
			{
				return;
			}
			string[] items;
			// A long text is cut so that the kept part plus the 68-character suffix is exactly 259
			// characters. Example: a 300-character text keeps its first 191 characters and then
			// the suffix.
			if (entry.Text.Length > m_MaxLogEntryTextLength)
			{
				string text = "[...] (For more details right-click here and select \"Show Log File\")";
				items = new string[4]
				{
					entry.Severity.ToString(),
					entry.Text.Substring(0, m_MaxLogEntryTextLength - text.Length) + text,
					entry.DateTime.ToString("G", new CultureInfo("en-US", false)),
					entry.Details
				};
			}
			else
			{
				// Dates use the en-US general pattern whatever the machine's culture. The severity
				// name goes first because later code parses it back.
				items = new string[4]
				{
					entry.Severity.ToString(),
					entry.Text,
					entry.DateTime.ToString("G", new CultureInfo("en-US", false)),
					entry.Details
				};
			}
			// LogContext lets EnsureVisibilityForLogContext find this row; ImageKey selects the
			// severity icon when an image list is set.
			VFListViewItem vFListViewItem = new VFListViewItem(items);
			vFListViewItem.LogContext = entry.Context;
			vFListViewItem.ImageKey = entry.Severity.ToString();
			// The row is added before it is coloured because the striped colouring uses its index,
			// which is valid only once the row is in the list.
			Add(vFListViewItem);
			SetItemBackgroundColor(vFListViewItem);
			EnsureVisible(vFListViewItem);
		}

		protected void EnsureVisible(ListViewItem item)
		{
			// Moves to the UI thread if needed; Refresh repaints straight after scrolling.
			if (InvokeRequired)
			{
				Invoke(new ListViewItemDelegate(EnsureVisible), item);
				return;
			}
			item.EnsureVisible();
			Refresh();
		}

		protected void Add(ListViewItem item)
		{
			if (InvokeRequired)
			{
				Invoke(new ListViewItemDelegate(Add), item);
				return;
			}
			base.Items.Add(item);
			// Trimming starts only once the row count exceeds 110% of MaxEntries, and a MaxEntries
			// of 0 or less turns it off. It then deletes rows from the top down to MaxEntries,
			// skipping Critical and Exception rows. Example: with MaxEntries 100, the 111th row
			// starts trimming, which stops at 100 rows. If the scan reaches the end first, the
			// list stays above the limit.
			if (VFLogger.Instance.MaxEntries > 0L && !((double)base.Items.Count <= (double)VFLogger.Instance.MaxEntries * 1.1))
			{
				int i = 0;
				while (true)
				{
					if (base.Items[i].Text == "Critical" || base.Items[i].Text == "Exception")
					{
						i++;
					}
					else
					{
						base.Items.RemoveAt(i);
					}
					if (!((long)base.Items.Count > VFLogger.Instance.MaxEntries) || i >= base.Items.Count)
					{
						break;
					}
				}
			}
		}

		protected void SetItemBackgroundColor(ListViewItem item)
		{
			if (InvokeRequired)
			{
				Invoke(new ListViewItemDelegate(SetItemBackgroundColor), item);
			}
			else
			{
				SetItemBackgroundColorInner(item);
			}
		}

		protected void ChangeBackgroundColor()
		{
			// Reapplies the current colouring to every row; used after a colour toggle and after
			// sorting.
			foreach (ListViewItem item in base.Items)
			{
				SetItemBackgroundColor(item);
			}
		}

		private void SetItemBackgroundColorInner(ListViewItem item)
		{
			// With severity colouring, the severity is parsed back from the row's first column.
			// Without it, rows get light blue on even indices and white on odd ones.
			if (m_SeverityBackgroundColor)
			{
				VFLogSeverityE severity = VFUtilities.ParseEnum<VFLogSeverityE>(item.SubItems[0].Text);
				// Alpha 191 of 255 with a pale colour per severity; any other severity, such as
				// Internal, gets white.
				int alpha = 191;
				if (severity == VFLogSeverityE.Critical)
				{
					item.BackColor = Color.FromArgb(alpha, 255, 172, 179);
				}
				else if (severity == VFLogSeverityE.Warning)
				{
					item.BackColor = Color.FromArgb(alpha, 255, 255, 185);
				}
				else if (severity == VFLogSeverityE.Info)
				{
					item.BackColor = Color.FromArgb(alpha, 188, 255, 188);
				}
				else if (severity == VFLogSeverityE.Progress)
				{
					item.BackColor = Color.FromArgb(alpha, 192, 236, 255);
				}
				else
				{
					item.BackColor = Color.White;
				}
			}
			else if (item.Index % 2 == 0)
			{
				item.BackColor = Color.LightBlue;
			}
			else
			{
				item.BackColor = Color.White;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribing stops the logger from calling into a disposed control.
				VFLogger.Instance.NewLogEntryInsertFiltered -= NewLogEntryInsert;
			}
			base.Dispose(disposing);
		}

		public void SaveToRegistry()
		{
			// Writes the three flags as "True" or "False" strings, the form bool.Parse reads back
			// in LoadFromRegistry.
			string name = m_RegistryRootKey + "\\Settings\\LogListView\\";
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(name);
			registryKey.SetValue("SeverityColorBackground", m_SeverityBackgroundColor.ToString());
			registryKey.SetValue("ShowIcons", m_ShowIcons.ToString());
			registryKey.SetValue("OnlySevere", m_OnlySevereItems.ToString());
		}

		public void LoadFromRegistry()
		{
			string name = m_RegistryRootKey + "\\Settings\\LogListView\\";
			// CreateSubKey opens the key, or creates it if missing, so the key is never null here.
			RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(name);
			// A missing value keeps the field's default. A stored string that is not a bool makes
			// bool.Parse throw out of the constructor.
			string text = (string)registryKey.GetValue("SeverityColorBackground");
			if (text != null)
			{
				m_SeverityBackgroundColor = bool.Parse(text);
			}
			text = (string)registryKey.GetValue("ShowIcons");
			if (text != null)
			{
				m_ShowIcons = bool.Parse(text);
			}
			text = (string)registryKey.GetValue("OnlySevere", "false");
			if (text != null)
			{
				m_OnlySevereItems = bool.Parse(text);
			}
			// The fields were set directly, not through the ShowIcons setter, so the image list
			// and the wider severity column are applied here.
			if (m_ShowIcons)
			{
				InitalizeImageList();
				m_SeverityColumnHeader.Width += 15;
			}
		}
	}
}
