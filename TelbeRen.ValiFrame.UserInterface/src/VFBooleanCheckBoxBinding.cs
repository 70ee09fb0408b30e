/*
 * Keeps a CheckBox's Checked state and a VFBoolean's Value in step in both directions. Each side's
 * change event writes to the other through InvokeOnGui, and Unbind removes both handlers.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.UserInterface
{
    internal class VFBooleanCheckBoxBinding : VFBinding
    {
        public VFBooleanCheckBoxBinding ( CheckBox checkBox, VFBoolean boolean )
        {
            m_CheckBox = checkBox;
            m_CheckBox.CheckedChanged += CheckBox_CheckedChanged;

            m_Boolean = boolean;
            m_Boolean.ValueChanged += Boolean_ValueChanged;
            // Called once with null arguments so the box shows the current value right after
            // binding. The handler ignores both arguments.
            Boolean_ValueChanged ( null, null );
        }

        protected override Control UserControl
        {
            get
            {
                return m_CheckBox;
            }
        }

        public override void Unbind ( )
        {
            m_CheckBox.CheckedChanged -= CheckBox_CheckedChanged;
            m_Boolean.ValueChanged -= Boolean_ValueChanged;
        }


        public void Boolean_ValueChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                m_CheckBox.Checked = m_Boolean.Value;
            } );
        }


        /// <summary>
        /// CheckedChanged also fires when Boolean_ValueChanged sets Checked to a different state,
        /// so a model change comes back here as a write of the same value.
        /// </summary>
        private void CheckBox_CheckedChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                m_Boolean.Value = m_CheckBox.Checked;
            } );
        }


        // Data members ................................................................


        private CheckBox            m_CheckBox;
        private VFBoolean           m_Boolean;
    }
}
