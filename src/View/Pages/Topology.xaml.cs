/*
 * Code-behind for the Topology page, where the device tree is exported to a file or a reference
 * tree is imported from one. The open and quit handlers only toggle the export and import popups.
 * The export and import handlers close their popup and then pick the file type from
 * TreeXmlIsChecked, offering XML when it is set and CSV otherwise. When the user confirms, the
 * chosen path is stored in TreeFileName before the matching command runs. A cancelled dialog
 * leaves TreeFileName unchanged and runs nothing.
 */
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

        public void Button_open_export(object sender, RoutedEventArgs e)
        {
            PopupExport.IsOpen = true;
        }

        public void Button_open_import(object sender, RoutedEventArgs e)
        {
            PopupImport.IsOpen = true;
        }

        // the device tree to an XML or CSV file the user chooses
        public void Button_export(object sender, RoutedEventArgs e)
        {
            PopupExport.IsOpen = false;
            MainViewModel main = (MainViewModel)DataContext;
            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = main.TreeXmlIsChecked ? "XML documents (.xml)|*.xml" : "CSV documents (.csv)|*.csv";
            if (dlg.ShowDialog() == true)
            {
                // Assigned before Execute so the command works on the newly chosen path; Execute
                // gets null as its parameter.
                main.TreeFileName = dlg.FileName;
                main.ExportTreeCommand.Execute(null);
            }
        }

        // the reference tree from an XML or CSV file the user chooses
        public void Button_import(object sender, RoutedEventArgs e)
        {
            PopupImport.IsOpen = false;
            MainViewModel main = (MainViewModel)DataContext;
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = main.TreeXmlIsChecked ? "XML documents (.xml)|*.xml" : "CSV documents (.csv)|*.csv";
            if (dlg.ShowDialog() == true)
            {
                // Same order as export: the path is set first, then ImportTreeCommand runs.
                main.TreeFileName = dlg.FileName;
                main.ImportTreeCommand.Execute(null);
            }
        }

        // Topology_selected_click : way to show the node selected
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItemHelper.Content = e.NewValue;
        }

    }
}
