using System.Windows;

namespace Ccl.Application.Gui.Resources.ColorSchemes
{
    /// <summary>
    /// Interaction logic for Platinum.xaml
    /// </summary>
	public partial class Platinum : ResourceDictionary
	{
		/// <summary>
		/// Loads the color scheme resources declared in the matching XAML.
		/// </summary>
		public Platinum()
		{
			this.InitializeComponent();
		}
	}
}
