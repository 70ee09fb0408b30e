/*
 * Keeps a RadioButton's Checked state and a VFBoolean's Value in step in both directions. Each
 * side's change event writes to the other through InvokeOnGui, and Unbind removes both handlers.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.UserInterface
{
    internal class VFBooleanRadioButtonBinding : VFBinding
    {
        public VFBooleanRadioButtonBinding ( RadioButton radioButton, VFBoolean boolean )
        {
            m_RadioButton = radioButton;
            m_RadioButton.CheckedChanged += RadioButton_CheckedChanged;

            m_Boolean = boolean;
            m_Boolean.ValueChanged += Boolean_ValueChanged;
            // Called once with null arguments so the button reflects the current value as soon as
            // it is bound.
            Boolean_ValueChanged ( null, null );
        }

        protected override Control UserControl
        {
            get
            {
                return m_RadioButton;
            }
        }

        public override void Unbind ( )
        {
            m_RadioButton.CheckedChanged -= RadioButton_CheckedChanged;
            m_Boolean.ValueChanged -= Boolean_ValueChanged;
        }



        /// <summary>
        /// Unchecking also lands here, including when an auto-checked sibling in the same group is
        /// chosen, so the VFBoolean then becomes false.
        /// </summary>
        private void RadioButton_CheckedChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                m_Boolean.Value = m_RadioButton.Checked;
            } );
        }


        private void Boolean_ValueChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                m_RadioButton.Checked = m_Boolean.Value;
            } );
        }


        // Data members ................................................................


        private RadioButton         m_RadioButton;
        private VFBoolean           m_Boolean;
    }
}
