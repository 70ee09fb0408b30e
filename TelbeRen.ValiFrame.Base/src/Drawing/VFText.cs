/*
 * Draws a text string with a one-pixel white halo and scales its font as the object is resized.
 * Named constructors measure the text to set the base size. The parameterless one, used while
 * reading XML, leaves m_Deserialized set, so the font string does not re-measure and resizes do
 * not rescale until ReviveAfterDeserialization clears the flag and records the current final size
 * as the baseline. Later resizes scale the font by the square root of the area ratio against that
 * baseline and switch to right-to-left layout when the width changes sign.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    [Serializable]
    public class VFText : VFDrawingObject
    {
        private bool m_Deserialized;
        /// <summary>
        /// Final size at the last font rescale; the next resize compares against it.
        /// </summary>
        private SizeF m_OldFinalSize;
        /// <summary>
        /// Shared by Align and Draw, so every constructor must build it before either is used.
        /// </summary>
        private StringFormat m_StringFormat;
        protected Font m_Font = new Font("Arial", 13);
        protected string m_Text = "";
        protected StringAlignment m_Align = StringAlignment.Center;


        public VFText()
        {
            m_Deserialized = true;
            InitializeStringFormat();
        }

        public VFText(string name)
            : base(name)
        {
            m_Deserialized = false;
            InitializeStringFormat();
            InitializeSize();
        }

        public VFText(string name, string text)
            : base(name)
        {
            m_Deserialized = false;
            m_Text = text;
            InitializeStringFormat();
            InitializeSize();
        }

        public VFText(string name, System.Drawing.Font font)
            : base(name)
        {
            m_Deserialized = false;
            m_Font = font;
            InitializeStringFormat();
            InitializeSize();
        }

        public VFText(string name, System.Drawing.Font font, string text)
            : base(name)
        {
            m_Deserialized = false;
            m_Font = font;
            m_Text = text;
            InitializeStringFormat();
            InitializeSize();
        }

        private void InitializeStringFormat()
        {
            m_StringFormat = new StringFormat();
            m_StringFormat.Trimming = StringTrimming.None;
            m_StringFormat.LineAlignment = StringAlignment.Center;
            m_StringFormat.Alignment = m_Align;
            // NoClip and FitBlackBox let glyphs overhang the layout rectangle instead of being cut
            // at its edges.
            m_StringFormat.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip;
        }
        /// <summary>
        /// Setting the horizontal alignment for a Text object.
        /// </summary>
        /// <value>One of the StringAlignment values (Near, Center, Far)</value>
        [Description("Specifies the alignment of the Text.")]
        [Category("Appearance")]
        public StringAlignment Align
        {
            get { return m_Align; }
            set
            {
                m_Align = value;
                // Keeps the shared format in step with the stored alignment.
                m_StringFormat.Alignment = m_Align;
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

        [XmlIgnore]
        [Browsable(false)]
        public override Color FillColor
        {
            get
            {
                return m_LineColor;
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
        [Description("The font that will be used for text rendering. Font size will change when resizing the Text.")]
        [Category("Appearance")]
        public Font Font
        {
            get
            {
                return m_Font;
            }
            // Assigning a font re-measures the text, resetting the base size to the text's natural
            // size in that font.
            set
            {
                m_Font = value;
                InitializeSize();
            }
        }

        /// <summary>
        /// Font is marked XmlIgnore, so the font travels as its FontConverter string under the
        /// element Font.
        /// </summary>
        [Browsable(false)]
        [XmlElement("Font")]
        public string FontString
        {
            get
            {
                FontConverter converter = new FontConverter();
                return converter.ConvertToString(m_Font);
            }
            set
            {
                FontConverter converter = new FontConverter();
                m_Font = (Font)converter.ConvertFromString(value);

                // Skipped while deserializing, so the stored size is not overwritten by a fresh
                // measurement.
                if (!m_Deserialized)
                    InitializeSize();
            }
        }

        [Description("The text of the Text object. Line breaks will be inserted automatically.")]
        [Category("Advanced")]
        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
                InitializeSize();
            }
        }

        private void InitializeSize()
        {
            // MeasureString needs a Graphics, so a throwaway 1 by 1 bitmap supplies one when no
            // drawing surface is at hand.
            Bitmap tmpImage = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(tmpImage);
            m_Size = g.MeasureString(m_Text, m_Font);
        }

        public override void Draw(Graphics g)
        {
            if (!m_Visible)
                return;

            if (m_Font == null)
            {
                // A null font is replaced by the device context's current font.
                IntPtr hdc = g.GetHdc();
                try
                {
                    m_Font = Font.FromHdc(hdc);
                }
                finally
                {
                    g.ReleaseHdc(hdc);
                }
            }

            // A negative final size mirrors the box: location (100, 50) with size (-80, 20)
            // becomes origin (20, 50) and size (80, 20).
            PointF point = new PointF(FinalSize.Width < 0 ? FinalLocation.X + FinalSize.Width : FinalLocation.X,
                                      FinalSize.Height < 0 ? FinalLocation.Y + FinalSize.Height : FinalLocation.Y);
            SizeF size = new SizeF(Math.Abs(FinalSize.Width), Math.Abs(FinalSize.Height));

            g.SmoothingMode = SmoothingMode.HighSpeed;
            g.InterpolationMode = InterpolationMode.Low;
            g.PixelOffsetMode = PixelOffsetMode.HighSpeed;
            // Four white copies shifted one pixel up, right, down and left form a halo drawn at
            // fast settings; the coloured text is drawn last at high quality over it.
            g.DrawString(m_Text, m_Font, new SolidBrush(Color.White), new RectangleF(new PointF(point.X + 0f, point.Y - 1f), size), m_StringFormat);
            g.DrawString(m_Text, m_Font, new SolidBrush(Color.White), new RectangleF(new PointF(point.X + 1, point.Y + 0), size), m_StringFormat);
            g.DrawString(m_Text, m_Font, new SolidBrush(Color.White), new RectangleF(new PointF(point.X + 0, point.Y + 1), size), m_StringFormat);
            g.DrawString(m_Text, m_Font, new SolidBrush(Color.White), new RectangleF(new PointF(point.X - 1f, point.Y - 0f), size), m_StringFormat);
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            g.DrawString(m_Text, m_Font, new SolidBrush(GetDrawingLineColor()), new RectangleF(point, size), m_StringFormat);
        }

        public override void WriteCode(CodeGenerator code)
        {
            base.WriteCode(code);

            code.BeginStatement(this);
            // Alignment is written as its byte value cast back to StringAlignment.
            code.Append("Align = (StringAlignment)");
            code.Append((byte)Align);
            code.EndStatement();

            // FontString is set before Text, so the final measurement made by the Text setter uses
            // the restored font.
            code.BeginStatement(this);
            code.Append("FontString = ");
            code.AppendString(FontString);
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("Text = ");
            code.AppendString(Text);
            code.EndStatement();
        }

        public override void ReviveAfterDeserialization(Dictionary<string, VFDrawingInstrument> instruments)
        {
            base.ReviveAfterDeserialization(instruments);
            m_Deserialized = false;
            // Recording the loaded final size as the baseline lets the first resize scale the font
            // relative to it rather than to an empty size.
            m_OldFinalSize = FinalSize;
        }

        public override void OnMoveOrResize()
        {
            if (m_Deserialized)
                return;

            SizeF finalSize = FinalSize;

            // Font size scales by the square root of the area ratio: going from 100 by 20 to 200
            // by 40 multiplies the area by 4, so a 13 point font becomes 26. Taking the absolute
            // value keeps a flipped size from producing a negative ratio, and a zero old area
            // leaves the font unchanged but still updates the baseline.
            if (finalSize != m_OldFinalSize)
            {
                float oldProduct = m_OldFinalSize.Width * m_OldFinalSize.Height;
                float newProduct = finalSize.Width * finalSize.Height;

                if (oldProduct != 0)
                    m_Font = new Font(m_Font.FontFamily,
                        m_Font.Size * (float)Math.Sqrt(Math.Abs(newProduct / oldProduct)),
                        m_Font.Style);

                // When the width changes sign the flags are rebuilt, adding right-to-left
                // direction for negative widths.
                if ((m_OldFinalSize.Width < 0) != (finalSize.Width < 0))
                    m_StringFormat.FormatFlags =
                        StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip |
                        (finalSize.Width < 0 ? StringFormatFlags.DirectionRightToLeft : 0);

                m_OldFinalSize = finalSize;
            }
            base.OnMoveOrResize();
        }
    }
}
