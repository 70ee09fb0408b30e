/*
 * Lazily builds one shared ImageList of button images, one image per UIBitmapType member, from
 * embedded resources under a folder named after the current GUI style. The first read of ImageList
 * loads everything, and later reads return the same list. An image's index is the position of its
 * member in Enum.GetValues order, which is sorted by underlying value.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFUIBitmapCollection
    {
        private static ImageList m_ImageList;
        public static ImageList ImageList
        {
            get
            {
                if (m_ImageList == null)
                {
                    m_ImageList = new ImageList();
                    // Only the N5991 style uses 24x24 images. Other styles keep the ImageList
                    // default size.
                    if (ValiFrame.Base.ProgramInformation.GuiStyle == Base.GuiStyleE.N5991)
                        m_ImageList.ImageSize = new Size(24, 24);

                    Assembly assembly = Assembly.GetAssembly(typeof(VFUIBitmapCollection));
                    foreach (UIBitmapType type in Enum.GetValues(typeof(UIBitmapType)))
                    {
                        // For example, member X under style N5991 gives
                        // "TelbeRen.ValiFrame.UserInterface.Resources.N5991.ButtonImages.X".
                        string strFileName = $"TelbeRen.ValiFrame.UserInterface.Resources.{ValiFrame.Base.ProgramInformation.GuiStyle}.ButtonImages.{type}";
                        // A .bmp resource is preferred, and .png is tried only when no .bmp
                        // exists.
                        Stream input = assembly.GetManifestResourceStream(strFileName + ".bmp");
                        if (input == null)
                            input = assembly.GetManifestResourceStream(strFileName + ".png");
                        Bitmap bmp = new Bitmap(input);
                        m_ImageList.Images.Add(bmp);
                    }
                }

                return m_ImageList;
            }
        }
    }
}
