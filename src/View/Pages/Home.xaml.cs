/*
 * Code-behind for the Home page, covering serial connection, login and the node tree with its
 * parameter grid. Buttons mostly open or close popups declared in the XAML. Connection and login
 * state is read from and written to a HomeViewModel taken from DataContext. The hard casts throw
 * InvalidCastException if the DataContext is another type. The serial port list is re-read from
 * the system each time the serial popup opens, so ports attached after startup still appear.
 */
using System.Windows.Controls;
using System.Windows;
using GenericNet.ViewModel;
using Newtonsoft.Json.Linq;
using Configuratore_XC3.Model.Common;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using System.IO.Ports;


using Configuratore_XC3.Model;

namespace GenericNet.View
{
    /// <summary>
    /// Logica di interazione per Home.xaml
    /// </summary>
    public partial class Home : Page
    {
        public bool btn_XML = false;
        public bool btn_XL = false;
        public bool btn_CSV = false;

        public Home()
        {
            InitializeComponent();
            // Keeps this page instance in the navigation journal instead of rebuilding it when the
            // user navigates back.
            this.KeepAlive = true;
            // Asks the hosting window to take the size of the primary screen.
            this.WindowWidth = SystemParameters.PrimaryScreenWidth;
            this.WindowHeight = SystemParameters.PrimaryScreenHeight;
            SetPage();
            init_user();
        }

        public void SetPage()
        {
            SerialCombo.ItemsSource = SerialPort.GetPortNames();
        }

        // buttons
        //===============================================
        private void ButtonDisconnect(object sender, RoutedEventArgs e)
        {
            HomeViewModel current_page = (HomeViewModel)(this.DataContext);
            // Both auto-refresh flags are cleared before the CPU disconnects; NotConnected is set
            // only after Disconnect returns.
            current_page.AutoRefreshTree = false;
            current_page.AutoRefreshStatus = false;
            current_page.CPU.Disconnect(current_page.serialCommunication);
            current_page.NotConnected = true;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SerialCombo.ItemsSource = SerialPort.GetPortNames();
            PopupSerial.IsOpen = true;
        }

        private void Button_AutoNum(object sender, RoutedEventArgs e)
        {
            PopupAutoNum.IsOpen = true;
        }

        public void Button_serial_quit(object sender, RoutedEventArgs e)
        { PopupSerial.IsOpen = false; }

        public void Button_pwd_quit(object sender, RoutedEventArgs e)
        { PopupHandlePwd.IsOpen = false; }

        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property and cannot be bound, so each
            // change is pushed by hand; the dynamic call fails at runtime if the DataContext has
            // no settable Password.
            if (DataContext != null)
            {
                ((dynamic)DataContext).Password = ((PasswordBox)sender).Password;
            }
        }

        public void Button_login_quit(object sender, RoutedEventArgs e)
        { PopupLogin.IsOpen = false; }

        public void Button_login(object sender, RoutedEventArgs e)
        {
            // Clears any earlier entry so the login popup always opens with an empty password.
            passwordBox.Password = "";
            PopupLogin.IsOpen = true;
        }

        // init_logic
        //===============================================

        private void init_user()
        {
            // Index 0 makes "Customer" the default role shown.
            LoginCombo.ItemsSource = new[] { "Customer", "Factory" };
            LoginCombo.SelectedIndex = 0;
        }

        // Topology_selected_click : way to show the node selected
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The selected node is copied both to a helper control in the view and to the view
            // model's SelectedNode.
            SelectedItemHelper.Content = e.NewValue;
            ((HomeViewModel)DataContext).SelectedNode = e.NewValue;
        }

       
        public void ListBoxDirect2_SelectionChanged(object sender, RoutedEventArgs e)
        {
        }


        // general command
        public void refresh(object sender, RoutedEventArgs e)
        {
            // Makes the grid re-read all rows, for changes in items that raise no property
            // notification.
            dgParameters.Items.Refresh();
        }

        // Options of DataGrid
        //===============================================

        public void chkCategories_CheckedStateChanged(object sender, RoutedEventArgs e)
        {
            HomeViewModel current_page = (HomeViewModel)(this.DataContext);
        }

        public void Button_WriteReg_quit(object sender, RoutedEventArgs e)
        { PopupWriteReg.IsOpen = false; }

        public void Button_AutoNum_quit(object sender, RoutedEventArgs e)
        { PopupAutoNum.IsOpen = false; }

    }

}
