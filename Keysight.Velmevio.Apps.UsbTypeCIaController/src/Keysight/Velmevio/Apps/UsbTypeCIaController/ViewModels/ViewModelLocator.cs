/*
 * Each read of Main asks ServiceLocator.Current for a MainViewModel, so a locator provider with
 * that type registered must be set up first.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController.ViewModels
{
	class ViewModelLocator
	{ 
		public MainViewModel Main
		{
			get
			{
				return ServiceLocator.Current.GetInstance<MainViewModel>();
			}
		}

		public ViewModelLocator()
		{
		}
	}
}
