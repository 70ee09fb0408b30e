/*
 * Binds a VFSelectableString to a ComboBox in both directions. The items are the allowed values, a
 * selection writes the value, and a value change selects the matching item. A change to the
 * allowed set rebuilds the list and reselects the value.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.UserInterface
{
    internal class VFSelectableStringComboBoxBinding : VFBinding
    {
        public VFSelectableStringComboBoxBinding ( ComboBox comboBox, VFSelectableString selectableString )
        {
            m_ComboBox = comboBox;
            m_ComboBox.SelectedIndexChanged += ComboBox_SelectedIndexChanged;

            m_SelectableString = selectableString;
            m_SelectableString.ValueChanged += String_ValueChanged;
            m_SelectableString.AllowedValuesChanged += String_AllowedValuesChanged;
            // Items are filled before the initial String_ValueChanged, so the current value can be
            // found and selected.
            InitItems ( );
            String_ValueChanged ( null, null );
        }

        protected override Control UserControl
        {
            get
            {
                return m_ComboBox;
            }
        }

        public override void Unbind ( )
        {
            m_ComboBox.SelectedIndexChanged -= ComboBox_SelectedIndexChanged;
            m_SelectableString.ValueChanged -= String_ValueChanged;
            m_SelectableString.AllowedValuesChanged -= String_AllowedValuesChanged;
        }


        private void ComboBox_SelectedIndexChanged ( Object src, EventArgs e )
        {
            InvokeOnGui ( delegate
            {
                // A null selection, as after the items are cleared, is not written into the
                // string.
                if ( m_ComboBox.SelectedItem != null )
                    m_SelectableString.Value = m_ComboBox.SelectedItem.ToString ( );
            } );
        }


        private void String_ValueChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                m_ComboBox.SelectedItem = m_SelectableString.Value;
            } );
        }


        private void String_AllowedValuesChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                // Rebuilding the items drops the selection, so the current value is selected again
                // afterwards. The nested InvokeOnGui inside InitItems runs directly because this
                // code is already on the GUI thread.
                InitItems ( );
                m_ComboBox.SelectedItem = m_SelectableString.Value;
            } );
        }


        private void InitItems ( )
        {
            InvokeOnGui ( delegate
            {
                m_ComboBox.Items.Clear ( );
                m_ComboBox.Items.AddRange ( m_SelectableString.AllowedValues );
            } );
        }


        // Data members ................................................................


        private ComboBox                m_ComboBox;
        private VFSelectableString      m_SelectableString;
    }
}
