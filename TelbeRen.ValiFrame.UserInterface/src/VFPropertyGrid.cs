/*
 * Shows a VFPropertyOwner's property list in a WinForms PropertyGrid, hands it the grid's
 * expert-mode flag, and redraws the grid whenever a parameter in that list raises ValueChanged.
 * SetProperties is the entry point: it makes the list the selected object, attaches a custom
 * context menu to the grid's inner text editor, and rewires the change handlers. That menu holds a
 * single "Set to Default" item, which resets the selected property.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFPropertyGrid : PropertyGrid
    {
        private VFPropertyOwner m_PropertyOwner;
        public VFPropertyOwner PropertyOwner
        {
            get { return m_PropertyOwner; }
        }

        public bool ExpertMode
        {
            get { return m_ExpertMode; }
            set { m_ExpertMode = value; }
        }
        /// <summary>
        /// Defaults to true, and is copied into the list only inside SetProperties, so changing it
        /// later has no effect until the next call.
        /// </summary>
        private bool m_ExpertMode = true;

        public VFPropertyGrid()
        {
            InitializeComponent();
            PropertySort = PropertySort.Categorized;
        }

        public void SetProperties(VFPropertyOwner owner)
        {
            // Owner must be non-null and its Properties must be a VFObjectListForPropertyGrid, or
            // this line throws.
            VFObjectListForPropertyGrid properties = (VFObjectListForPropertyGrid)owner.Properties;
            m_PropertyOwner = owner;
            properties.ExpertMode = ExpertMode;
            SelectedObject = (object)properties;

            ReplaceContextMenu();

            // Detaching first keeps each parameter subscribed once when SetProperties is called
            // again with the same list, because removing a handler that is not attached does
            // nothing.
            DetachValueChangedHandlers(properties);
            AttachValueChangedHandlers(properties);
        }

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The menu starts cancelled and opens only if the selected row uses a
            // VFPropertyDescriptor and at least one item is enabled; a read-only property disables
            // the only item, so no menu appears.
            e.Cancel = true;
            VFPropertyDescriptor selectedDescriptor = SelectedGridItem.PropertyDescriptor as VFPropertyDescriptor;
            if (selectedDescriptor == null) return;

            SetToDefaultItem.Enabled = !selectedDescriptor.IsReadOnly;

            foreach (ToolStripItem item in CustomContextMenuStrip.Items)
            {
                if (item.Enabled)
                {
                    e.Cancel = false;
                    break;
                }
            }
        }

        private void SetToDefaultItem_Click(object sender, EventArgs e)
        {
            ResetSelectedProperty();
        }

        private void ReplaceContextMenu()
        {
            // find control to change context menu
            foreach (Control c in Controls)
            {
                // Internal grid parts are matched by type name; if no GridViewEdit TextBox is
                // found, the editor keeps its default menu.
                if (c.GetType().Name == "PropertyGridView")
                {
                    foreach (Control child in c.Controls)
                    {
                        if (child.GetType().Name == "GridViewEdit" && child is TextBox)
                        {
                            child.ContextMenuStrip = CustomContextMenuStrip;
                            return;
                        }
                    }
                }
            }
        }

        private void DetachValueChangedHandlers(VFObjectListForPropertyGrid properties)
        {
            try
            {
                foreach (IVFParameter parameter in properties)
                {
                    parameter.ValueChanged -= OnValueChanged;
                }
            }
            catch { }
        }

        private void AttachValueChangedHandlers(VFObjectListForPropertyGrid properties)
        {
            try
            {
                foreach (IVFParameter parameter in properties)
                {
                    parameter.ValueChanged += OnValueChanged;
                }
            }
            catch { }
        }

        private void OnValueChanged(object src, EventArgs args)
        {
            // Reassigning the selected object makes the grid rebuild its rows, so the new values
            // are shown.
            SetSelectedObject(m_PropertyOwner.Properties);
        }

        private void SetSelectedObject(object selectedObject)
        {
            // When the event arrives off the UI thread, Invoke reruns this call on the UI thread
            // and blocks until it finishes.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => SetSelectedObject(selectedObject)));
                return;
            }

            SelectedObject = selectedObject;
        }

        #region " Windows Form Designer generated code "

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.CustomContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SetToDefaultItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CustomContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.CustomContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SetToDefaultItem});
            this.CustomContextMenuStrip.Name = "contextMenuStrip";
            this.CustomContextMenuStrip.ShowImageMargin = false;
            this.CustomContextMenuStrip.Size = new System.Drawing.Size(128, 48);
            this.CustomContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // SetToDefaultItem
            // 
            this.SetToDefaultItem.Name = "SetToDefaultItem";
            this.SetToDefaultItem.Size = new System.Drawing.Size(127, 22);
            this.SetToDefaultItem.Text = "Set to Default";
            this.SetToDefaultItem.Click += new System.EventHandler(this.SetToDefaultItem_Click);
            // 
            // VFPropertyGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "VFPropertyGrid";
            this.Size = new System.Drawing.Size(414, 535);
            this.CustomContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip CustomContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem SetToDefaultItem;
        #endregion
    }
}
