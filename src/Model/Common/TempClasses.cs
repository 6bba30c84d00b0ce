/*
 * DummyNode holds four string fields for a node: an address, its hole content, and input and
 * output bit counts. temp_params_offline describes one register row, with many plain
 * auto-properties that raise no change notification. Only Item_combo, IsSelected and SelectedIndex
 * notify bindings, through the inherited RaisePropertyChangedEvent. The constructor argument
 * decides whether a new row starts selected. Because the backing fields are public, assigning them
 * directly changes the value without any notification, while going through the properties updates
 * bound controls.
 */
using System.Collections.Generic;

using Configuratore_CX3.ViewModel;

namespace Configuratore_XC3.Model.Common
{
    public class DummyNode
    {
        public string Addr { get; set; }
        public string AddrHoleContent { get; set; }
        public string NBitsInp { get; set; }
        public string NBitsOut { get; set; }
    }
    
    internal class temp_params_offline : ObservableObject
    {
        public string type_node { get; set; }
        public string board_name { get; set; }
        public string code_register { get; set; }
        public string description_register { get; set; }
        public string value { get; set; }
        public string range { get; set; }
        public string unit { get; set; }
        public string label { get; set; }
        public string img_edit { get; set; }
        public bool onlyread { get; set; }
        public string level_operation { get; set; }
        public string operation_type { get; set; }
        public string enable_write { get; set; }
        public string enable_read { get; set; }
        public string type_control { get; set; }
        public string[] list_value { get; set; }
        public string splitting { get; set; }
        public string rule { get; set; }
        public string convert { get; set; }
        public string compara { get; set; }
        public string format { get; set; }
        public Dictionary<string, string> dictReg { get; set; }
        public Dictionary<string, string> dictReg_vis { get; set; }
        public Dictionary<string, Class_lstCheck> dictReg_chk { get; set; }
        public string Item_combo
        {
            get { return _Item_combo; }
            // Raises the notification on every assignment, even when the value is the same, unlike
            // SelectedIndex.
            set
            {
                _Item_combo = value;
                RaisePropertyChangedEvent("Item_combo");
            }
        }
        /// <summary>
        /// Runs after the field initializer, so the `true` on _IsSelected is always replaced by the
        /// value passed in here.
        /// </summary>
        public temp_params_offline(bool esito)
        {
            _IsSelected = esito;
        }
        
        public bool _IsSelected = true;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                RaisePropertyChangedEvent("IsSelected");
            }
        }
        
        public int _selectedIndexG;
        public int SelectedIndex
        {
            get { return _selectedIndexG; }
            set
            {
                // Setting the same index again returns early, so no redundant notification reaches
                // bound controls.
                if (_selectedIndexG == value) return;
                _selectedIndexG = value;
                RaisePropertyChangedEvent("SelectedIndex");
            }
        }

              
        public string _Item_combo;

    }
}
