/*
 * Computes the red, green and blue code values of each pixel of a test image at a per-channel bit
 * depth that can change after construction. ColorSource picks the generator: a loaded colour
 * table, a bitmap, a shift-register sequence, several fixed bar, chessboard and level patterns, or
 * a per-channel ramp. Both GetColor overloads divide x by PixelRepetition and then dispatch on the
 * source; the overload taking a PictureE also handles left, right and blanking views. GetColor(x,
 * y) and GetPreviewScreen scale results down to 8-bit Colors for display. m_ShiftRegister carries
 * state between calls, so the function source needs pixels in order from x = 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Globalization;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    /// <summary>
    /// Holds the depth, resolution and source settings of one test image and turns them into pixel
    /// values; m_MaxColorValue must track m_ColorDepth, which is why the constructors and the
    /// ColorDepth setter each recompute it whenever they set the depth.
    /// </summary>
    [Serializable()]
    public class ColorScale : ISerializable
    {

        /// <summary>
        /// Bits per channel; ColorDepth and Depth expose three times this value.
        /// </summary>
        private int m_ColorDepth;
        /// <summary>
        /// Largest code value of one channel, 2^m_ColorDepth - 1, e.g. 255 at 8 bits and 1023 at 10
        /// bits; most generators scale their output to it.
        /// </summary>
        private int m_MaxColorValue;
        /// <summary>
        /// Start, end and bit mask of each channel's ramp, used by the last branch of both GetColor
        /// overloads and rescaled when the depth changes.
        /// </summary>
        private ColorParameter m_Red;
        private ColorParameter m_Green;
        private ColorParameter m_Blue;
        /// <summary>
        /// Line width before division by PixelRepetition; the generators divide it by
        /// PixelRepetition to get the width in the same units as x.
        /// </summary>
        private int m_HResolution;
        private int m_VResolution;
        /// <summary>
        /// Selects the GetColor branch; a Table or Bitmap source without data matches none of the
        /// later tests and ends in the per-channel ramp.
        /// </summary>
        public ColorSourceE ColorSource;
        /// <summary>
        /// Index 0 serves the single or left view and index 1 the right view when present; GetColor
        /// only reads pixels from them.
        /// </summary>
        public Bitmap[] Picture = null;
        /// <summary>
        /// Jagged table: GetColor picks a row from the line number with (y * rows + 1) /
        /// VResolution, and each entry holds a colour and a repetition count.
        /// </summary>
        private ColorTableData[][] m_ColorTableData = null;
        /// <summary>
        /// Read only by the PictureE overload of GetColor to choose its table walk; it is also
        /// copied and serialised.
        /// </summary>
        public bool RawTableData = false;

        /// <summary>
        /// State of the pseudo-random sequence in GetColorFromFunction; reset to 1 at x = 0 and
        /// advanced on every call, so calls must come in pixel order along a line.
        /// </summary>
        public uint m_ShiftRegister = 0;
        /// <summary>
        /// Chooses the black window width in GetColorForAspectRatioTestImage.
        /// </summary>
        public AspectRatioE AspectRatio;
        /// <summary>
        /// Divisor applied to x and to the line width by every generator; a value of 0 makes those
        /// integer divisions throw.
        /// </summary>
        public int PixelRepetition = 1;
        /// <summary>
        /// Percentage of m_MaxColorValue used by the bar generators; 75 at 8 bits gives (int)(255 *
        /// 0.75) = 191.
        /// </summary>
        public int ColorBarIntensity = 75;

        /// <summary>
        /// Defaults to 8 bits per channel.
        /// </summary>
        public ColorScale() : this(8) { }

        /// <summary>
        /// Takes bits per channel, not the total that ColorDepth uses. Sets 640 x 480 and a maximum
        /// of 2^depth - 1, then builds each channel from 0, that maximum and 0xffff.
        /// </summary>
        public ColorScale(int colorDepth)
        {
            m_ColorDepth = colorDepth;
            m_HResolution = 640;
            m_VResolution = 480;
            m_MaxColorValue = (int)Math.Pow(2, m_ColorDepth) - 1;
            // Writes the maximum into the channel end values before the three lines below assign
            // the channels anew from their constructor.
            SetEndToMax();
            m_Red = new ColorParameter(0, m_MaxColorValue, 0xffff);
            m_Green = new ColorParameter(0, m_MaxColorValue, 0xffff);
            m_Blue = new ColorParameter(0, m_MaxColorValue, 0xffff);
        }

        /// <summary>
        /// Copies another instance. The depth goes through the ColorDepth setter, which recomputes
        /// the maximum; the channels are assigned after it, so the copied limits are taken as they
        /// are and not rescaled.
        /// </summary>
        public ColorScale(ColorScale cs)
        {
            this.ColorDepth = cs.ColorDepth;
            this.m_Red = cs.Red;
            this.m_Green = cs.Green;
            this.m_Blue = cs.Blue;
            this.m_HResolution = cs.HResolution;
            this.m_VResolution = cs.VResolution;
            // A new array holding the same Bitmap objects, so both instances read the same images.
            if (cs.Picture != null)
            {
                this.Picture = new Bitmap[cs.Picture.Length];
                cs.Picture.CopyTo(this.Picture, 0);
            }
            this.RawTableData = cs.RawTableData;
            this.ColorSource = cs.ColorSource;
            // Each row gets a new array of its own, so replacing an entry in one instance's rows
            // leaves the other's unchanged.
            if (cs.m_ColorTableData != null)
            {
                this.m_ColorTableData = new ColorTableData[cs.m_ColorTableData.GetLength(0)][];
                for (int row = 0; row < cs.m_ColorTableData.GetLength(0); row++)
                {
                    m_ColorTableData[row] = new ColorTableData[cs.m_ColorTableData[row].Length];
                    cs.m_ColorTableData[row].CopyTo(m_ColorTableData[row], 0);
                }
            }
            this.ColorBarIntensity = cs.ColorBarIntensity;
            this.PixelRepetition = cs.PixelRepetition;
            // The register is copied too, so a copy continues the function sequence until its next
            // x = 0.
            this.m_ShiftRegister = cs.m_ShiftRegister;
            this.AspectRatio = cs.AspectRatio;
        }

        /// <summary>
        /// Total bits over three channels. The setter divides by three, so 30 and 32 both give 10
        /// bits per channel; an unchanged per-channel depth returns early, otherwise the maximum is
        /// recomputed and the channel limits are rescaled by the change in bits.
        /// </summary>
        public int ColorDepth
        {
            get { return m_ColorDepth * 3; }
            set
            {
                int sf = value / 3;
                if (m_ColorDepth == sf)
                    return;
                int sfShift = sf - m_ColorDepth;
                m_ColorDepth = sf;
                m_MaxColorValue = (int)Math.Pow(2, m_ColorDepth) - 1;
                ConvertParametricLimits(sfShift);
            }
        }

        /// <summary>
        /// Same value as ColorDepth cast to ColorDepthE; setting it goes through the ColorDepth
        /// setter and so also rescales the limits.
        /// </summary>
        public ColorDepthE Depth
        {
            get { return (ColorDepthE)(m_ColorDepth * 3); }
            set { ColorDepth = (int)value; }
        }

        /// <summary>
        /// Multiplies starts and ends by 2^shiftFactor with rounding and the masks with flooring.
        /// From 8 to 10 bits the factor is 4: start 128 becomes 512, end 255 becomes 1020 and mask
        /// 0xff becomes 0x3fc; from 10 to 8 bits mask 0x3ff becomes floor(255.75) = 255.
        /// </summary>
        private void ConvertParametricLimits(int shiftFactor)
        {
            double factor = Math.Pow(2, shiftFactor);
            m_Red.StartValue = (int)Math.Round(m_Red.StartValue * factor);
            m_Green.StartValue = (int)Math.Round(m_Green.StartValue * factor);
            m_Blue.StartValue = (int)Math.Round(m_Blue.StartValue * factor);
            m_Red.EndValue = (int)Math.Round(m_Red.EndValue * factor);
            m_Green.EndValue = (int)Math.Round(m_Green.EndValue * factor);
            m_Blue.EndValue = (int)Math.Round(m_Blue.EndValue * factor);
            m_Red.BitMask = (uint)Math.Floor(m_Red.BitMask * factor);
            m_Green.BitMask = (uint)Math.Floor(m_Green.BitMask * factor);
            m_Blue.BitMask = (uint)Math.Floor(m_Blue.BitMask * factor);
        }

        public ColorParameter Red
        {
            get { return m_Red; }
            set { m_Red = value; }
        }

        public ColorParameter Green
        {
            get { return m_Green; }
            set { m_Green = value; }
        }

        public ColorParameter Blue
        {
            get { return m_Blue; }
            set { m_Blue = value; }
        }

        public int HResolution
        {
            get { return m_HResolution; }
            set { m_HResolution = value; }
        }

        public int VResolution
        {
            get { return m_VResolution; }
            set { m_VResolution = value; }
        }

        /// <summary>
        /// Returns the single-view colour as an 8-bit Color by shifting each channel right by the
        /// bits above eight: at 10 bits 1023 &gt;&gt; 2 = 255 and 512 &gt;&gt; 2 = 128, and the
        /// mask keeps the low eight bits.
        /// </summary>
        public Color GetColor(int x, int y)
        {
            int red, green, blue;
            GetColor(x, y, out red, out green, out blue);
            int shift = m_ColorDepth - 8;
            red = (red >> shift) & 0xff;
            green = (green >> shift) & 0xff;
            blue = (blue >> shift) & 0xff;
            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// Pseudo-random colours from a 24-bit register. x = 0 reseeds it with 1; the current value
        /// is split into red (bits 16-23), green (bits 8-15) and blue (bits 0-7) before the
        /// register advances. From the seed, blue runs 1, 2, 4, 8, 16 and then 33, because bit 4 is
        /// set by then. Outputs are 8-bit at any depth.
        /// </summary>
        public void GetColorFromFunction(int x, out int red, out int green, out int blue)
        {
            if (x == 0)
                m_ShiftRegister = 1;
            red = (int)(m_ShiftRegister & 0xff0000) >> 16;
            green = (int)(m_ShiftRegister & 0x00ff00) >> 8;
            blue = (int)(m_ShiftRegister & 0x0000ff);
            // Feedback: equal bits 22 and 4 shift in 0, different bits shift in 1; masking with
            // 0x7fffff before the shift keeps the register within 24 bits.
            if (((m_ShiftRegister & 0x400000) == 0) == ((m_ShiftRegister & 0x10) == 0))
                m_ShiftRegister = ((m_ShiftRegister & 0x7fffff) << 1) + 0;
            else
                m_ShiftRegister = ((m_ShiftRegister & 0x7fffff) << 1) + 1;
        }

        /// <summary>
        /// Seven vertical bars, left to right grey, yellow, cyan, green, magenta, red and blue at
        /// ColorBarIntensity; y is ignored. The width is split by integer division and the last bar
        /// takes the remainder: at 640 pixels and repetition 1 each bar is 91 wide and blue covers
        /// x 546 to 639.
        /// </summary>
        public void GetColorForColorBar7(int x, int y, out int red, out int green, out int blue)
        {
            double intensity = (double)ColorBarIntensity / 100;
            // Both this width and the x passed in by GetColor are already divided by
            // PixelRepetition.
            int deltaX = m_HResolution / 7 / PixelRepetition;

            if (x < deltaX)
            {
                red = (int)(m_MaxColorValue * intensity);
                blue = (int)(m_MaxColorValue * intensity);
                green = (int)(m_MaxColorValue * intensity);
            }
            else if (x < 2 * deltaX)
            {
                red = (int)(m_MaxColorValue * intensity);
                blue = 0;
                green = (int)(m_MaxColorValue * intensity);
            }
            else if (x < 3 * deltaX)
            {
                red = 0;
                blue = (int)(m_MaxColorValue * intensity);
                green = (int)(m_MaxColorValue * intensity);
            }
            else if (x < 4 * deltaX)
            {
                red = 0;
                blue = 0;
                green = (int)(m_MaxColorValue * intensity);
            }
            else if (x < 5 * deltaX)
            {
                red = (int)(m_MaxColorValue * intensity);
                blue = (int)(m_MaxColorValue * intensity);
                green = 0;
            }
            else if (x < 6 * deltaX)
            {
                red = (int)(m_MaxColorValue * intensity);
                blue = 0;
                green = 0;
            }
            else
            {
                red = 0;
                blue = (int)(m_MaxColorValue * intensity);
                green = 0;
            }
        }

        /// <summary>
        /// Alternating groups of four columns: in even groups (x / 4 even) only the first column is
        /// white, in odd groups only the first column is black. So x 0 is white, 1-3 black, 4
        /// black, 5-7 white, and the pattern repeats every eight columns. y is ignored.
        /// </summary>
        public void GetColorFor4PixelBlackWhite(int x, int y, out int red, out int green, out int blue)
        {
            int offset = x / 4 % 2;
            int xLocal = x % 4;
            if (offset == 0)
            {
                if (xLocal == 0)
                {
                    red = m_MaxColorValue;
                    blue = m_MaxColorValue;
                    green = m_MaxColorValue;
                }
                else
                {
                    red = 0;
                    blue = 0;
                    green = 0;
                }
            }
            else
            {
                if (xLocal == 0)
                {
                    red = 0;
                    blue = 0;
                    green = 0;
                }
                else
                {
                    red = m_MaxColorValue;
                    blue = m_MaxColorValue;
                    green = m_MaxColorValue;
                }
            }
        }

        /// <summary>
        /// Grey at ColorBarIntensity with a centred black window whose width is hr times the
        /// ratio's second term over its first, dividing before multiplying. At hr 1920 and 16:9, w
        /// = 1920 / 16 * 9 = 1080 and deltaX = 420, so x 420 to 1500 is black, w + 1 columns
        /// because the right-hand test is strictly greater.
        /// </summary>
        public void GetColorForAspectRatioTestImage(int x, int y, out int red, out int green, out int blue)
        {
            double intensity = (double)ColorBarIntensity / 100;
            int hr = m_HResolution / PixelRepetition;
            int vr = m_VResolution / PixelRepetition;
            int w = 0;
            // An AspectRatio outside the listed cases leaves w at 0, which leaves a single black
            // column at hr / 2.
            switch (AspectRatio)
            {
                case AspectRatioE.A16_9: w = hr / 16 * 9; break;
                case AspectRatioE.A21_9: w = hr / 21 * 9; break;
                case AspectRatioE.A256_135: w = hr / 256 * 135; break;
                case AspectRatioE.A4_3: w = hr / 4 * 3; break;
                case AspectRatioE.A64_27: w = hr / 64 * 27; break;
            }
            int deltaX = (hr - w) / 2;

            if (x < deltaX || x > deltaX + w)
            {
                red = (int)(m_MaxColorValue * intensity);
                blue = (int)(m_MaxColorValue * intensity);
                green = (int)(m_MaxColorValue * intensity);
            }
            else
            {
                red = 0;
                blue = 0;
                green = 0;
            }
        }

        /// <summary>
        /// Single-view pixel value at the current depth. The outputs start at black, x is divided
        /// by PixelRepetition, and the first branch whose source and data match produces the
        /// colour; an unmatched source, or a Table or Bitmap source without data, ends in the
        /// per-channel ramp.
        /// </summary>
        public void GetColor(int x, int y, out int red, out int green, out int blue)
        {
            red = 0;
            green = 0;
            blue = 0;

            // From here on x counts repeated pixels: with PixelRepetition 2, x 0 and 1 both become
            // 0.
            x /= PixelRepetition;
            
            if ((m_ColorTableData != null) && (ColorSource == ColorSourceE.Table))
            {
                int r = 0;
                int pos = 0;
                // With two rows and 480 lines, y 0-239 give (2y + 1) / 480 = 0 and y 240-479 give
                // 1.
                if (m_ColorTableData.GetLength(0) > 1)
                    r = ((y * m_ColorTableData.GetLength(0)) + 1) / m_VResolution;
                // A row repeats along the line with a period equal to the sum of its repetitions,
                // where an entry with repetition 0 or less counts as one pixel.
                for (int i = 0; i < m_ColorTableData[r].Length; i++)
                {
                    if (m_ColorTableData[r][i].Repetition > 0)
                        pos += m_ColorTableData[r][i].Repetition;
                    else
                        pos++;
                }
                // x is wrapped into the period, then the second pass picks the first entry whose
                // running end passes x: with repetitions 3, 0 and 2 the period is 6 and x = 7
                // wraps to 1, inside the first entry. An empty row leaves the colour black.
                if (pos > 0 && x >= pos)
                    x %= pos;
                pos = 0;
                for (int i = 0; i < m_ColorTableData[r].Length; i++)
                {
                    if (m_ColorTableData[r][i].Repetition > 0)
                        pos += m_ColorTableData[r][i].Repetition;
                    else
                        pos++;
                    if (pos > x)
                    {
                        red = m_ColorTableData[r][i].D0;
                        green = m_ColorTableData[r][i].D1;
                        blue = m_ColorTableData[r][i].D2;
                        break;
                    }
                }
            }
            else if ((Picture != null) && (Picture[0] != null) && (ColorSource == ColorSourceE.Bitmap))
            {
                // Only x wraps to the image width; y indexes the bitmap directly, so the bitmap
                // must be as tall as the lines requested. Channels are multiplied by the integer
                // quotient max / 255: 1 at 8 bits, 4 at 10 bits, 16 at 12 bits.
                Color pixel = Picture[0].GetPixel(x % Picture[0].Width, y);
                red = pixel.R;
                green = pixel.G;
                blue = pixel.B;
                red = red * (m_MaxColorValue / 255);
                green = green * (m_MaxColorValue / 255);
                blue = blue * (m_MaxColorValue / 255);
            }
            else if (ColorSource == ColorSourceE.Function)
            {
                // The 8-bit function output is scaled by the same integer quotient as the bitmap
                // branch.
                GetColorFromFunction(x, out red, out green, out blue);
                red = red * (m_MaxColorValue / 255);
                green = green * (m_MaxColorValue / 255);
                blue = blue * (m_MaxColorValue / 255);
            }
            else if (ColorSource == ColorSourceE.MultiformatColorBar)
            {
                GetColorForMultiformatColorBar(x, y, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.ColorBar)
            {
                GetColorForColorBar(x, PictureE.single, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.ChessBoard)
            {
                GetColorForChessboard(x, y, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.Default)
            {
                // Grey ramp. When the line is narrower than the maximum, it spreads 0 to max over
                // the line: 640 pixels at 10 bits give 1023 / 639 * x, reaching 1023 at x = 639.
                // Otherwise values count up by one and wrap at max + 1: 1920 pixels at 8 bits
                // repeat 0-255 seven and a half times.
                if (m_HResolution / PixelRepetition < m_MaxColorValue)
                {
                    red = (int)((double)m_MaxColorValue / (m_HResolution / PixelRepetition - 1) * x + (0));
                    green = (int)((double)m_MaxColorValue / (m_HResolution / PixelRepetition - 1) * x + (0));
                    blue = (int)((double)m_MaxColorValue / (m_HResolution / PixelRepetition - 1) * x + (0));
                }
                else
                {
                    int c = (x % (m_MaxColorValue + 1));
                    red = c;
                    green = c;
                    blue = c;
                }
            }
            else if (ColorSource == ColorSourceE.RangeMarker)
            {
                GetColorForRangeMarker(x, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.YCbCrTestImage)
            {
                // Upper half of the lines shows the seven bars, lower half the four-pixel pattern.
                int vStart = m_VResolution / 2;
                if (y < vStart)
                    GetColorForColorBar7(x, y, out red, out green, out blue);
                else
                    GetColorFor4PixelBlackWhite(x, y, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.YCbCrTestColorBar7)
            {
                GetColorForColorBar7(x, y, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.YCbCrTestBlackWhite)
            {
                GetColorFor4PixelBlackWhite(x, y, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.AspectRatioTestImage)
            {
                GetColorForAspectRatioTestImage(x, y, out red, out green, out blue);
            }
            else
            {
                // Fallback: each channel ramps linearly from its start to its end across the line,
                // is truncated toward zero, then ANDed with its bit mask. With start 0, end 255
                // and 256 pixels the value equals x; a mask of 0xfe then clears the lowest bit,
                // turning 255 into 254.
                red = (int)((double)(m_Red.EndValue - m_Red.StartValue) / (m_HResolution / PixelRepetition - 1) * x + m_Red.StartValue);
                green = (int)((double)(m_Green.EndValue - m_Green.StartValue) / (m_HResolution / PixelRepetition - 1) * x + m_Green.StartValue);
                blue = (int)((double)(m_Blue.EndValue - m_Blue.StartValue) / (m_HResolution / PixelRepetition - 1) * x + m_Blue.StartValue);
                red = (int)((uint)red & m_Red.BitMask);
                green = (int)((uint)green & m_Green.BitMask);
                blue = (int)((uint)blue & m_Blue.BitMask);
            }
        }

        /// <summary>
        /// View-aware variant: activeBlanking returns black at once; the view changes only the
        /// bitmap, colour bar and Default branches. Function values are not scaled here and stay
        /// within 0-255 at any depth, and bitmap values use the factor (max + 1) / 256.
        /// </summary>
        public void GetColor(int x, int y, PictureE pictureType, out int red, out int green, out int blue)
        {
            red = 0;
            green = 0;
            blue = 0;
            if (pictureType == PictureE.activeBlanking)
                return;

            x /= PixelRepetition;

            if ((m_ColorTableData != null) && (ColorSource == ColorSourceE.Table))
            {
                int r = 0;
                int pos = 0;
                // Same row choice as the single view.
                if (m_ColorTableData.GetLength(0) > 1)
                    r = ((y * m_ColorTableData.GetLength(0)) + 1) / m_VResolution;
                // Both table walks give an entry with repetition 0 or less an equal share, width /
                // entries, so three such entries on 640 pixels take 213 each and the period is
                // 639. The raw walk tries x as is and, if it lies beyond the row, wraps it by the
                // period and tries again; x = 639 wraps to 0 and shows the first entry.
                if (RawTableData)
                {
                    for (int loop = 0; loop < 2; loop++)
                    {
                        pos = 0;
                        for (int i = 0; i < m_ColorTableData[r].Length; i++)
                        {
                            if (m_ColorTableData[r][i].Repetition > 0)
                                pos += m_ColorTableData[r][i].Repetition;
                            else
                                pos += m_HResolution / PixelRepetition / m_ColorTableData[r].Length;
                            if (pos > x)
                            {
                                red = m_ColorTableData[r][i].D0;
                                green = m_ColorTableData[r][i].D1;
                                blue = m_ColorTableData[r][i].D2;
                                return;
                            }
                        }
                        // An empty row, or shares that all round to zero, leave pos at 0; the colour stays black.
                        if (pos == 0)
                            break;
                        // After wrapping x is below the period, so the second pass always finds an
                        // entry.
                        x %= pos;
                    }
                }
                else
                {
                    // The non-raw walk wraps x into the period first and searches once, selecting
                    // the same entry as the raw walk for a given row and x.
                    for (int i = 0; i < m_ColorTableData[r].Length; i++)
                    {
                        if (m_ColorTableData[r][i].Repetition > 0)
                            pos += m_ColorTableData[r][i].Repetition;
                        else
                            pos += m_HResolution / PixelRepetition / m_ColorTableData[r].Length;
                    }
                    // An empty row makes pos 0, and the colour stays black.
                    if (pos > 0)
                        x %= pos;
                    pos = 0;
                    for (int i = 0; i < m_ColorTableData[r].Length; i++)
                    {
                        if (m_ColorTableData[r][i].Repetition > 0)
                            pos += m_ColorTableData[r][i].Repetition;
                        else
                            pos += m_HResolution / PixelRepetition / m_ColorTableData[r].Length;
                        if (pos > x)
                        {
                            red = m_ColorTableData[r][i].D0;
                            green = m_ColorTableData[r][i].D1;
                            blue = m_ColorTableData[r][i].D2;
                            break;
                        }
                    }
                }
            }
            else if ((Picture != null) && (Picture[0] != null) && (ColorSource == ColorSourceE.Bitmap))
            {
                Color pixel;
                // The right view reads the second bitmap when one exists, otherwise both views
                // read the first. Both coordinates wrap to the bitmap size, and the factor (max +
                // 1) / 256 is 1, 4 and 16 at 8, 10 and 12 bits.
                if (pictureType == PictureE.right && Picture.Length > 1)
                    pixel = Picture[1].GetPixel(x % Picture[1].Width, y % Picture[1].Height);
                else
                    pixel = Picture[0].GetPixel(x % Picture[0].Width, y % Picture[0].Height);
                int fac = (m_MaxColorValue + 1) / 256;
                red = pixel.R * fac;
                green = pixel.G * fac;
                blue = pixel.B * fac;
            }
            else if (ColorSource == ColorSourceE.Function)
            {
                GetColorFromFunction(x, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.MultiformatColorBar)
            {
                GetColorForMultiformatColorBar(x, y, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.ColorBar)
            {
                // Passes the view so GetColorForColorBar can shift bar edges.
                GetColorForColorBar(x, pictureType, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.Default)
            {
                // The left view mirrors the ramp: x becomes width - x, so x = 0 takes the value
                // the formula gives at x = width.
                if (pictureType == PictureE.left)
                    x = m_HResolution / PixelRepetition - x;
                // The comparison uses the width after pixel repetition, as in the single view.
                if (m_HResolution / PixelRepetition < m_MaxColorValue)
                {
                    red = (int)((double)m_MaxColorValue / (m_HResolution / PixelRepetition - 1) * x + (0));
                    green = (int)((double)m_MaxColorValue / (m_HResolution / PixelRepetition - 1) * x + (0));
                    blue = (int)((double)m_MaxColorValue / (m_HResolution / PixelRepetition - 1) * x + (0));
                }
                else
                {
                    int c = (x % (m_MaxColorValue + 1));
                    red = c;
                    green = c;
                    blue = c;
                }
            }
            else if (ColorSource == ColorSourceE.RangeMarker)
            {
                GetColorForRangeMarker(x, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.ChessBoard)
            {
                GetColorForChessboard(x, y, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.YCbCrTestImage)
            {
                // Same layout as the single image, with x already divided. The view is ignored.
                int vStart = m_VResolution / 2;
                if (y < vStart)
                    GetColorForColorBar7(x, y, out red, out green, out blue);
                else
                    GetColorFor4PixelBlackWhite(x, y, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.YCbCrTestColorBar7)
            {
                GetColorForColorBar7(x, y, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.YCbCrTestBlackWhite)
            {
                GetColorFor4PixelBlackWhite(x, y, out red, out green, out blue);
            }
            else if (ColorSource == ColorSourceE.AspectRatioTestImage)
            {
                GetColorForAspectRatioTestImage(x, y, out red, out green, out blue);
            }
            else
            {
                // Same per-channel ramp and masks as the single view.
                red = (int)((double)(m_Red.EndValue - m_Red.StartValue) / (m_HResolution / PixelRepetition - 1) * x + m_Red.StartValue);
                green = (int)((double)(m_Green.EndValue - m_Green.StartValue) / (m_HResolution / PixelRepetition - 1) * x + m_Green.StartValue);
                blue = (int)((double)(m_Blue.EndValue - m_Blue.StartValue) / (m_HResolution / PixelRepetition - 1) * x + m_Blue.StartValue);
                red = (int)((uint)red & m_Red.BitMask);
                green = (int)((uint)green & m_Green.BitMask);
                blue = (int)((uint)blue & m_Blue.BitMask);
            }
        }

        /// <summary>
        /// Eight vertical bars of width w / 8, with w the line width after repetition: grey,
        /// yellow, cyan, green, magenta, red and blue at ColorBarIntensity, then black from 7 *
        /// deltaX to the end. The four delta widths are fixed fractions of w; in the left and right
        /// views they extend cyan into yellow and red into blue, and insert black strips at the end
        /// of cyan and the start of red, by different widths per view. The single view shows plain
        /// bars.
        /// </summary>
        private void GetColorForColorBar(int x, PictureE pictureType, out int red, out int green, out int blue)
        {
            double deltaLeft = (2.3863636363636367d) * m_HResolution / PixelRepetition / 100;
            double deltaBlue = (4.0909090909090900d) * m_HResolution / PixelRepetition / 100;
            double deltaLeft2 = (1.0227272727272734d) * m_HResolution / PixelRepetition / 100;
            double deltaGreen2 = (2.7272727272727266d) * m_HResolution / PixelRepetition / 100;
            double intensity = (double)ColorBarIntensity / 100;

            // Integer width: at 1000 pixels each bar is 125 wide and black covers x 875 to 999.
            int deltaX = m_HResolution / PixelRepetition / 8;
            if (x < deltaX * 1)
            {
                red = (int)(m_MaxColorValue * intensity);
                blue = (int)(m_MaxColorValue * intensity);
                green = (int)(m_MaxColorValue * intensity);
            }
            else if (x < deltaX * 2)
            {
                if (pictureType == PictureE.right && x > (deltaX * 2 - deltaBlue))
                {
                    red = 0;
                    blue = (int)(m_MaxColorValue * intensity);
                    green = (int)(m_MaxColorValue * intensity);
                }
                else if (pictureType == PictureE.left && x > (deltaX * 2 - deltaGreen2))
                {
                    red = 0;
                    blue = (int)(m_MaxColorValue * intensity);
                    green = (int)(m_MaxColorValue * intensity);
                }
                else
                {
                    red = (int)(m_MaxColorValue * intensity);
                    blue = 0;
                    green = (int)(m_MaxColorValue * intensity);
                }
            }
            else if (x < deltaX * 3)
            {
                if (pictureType == PictureE.right && x > (deltaX * 3 - deltaLeft))
                {
                    red = 0;
                    blue = 0;
                    green = 0;
                }
                else if (pictureType == PictureE.left && x > (deltaX * 3 - deltaLeft2))
                {
                    red = 0;
                    blue = 0;
                    green = 0;
                }
                else
                {
                    red = 0;
                    blue = (int)(m_MaxColorValue * intensity);
                    green = (int)(m_MaxColorValue * intensity);
                }
            }
            else if (x < deltaX * 4)
            {
                red = 0;
                blue = 0;
                green = (int)(m_MaxColorValue * intensity);
            }
            else if (x < deltaX * 5)
            {
                red = (int)(m_MaxColorValue * intensity);
                blue = (int)(m_MaxColorValue * intensity);
                green = 0;
            }
            else if (x < deltaX * 6)
            {
                if (pictureType == PictureE.right && x < (deltaX * 5 + deltaLeft2))
                {
                    red = 0;
                    blue = 0;
                    green = 0;
                }
                else if (pictureType == PictureE.left && x < (deltaX * 5 + deltaLeft))
                {
                    red = 0;
                    blue = 0;
                    green = 0;
                }
                else
                {
                    red = (int)(m_MaxColorValue * intensity);
                    blue = 0;
                    green = 0;
                }
            }
            else if (x < deltaX * 7)
            {
                if (pictureType == PictureE.left && x < (deltaX * 6 + deltaBlue))
                {
                    red = (int)(m_MaxColorValue * intensity);
                    blue = 0;
                    green = 0;
                }
                else if (pictureType == PictureE.right && x < deltaX * 6 + deltaGreen2)
                {
                    red = (int)(m_MaxColorValue * intensity);
                    blue = 0;
                    green = 0;
                }
                else
                {
                    red = 0;
                    blue = (int)(m_MaxColorValue * intensity);
                    green = 0;
                }
            }
            else
            {
                red = 0;
                blue = 0;
                green = 0;
            }
        }

        /// <summary>
        /// Moves each channel end to the current maximum, e.g. raising a rescaled end of 1020 to
        /// 1023 at 10 bits.
        /// </summary>
        public void SetEndToMax()
        {
            m_Red.EndValue = m_MaxColorValue;
            m_Green.EndValue = m_MaxColorValue;
            m_Blue.EndValue = m_MaxColorValue;
        }

        /// <summary>
        /// Single-channel version; a value other than Red, Green or Blue changes nothing.
        /// </summary>
        public void SetEndToMax(ColorChannelE color)
        {
            switch (color)
            {
                case ColorChannelE.Red:
                    m_Red.EndValue = m_MaxColorValue;
                    break;
                case ColorChannelE.Green:
                    m_Green.EndValue = m_MaxColorValue;
                    break;
                case ColorChannelE.Blue:
                    m_Blue.EndValue = m_MaxColorValue;
                    break;
            }
        }

        /// <summary>
        /// Replaces the table from a text file. A name ending in "par" (case-sensitive) is read as
        /// one row per line; any other file becomes a single row. A parse failure closes the reader
        /// and rethrows, leaving the existing table unchanged, because m_ColorTableData is assigned
        /// only after the whole file is read.
        /// </summary>
        public void LoadColorTableData(string filename)
        {
            FileInfo fi = new FileInfo(filename);
            TextReader file = fi.OpenText();
            string temp;
            int line = 0;
            List<ColorTableData> ctData = new List<ColorTableData>();
            ColorTableData temporaryCTData;
            ctData.Clear();

            if (filename.EndsWith("par"))
            {
                List<ColorTableData[]> colorTableDataList = new List<ColorTableData[]>();
                while ((temp = file.ReadLine()) != null)
                {
                    line++;
                    // Tokens alternate colour and repetition, split on a single comma, semicolon
                    // or space; doubled separators yield empty tokens, and an empty token, an
                    // empty line or an odd token count all throw inside the try.
                    string[] splits = temp.Split(new char[] { ',', ';', ' ' });
                    ctData.Clear();
                    try
                    {
                        for (int i = 0; i < splits.Length; i += 2)
                        {
                            string val = splits[i];
                            int rep = int.Parse(splits[i + 1]);
                            // Six hex digits give two per channel and nine give three, so "FF8000"
                            // is 255, 128, 0 and "FFF800000" is 4095, 2048, 0; GetColor outputs
                            // these values as stored, without scaling to the depth.
                            if (val.Length == 6)
                            {
                                temporaryCTData.D0 = int.Parse(splits[i].Substring(0, 2), NumberStyles.HexNumber);
                                temporaryCTData.D1 = int.Parse(splits[i].Substring(2, 2), NumberStyles.HexNumber);
                                temporaryCTData.D2 = int.Parse(splits[i].Substring(4, 2), NumberStyles.HexNumber);
                            }
                            else if (val.Length == 9)
                            {
                                temporaryCTData.D0 = int.Parse(splits[i].Substring(0, 3), NumberStyles.HexNumber);
                                temporaryCTData.D1 = int.Parse(splits[i].Substring(3, 3), NumberStyles.HexNumber);
                                temporaryCTData.D2 = int.Parse(splits[i].Substring(6, 3), NumberStyles.HexNumber);
                            }
                            else
                                throw new Exception("Wrong table format. Need Hex color values either 8bit/color or 12bit/color.");
                            temporaryCTData.Repetition = rep;
                            ctData.Add(temporaryCTData);
                        }
                        // Each line becomes one row in file order, so the first line serves the
                        // top band of lines.
                        ColorTableData[] ctdata = ctData.ToArray();
                        colorTableDataList.Add(ctdata);
                    }
                    catch (Exception ex)
                    {
                        file.Close();
                        throw ex;
                    }
                }
                file.Close();
                m_ColorTableData = colorTableDataList.ToArray();
                return;
            }
            // Other files: each line needs exactly five tokens, decimal red, green, blue,
            // repetition and a flag; only lines whose flag is "1" are kept, all in one row.
            while ((temp = file.ReadLine()) != null)
            {
                line++;
                string[] splits = temp.Split(new char[] { ',', ';', ' ' });
                try
                {
                    if (splits.Length != 5)
                        throw new Exception("Wrong table format.");
                    if (splits[4] == "1")
                    {
                        temporaryCTData.D0 = int.Parse(splits[0]);
                        temporaryCTData.D1 = int.Parse(splits[1]);
                        temporaryCTData.D2 = int.Parse(splits[2]);
                        temporaryCTData.Repetition = int.Parse(splits[3]);
                        ctData.Add(temporaryCTData);
                    }
                }
                catch (Exception ex)
                {
                    file.Close();
                    throw ex;
                }

            }
            file.Close();
            // If no line is kept, the single row is empty and GetColor draws it as black.
            m_ColorTableData = new ColorTableData[1][];
            m_ColorTableData[0] = ctData.ToArray();
        }

        /// <summary>
        /// Draws a 75-line strip as wide as HResolution with GetColor(x, y), which also applies
        /// PixelRepetition and reseeds the function source at the start of each row. Other sources
        /// show their first 75 lines; the YCbCr test image shows its top half in the upper 37 rows
        /// and lines from VResolution / 2 onward in the lower 38, so both halves appear.
        /// </summary>
        public Bitmap GetPreviewScreen()
        {
            Bitmap bitmap = new Bitmap(m_HResolution, 75);

            if (this.ColorSource == ColorSourceE.YCbCrTestImage)
            {
                Color pixelColor;
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        if (y < bitmap.Height / 2)
                            pixelColor = GetColor(x, y);
                        else
                            pixelColor = GetColor(x, y + m_VResolution / 2 - bitmap.Height / 2);
                        bitmap.SetPixel(x, y, pixelColor);
                    }
            }
            else
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        bitmap.SetPixel(x, y, GetColor(x, y));
                    }
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Restores the depth, source, channel limits, resolution, pixel repetition, colour bar
        /// intensity, aspect ratio and table. Picture and the register are not read, so they keep
        /// their field defaults. The maximum colour value is recomputed from the depth.
        /// </summary>
        protected ColorScale(SerializationInfo info, StreamingContext context)
        {
            // The stored depth is bits per channel, not the ColorDepth total.
            m_ColorDepth = info.GetInt32("ColorDepth");
            m_MaxColorValue = (int)Math.Pow(2, m_ColorDepth) - 1;
            // Enums are stored by name, so renaming a ColorSourceE or AspectRatioE member makes
            // older data fail to parse.
            this.ColorSource = (ColorSourceE)Enum.Parse(typeof(ColorSourceE),
                                   info.GetString("ColorSource"));
            m_Red.BitMask = info.GetUInt32("RedBitMask");
            m_Red.StartValue = info.GetInt32("RedStart");
            m_Red.EndValue = info.GetInt32("RedEnd");
            m_Green.BitMask = info.GetUInt32("GreenBitMask");
            m_Green.StartValue = info.GetInt32("GreenStart");
            m_Green.EndValue = info.GetInt32("GreenEnd");
            m_Blue.BitMask = info.GetUInt32("BlueBitMask");
            m_Blue.StartValue = info.GetInt32("BlueStart");
            m_Blue.EndValue = info.GetInt32("BlueEnd");
            this.HResolution = info.GetInt32("HResolution");
            this.VResolution = info.GetInt32("VResolution");
            this.RawTableData = info.GetBoolean("RawTableData");
            this.PixelRepetition = info.GetInt32("PixelRepetition");
            this.ColorBarIntensity = info.GetInt32("ColorBarIntensity");
            this.AspectRatio = (AspectRatioE)Enum.Parse(typeof(AspectRatioE), info.GetString("AspectRatio"));
            // A count of 0 means the writer stored no table, and the field stays null.
            int count = info.GetInt32("ColorTableDataCount");
            if (count > 0)
                this.m_ColorTableData = info.GetValue("ColorTableData", typeof(ColorTableData[][])) as ColorTableData[][];
        }

        /// <summary>
        /// Keys here must match those read in the deserialising constructor; a new field needs an
        /// entry in both places.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stored as text; GetInt32 in the reading constructor converts it back.
            info.AddValue("ColorDepth", m_ColorDepth.ToString());
            info.AddValue("ColorSource", ColorSource.ToString());
            info.AddValue("RedBitMask", m_Red.BitMask);
            info.AddValue("RedStart", m_Red.StartValue);
            info.AddValue("RedEnd", m_Red.EndValue);
            info.AddValue("GreenBitMask", m_Green.BitMask);
            info.AddValue("GreenStart", m_Green.StartValue);
            info.AddValue("GreenEnd", m_Green.EndValue);
            info.AddValue("BlueBitMask", m_Blue.BitMask);
            info.AddValue("BlueStart", m_Blue.StartValue);
            info.AddValue("BlueEnd", m_Blue.EndValue);
            info.AddValue("HResolution", this.HResolution);
            info.AddValue("VResolution", this.VResolution);
            info.AddValue("RawTableData", this.RawTableData);
            info.AddValue("PixelRepetition", this.PixelRepetition);
            info.AddValue("ColorBarIntensity", this.ColorBarIntensity);
            info.AddValue("AspectRatio", this.AspectRatio.ToString());
            // The count tells the reader whether a table follows; a table with no rows writes a
            // count of 0 and reads back as null.
            if (this.m_ColorTableData == null)
                info.AddValue("ColorTableDataCount", 0);
            else
            {
                info.AddValue("ColorTableDataCount", m_ColorTableData.Length);
                info.AddValue("ColorTableData", m_ColorTableData);
            }
        }

        /// <summary>
        /// Four horizontal bands, with x bounds in 56ths of the line width so seven middle bars of
        /// 6/56 each sit between side columns ending at H / 8 and starting at 7H / 8. The bottom
        /// band, from 9/12 of the lines, has 15% grey sides, black, white from 2H/7 to H/2, then
        /// black with 2% and 4% grey patches at 37-39/56 and 41-43/56.
        /// </summary>
        protected void GetColorForMultiformatColorBar(int x, int y, out int red, out int green, out int blue)
        {
            int C = m_MaxColorValue;
            int H = m_HResolution / PixelRepetition;
            int V = m_VResolution;

            // Top 7/12 of the lines: 40% grey sides around 75% grey, yellow, cyan, green, magenta,
            // red and blue.
            if (y < 7 * V / 12)
            {
                if (x < H / 8)
                    red = green = blue = (int)(C * 0.4);
                else if (x < 13 * H / 56)
                    red = green = blue = (int)(C * 0.75);
                else if (x < 19 * H / 56)
                {
                    red = (int)(C * 0.75);
                    green = (int)(C * 0.75);
                    blue = 0;
                }
                else if (x < 25 * H / 56)
                {
                    red = 0;
                    green = (int)(C * 0.75);
                    blue = (int)(C * 0.75);
                }
                else if (x < 31 * H / 56)
                {
                    red = 0;
                    green = (int)(C * 0.75);
                    blue = 0;
                }
                else if (x < 37 * H / 56)
                {
                    red = (int)(C * 0.75);
                    green = 0;
                    blue = (int)(C * 0.75);
                }
                else if (x < 43 * H / 56)
                {
                    red = (int)(C * 0.75);
                    green = 0;
                    blue = 0;
                }
                else if (x < 7 * H / 8)
                {
                    red = 0;
                    green = 0;
                    blue = (int)(C * 0.75);
                }
                else
                    red = green = blue = (int)(C * 0.4);
            }
            else if (y < 8 * V / 12)
            {
                // Next 1/12: full cyan left, 75% grey across the middle, full blue right.
                if (x < H / 8)
                {
                    red = 0;
                    green = C;
                    blue = C;
                }
                else if (x < 13 * H / 56)
                    red = green = blue = (int)(C * 0.75);
                else if (x < 7 * H / 8)
                    red = green = blue = (int)(C * 0.75);
                else
                {
                    red = 0;
                    green = 0;
                    blue = C;
                }
            }
            else if (y < 9 * V / 12)
            {
                // Next 1/12: full yellow left, a grey ramp in the middle, full red right.
                if (x < H / 8)
                {
                    red = C;
                    green = C;
                    blue = 0;
                }
                else if (x < 7 * H / 8)
                {
                    // Ramp from 0 at x = H / 8 to full at x = H / 8 + 0.75H - 1, clamped; the
                    // integer numerator is divided by a double, so the ratio is not truncated. At
                    // H 1920 the ramp runs from x 240 to 1679.
                    double gamma = (x - (H / 8)) / (0.75 * H - 1);
                    if (gamma < 0) gamma = 0;
                    if (gamma > 1) gamma = 1;
                    red = green = blue = (int)(C * gamma);
                }
                else
                {
                    red = C;
                    green = 0;
                    blue = 0;
                }
            }
            else if (x < H / 8)
                red = green = blue = (int)(C * 0.15);
            else if (x < 2 * H / 7)
                red = green = blue = 0;
            else if (x < 1 * H / 2)
                red = green = blue = C;
            else if (x < 33 * H / 56)
                red = green = blue = 0;
            else if (x < 5 * H / 8)
                red = green = blue = 0;
            else if (x < 37 * H / 56)
                red = green = blue = 0;
            else if (x < 39 * H / 56)
                red = green = blue = (int)(C * 0.02);
            else if (x < 41 * H / 56)
                red = green = blue = 0;
            else if (x < 43 * H / 56)
                red = green = blue = (int)(C * 0.04);
            else if (x < 7 * H / 8)
                red = green = blue = 0;
            else
                red = green = blue = (int)(C * 0.15);
        }

        /// <summary>
        /// Eight columns by six rows; the cell column is x * 8 / H and the row y * 6 / V, white
        /// when their sum is even, so the top-left cell is white. At 640 x 480, x 80 and y 0 fall
        /// in column 1, row 0 and are black.
        /// </summary>
        private void GetColorForChessboard(int x, int y, out int red, out int green, out int blue)
        {
            int H = m_HResolution / PixelRepetition;
            int V = m_VResolution;
            int showRed = x * 8 / H;
            int showBlue = y * 6 / V;
            if ((showRed + showBlue) % 2 == 0)
            {
                red = m_MaxColorValue;
                blue = m_MaxColorValue;
                green = m_MaxColorValue;
            }
            else
            {
                red = 0;
                blue = 0;
                green = 0;
            }
        }

        /// <summary>
        /// Grey steps across the line in fifteenths: mid level, blanking level, black, blanking
        /// level, mid level for three fifteenths, headroom level, white, headroom level, then mid
        /// level to the end. The 8-bit levels 16 and 235 are scaled by 2^(depth - 8): at 10 bits
        /// they become 64 and 940, mid level is 511 and white 1023.
        /// </summary>
        private void GetColorForRangeMarker(int x, out int red, out int green, out int blue)
        {
            int black = 0;
            int blankingLevel = (int)(16 * Math.Pow(2, m_ColorDepth - 8));
            int levelZero = m_MaxColorValue / 2;
            int headRoom = (int)(235 * Math.Pow(2, m_ColorDepth - 8));
            int white = m_MaxColorValue;
            int H = m_HResolution / PixelRepetition;

            if (x < 3 * H / 15)
                red = green = blue = levelZero;
            else if (x < 4 * H / 15)
                red = green = blue = blankingLevel;
            else if (x < 5 * H / 15)
                red = green = blue = black;
            else if (x < 6 * H / 15)
                red = green = blue = blankingLevel;
            else if (x < 9 * H / 15)
                red = green = blue = levelZero;
            else if (x < 10 * H / 15)
                red = green = blue = headRoom;
            else if (x < 11 * H / 15)
                red = green = blue = white;
            else if (x < 12 * H / 15)
                red = green = blue = headRoom;
            else
                red = green = blue = levelZero;
        }
    }
}
