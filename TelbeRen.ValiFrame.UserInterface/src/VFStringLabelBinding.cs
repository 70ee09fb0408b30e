/*
 * Keeps a Label's Text and a VFString's Value equal in both directions. A value change rewrites
 * the label, and any change of the label's text, whether from the binding or from other code, is
 * written into the string.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.UserInterface
{
    internal class VFStringLabelBinding : VFBinding
    {
        public VFStringLabelBinding ( Label label, VFString vfString )
        {
            m_label = label;
            m_label.TextChanged += Label_TextChanged;

            m_VFString = vfString;
            m_VFString.ValueChanged += VFString_ValueChanged;
            // Called once with null arguments so the label shows the current value immediately.
            VFString_ValueChanged ( null, null );
        }

        protected override Control UserControl
        {
            get
            {
                return m_label;
            }
        }

        public override void Unbind ( )
        {
            m_label.TextChanged -= Label_TextChanged;
            m_VFString.ValueChanged -= VFString_ValueChanged;
        }


        /// <summary>
        /// This also fires for the text set in VFString_ValueChanged, so each model change is
        /// written back as the same string.
        /// </summary>
        private void Label_TextChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                m_VFString.Value = m_label.Text;
            } );
        }


        private void VFString_ValueChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                m_label.Text = m_VFString.Value;
            } );
        }


        // Data members ................................................................


        private Label               m_label;
        private VFString            m_VFString;
    }
}
