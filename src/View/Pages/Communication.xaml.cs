/*
 * Builds the Communication page from its XAML and closes PopupSaveParam whenever the quit button
 * handler runs, with no other state kept.
 */
using System.Windows;
using System.Windows.Controls;

namespace GenericNet.View
{
    /// <summary>
    /// Logica di interazione per Communication.xaml
    /// </summary>
    public partial class Communication : Page
    {
        public Communication()
        {
            InitializeComponent();
        }

        public void Button_SaveParam_quit(object sender, RoutedEventArgs e)
        { PopupSaveParam.IsOpen = false; }
    }
}
