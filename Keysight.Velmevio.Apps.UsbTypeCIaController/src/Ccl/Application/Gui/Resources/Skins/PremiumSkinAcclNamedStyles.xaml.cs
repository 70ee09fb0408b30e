using System.Windows;

namespace Ccl.Application.Gui.Resources.Skins
{
    /// <summary>
    /// Interaction logic for PremiumSkinAcclNamedStyles.xaml
    /// </summary>
	public partial class PremiumSkinAcclNamedStyles : ResourceDictionary
	{
		/// <summary>
		/// Loads the named style resources declared in the matching XAML.
		/// </summary>
		public PremiumSkinAcclNamedStyles()
		{
			this.InitializeComponent();
		}
	}
}
