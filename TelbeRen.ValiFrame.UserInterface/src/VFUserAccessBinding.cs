/*
 * Drives a control's Visible and Enabled state from a parameter's access rights. Always shows or
 * enables the control, InExpertMode follows the expert-mode flag's Value, and any other right
 * hides or disables it. Each access-right or expert-mode change event re-evaluates the state, and
 * the constructor applies all three handlers once. The parameter and the flag are only read.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.UserInterface
{
    internal class VFUserAccessBinding : VFBinding
    {
        public VFUserAccessBinding ( Control control, IVFParameter property,
            VFBoolean expertMode = null )
        {
            m_Control = control;
            m_Property = property;

            // Without an expertMode argument, the field keeps the VFBoolean it was initialized
            // with, and all handlers read that instance.
            if (expertMode != null)
            {
                m_ExpertMode = expertMode;
            }

            m_Property.AccessRights.VisibleInEditorChanged += Property_VisibleInEditorChanged;
            m_Property.AccessRights.EditabilityChanged += Property_EditableChanged;
            m_ExpertMode.ValueChanged += ExpertMode_ValueChanged;

            // The order of these calls does not change the result: ExpertMode_ValueChanged only
            // reapplies the InExpertMode branches that the first two already set.
            Property_EditableChanged ( null, null );
            Property_VisibleInEditorChanged ( null, null );
            ExpertMode_ValueChanged(null, null);

            }

        protected override Control UserControl
        {
            get
            {
                return m_Control;
            }
        }

        public override void Unbind ( )
        {
            m_Property.AccessRights.VisibleInEditorChanged -= Property_VisibleInEditorChanged;
            m_Property.AccessRights.EditabilityChanged -= Property_EditableChanged;
            m_ExpertMode.ValueChanged -= ExpertMode_ValueChanged;
        }


        private void Property_VisibleInEditorChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                // Example: if VisibleInEditor is InExpertMode and the flag's Value is false, the
                // control is hidden. If the flag later becomes true, ExpertMode_ValueChanged shows
                // it.
                if (m_Property.AccessRights.VisibleInEditor
                    == AccessRightE.Always)
                {
                    m_Control.Visible = true;
                }
                else if (m_Property.AccessRights.VisibleInEditor
                         == AccessRightE.InExpertMode)
                {
                   m_Control.Visible = m_ExpertMode.Value;
                }
                else
                {
                    m_Control.Visible = false;
                }
            } );
        }

        /// <summary>
        /// Same three-way mapping as for visibility, but from Writeable onto Enabled.
        /// </summary>
        private void Property_EditableChanged ( Object src, EventArgs args )
        {
            InvokeOnGui ( delegate
            {
                if (m_Property.AccessRights.Writeable == AccessRightE.Always)
                {
                    m_Control.Enabled = true;
                }
                else if (m_Property.AccessRights.Writeable == AccessRightE.InExpertMode)
                {
                   m_Control.Enabled = m_ExpertMode.Value;
                }
                else
                {
                    m_Control.Enabled = false;
                }
            } );
        }

        /// <summary>
        /// Re-evaluates editability and visibility that are granted only in expert mode.
        /// </summary>
        public void ExpertMode_ValueChanged(Object src, EventArgs args)
        {
            // Rights of Always or any other non-expert value do not depend on the flag, so only
            // the InExpertMode cases are reapplied. For example, with Writeable set to
            // InExpertMode, the flag turning true enables the control.
            InvokeOnGui(delegate
            {
                if (m_Property.AccessRights.VisibleInEditor == AccessRightE.InExpertMode)
                {
                    m_Control.Visible = m_ExpertMode.Value;
                }
                if (m_Property.AccessRights.Writeable == AccessRightE.InExpertMode)
                {
                    m_Control.Enabled = m_ExpertMode.Value;
                }
            });
        }

        //Data Members .............................................................

        private VFBoolean           m_ExpertMode = new VFBoolean("",true);

        private Control             m_Control;
        private IVFParameter        m_Property;
    }
}
