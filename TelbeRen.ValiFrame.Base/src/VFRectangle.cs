/*
 * Wraps a System.Drawing.Rectangle as a named object that can be copied, written as the text
 * "x;y;width;height" and read back. It is also serialised through ISerializable, with one value
 * for each coordinate and size plus the name.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Base
{
    [Serializable]
    public class VFRectangle : VFObject, ISerializable
    {
        public Rectangle Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        private Rectangle m_value;

        public VFRectangle(string name, System.Drawing.Rectangle rectangle)
        {
            Name = name;
            Value = rectangle;
        }

        /// <summary>
        /// Reads the keys written by GetObjectData. The height travels under the key "Hight", so
        /// both methods must change together.
        /// </summary>
        protected VFRectangle(SerializationInfo info, StreamingContext context)
        {
            Int32 x = info.GetInt32("X");
            Int32 y = info.GetInt32("Y");
            Int32 h = info.GetInt32("Hight");
            Int32 w = info.GetInt32("Width");
            Value = new Rectangle(x, y, w, h);
            Name = info.GetString("Name");
        }

        /// <summary>
        /// obj must be a VFRectangle, because the as cast gives null otherwise and the assignment
        /// then throws.
        /// </summary>
        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            (obj as VFRectangle).Value = this.Value;
        }

        public override string ToString()
        {
            return string.Format("{0};{1};{2};{3}", Value.X, Value.Y, Value.Width, Value.Height);
        }

        /// <summary>
        /// Needs exactly four parts, in the order ToString writes them. A conversion error is
        /// logged and returns false. m_value is replaced only after all four parts convert, so a
        /// failed parse leaves the old rectangle in place.
        /// </summary>
        public override bool FromString(string str)
        {
            string[] args = str.Split(';');
            if (args.Length != 4)
            {
                Log.Critical("Could not convert string \"" + str + "\" into a rectangle");
                return false;
            }
            try
            {
                Int32 x = Convert.ToInt32(args[0]);
                Int32 y = Convert.ToInt32(args[1]);
                Int32 w = Convert.ToInt32(args[2]);
                Int32 h = Convert.ToInt32(args[3]);
                m_value = new Rectangle(x, y, w, h);
            }
            catch (Exception ex)
            {
                Log.Critical(ex);
                Log.Critical("Could not convert string \"" + str + "\" into a rectangle");
                return false;
            }

            return true;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("X", Value.X);
            info.AddValue("Y", Value.Y);
            info.AddValue("Width", Value.Width);
            info.AddValue("Hight", Value.Height);
        }
    }
}
