using System.Windows;

using GenericNet.ViewModel;
using System.Windows.Controls;
using System.IO;

namespace GenericNet.View
{
    /// <summary>
    /// Logica di interazione per MainView.xaml
    /// </summary>
    public partial class MainView
    {
        public MainView()
        {
            InitializeComponent();
            init_logic();
        }
        public void init_logic()
        {
            current_path = Directory.GetCurrentDirectory();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        string current_path = "";
        string status = "";

     
    }
}
