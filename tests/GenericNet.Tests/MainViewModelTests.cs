/*
 * Drives MainViewModel through its commands: switching pages with ChangePageCommand, the
 * level-dependent controls that pages raise when they are shown, and the export, import and
 * comparison of topology trees. Every page is built from the main view model's own
 * serialCommunication, userManagement, CPU, network and LoggedUser, so the pages share its state.
 * The pages are added to PageViewModels before any page change is made.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Configuratore_XC3.ViewModel;
using GenericNet.Model.User_interface;
using GenericNet.ViewModel;
using Xunit;

namespace GenericNet.Tests
{
    public class MainViewModelTests
    {
        [Fact]
        public void ChangingThePageActivatesOnlyTheCurrentOne()
        {
            MainViewModel main = new MainViewModel();
            // The main view model is itself the first page, Topology, so switching back to it
            // makes it active again.
            var pages = new IPageViewModel[]
            {
                main,
                new SystemViewModel(main.serialCommunication, main.userManagement, main.CPU, false, main.network),
                new AdvancedViewModel(main.serialCommunication, main.userManagement, false, main.LoggedUser, main, main.dummyNodes),
                new CommunicationViewModel(new ObservableCollection<Dictionary<string, string>>(), main.network, main.userManagement, main.serialCommunication, main.LoggedUser, main),
                new TutorialViewModel()
            };
            main.PageViewModels.AddRange(pages);

            main.ChangePageCommand.Execute(pages[1]);
            Assert.Same(pages[1], main.CurrentPageViewModel);
            // After a change only the current page has IsActive set; all the others are false.
            Assert.Equal(new[] { false, true, false, false, false }, pages.Select(p => p.IsActive));

            main.ChangePageCommand.Execute(main);
            Assert.Equal(new[] { true, false, false, false, false }, pages.Select(p => p.IsActive));
            Assert.Equal(new[] { "Topology", "System", "Advanced", "Communication", "Tutorial Page" }, pages.Select(p => p.Name));
        }

        [Fact]
        public void PagesShownAfterAFactoryLoginShowTheirFactoryControls()
        {
            MainViewModel main = new MainViewModel();
            var system = new SystemViewModel(main.serialCommunication, main.userManagement, main.CPU, false, main.network);
            var communication = new CommunicationViewModel(new ObservableCollection<Dictionary<string, string>>(), main.network, main.userManagement, main.serialCommunication, main.LoggedUser, main);
            main.PageViewModels.AddRange(new IPageViewModel[] { main, system, communication });
            var raised = new List<string>();
            // Each change is recorded as Type.Property=value, with the value read through
            // reflection when the event fires, so the asserts see exactly what each page raised.
            PropertyChangedEventHandler record = (s, e) => raised.Add(s.GetType().Name + "." + e.PropertyName + "=" + s.GetType().GetProperty(e.PropertyName).GetValue(s));
            system.PropertyChanged += record;
            communication.PropertyChanged += record;

            // The level is set before the pages are shown, so the values raised during the page
            // changes reflect LEVEL_2.
            main.userManagement.userLevel = (int)Class_user.Level.LEVEL_2;
            main.ChangePageCommand.Execute(system);
            main.ChangePageCommand.Execute(communication);

            Assert.Contains("SystemViewModel.ButtonVisibilityLevel2=True", raised);
            Assert.Contains("CommunicationViewModel.ButtonVisibilitySave=True", raised);
            // At LEVEL_2 the save button is shown while the level-3 controls stay hidden.
            Assert.Contains("CommunicationViewModel.ButtonVisibilityLevel3=False", raised);
        }

        [Fact]
        public void TopologyExportsImportsAndComparesTheTrees()
        {
            string dir = Path.Combine(Path.GetTempPath(), "topology-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                MainViewModel main = new MainViewModel { Tree = FileTests.DeviceTree() };
                // With no reference tree loaded, the compare gives this message instead of
                // comparing.
                main.CompareTreesCommand.Execute(null);
                Assert.Equal("Read the device tree and import a reference tree first", main.CompareResult);

                main.TreeFileName = Path.Combine(dir, "tree.xml");
                // Exporting Tree and importing the same file back gives TreeRef a copy of the
                // device tree, so the comparison finds them equal.
                main.ExportTreeCommand.Execute(null);
                main.ImportTreeCommand.Execute(null);
                main.CompareTreesCommand.Execute(null);
                Assert.Equal("CX03 - CPU : CanOpen", main.TreeRef[0].Name);
                Assert.Equal("The trees are equal", main.CompareResult);

                // With TreeXmlIsChecked cleared, the import reads the asterisk CSV layout; this
                // reference differs from the device only in the model at position 1.
                main.TreeXmlIsChecked = false;
                main.TreeFileName = Path.Combine(dir, "reference.csv");
                File.WriteAllLines(main.TreeFileName, new[] { "N0*Master_0", "N0*ME3-0400-DC_1", "N0*CX99-0-0_2", "N2*ME3-0004-DL_3" });
                main.ImportTreeCommand.Execute(null);
                main.CompareTreesCommand.Execute(null);
                // The result names the device's model and position first, then the reference's.
                Assert.Equal("Device: ME3-0800-DC (position 1) - reference: ME3-0400-DC (position 1)", main.CompareResult);
            }
            finally
            {
                // This runs even when an assert fails, so the temp folder is always removed.
                Directory.Delete(dir, true);
            }
        }
    }
}
