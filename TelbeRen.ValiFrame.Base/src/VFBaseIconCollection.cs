/*
 * Lazily builds two static caches of the base icons, keyed by BaseIconType: a Hashtable of icons
 * and an ImageList filled from that table. Both are built on first access and then reused by every
 * caller.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;


namespace TelbeRen.ValiFrame.Base
{
    public class VFBaseIconCollection
    {
        /// <summary>
        /// Loaded once from embedded resources named
        /// "TelbeRen.ValiFrame.Base.&lt;BaseIconType&gt;.ico"; every enum member needs a matching
        /// resource, or the first access throws.
        /// </summary>
        public static Hashtable Icons
        {
            get
            {
                if (m_icons == null)
                {
                    m_icons = new Hashtable();
                    string s;

                    Assembly assemb = System.Reflection.Assembly.GetExecutingAssembly();

                    foreach (BaseIconType icontype in Enum.GetValues(typeof(BaseIconType)))
                    {
                        s = String.Format("TelbeRen.ValiFrame.Base.{0}.ico", icontype);
                        m_icons.Add(icontype, new System.Drawing.Icon(assemb.GetManifestResourceStream(s)));
                    }
                }
                return m_icons;
            }
        }

        public static ImageList IconsAsImageList
        {
            get
            {
                if (m_iconsAsImageList == null)
                {
                    m_iconsAsImageList = new ImageList();
                    // Images are appended in Enum.GetValues order, which follows the enum's
                    // underlying values, so a member's position in that order is its image index
                    // in the list.
                    foreach (BaseIconType icontype in Enum.GetValues(typeof(BaseIconType)))
                    {
                        m_iconsAsImageList.Images.Add((System.Drawing.Icon)Icons[icontype]);
                    }
                }
                return m_iconsAsImageList;
            }
        }

        private static Hashtable m_icons;
        private static ImageList m_iconsAsImageList;
    }
}
