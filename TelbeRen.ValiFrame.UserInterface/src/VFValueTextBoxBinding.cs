/*
 * Edits a VFValue in a TextBox with commit and cancel. Pressing Enter or leaving the box parses
 * the text into the value, and Escape restores the text from the value. Every value change
 * rewrites the text and selects it. A flag stops the box's own events from starting a second
 * commit while one is running.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.UserInterface
{
    /// <summary>
    /// Ensure that all methods are called from the GUI thread,
    /// i.e. the managed DLLs have to notify us that our values
    /// have changed before we use the value.
    /// </summary>
    internal class VFValueTextBoxBinding : VFBinding
    {
        public VFValueTextBoxBinding ( TextBox textBox, VFValue vfValue )
        {
            m_TextBox = textBox;
            m_TextBox.LostFocus += TextBox_LostFocus;
            m_TextBox.KeyPress += TextBox_KeyPress;

            m_VFValue = vfValue;
            m_VFValue.ValueChanged += VFValue_ValueChanged;
            VFValue_ValueChanged ( null, null );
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
            m_TextBox.LostFocus -= TextBox_LostFocus;
            m_TextBox.KeyPress -= TextBox_KeyPress;
            m_VFValue.ValueChanged -= VFValue_ValueChanged;
        }


        private void TextBox_LostFocus ( Object src, EventArgs args )
        {
            // If showing the error message during a commit takes focus from the box, LostFocus
            // fires again. The flag makes that nested call return without committing twice.
            if ( m_ApplyTextBoxToVFValueInProgress )
                return;

            InvokeOnGui ( delegate
            {
                ApplyTextBoxToVFValue ( );
            } );
        }


        private void TextBox_KeyPress ( Object src, KeyPressEventArgs args )
        {
            if ( m_ApplyTextBoxToVFValueInProgress )
                return;

            InvokeOnGui ( delegate
            {
                // Carriage return (Enter) commits and 0x1b (Escape) discards the edit. Setting
                // Handled keeps the text box from processing the key further. Other keys pass
                // through untouched.
                if ( args.KeyChar == '\x0d' )
                {
                    args.Handled = true;
                    ApplyTextBoxToVFValue ( );
                }
                else if ( args.KeyChar == '\x1b' )
                {
                    args.Handled = true;
                    ApplyVFValueToTextBox ( );
                }
            } );
        }


        private void VFValue_ValueChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                ApplyVFValueToTextBox ( );
            } );
        }


        /// <summary>
        /// After the attempt the text is rewritten from the value whether or not the set succeeded.
        /// A rejected entry therefore reverts to the last accepted value, and an accepted one shows
        /// the value's own string form.
        /// </summary>
        private void ApplyTextBoxToVFValue ( )
        {
            m_ApplyTextBoxToVFValueInProgress = true;
            try
            {
                m_VFValue.StringValue = m_TextBox.Text;
            }
            catch ( Exception exception )
            {
                Services.UserInteraction.ShowMessage ( exception.Message, "Could not set value",
                    Base.UserInteraction.OptionsE.OK, Base.UserInteraction.IconE.Information );
            }
            ApplyVFValueToTextBox ( );
            m_ApplyTextBoxToVFValueInProgress = false;
        }


        private void ApplyVFValueToTextBox ( )
        {
            m_TextBox.Text = m_VFValue.StringValue;
            // Selecting all the text lets the next keystroke replace it.
            m_TextBox.SelectAll ( );
        }


        // Data members ................................................................



        private TextBox             m_TextBox;
        private VFValue             m_VFValue;
        /// <summary>
        /// True only while ApplyTextBoxToVFValue runs; it is checked by the LostFocus and KeyPress
        /// handlers.
        /// </summary>
        private bool                m_ApplyTextBoxToVFValueInProgress;
    }
}
