/*
 * Stores a link to another VFObject along with a description of it (its unique runtime id, type
 * name and name), so the link can be saved as text and rebuilt later. After objects are loaded
 * into LoadedObjectsHashTable, ConnectLoadedReferences matches each reference's description
 * against them. If that fails, it matches against VFObject.GetObject.
 */
using System.Collections;
using System;

namespace TelbeRen.ValiFrame.Base
{
    public class VFReference : VFObject
    {
        private VFObject m_value;
        private Int64 m_referencedUniqueRuntimeID;
        private String m_referencedType;
        private String m_referencedName;

        /// <summary>
        /// The constructor assigns the field directly, so the description fields stay empty until
        /// Value is set.
        /// </summary>
        public VFReference(string name, VFObject reference)
            : base(name)
        {
            this.m_value = reference;
        }

        /// <summary>
        /// Copying is refused: only a log entry is written, and obj is left unchanged.
        /// </summary>
        public override void CopyTo(VFObject obj)
        {
            Log.Critical("CopyTo(..) is not allowed for objects of type VFReference");
        }

        #region Properties

        public VFObject Value
        {
            get
            {
                return m_value;
            }
            set
            {
                // The description is captured only for a non-null value, so assigning null keeps
                // the previous id, type and name.
                m_value = value;
                if (m_value != null)
                {
                    m_referencedUniqueRuntimeID = m_value.UniqueRuntimeID;
                    m_referencedType = m_value.GetType().ToString();
                    m_referencedName = m_value.Name;
                }
            }
        }

        public Int64 ReferencedUniqueRuntimeID
        {
            get { return m_referencedUniqueRuntimeID; }
        }

        public String ReferencedType
        {
            get { return m_referencedType; }
        }

        public String ReferencedName
        {
            get { return m_referencedName; }
        }

        #endregion

        #region Methods

        public override String ToString()
        {
            if (Value != null)
            {
                return String.Format("{0};{1};{2}",
                    Value.UniqueRuntimeID.ToString(),
                    Value.GetType(),
                    Value.Name);
            }
            else
            {
                return String.Format("{0};{1};{2}", "0", "no type", "no name");
            }
        }

        /// <summary>
        /// Splits at the first two semicolons, so the name may contain further semicolons but the
        /// type may not. A missing semicolon makes Substring throw, which is logged and returns
        /// false. The id may already be updated when the type or name part fails.
        /// </summary>
        public override Boolean FromString(String str)
        {
            try
            {
                Int32 firstSemicolon = str.IndexOf(';');
                Int32 secondSemicolon = str.IndexOf(';', firstSemicolon + 1);
                m_referencedUniqueRuntimeID = Convert.ToInt64(str.Substring(0, firstSemicolon));
                m_referencedType = str.Substring(firstSemicolon + 1, secondSemicolon - firstSemicolon - 1);
                m_referencedName = str.Substring(secondSemicolon + 1);
            }
            catch (Exception ex)
            {
                Log.Critical(ex);
                Log.Critical("Could not convert string \"" + str + "\" into a reference description");
                return false;
            }
            return true;
        }
        #endregion

        private static Hashtable m_loadedObjectsHashTable = new Hashtable();
        public static Hashtable LoadedObjectsHashTable
        {
            get { return m_loadedObjectsHashTable; }
        }

        /// <summary>
        /// The table must be keyed by Int64 ids, because boxed keys match only when they have the
        /// same type. A target connects only when its id, type name and name all agree. Otherwise,
        /// the object registered under that id through VFObject.GetObject is tried with the same
        /// checks. A reference that matches neither keeps its current Value.
        /// </summary>
        public static void ConnectLoadedReferences()
        {
            foreach (Object target in LoadedObjectsHashTable.Values)
            {
                VFReference reference = target as VFReference;

                if (reference != null)
                {
                    VFObject referencedObject = LoadedObjectsHashTable[reference.ReferencedUniqueRuntimeID] as VFObject;
                    bool connected = false;

                    if ((referencedObject != null) &&
                        (referencedObject.GetType().ToString() == reference.ReferencedType) &&
                        (referencedObject.Name == reference.ReferencedName))
                    {
                        reference.Value = referencedObject;
                        connected = true;
                    }

                    if (!connected)
                    {
                        VFObject oldReferencedObject = VFObject.GetObject(reference.ReferencedUniqueRuntimeID);

                        if ((oldReferencedObject != null) &&
                             (oldReferencedObject.GetType().ToString() == reference.ReferencedType) &&
                             (oldReferencedObject.Name == reference.ReferencedName))
                        {
                            reference.Value = oldReferencedObject;
                        }
                    }
                }
            }
        }
    }
}
