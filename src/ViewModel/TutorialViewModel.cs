/*
 * Minimal view model for the tutorial page: it supplies a fixed name and an IsActive flag that
 * raises a change notification on every set, with no other state or behaviour.
 */
using Configuratore_CX3.ViewModel;
using GenericNet.ViewModel;

namespace Configuratore_XC3.ViewModel
{
    class TutorialViewModel : ObservableObject, GenericNet.ViewModel.IPageViewModel
    {
        public string Name
        {
            get { return "Tutorial Page"; }
        }

        public bool IsActive
        {
            get
            {
                return _IsActive;
            }
            set
            {
                _IsActive = value;
                RaisePropertyChangedEvent("IsActive");
            }
        }
        private bool _IsActive = false;


    }
}
