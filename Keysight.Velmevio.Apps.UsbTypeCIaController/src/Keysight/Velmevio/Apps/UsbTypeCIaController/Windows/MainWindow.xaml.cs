/*
 * Builds the main window, binds it to the MainViewModel obtained through ViewModelLocator, and
 * tells that view model once the window's content has first rendered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ccl.Application.Gui.Common;
using Keysight.Velmevio.Apps.UsbTypeCIaController.ViewModels;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController.Windows
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : AcclMainWindow
	{
		private MainViewModel mainViewModel;

		public MainWindow()
		{
			InitializeComponent();
			mainViewModel = new ViewModelLocator().Main;
			DataContext = mainViewModel;
		}

		protected override void OnContentRendered(EventArgs e)
		{
			base.OnContentRendered(e);
			// This runs after the base call, so ContentRendered event handlers have already run.
			mainViewModel.ApplicationShown();
		}
	}
}
