/*
 * Wraps a System.Drawing.Color as a named VFObject whose text form is the signed ARGB integer.
 * Static helpers blend two colors and look one up in a colors.xml table.
 */
using System;
using System.Drawing;
using System.Data;

namespace TelbeRen.ValiFrame.Base
{
    public class VFColor : VFObject
    {
        #region public

        private Color m_value;

        public VFColor(Color color)
        {
            this.Name = "Color";
            Value = color;
        }

        public VFColor(string name, Color color)
            : base(name)
        {
            this.Value = color;
        }

        public VFColor(VFColor color)
        {
            this.Name = color.Name;
            this.Value = color.Value;
        }

        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFColor)obj).Value = this.Value;
        }

        public Color Value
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

        /// <summary>
        /// Writes the ARGB value in decimal; Color.Red gives -65536 because alpha 255 sets the sign
        /// bit. FromString reads this form back.
        /// </summary>
        public override string ToString()
        {
            return Value.ToArgb().ToString();
        }
		public override bool FromString(string str)
		{
			try
			{
				int colorInt = Convert.ToInt32(str);
				Value = Color.FromArgb(colorInt);
			}
			catch (Exception ex)
			{
				Log.Critical(ex);
				Log.Critical("Could not convert ARGB string \"" + str + "\" into a color");
				return false;
			}
			return true;
		}

		#endregion

		#region static
		public static Color MixColors(Color start, Color end, double factor)
        {
            Color c = Color.FromArgb(start.ToArgb());

            if (factor < 0.0)
            {
                factor = 0.0;
            }
            if (factor > 1.0)
            {
                factor = 1.0;
            }

            // After the factor is clamped to 0 to 1, each channel is linearly interpolated and
            // truncated by the byte cast. For example, start R 0, end R 255 and factor 0.5 give
            // 127.5, which becomes 127.
            c = Color.FromArgb((byte)(start.A + ((end.A - start.A) * factor)), (byte)(start.R + ((end.R - start.R) * factor)), (byte)(start.G + ((end.G - start.G) * factor)), (byte)(start.B + ((end.B - start.B) * factor)));

            return c;
        }

        public static Color GetColorById(int colorId)
        {
            // colors.xml is read again on every call, relative to the process's current directory.
            DataSet ds = new DataSet("Colors");
            ds.ReadXml("colors.xml");

            DataView dv = new DataView(ds.Tables[0], "", "ID", DataViewRowState.CurrentRows);
            // Find needs the view sorted by ID; an unknown id makes Find return -1, and the
            // indexer then throws. Columns 1 to 3 are taken as red, green and blue, with alpha
            // fixed at 255.
            int i = dv.Find(colorId);
            DataRowView drv = dv[i];
            Color c = Color.FromArgb(Convert.ToInt32(drv.Row[1]), Convert.ToInt32(drv.Row[2]), Convert.ToInt32(drv.Row[3]));

            return c;
        }
		#endregion static
    }
}
