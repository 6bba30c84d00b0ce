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
            var button = (Window)(((FrameworkElement)sender).TemplatedParent);
            button.Close();
        }

        private void MaximizeRestoreClick(object sender, RoutedEventArgs e)
        {
            var button = (Window)(((FrameworkElement)sender).TemplatedParent);

            if (button.WindowState == WindowState.Normal)
            {
                button.WindowState = WindowState.Maximized;
            }
            else
            {
                button.WindowState = WindowState.Normal;
            }
        }

        private void MinimizeClick(object sender, RoutedEventArgs e)
        {
            var button = (Window)(((FrameworkElement)sender).TemplatedParent);
            button.WindowState = WindowState.Minimized;
        }
    }
}
