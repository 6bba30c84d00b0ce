using System.Windows;
using System.Windows.Controls;
using GenericNet.ViewModel;

namespace GenericNet.View
{
    /// <summary>
    /// Logica di interazione per Topology.xaml
    /// </summary>
    public partial class Topology : Page
    {
        private bool enable_download;
            
        public Topology()
        {
            InitializeComponent();
        }

        public void Button_export_quit(object sender, RoutedEventArgs e)
        {
            PopupExport.IsOpen = false;
        }

        public void Button_import_quit(object sender, RoutedEventArgs e)
        {
            PopupImport.IsOpen = false;
        }

        // Topology_selected_click : way to show the node selected
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItemHelper.Content = e.NewValue;
        }

    }
}
