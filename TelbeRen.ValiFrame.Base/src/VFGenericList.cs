/*
 * Holds a list parameter in type-neutral form, with a type name in ListType and the selected entry
 * as a string, so it can be stored and later matched back to a typed list. GetObjectData writes
 * Name, ListType and Value, which the protected constructor reads back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Base
{
    [Serializable]
    public class VFGenericList : VFParameter<string>, ISerializable
    {
        public string ListType
        {
            get { return m_ListType; }
            set { m_ListType = value; }
        }
        private string m_ListType = "";

        public VFGenericList(string name, string listType, string value)
            : base(name, value)
        {
            this.ListType = listType;

        }

        public VFGenericList(VFGenericList genList)
            : base(genList.Name, genList.Value, genList.Default, genList.Description)
        {
            this.ListType = genList.ListType;
        }

        protected VFGenericList(SerializationInfo info, StreamingContext context)
            : base(info.GetString("Name"), info.GetString("Value")) // nothing to do
        {
            this.ListType = info.GetString("ListType");
        }


        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFString)obj).Value = this.Value;
        }

        /// <summary>
        /// Produces the form that FromString reads: type name, one space, then the value.
        /// </summary>
        protected override string ToString(string value)
        {
            return ListType + " " + value;
        }
        public override bool FromString(string str)
        {
            // Splits at the first space only, so "MyList item one" gives ListType "MyList" and
            // Value "item one". With no space, only ListType changes, and the method returns true
            // in every case.
            string[] strArray = str.Split(new char[] { ' ' }, 2);
            if (strArray.Length > 0)
            {
                ListType = strArray[0];
            }
            if (strArray.Length > 1)
            {
                Value = str.Remove(0, this.ListType.Length + 1);
            }
            return true;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", this.Name);
            info.AddValue("ListType", this.ListType);
            info.AddValue("Value", this.Value);
        }
    }
}
