using System.Collections.Generic;
using System.Collections.ObjectModel;
using Configuratore_CX3.ViewModel;
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.Model.Tree;

namespace GenericNet.ViewModel
{
    public class MainViewModel : ObservableObject
    {
        private string _LoggedUser = "User";
        public string LoggedUser
        {
            get { return _LoggedUser; }
            set
            {
                _LoggedUser = value;
                RaisePropertyChangedEvent("LoggedUser");
            }
        }

        // dummy nodes of the CPU, as read with the tree (Class_CPU.GetDummyString)
        public List<DummyNode> dummyNodes = new List<DummyNode>();

        private ObservableCollection<TreeViewItemNode> _Tree = new ObservableCollection<TreeViewItemNode>();
        public ObservableCollection<TreeViewItemNode> Tree
        {
            get { return _Tree; }
            set
            {
                _Tree = value;
                RaisePropertyChangedEvent("Tree");
            }
        }
    }
}
