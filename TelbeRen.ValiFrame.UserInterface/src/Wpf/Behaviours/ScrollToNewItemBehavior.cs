/*
 * Provides an attached IsEnabled property for a DataGrid: changing it hooks the grid's items view
 * so that each change of the current item scrolls the last row into view.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelbeRen.ValiFrame.UserInterface.Wpf.Behaviours
{
    /// <summary>
    ///  Wpf Extension
    /// </summary>
    public class ScrollToNewItemBehavior
    {
        /// <summary>
        /// Defaults to false; OnIsEnabledChanged runs each time the attached value changes on an
        /// element.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ScrollToNewItemBehavior), new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gridView = d as DataGrid;
            gridView.Items.CurrentChanged += (s, args) =>
            {
                // The empty check avoids indexing Items at Count - 1, which is -1 for an empty
                // grid; otherwise the last item is brought into view.
                if (!gridView.Items.IsEmpty)
                {
                    gridView.ScrollIntoView(gridView.Items[gridView.Items.Count - 1]);
                }
            };
        }
    }
}
