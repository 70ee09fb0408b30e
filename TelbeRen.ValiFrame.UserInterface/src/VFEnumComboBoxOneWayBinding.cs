/*
 * Shows a VFEnum in a ComboBox in the model-to-control direction only. The items are the enum's
 * visible names, and the selected item is the name of the current value. A change to the visible
 * set rebuilds the list. Subclasses reach the combo box and the enum through the protected fields.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.UserInterface
{
    internal class VFEnumComboBoxOneWayBinding<T> : VFBinding
    {
        public VFEnumComboBoxOneWayBinding ( ComboBox comboBox, VFEnum<T> vfEnum )
        {
            m_ComboBox = comboBox;
            m_VFEnum = vfEnum;
            m_VFEnum.ValueChanged += Enum_ValueChanged;
            m_VFEnum.VisibleValuesChanged += Enum_VisibleValuesChanged;
            // InitItems must run before the initial Enum_ValueChanged, because the current name
            // can only be selected once it is in Items.
            InitItems ( );
            Enum_ValueChanged ( null, null );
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
            m_VFEnum.ValueChanged -= Enum_ValueChanged;
            m_VFEnum.VisibleValuesChanged -= Enum_VisibleValuesChanged;
        }


        private void Enum_ValueChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                // Items hold names as strings, so the match uses the enum's ToString. A value with
                // no listed entry clears the selection.
                if ( m_ComboBox.Items.Contains ( m_VFEnum.ToString ( ) ) )
                    m_ComboBox.SelectedItem = m_VFEnum.ToString ( );
                else
                    m_ComboBox.SelectedItem = null;
            } );
        }


        private void Enum_VisibleValuesChanged ( Object src, EventArgs args )
        {
            InvokeOnGui(UpdateVisibleItems);
        }


        private void InitItems ( )
        {
            InvokeOnGui ( delegate
            {
                m_ComboBox.Items.Clear ( );
                m_ComboBox.Items.AddRange ( m_VFEnum.GetVisibleEnumNames ( ) );
            } );
        }

        /// <summary>
        /// Runs on the GUI thread through Enum_VisibleValuesChanged. With no visible values the box
        /// is hidden and keeps its old items. Otherwise the list is rebuilt and the selection
        /// resolved before the box is shown again.
        /// </summary>
        private void UpdateVisibleItems()
        {
            if (m_VFEnum.VisibleValues.Count == 0)
            {
                m_ComboBox.Visible = false;
                return;
            }

            InitItems();
            if (m_VFEnum.IsCurrentValueVisible())
            {
                m_ComboBox.SelectedItem = m_VFEnum.ToString();
            }
            else
            {
                // A current value that is no longer visible is replaced by the default when the
                // default is visible. If the default is hidden too, the box shows no selection.
                if (m_VFEnum.IsValueVisible(m_VFEnum.Default))
                {
                    m_VFEnum.SetToDefault();
                }
                else
                {
                    m_ComboBox.SelectedItem = null;
                }
            }

            m_ComboBox.Visible = true;
        }




        // Data members ................................................................



        protected ComboBox          m_ComboBox;
        protected VFEnum<T>         m_VFEnum;
    }
}
