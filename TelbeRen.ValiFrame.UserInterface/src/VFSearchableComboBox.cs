/*
 * A ComboBox that narrows its drop-down to the items containing the typed text. m_CollectionList
 * holds the full item set, taken from Items when the control is created or when UpdateList is
 * called. Typing replaces Items with the matching subset and opens the list. Closing the list,
 * losing focus with empty text, or text that matches nothing puts the full set back. Items added
 * after creation are not filtered until UpdateList runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFSearchableComboBox : ComboBox
    {

        /// <summary>
        /// The full item set, which is the only complete copy once Items holds a filtered subset.
        /// </summary>
        IList<object> m_CollectionList; 
        private System.ComponentModel.IContainer components;

        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Sent to the control's own handle after the list opens, so the window sets its cursor
        /// again.
        /// </summary>
        const uint WM_SETCURSOR = 0x20;
        
        
        public VFSearchableComboBox()
        {
            InitializeComponent();

            m_CollectionList = new List<object>();
        }


        /// <summary>
        /// Matching is a case-insensitive substring test, so with Apple, Grape and Pineapple the
        /// text "APP" leaves Apple and Pineapple.
        /// </summary>
        protected override void OnTextUpdate(EventArgs e)
        {
            var tempCollection = m_CollectionList.Where(x => x.ToString().ToLower().Contains(this.Text.ToLower())).ToList();
            Items.Clear();

            if (Text != string.Empty)
            {
                Items.AddRange(tempCollection.ToArray());
            }
            else
            {
                Items.AddRange(m_CollectionList.ToArray());
            }
            // Moves the caret past the typed text so the next key adds to it.
            this.SelectionStart = this.Text.Length; 
            this.DroppedDown = true;
            SendMessage(this.Handle, WM_SETCURSOR, IntPtr.Zero, IntPtr.Zero);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Puts back the full set when the text is cleared or matches nothing, so the list is
            // never left empty.
            if ((this.Text == string.Empty) || (Items.Count == 0))
            {
                Items.Clear();
                Items.AddRange(m_CollectionList.ToArray());
            }
        }
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Runs only when the text names no item exactly. Then Return, Escape or Tab picks the
            // first filtered item, or the first item of the full set when nothing matched.
            if (Items.Cast<object>().Any(x => GetItemText(x) == this.Text) == false)
            {
                if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Escape) || (e.KeyCode == Keys.Tab))
                {
                    if (Items.Count > 0)
                    {
                        this.SelectedIndex = 0;
                        return;
                    }
                    Items.Clear();
                    Items.AddRange(m_CollectionList.ToArray());
                    // Nothing is selected if the master list is empty too.
                    if (Items.Count > 0)
                    {
                        this.SelectedIndex = 0;
                    }
                }
            }
        }


        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this.UpdateList();
        }
        public void UpdateList()
        {
            // Called while Items holds a filtered subset, this would keep only that subset.
            m_CollectionList = Items.OfType<object>().ToList();
        }
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (this.Text == string.Empty)
            {
                Items.Clear();
                Items.AddRange(m_CollectionList.ToArray());
                if (Items.Count > 0)
                {
                    this.SelectedIndex = 0;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }
        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            // Clear drops the selection, so it is saved first and set again by reference in the
            // restored set.
            object selected = SelectedItem;
            Items.Clear();
            Items.AddRange(m_CollectionList.ToArray());
            SelectedItem = selected;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
