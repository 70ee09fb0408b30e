/*
 * Carries HDMI content settings (colour space, DVI mode, 3D mode, content type, audio, and
 * null-packet filling) and supports .NET runtime serialization. Enum fields are stored as their
 * member names and parsed back from those names, while booleans are stored directly.
 */
using System;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    [Serializable]
    public class ContentInformation : ISerializable
    {
        public ColorSpaceE Mode;
        public bool DviMode;
        public Hdmi3DModeE _3DMode;
        public ContentE Content;
        public bool AudioEnabled;
        public bool FillWithNullPackets;

        public ContentInformation()
        {
            _3DMode    = Hdmi3DModeE._2D;
            DviMode   = false;
            Content   = ContentE.NotSpecified;
            AudioEnabled = false;
            FillWithNullPackets = false;
            Mode      = ColorSpaceE.RGB_limited_range;
        }

        /// <summary>
        /// Copies each field one at a time, so later changes to either object do not affect the
        /// other. A null ci throws on the first read.
        /// </summary>
        public ContentInformation(ContentInformation ci)
        {
            Mode = ci.Mode;
            DviMode = ci.DviMode;
            _3DMode = ci._3DMode;
            Content = ci.Content;
            AudioEnabled = ci.AudioEnabled;
            FillWithNullPackets = ci.FillWithNullPackets;
        }

        /// <summary>
        /// Reads the keys written by GetObjectData. A stored name that no longer matches an enum
        /// member makes Enum.Parse throw, so renaming members of ColorSpaceE, Hdmi3DModeE or
        /// ContentE breaks data serialized earlier.
        /// </summary>
        public ContentInformation(SerializationInfo info, StreamingContext context)
        {
            Mode = (ColorSpaceE)Enum.Parse(typeof(ColorSpaceE), info.GetString("Mode"));
            DviMode = info.GetBoolean("DviMode");
            _3DMode = (Hdmi3DModeE)Enum.Parse(typeof(Hdmi3DModeE), info.GetString("3DMode"));
            Content = (ContentE)Enum.Parse(typeof(ContentE), info.GetString("Content"));
            AudioEnabled = info.GetBoolean("AudioEnabled");
            FillWithNullPackets = info.GetBoolean("FillWithNullPackets");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Mode", Mode.ToString());
            info.AddValue("DviMode", DviMode);
            // The key is "3DMode", not the field name, and the deserializing constructor must read
            // that same key.
            info.AddValue("3DMode", _3DMode.ToString());
            info.AddValue("Content", Content.ToString());
            info.AddValue("AudioEnabled", AudioEnabled);
            info.AddValue("FillWithNullPackets", FillWithNullPackets);
        }
    }
}
