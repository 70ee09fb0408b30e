/*
 * Defines an attached boolean AutoScroll property, false by default, whose change callback scrolls
 * a ScrollViewer to its end when the value becomes true.
 */
using System.Windows;
using System.Windows.Controls;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController.AttachedProperties
{
    public static class ScrollViewerProperties
    {
        public static readonly DependencyProperty AutoScrollProperty = DependencyProperty.RegisterAttached( "AutoScroll", typeof( bool ), typeof( ScrollViewerProperties ), new PropertyMetadata( false, AutoScrollPropertyChanged ) );

        public static bool GetAutoScroll( DependencyObject obj )
        {
            return (bool)obj.GetValue( AutoScrollProperty );
        }

        public static void SetAutoScroll( DependencyObject obj, bool value )
        {
            obj.SetValue( AutoScrollProperty, value );
        }

        /// <summary>
        /// This runs only when the property value changes, so it scrolls once per switch to true
        /// and does not react to later content changes. Targets that are not ScrollViewers are
        /// ignored.
        /// </summary>
        private static void AutoScrollPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var scrollViewer = d as ScrollViewer;

            if ( scrollViewer != null && (bool)e.NewValue )
            {
                scrollViewer.ScrollToBottom();
            }
        }
    }
}
