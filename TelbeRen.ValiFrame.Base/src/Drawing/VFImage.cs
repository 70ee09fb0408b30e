/*
 * Wraps a bitmap as a resizable, serializable drawing object whose pixels come from a file path or
 * from bytes embedded in XML. Objects built by the parameterless constructor stay in deserializing
 * mode until their first Draw, so ImagePath then stores the path without loading and Size stores
 * the base size instead of scale factors. Draw and Tilt load the file lazily when no bitmap is
 * held, and transforms and generated code keep the bitmap's orientation in step with IsTilted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using System.Drawing.Design;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    [Serializable]
    [XmlInclude(typeof(System.Drawing.Bitmap))]
    public class VFImage : VFDrawingObject
    {
        protected Image m_Image;
        protected string m_ImagePath = null;
        public static bool m_SaveMode = false;
        protected bool m_IsBeingDeserialized;
        /// <summary>
        /// True while the bitmap is held transposed; WriteCode emits a call that reproduces this
        /// state.
        /// </summary>
        public bool IsTilted = false;

        public VFImage(string name, Image image)
            : base(name)
        {
            this.m_Image = image;
            m_Size = m_Image.Size;
        }

        public VFImage(string name)
            : base(name)
        {
        }

        public VFImage(Image image)
            : this("VFImage", image)
        {
        }

        /// <summary>
        /// The 10 by 10 placeholder gives the deserializer a non-null image and base size until
        /// real data arrives.
        /// </summary>
        public VFImage()
            : this("VFImage", new Bitmap(10, 10))
        {
            m_IsBeingDeserialized = true;
        }

        [Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
        [DisplayName("Path")]
        [Category("Advanced")]
        public virtual string ImagePath
        {
            get
            {
                return m_ImagePath != null ? m_ImagePath : "";
            }
            // Null or empty values are ignored and keep the current path. Relative paths resolve
            // against the process's current directory. Outside deserialization the file loads at
            // once and a failed load throws, with the new path already stored.
            set
            {
                if (value != null && value != "")
                {
                    m_ImagePath = Path.GetFullPath(value);
                    if (!m_IsBeingDeserialized)
                        if (!LoadImage())
                            throw new ArgumentException("Could not load file!");
                }
            }
        }

        /// <summary>
        /// Carries the pixels in XML as element m_Image, converting with the type converter of the
        /// image's runtime type.
        /// </summary>
        [XmlElement("m_Image")]
        [Browsable(false)]
        public byte[] PictureByteArray
        {
            get
            {
                if (m_Image != null)
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(m_Image.GetType());
                    return (byte[])converter.ConvertTo(m_Image, typeof(byte[]));
                }
                return null;
            }
            set
            {
                // The memory stream stays open because a bitmap built from a stream needs it for
                // the bitmap's lifetime.
                if (value != null)
                    m_Image = new Bitmap(new MemoryStream(value));
                else
                    m_Image = null;
            }
        }

        private string ConvertToAbsolutePath(string relativePath, string referencePath)
        {
            string tmpPath = relativePath;
            if (tmpPath.StartsWith("." + Path.DirectorySeparatorChar))
            {
                referencePath = referencePath.Trim(Path.DirectorySeparatorChar);
                return referencePath + Path.DirectorySeparatorChar + relativePath.Trim(Path.DirectorySeparatorChar).Substring(2);
            }
            return relativePath;
        }

        /// <summary>
        /// Returns false and leaves the bitmap untouched when no path is set or the file is
        /// missing; a read error logs to the console, clears the bitmap and returns false.
        /// </summary>
        public bool LoadImage()
        {
            if (m_ImagePath == null) return false;
            if (File.Exists(ImagePath))
            {
                try
                {
                    FileStream filestream = new FileStream(ImagePath, FileMode.Open, FileAccess.Read);
                    // Copying into a new Bitmap detaches the pixels from the file stream, so
                    // closing it on the next line does not invalidate the image.
                    m_Image = new Bitmap(Image.FromStream(filestream));
                    filestream.Close();
                    m_Size = m_Image.Size;
                    return true;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Could not read image file " + ImagePath + "\nError message:\n" + e.ToString());
                    m_Image = null;
                }
            }
            return false;
        }

        [XmlIgnore]
        public override SizeF Size
        {
            get
            {
                return new SizeF(m_Size.Width * xFactor, m_Size.Height * yFactor);
            }
            // Outside deserialization the base size stays fixed and only the factors change:
            // setting 200 by 25 on a 100 by 50 image gives factors 2 and 0.5, which the getter
            // multiplies back into 200 by 25.
            set
            {
                if (m_IsBeingDeserialized)
                    m_Size = value;
                else
                {
                    xFactor = (float)value.Width / (float)m_Size.Width;
                    yFactor = (float)value.Height / (float)m_Size.Height;
                }

                OnMoveOrResize();
            }
        }

        /// <summary>
        /// A bitmap uses no line colour, fill colour or line width when drawn, so these overrides
        /// hide them from the property grid and XML.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public override Color LineColor
        {
            get
            {
                return base.LineColor;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public override string LineColorString
        {
            get
            {
                return base.LineColorString;
            }
            set
            {
                base.LineColorString = value;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public override Color FillColor
        {
            get
            {
                return m_FillColor;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public override string FillColorString
        {
            get
            {
                return base.FillColorString;
            }
            set
            {
                base.FillColorString = value;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public override float LineWidth
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// This runs before the visibility check, so the first paint ends deserialization mode even
        /// for hidden objects.
        /// </summary>
        public override void Draw(Graphics g)
        {
            m_IsBeingDeserialized = false;

            if (!m_Visible)
            {
                return;
            }

            // delayed image loading if required
            if (m_Image == null)
                LoadImage();

            PointF location = FinalLocation;
            SizeF size = FinalSize;
            PointF topLeft = new PointF(location.X, location.Y);
            PointF topRight = new PointF(location.X + size.Width, location.Y);
            PointF bottomLeft = new PointF(location.X, location.Y + size.Height);
            PointF bottomRight = new PointF(location.X + size.Width, location.Y + size.Height);

            // Without a bitmap, a red cross inside a two-tone gray frame marks the missing image.
            if (m_Image == null)
            {
                Pen pen = new Pen(Color.Red, 2f);
                g.DrawLine(pen, topLeft, bottomRight);
                g.DrawLine(pen, topRight, bottomLeft);

                pen.Color = Color.DarkGray;
                g.DrawLine(pen, topLeft, topRight);
                g.DrawLine(pen, topLeft, bottomLeft);

                pen.Color = Color.LightGray;
                g.DrawLine(pen, topRight, bottomRight);
                g.DrawLine(pen, bottomLeft, bottomRight);
            }
            else
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(m_Image, new RectangleF(location, size));
            }

            if (IsGroupSelected)
            {
                Pen groupSelectPen = new Pen(VFDrawingObject.SelectionColor);
                g.DrawLine(groupSelectPen, topLeft, topRight);
                g.DrawLine(groupSelectPen, topLeft, bottomLeft);
                g.DrawLine(groupSelectPen, topRight, bottomRight);
                g.DrawLine(groupSelectPen, bottomLeft, bottomRight);
            }
        }

        public virtual void ResetSize()
        {
            m_XFactor = 1;
            m_YFactor = 1;
            OnMoveOrResize();
        }

        /// <summary>
        /// Statement order matters: the path must be set before LoadImage reads it, and
        /// TiltAfterCodeInit must follow the load because it transposes whatever bitmap is loaded.
        /// </summary>
        public override void WriteCode(CodeGenerator code)
        {
            base.WriteCode(code);

            code.BeginStatement(this);
            code.Append("ImagePath = ");
            code.AppendString(ImagePath);
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("LoadImage()");
            code.EndStatement();

            if (IsTilted)
            {
                code.BeginStatement(this);
                code.Append("TiltAfterCodeInit()");
                code.EndStatement();
            }
        }

        public override void Transform(RectangleF topOwnerBounds, VFTransformActions transformActions, List<VFDrawingObject> transformedObjects)
        {
            // Only odd integer rotation values flip the tilt. Since && binds tighter than ||,
            // non-standalone VFDrawingInstruments and all VFConnectionPoints take the empty branch
            // and keep their bitmap; all others toggle IsTilted and transpose the bitmap before
            // the base transform runs.
            if ((int)transformActions.Rotation % 2 == 1)
                if (this is VFDrawingInstrument && !(this as VFDrawingInstrument).IsStandalone || this is VFConnectionPoint)
                {
                }
                else
                {
                    IsTilted = !IsTilted;
                    Tilt();
                }
            // Transform all required actions.
            base.Transform(topOwnerBounds, transformActions, transformedObjects);
        }

        /// <summary>
        /// Generated code calls this after LoadImage, since a freshly loaded file is untilted; it
        /// sets the flag rather than toggling it.
        /// </summary>
        public void TiltAfterCodeInit()
        {
            IsTilted = true;
            Tilt();
        }

        /// <summary>
        /// The three destination points send the source's top-left, top-right and bottom-left
        /// corners to (0,0), (0,W) and (H,0), so pixel (x, y) lands at (y, x): a 40 by 20 image
        /// becomes 20 by 40 and pixel (30, 5) moves to (5, 30). Without a loadable bitmap nothing
        /// changes.
        /// </summary>
        private void Tilt()
        {
            // delayed image loading if required
            if (m_Image == null)
                LoadImage();
            if (m_Image == null)
                return;
            Bitmap newImage = new Bitmap(m_Image.Height, m_Image.Width);
            Graphics graphics = Graphics.FromImage(newImage);
            graphics.Clear(Color.Transparent);

            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.DrawImage(m_Image, new PointF[]
            {
                new PointF(0, 0 ), new PointF(0, Math.Abs(m_Image.Width)), new PointF( Math.Abs(m_Image.Height), 0 )
            });


            m_Image = newImage;
        }
    }

    /// <summary>
    /// Property grid editor for ImagePath; its dialog accepts one existing file, filtered by
    /// description and pattern pairs joined by "|" into image types and all files.
    /// </summary>
    class ImageFileNameEditor : FileNameEditor
    {
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);

            openFileDialog.Filter = String.Join("|", "Image Files (*.bmp;*.jpg;*.gif; *.png)", "*.bmp;*.jpg;*.gif;*.png",
                                                        "All Files", "*.*");
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Open image file";
        }
    };
}
