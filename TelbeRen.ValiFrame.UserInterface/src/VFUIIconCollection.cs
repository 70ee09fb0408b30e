/*
 * Serves sequence result images by UIIconType. They come from a static dictionary that the first
 * Get call fills with one image per enum member, read from embedded resources under the current
 * GUI style's folder. Later calls only look up the dictionary.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFUIIconCollection
    {
        private static Dictionary<UIIconType, Image> m_Images;


        public static Image Get(UIIconType type)
        {
            if (m_Images == null)
            {
                m_Images = new Dictionary<UIIconType, Image>();

                Assembly currentAssembly = Assembly.GetAssembly(typeof(VFUIIconCollection));

                foreach (UIIconType uiType in ValiFrame.Base.VFUtilities.GetEnumValues<UIIconType>())
                {
                    string strFileName = $"TelbeRen.ValiFrame.UserInterface.Resources.{ValiFrame.Base.ProgramInformation.GuiStyle}.SequenceResultImages.{uiType}";
                    // An .ico resource is preferred, with .png as the fallback.
                    Stream input = currentAssembly.GetManifestResourceStream(strFileName + ".ico");
                    if (input == null)
                        input = currentAssembly.GetManifestResourceStream(strFileName + ".png");

                    m_Images.Add(uiType, new Bitmap(input));
                }
            }
            // A type not present in the dictionary makes this indexer throw KeyNotFoundException.
            return m_Images[type];
        }
    }
}
