/*
 * Builds the view models and pages of the main window and wires navigation between them. The
 * MainViewModel owns the shared serial port, user management, CPU and network objects and also
 * drives navigation. Each page is created once with its own view model as DataContext and is
 * reused each time it is shown. A PropertyChanged handler navigates the frame when
 * "CurrentPageViewModel" changes. The handler is attached before the first page is chosen, so the
 * Home page is loaded through that same path.
 */
using System.Windows;

using GenericNet.ViewModel;
using System.Windows.Controls;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Configuratore_XC3.ViewModel;
using GenericNet.Model.XML;
using GenericNet.View.Pages;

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

            // the view models share the main view model's serial port, user, CPU and network
            MainViewModel main = new MainViewModel();
            HomeViewModel home = new HomeViewModel(main, main.serialCommunication, main.userManagement, main.CPU, main.network);
            SystemViewModel system = new SystemViewModel(main.serialCommunication, main.userManagement, main.CPU, false, main.network);
            AdvancedViewModel advanced = new AdvancedViewModel(main.serialCommunication, main.userManagement, false, main.LoggedUser, main, main.dummyNodes);
            // The communication view model starts with a new, empty collection of string
            // dictionaries rather than data from the main view model.
            CommunicationViewModel communication = new CommunicationViewModel(new ObservableCollection<Dictionary<string, string>>(), main.network,
                main.userManagement, main.serialCommunication, main.LoggedUser, main);
            TutorialViewModel tutorial = new TutorialViewModel();
            // Keyed by view model instance, so navigation finds a page by reference to its view
            // model.
            Dictionary<IPageViewModel, Page> pages = new Dictionary<IPageViewModel, Page>
            {
                { home, new Home { DataContext = home } },
                { main, new Topology { DataContext = main } },
                { system, new SystemPage { DataContext = system } },
                { advanced, new Advanced { DataContext = advanced } },
                { communication, new Communication { DataContext = communication } },
                { tutorial, new Tutorial { DataContext = tutorial } }
            };
            main.PageViewModels.AddRange(pages.Keys);
            // The dictionary lookup throws KeyNotFoundException if CurrentPageViewModel is set to
            // a view model that is not one of the six keys.
            main.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "CurrentPageViewModel") MainFrame.Navigate(pages[main.CurrentPageViewModel]);
            };

            DataContext = main;
            label_SW_ver.Content = "SW Version: " + Assembly.GetExecutingAssembly().GetName().Version;
            label_XML_ver.Content = XML_library.Read_XML_Version();
            // Must come after the handler is attached; set earlier, the frame would stay empty
            // until the next page change.
            main.CurrentPageViewModel = home;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        string current_path = "";
        string status = "";

     
    }
}
