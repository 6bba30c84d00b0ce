/*
 * Holds one row of the parameter table, mostly as plain auto-properties. Only value, onlyread,
 * IsSelected and GetItemSel raise PropertyChanged, so a bound view refreshes only those after
 * binding. CheckedListItem pairs an item with a check flag that notifies, and RadioListItem is a
 * separate type with the same members.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Configuratore_CX3.ViewModel;

namespace Configuratore_XC3.ViewModel
{
    /// <summary>
    /// One row of the parameter table: a register (or a part of one) of the selected board, as parameters_cfg_reg.xml describes it
    /// </summary>
    public class Register : ObservableObject
    {
        /// <summary>
        /// Plain auto-properties: assigning them after binding raises no notification, so a view
        /// shows the values read when it bound.
        /// </summary>
        public string board_name { get; set; }
        public string code_register { get; set; }
        public string description_register { get; set; }
        public string range { get; set; }
        public string unit { get; set; }
        public string label { get; set; }
        public string img_edit { get; set; }
        public string level_operation { get; set; }
        public string operation_type { get; set; }
        public string enable_write { get; set; }
        public string enable_read { get; set; }
        public string type_control { get; set; }
        /// <summary>
        /// Nothing in the constructor creates this array or the dictionaries and collections below,
        /// so they stay null until assigned.
        /// </summary>
        public string[] list_value { get; set; }
        public string splitting { get; set; }
        public string rule { get; set; }
        public string convert { get; set; }
        public string compara { get; set; }
        public string format { get; set; }
        public string mappatura { get; set; }
        public int cntInterno { get; set; }
        public string maintenance { get; set; }
        public Dictionary<string, string> dictReg { get; set; }
        public Dictionary<string, string> dictReg_vis { get; set; }
        public ObservableCollection<CheckedListItem<string>> dictReg_chk { get; set; }
        public ObservableCollection<RadioListItem<string>> dictReg_radio { get; set; }

        /// <summary>
        /// Sets the backing field directly, so the initial selection raises no PropertyChanged.
        /// </summary>
        public Register(bool esito)
        {
            _IsSelected = esito;
        }

        private string _value;
        public string value
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChangedEvent("value");
            }
        }

        private bool _onlyread;
        public bool onlyread
        {
            get { return _onlyread; }
            set
            {
                _onlyread = value;
                RaisePropertyChangedEvent("onlyread");
            }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                RaisePropertyChangedEvent("IsSelected");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string _GetItemSel = "";
        public string GetItemSel
        {
            get { return _GetItemSel; }
            set
            {
                _GetItemSel = value;
                RaisePropertyChangedEvent("GetItemSel");
            }
        }
    }

    public class CheckedListItem<T> : ObservableObject
    {
        /// <summary>
        /// A plain auto-property: replacing the item raises no notification; only IsChecked does.
        /// </summary>
        public T Item { get; set; }

        private bool _IsChecked;
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                _IsChecked = value;
                RaisePropertyChangedEvent("IsChecked");
            }
        }
    }

    /// <summary>
    /// Declares no members of its own and inherits Item and IsChecked unchanged.
    /// </summary>
    public class RadioListItem<T> : CheckedListItem<T>
    {
    }
}
