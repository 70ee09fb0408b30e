/*
 * Adds the control-to-model direction to the one-way enum combo box binding: a new selection is
 * parsed back into the VFEnum by its text. Unbind removes this handler before the base class
 * removes its own.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.UserInterface
{
    internal class VFEnumComboBoxBinding<T> : VFEnumComboBoxOneWayBinding<T>
    {
        public VFEnumComboBoxBinding ( ComboBox comboBox, VFEnum<T> vfEnum ) :
            base ( comboBox, vfEnum )
        {
            m_ComboBox.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
        }

        public override void Unbind ( )
        {
            m_ComboBox.SelectedIndexChanged -= ComboBox_SelectedIndexChanged;
            base.Unbind ( );
        }


        private void ComboBox_SelectedIndexChanged ( Object src, EventArgs e )
        {
            InvokeOnGui ( delegate
            {
                // The selection is null when the base class clears it for a value that is not
                // listed. Skipping null leaves the enum unchanged.
                if ( m_ComboBox.SelectedItem != null )
                    m_VFEnum.ParseStringValue ( m_ComboBox.SelectedItem.ToString ( ) );
            } );
        }
    }
}
