/*
 * Shows a local HTML tutorial found under the current working directory, which may differ from the
 * folder the executable is in.
 */
using System.Windows.Controls;

namespace GenericNet.View.Pages
{
    /// <summary>
    /// Logica di interazione per Tutorial.xaml
    /// </summary>
    public partial class Tutorial : Page
    {
        public Tutorial()
        {
            InitializeComponent();
            string current_path = System.IO.Directory.GetCurrentDirectory();
            webTutorial.Navigate(current_path + "\\Tutorial\\tutorial_XC3.html");
         
        }
    }
}
