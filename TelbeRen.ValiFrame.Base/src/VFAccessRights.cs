/*
 * Holds three AccessRightE settings for an element: whether it is writeable, whether it is visible
 * in the editor, and whether it is visible in the report. Each setting has a setter that raises
 * its own event and then PropertyChanged, but only when the value really changes. The static
 * presets build a fresh instance on every read. SetValues and CopyTo route every change through
 * those setters. Equality and hashing compare the three values rather than references.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// The VFAccessRights class defines the read and write rights of a subelement
    /// </summary>
    public class VFAccessRights : INotifyPropertyChanged
    {
        /// <summary>
        /// No initializer here, but the constructor always assigns both visibility fields through
        /// SetValues before any caller can read them.
        /// </summary>
        private AccessRightE m_VisibleInEditor;

        private AccessRightE m_VisibleInReport;
        
        #region -------------- Implementation of the INotifyPropertyChanged ------------------------

        /// <summary>
        /// notifies anybody that a property has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// notifies anybody that a property has changed
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] String propertyName = ""){
            // Guards against raising the event when no handler is subscribed, which would
            // otherwise throw a NullReferenceException.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion ----------- Implementation of the INotifyPropertyChanged ------------------------
        #region ------------ Definitions for pre-defined accessrights --------------
        /// <summary>
        /// specific access right instances for the most often encountered combinations of read/write rights.
        /// </summary>

        public static VFAccessRights NotVisible { 
            // Each preset getter returns a new instance, so a caller that mutates or subscribes to
            // it does not affect anyone else using the same preset.
            get { 
                // Argument order is editable, visible in editor, visible in report, matching the
                // constructor.
                return new VFAccessRights(AccessRightE.Never,AccessRightE.Never,AccessRightE.Never); 
            }
        }
        public static VFAccessRights ReadOnly { 
            get { 
                return new VFAccessRights(AccessRightE.Never,AccessRightE.Always,AccessRightE.Never); 
            }
        }
        public static VFAccessRights EditableInExpertMode {
            get { 
                // Editing needs expert mode, while the element is always shown in both the editor
                // and the report.
                return new VFAccessRights(AccessRightE.InExpertMode,AccessRightE.Always,AccessRightE.Always); }
        }
        public static VFAccessRights EditableInExpertModeButNotVisibleInReport { 
            get { 
                return new VFAccessRights(AccessRightE.InExpertMode,AccessRightE.Always,AccessRightE.Never); 
            }
        }
        public static VFAccessRights Editable { 
            get { 
                return new VFAccessRights(AccessRightE.Always,AccessRightE.Always,AccessRightE.Always); 
            }
        }
        public static VFAccessRights ReadOnlyVisibleInReport { 
            get { 
                return new VFAccessRights(AccessRightE.Never,AccessRightE.Always,AccessRightE.Always);
            } 
        }
        #endregion
        #region --------------- Property changed events related only to editability -------------------
        /// <summary>
        /// event thrown when the editability changed
        /// </summary>
        public event EventHandler EditabilityChanged;

        /// <summary>
        /// event thrown when the VisibleInEditor property changed
        /// </summary>
        public event EventHandler VisibleInEditorChanged;

        /// <summary>
        /// event thrown when the VisibleInReport property changed
        /// </summary>
        public event EventHandler VisibleInReportChanged;
        #endregion ------------- Property changed events related only to editability -------------------

        #region ---------------- Constructors --------------------------

        /// <summary>
        /// create an access rights definition class 
        /// </summary>
        public VFAccessRights(AccessRightE editable, AccessRightE visibleInEditor, AccessRightE visibleInReport) {
            // Assigns through the property setters. No handler can be attached yet, so no events
            // reach anyone, and an editable value of InExpertMode is skipped because m_Writeable
            // already starts there.
            SetValues(editable, visibleInEditor, visibleInReport);
        }
        #endregion ------------ Constructors --------------------------
        
        #region ---------------------- Methods -----------------------
        /// <summary>
        /// copy this instance to another instance.
        /// </summary>
        internal void CopyTo(VFAccessRights accessRights) {
            // Writes through the target's setters, so the target raises its own change events for
            // each value that differs.
            accessRights.SetValues(Writeable, VisibleInEditor, VisibleInReport);
        }
        /// <summary>
        /// sets the fields
        /// </summary>
        public void SetValues(VFAccessRights accessRights){
            // accessRights must be non-null, since its three properties are read straight away.
            SetValues(accessRights.Writeable, accessRights.VisibleInEditor, accessRights.VisibleInReport);
        }

        /// <summary>
        /// sets the fields
        /// </summary>
        public void SetValues(AccessRightE editable, AccessRightE visibleInEditor, AccessRightE visibleInReport) {
            // This order fixes the event order: Writeable events first, then VisibleInEditor, then
            // VisibleInReport, each only if its value differed.
            Writeable = editable;
            VisibleInEditor = visibleInEditor;
            VisibleInReport = visibleInReport;
        }
        #endregion ------------------- Methods -----------------------

        #region ------------------ Properties ----------------------
        private AccessRightE m_Writeable = AccessRightE.InExpertMode;

        /// <summary>
        /// Gets/sets the degree to which this element is editable.
        /// </summary>
        public AccessRightE Writeable {
            get { return m_Writeable; }
            set {
                // Returning early means assigning the current value, such as Always onto Always,
                // raises neither EditabilityChanged nor PropertyChanged.
                if (m_Writeable == value) {return;}
                m_Writeable = value;
                if (EditabilityChanged != null) {
                    // The specific event fires before the general PropertyChanged, so its handlers
                    // see the new value first.
                    EditabilityChanged(this, new EventArgs());
                }
                // CallerMemberName fills in "Writeable" as the property name, so no literal is
                // needed.
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets/sets whether this element is visible in the editor or not.
        /// </summary>
        public AccessRightE VisibleInEditor {
            get { return m_VisibleInEditor; }
            set {
                // Same no-change guard as Writeable, which keeps VisibleInEditorChanged and
                // PropertyChanged silent on repeated assignments.
                if (m_VisibleInEditor == value) {return;}
                m_VisibleInEditor = value;
                if (VisibleInEditorChanged != null) {
                    VisibleInEditorChanged(this, new EventArgs());
                }
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets/sets whether this element is visible in the report or not.
        /// </summary>
        public AccessRightE VisibleInReport {
            get { return m_VisibleInReport; }
            set {
                // Same no-change guard, which keeps VisibleInReportChanged and PropertyChanged
                // silent on repeated assignments.
                if (m_VisibleInReport == value) {return;}
                m_VisibleInReport = value;
                if (VisibleInReportChanged != null) {
                    VisibleInReportChanged(this, new EventArgs());
                }
                NotifyPropertyChanged();
            }
        }
        #endregion ------------------ Properties ----------------------

        #region ---------- compare operators and equals/gethashcode methods ------------
        /// <summary>
        /// Value comparison over all three settings; both operands are dereferenced, so each must
        /// be non-null.
        /// </summary>
        public static bool operator ==(VFAccessRights vis1,VFAccessRights vis2) {
            return (vis1.Writeable == vis2.Writeable && vis1.VisibleInEditor == vis2.VisibleInEditor && vis1.VisibleInReport == vis2.VisibleInReport);
        }

        public static bool operator !=(VFAccessRights vis1,VFAccessRights vis2) {
            // The exact negation of ==, true as soon as any one of the three settings differs.
            return vis1.Writeable != vis2.Writeable || vis1.VisibleInEditor != vis2.VisibleInEditor || vis1.VisibleInReport != vis2.VisibleInReport;
        }

        public override bool Equals(object obj) {
            if (obj == null || !(obj is VFAccessRights)) {
                return false;
            }
            // The cast sends the comparison to the overloaded ==, so two distinct instances with
            // the same settings are equal.
            return this == (VFAccessRights)obj;
        }


        public override int GetHashCode() {
            // Weights the settings 8, 4 and 1, so equal instances always hash alike; if the
            // members had numeric values 2, 1 and 0, the hash would be 16 + 4 + 0 = 20. Changing a
            // property after storing the instance as a hash key changes its hash.
            return ((int)m_Writeable * 8 + (int)m_VisibleInEditor * 4 + (int)m_VisibleInReport);
        }
        #endregion ------- compare operators and equals/gethashcode methods ------------
    }
}
