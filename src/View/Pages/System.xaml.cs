/*
 * Builds the System page from its XAML and closes PopupSpixCmd whenever the quit button handler
 * runs, with no other state.
 */
using System.Windows;
using System.Windows.Controls;

namespace GenericNet.View
{
    /// <summary>
    /// Logica di interazione per System.xaml
    /// </summary>
    public partial class SystemPage : Page
    {
        public SystemPage()
        {
            InitializeComponent();
        }

        public void Button_SpixCmd_quit(object sender, RoutedEventArgs e)
        { PopupSpixCmd.IsOpen = false; }
    }
}
