/*
 * Builds the Advanced page from its XAML and closes PopupLoad whenever the quit button handler
 * runs, with no other state.
 */
using System.Windows;
using System.Windows.Controls;

namespace GenericNet.View
{
    /// <summary>
    /// Logica di interazione per Advanced.xaml
    /// </summary>
    public partial class Advanced : Page
    {
        public Advanced()
        {
            InitializeComponent();
        }

        public void Button_Load_quit(object sender, RoutedEventArgs e)
        { PopupLoad.IsOpen = false; }
    }
}
