/*
 * Edits a VFInteger in a TextBox. The text is pushed into the integer only when the box loses
 * focus, and every value change rewrites the text from the integer's StringValue.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface
{
    internal class VFIntegerTextBoxBinding : VFBinding
    {
        public VFIntegerTextBoxBinding ( TextBox textBox, VFInteger vfInteger )
        {
            m_TextBox = textBox;
            m_TextBox.LostFocus += TextBox_LostFocus;

            m_VFInteger = vfInteger;
            m_VFInteger.ValueChanged += VFInteger_ValueChanged;
            VFInteger_ValueChanged ( null, null );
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
            m_VFInteger.ValueChanged -= VFInteger_ValueChanged;
        }

        /// <summary>
        /// An exception from setting StringValue, such as unparsable text, is shown to the user as
        /// a message instead of propagating. Nothing here rewrites the text, so the rejected input
        /// stays in the box.
        /// </summary>
        private       void TextBox_LostFocus      ( Object src, EventArgs args )
        {
            try
            {
                InvokeOnGui ( delegate
                {
                    // The catch sees exceptions thrown inside the delegate because InvokeOnGui
                    // runs it synchronously: either directly, or through Control.Invoke, which
                    // rethrows on the caller.
                    m_VFInteger.StringValue = m_TextBox.Text;
                } );
            }
            catch ( Exception exception )
            {
                Services.UserInteraction.ShowMessage ( exception.Message, "Could not set value",
                    Base.UserInteraction.OptionsE.OK, Base.UserInteraction.IconE.Information );
            }
        }

        private       void VFInteger_ValueChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                m_TextBox.Text = m_VFInteger.StringValue;
            } );
        }


        // Data members ...........................................................................

        private TextBox             m_TextBox;
        private VFInteger           m_VFInteger;
    }
}
