/*
 * Handlers for the custom caption buttons of a window style. Each one casts the sender's
 * TemplatedParent to Window, so the buttons must sit directly in a Window's control template;
 * otherwise the cast fails.
 */
using System.Windows;
using System.Windows.Controls;

namespace GenericNet.View
{
    /// <summary>
    /// Logica di interazione per WindowStyle.xaml
    /// </summary>
    public partial class WindowStyle : ResourceDictionary
    {
        public WindowStyle()
        {
            InitializeComponent();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            var window = (Window)(((FrameworkElement)sender).TemplatedParent);
            window.Close();
        }

        private void MaximizeRestoreClick(object sender, RoutedEventArgs e)
        {
            var window = (Window)(((FrameworkElement)sender).TemplatedParent);

            // Only Normal becomes Maximized; Maximized, and Minimized too, both return to Normal.
            if (window.WindowState == WindowState.Normal)
            {
                window.WindowState = WindowState.Maximized;
            }
            else
            {
                window.WindowState = WindowState.Normal;
            }
        }

        private void MinimizeClick(object sender, RoutedEventArgs e)
        {
            var window = (Window)(((FrameworkElement)sender).TemplatedParent);
            window.WindowState = WindowState.Minimized;
        }
    }
}
