/*
 * Keeps a TextBox's Text and a VFString's Value equal in both directions. Because TextChanged
 * fires on every edit, the string is updated keystroke by keystroke, with no commit step.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.UserInterface
{
    internal class VFStringTextBoxBinding : VFBinding
    {
        public VFStringTextBoxBinding ( TextBox textBox, VFString vfString )
        {
            m_TextBox = textBox;
            m_TextBox.TextChanged += TextBox_TextChanged;

            m_VFString = vfString;
            m_VFString.ValueChanged += VFString_ValueChanged;
            // Called once with null arguments so the box starts with the current value.
            VFString_ValueChanged ( null, null );
        }

        protected override Control UserControl
        {
            get
            {
                return m_TextBox;
            }
        }

        public override void Unbind ( )
        {
            m_TextBox.TextChanged -= TextBox_TextChanged;
            m_VFString.ValueChanged -= VFString_ValueChanged;
        }


        private void TextBox_TextChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                m_VFString.Value = m_TextBox.Text;
            } );
        }


        private void VFString_ValueChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                // Setting Text raises TextChanged when the text differs, which writes the same
                // value back into the VFString.
                m_TextBox.Text = m_VFString.Value;
            } );
        }


        // Data members ................................................................



        private TextBox             m_TextBox;
        private VFString            m_VFString;
    }
}
