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
    }
}
