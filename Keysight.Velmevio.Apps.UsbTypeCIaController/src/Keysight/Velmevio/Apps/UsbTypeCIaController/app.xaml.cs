/*
 * Runs the application as a single instance. The static constructor first sets up MvvmLight's
 * dispatcher helper and service locator. At startup a mutex named after the assembly is checked:
 * if it already exists, the other instance's window is brought forward and this one shuts down.
 * Otherwise the model is built from the command-line arguments and the main window runs modally,
 * with its exceptions logged. On exit the model disconnects the controller.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using Keysight.Velmevio.Apps.UsbTypeCIaController.Models;
using Keysight.Velmevio.Apps.UsbTypeCIaController.ViewModels;
using Keysight.Velmevio.Apps.UsbTypeCIaController.Windows;
using CommonServiceLocator;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController
{
    public partial class App
    {
        /// <summary>
        /// Passed to ShowWindowAsync to restore a minimised window.
        /// </summary>
        private const int SwRestore = 9;

        /// <summary>
        /// Static so that ApplicationOnExit can reach the model built at startup, and left null if
        /// startup ends early.
        /// </summary>
        private static Models.MainModel sMainModel;

        static App()
        {
            // initialize the DispatcherHelper so MvvmLight can send messages between ViewModel and the active view
            DispatcherHelper.Initialize();

            // Setup ServiceLocator
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", MessageId = "System.AggregateException")]
        private void ApplicationOnStartup( object sender, StartupEventArgs e )
        {
            bool createdNew;
            // The mutex lives only for this using block, which spans the whole modal window
            // lifetime, so a second launch during that time sees createdNew as false.
            using ( new Mutex( false, Assembly.GetExecutingAssembly().GetName().Name, out createdNew ) )
            {
                if ( !createdNew )
                {
                    // other instance exists
                    string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                    mBringExistingProgramInstanceToForeground( assemblyName );
                    Shutdown();
                    return;
                }

                // Setup IoC container
                SimpleIoc.Default.Register<MainViewModel>();

                sMainModel = new MainModel( e.Args );
                MainWindow mainWindow = new MainWindow();
                try
                {
                    mainWindow.ShowDialog();
                }
                catch ( Exception exc )
                {
                    sMainModel.WriteToLog( exc.ToString() );
                }
                finally
                {
                    Shutdown();
                }
            }
        }

        /// <summary>
        /// Only the first process returned is restored and brought forward, because the loop
        /// returns after it.
        /// </summary>
        private static void mBringExistingProgramInstanceToForeground( string assemblyName )
        {
            foreach ( var process in Process.GetProcessesByName( assemblyName ) )
            {
                IntPtr handle = process.MainWindowHandle;
                if ( NativeMethods.IsIconic( handle ) )
                {
                    NativeMethods.ShowWindowAsync( handle, SwRestore );
                }
                NativeMethods.SetForegroundWindow( handle );
                return;
            }
        }

        private void ApplicationOnExit( object sender, ExitEventArgs e )
        {
            // Null when startup ended early because another instance was running.
            if ( sMainModel != null )
            {
                sMainModel.DisconnectController();
            }
        }
    }
}
