using System;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// One end of a VFConnection by name only (instrument and connection point), so a loaded
    /// connection can find its instruments again. Two ends are equal when both names are.
    /// </summary>
    [Serializable]
    public class VFConnectionStartEnd
    {
        /// <summary>
        /// Should not be used. Only for deserialization purposes.
        /// </summary>
        public VFConnectionStartEnd() { }

        public VFConnectionStartEnd(string instIntName, string connPtName)
        {
            InstIntName = instIntName;
            ConnPtName = connPtName;
        }

        /// <summary>
        /// Name of the instrument that owns the connection point.
        /// </summary>
        public string InstIntName { get; set; }

        /// <summary>
        /// Name of the connection point.
        /// </summary>
        public string ConnPtName { get; set; }

        public override bool Equals(object obj)
        {
            VFConnectionStartEnd other = obj as VFConnectionStartEnd;
            return other != null && other.InstIntName == InstIntName && other.ConnPtName == ConnPtName;
        }

        public override int GetHashCode()
        {
            return (InstIntName ?? "").GetHashCode() ^ (ConnPtName ?? "").GetHashCode();
        }
    }
}
