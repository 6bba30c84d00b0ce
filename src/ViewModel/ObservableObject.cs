/*
 * Raises PropertyChanged for the named property so WPF bindings read it again; with no handler
 * attached, the null-conditional call raises nothing.
 */
using System.ComponentModel;

namespace Configuratore_CX3.ViewModel
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
