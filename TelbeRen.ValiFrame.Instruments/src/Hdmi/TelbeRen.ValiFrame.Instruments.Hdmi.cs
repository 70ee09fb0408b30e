/*
 * Declares the value types for HDMI signal settings: content type, aspect ratio, 3D mode, picture
 * source, color depth and color space, plus color sample structs, data packet type codes and a
 * one-method interface that accepts a byte array. The members are plain data with no logic of
 * their own.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    public enum ContentE
    {
        NotSpecified,
        Graphics,
        Photo,
        Cinema,
        Game
    }

    /// <summary>
    /// Holds the same five members in the same order as ContentE, so casting the int value of one
    /// enum to the other maps each member to its counterpart.
    /// </summary>
    public enum ContentEQD980
    {
        NotSpecified,
        GRAPHICS,
        PHOTO,
        CINEMA,
        GAME
    }

    /// <summary>
    /// Each name encodes a width:height ratio, with a leading letter because an identifier cannot
    /// start with a digit; for example A16_9 is 16:9.
    /// </summary>
    public enum AspectRatioE
    {
        A4_3,
        A16_9,
        A21_9,
        A64_27,
        A256_135
    }

    public enum HdmiVideoFormatE
    {
        NoAdditionalFormat,
        ExtraResolutionFormat,
        _3DFormat
    }

    public enum Hdmi3DModeE
    {
        /// <summary>
        /// _2D is listed first but set to 10, outside the 0 to 9 range of the other members, so
        /// default(Hdmi3DModeE) is FramePacking (0), not _2D.
        /// </summary>
        _2D = 10,
        FramePacking = 0,
        FieldAlternative = 1,
        LineAlternative = 2,
        SideBySide_Full = 3,
        L_Depth = 4,
        L_Depth_G_GDepth = 5,
        TopBottom = 6,
        Reserverd0111 = 7,
        SideBySide_Half = 8,
        Reserved = 9
    }

    public enum ColorSourceE
    {
        Parametric,
        Default,
        Bitmap,
        Function,
        Table,
        ColorBar,
        RangeMarker,
        ChessBoard,
        MultiformatColorBar,
        YCbCrTestImage,
        YCbCrTestColorBar7,
        YCbCrTestBlackWhite,
        AspectRatioTestImage
    }

    public enum PictureE
    {
        single,
        left,
        right,
        activeBlanking
    }

    public enum ColorDepthE
    {
        /// <summary>
        /// Each value equals its bit count, so (int)ColorDepthE._30_bit is 30; the default value 0
        /// matches no member.
        /// </summary>
        _24_bit = 24,
        _30_bit = 30,
        _36_bit = 36,
        _48_bit = 48
    }

    public struct ColorTableData
    {
        public int D0;
        public int D1;
        public int D2;
        public int Repetition;
    }

    public struct ColorData
    {
        public int d0;

        public int d1;

        public int d2;
    }

    public enum ColorChannelE
    {
        Red,
        Green,
        Blue
    }

    public enum ColorSpaceE
    {
        RGB_full_range,
        RGB_limited_range,
        YCbCr422_709_limited_range,
        YCbCr444_709_limited_range,
        YCbCr422_601_limited_range,
        YCbCr444_601_limited_range,
        xvYCbCr444_709_limited_range,
        xvYCbCr444_601_limited_range,
        YCbCr422_709_full_range,
        YCbCr444_709_full_range,
        YCbCr422_601_full_range,
        YCbCr444_601_full_range,
        xvYCbCr444_709_full_range,
        xvYCbCr444_601_full_range,
        sYCbCr_601_full_range,
        AdobeYCbCr_601_full_range,
        AdobeRGB_full_range,
        YCbCr420_601_full_range,
        YCbCr420_601_limited_range,
        YCbCr420_709_full_range,
        YCbCr420_709_limited_range
    }

    public enum DataPacketE
    {
        Null = 0x00,
        AudioClock = 0x01,          // Only in HDMI  audio mode
        AudioSample = 0x02,         // Only in HDMI audio mode
        GeneralControl = 0x03,
        ACP = 0x04,
        ISRC1 = 0x05,
        ISRC2 = 0x06,
        OneBitAudio = 0x07,         // Only in HDMI audio mode and only on the HDMI audio output
        DST = 0x08,                 // Only in HDMI audio mode and only on the HDMI audio output
        HBR = 0x09,                 // Only in HDMI audio mode and only on the HDMI audio output
        GamutMetaData = 0x0A,
        VendorSpecific = 0x81,
        AviInfo = 0x82,
        SPD = 0x83,
        AudioInfo = 0x84,
        MpegInfo = 0x85,
        /// <summary>
        /// These two values lie above the one-byte range used by the codes before them, so casting
        /// them to byte would not keep them distinct from other codes.
        /// </summary>
        Arbitrary = 0xFFE,
        NotDefined = 0xFFF
    }

    public interface IVFByteArrayWriter
    {
        void WriteBytes(Byte[] data);
    }
}
