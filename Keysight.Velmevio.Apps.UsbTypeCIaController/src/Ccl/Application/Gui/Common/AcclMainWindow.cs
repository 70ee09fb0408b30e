using System.Windows;
using Ccl.Application.Gui.Resources.ColorSchemes;
using Ccl.Application.Gui.Resources.Skins;

namespace Ccl.Application.Gui.Common
{
    /// <summary>
    /// Base of an application's main window: a plain Window carrying the Platinum colour scheme
    /// and the premium skin's named styles.
    /// </summary>
    public class AcclMainWindow : Window
    {
        public AcclMainWindow()
        {
            Resources.MergedDictionaries.Add(new Platinum());
            Resources.MergedDictionaries.Add(new PremiumSkinAcclNamedStyles());
        }
    }
}
