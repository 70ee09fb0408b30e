/*
 * Ties one RadioButton to one member of a VFEnum, found from the button's Text. Checking the
 * button sets the enum to that member, and the enum taking that member checks the button.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.UserInterface
{
    internal class VFEnumRadioButtonBinding<TEnum> : VFBinding
    {
        public VFEnumRadioButtonBinding ( VFEnum<TEnum> vfEnum, RadioButton radioButton )
        {
            // The button text must be a name that EnumNameResolver accepts. Any failure is
            // rethrown as ArgumentException before any handler is attached, so a failed
            // construction leaves the control and the enum untouched.
            try
            {
                m_EnumValue = EnumNameResolver<TEnum>.Instance
                    .GetValueFromName ( radioButton.Text );
            }
            catch
            {
                throw new ArgumentException ( "Radio button text does not match an enum value." );
            }

            m_RadioButton = radioButton;
            m_RadioButton.CheckedChanged += RadioButton_CheckedChanged;

            m_VFEnum = vfEnum;
            m_VFEnum.ValueChanged += Enum_ValueChanged;
            Enum_ValueChanged ( null, null );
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
            m_VFEnum.ValueChanged -= Enum_ValueChanged;
        }


        private void RadioButton_CheckedChanged ( Object src, EventArgs e )
        {
            InvokeOnGui ( delegate
            {
                // Only the checked button writes. The previously selected sibling also raises
                // CheckedChanged when it is unchecked, and must not overwrite the value.
                if ( m_RadioButton.Checked )
                    m_VFEnum.Value = m_EnumValue;
            } );
        }


        private void Enum_ValueChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                // Only ever checks. For any other value this button is left as it is, and it is
                // unchecked by its group when a sibling bound to that value gets checked.
                if (m_VFEnum.Value.Equals(m_EnumValue))
                    m_RadioButton.Checked = true;
            } );
        }


        // Data members ................................................................


        private RadioButton         m_RadioButton;
        private VFEnum<TEnum>       m_VFEnum;
        private TEnum               m_EnumValue;
    }
}
