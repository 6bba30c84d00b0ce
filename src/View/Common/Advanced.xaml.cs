using System.Windows.Controls;

namespace GenericNet.View
{
    /// <summary>
    /// Logica di interazione per Advanced.xaml
    /// </summary>
    public partial class Advanced : Page
    {
        public Advanced()
        {
            InitializeComponent();
        }
    }
}
