/*
 * Responds to a selection in the node tree. It loads that node's parameter set, reads its
 * registers over the serial link and rebuilds the I/O status grid. handle_selection_tree looks for
 * substrings in the selected object's Name. From these it picks a parameter group, a module type
 * code, an image and the button states. It then calls readRegister, which fills Registers and
 * registersValue through nodo, and finally refresh_IO, which turns the status tables into
 * StatusGrid rows according to type_module. The handler sets type_module and nodeSelected and
 * refresh_IO reads them, so the handler must settle both before refresh_IO runs, and each method
 * reports its own exceptions through writeFeedback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.ViewModel;
using GenericNet.Model.Node;
using GenericNet.Model.Tree;
using GenericNet.Model.XML;

namespace GenericNet.ViewModel
{
    public partial class HomeViewModel : Configuratore_CX3.ViewModel.ObservableObject, IPageViewModel
    {
        /// <summary>
        /// Entry point for a tree selection. It branches on substrings of the node name, loads and
        /// reads that node's registers, then refreshes the I/O view. The checks are separate ifs,
        /// not else-ifs, so a name that contains several markers runs each matching branch in turn,
        /// and the last one to run decides Registers, type_module and the buttons.
        /// </summary>
        public void handle_selection_tree()
        {
            // Reset before matching, so a name that matches no marker keeps type code 0 (digital
            // input) when refresh_IO runs; no Registers are added, because the list is cleared
            // below.
            type_module = 0;
            // The password button is hidden by default and can only be turned back on in the CPU
            // branch, when ButtonVisibilityLevel2 is set.
            ButtonVisibilityHandlePassword = false;

            var utility = new Configuratore_XC3.Model.Common.Class_utility();

            // Shows the wait cursor during the serial reads. It is set back to Arrow both at the
            // end of the try block and in the catch, so a failed read does not leave the wait
            // cursor showing.
            Cursor = Cursors.Wait;
            clearStatus = false;
            try
            {

                // Cleared first, because every branch below passes Registers to Add_parameters and
                // adds to it; without the clear, the previous node's parameters would stay in the
                // list.
                Registers.Clear();

                NodeNameLabel = "";

                var libro = new XML_library();

                // The parameter configuration is loaded into libro.regP before any Add_parameters
                // call, which runs on that same libro instance.
                libro.regP = libro.Read_param_configuration();
                // The name is read by reflection from whatever object the tree selected, so that
                // object must expose a Name property. If it has none, or the value is null, an
                // exception is thrown and reported by the catch.
                nodeSelected = _selected_object.GetType().GetProperty("Name").GetValue(_selected_object).ToString();

                // The analog channel labels are cleared for every selection. They are passed on to
                // getStatusNode and getMeasureConvertedAN in refresh_IO.
                Channel0Analog = "";
                Channel1Analog = "";
              
                // Digital input modules use parameter group "DI" and type code 0. The refresh
                // button is shown, and the DO and analog buttons are hidden.
                if (nodeSelected.Contains("3200-DC"))
                {
                    Registers = libro.Add_parameters(Registers, "DI", nodeSelected, currentLevelUser, 0);
                    type_module = 0;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\Sdi-8input.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = false;
                    ButtonVisibilityRefresh = true;
                    ButtonVisibilityDO = false;
                    ButtonVisibilityAN = false;

                    // SelectAllRegister runs before readRegister, so the register read uses the
                    // selection it returns.
                    Registers = utility.SelectAllRegister(Registers);

                    // This fills registersValue, and the next two lines depend on it. The lookups
                    // must come after this call, and a key the read did not return throws
                    // KeyNotFoundException into the catch.
                    readRegister();

                    // Input modules take the first-status value from H0006 and the status length
                    // from H0004, converted from hex text to decimal. Output modules further down
                    // use H0007 and H0005 instead.
                    nodo.FirstDigitalStatus = utility.getDecimalsFromHex(registersValue["H0006"]);
                    nodo.LenghtDigitalStatus = utility.getDecimalsFromHex(registersValue["H0004"]);
                }
                if (nodeSelected.Contains("0800-DC"))
                {
                    Registers = libro.Add_parameters(Registers, "DI", nodeSelected, currentLevelUser, 0);
                    type_module = 0;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\Sdi-8input.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = false;
                    ButtonVisibilityRefresh = true;
                    ButtonVisibilityDO = false;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);
                    readRegister();
                    nodo.FirstDigitalStatus = utility.getDecimalsFromHex(registersValue["H0006"]);
                    nodo.LenghtDigitalStatus = utility.getDecimalsFromHex(registersValue["H0004"]);
                }
                if (nodeSelected.Contains("0400-DC"))
                {
                    Registers = libro.Add_parameters(Registers, "DI", nodeSelected, currentLevelUser, 0);
                    type_module = 0;
                    // Same setup as the other input modules, except that this one shows the
                    // four-input image.
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\Sdi-4input.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = false;
                    ButtonVisibilityRefresh = true;
                    ButtonVisibilityDO = false;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);
                    readRegister();
                    nodo.FirstDigitalStatus = utility.getDecimalsFromHex(registersValue["H0006"]); 
                    nodo.LenghtDigitalStatus = utility.getDecimalsFromHex(registersValue["H0004"]); 
                }
                // Digital output modules use group "DO" and type code 1. The DO button is shown
                // and enabled, and the refresh button is hidden.
                if (nodeSelected.Contains("0032-DL"))
                {
                    Registers = libro.Add_parameters(Registers, "DO", nodeSelected, currentLevelUser, 0);
                    type_module = 1;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\Sdo-4output.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = true;
                    ButtonVisibilityRefresh = false;
                    ButtonVisibilityDO = true;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);
                    readRegister();
                    nodo.FirstDigitalStatus = utility.getDecimalsFromHex(registersValue["H0007"]); 
                    nodo.LenghtDigitalStatus = utility.getDecimalsFromHex(registersValue["H0005"]); 
                }
                if (nodeSelected.Contains("0008-DL"))
                {
                    Registers = libro.Add_parameters(Registers, "DO", nodeSelected, currentLevelUser, 0);
                    type_module = 1;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\Sdo-4output.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = true;
                    ButtonVisibilityRefresh = false;
                    ButtonVisibilityDO = true;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);
                    readRegister();
                    nodo.FirstDigitalStatus = utility.getDecimalsFromHex(registersValue["H0007"]);
                    nodo.LenghtDigitalStatus = utility.getDecimalsFromHex(registersValue["H0005"]); 
                }
                if (nodeSelected.Contains("0004-DL"))
                {
                    Registers = libro.Add_parameters(Registers, "DO", nodeSelected, currentLevelUser, 0);
                    type_module = 1;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\Sdo-4output.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = true;
                    ButtonVisibilityRefresh = false;
                    ButtonVisibilityDO = true;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);
                    readRegister();
                    nodo.FirstDigitalStatus = utility.getDecimalsFromHex(registersValue["H0007"]); 
                    nodo.LenghtDigitalStatus = utility.getDecimalsFromHex(registersValue["H0005"]); 
                }

                // The AVH, AVF, AV3 and CXA branches repeat the output-module setup, with the "DO"
                // group, type code 1 and the H0007/H0005 status registers. Only the image differs
                // between them.
                if (nodeSelected.Contains("AVH"))
                {
                    Registers = libro.Add_parameters(Registers, "DO", nodeSelected, currentLevelUser, 0);
                    type_module = 1;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\AVH.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = true;
                    ButtonVisibilityRefresh = false;
                    ButtonVisibilityDO = true;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);
                    readRegister();
                    nodo.FirstDigitalStatus = utility.getDecimalsFromHex(registersValue["H0007"]); 
                    nodo.LenghtDigitalStatus = utility.getDecimalsFromHex(registersValue["H0005"]); 
                }
                if (nodeSelected.Contains("AVF"))
                {
                    Registers = libro.Add_parameters(Registers, "DO", nodeSelected, currentLevelUser, 0);
                    type_module = 1;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\AVF.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = true;
                    ButtonVisibilityRefresh = false;
                    ButtonVisibilityDO = true;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);
                    readRegister();
                    nodo.FirstDigitalStatus = utility.getDecimalsFromHex(registersValue["H0007"]); 
                    nodo.LenghtDigitalStatus = utility.getDecimalsFromHex(registersValue["H0005"]); 
                }
                if (nodeSelected.Contains("AV3"))
                {
                    Registers = libro.Add_parameters(Registers, "DO", nodeSelected, currentLevelUser, 0);
                    type_module = 1;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\AV3.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = true;
                    ButtonVisibilityRefresh = false;
                    ButtonVisibilityDO = true;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);
                    readRegister();
                    nodo.FirstDigitalStatus = utility.getDecimalsFromHex(registersValue["H0007"]); 
                    nodo.LenghtDigitalStatus = utility.getDecimalsFromHex(registersValue["H0005"]); 
                }
                if (nodeSelected.Contains("CXA-25"))
                {
                    Registers = libro.Add_parameters(Registers, "DO", nodeSelected, currentLevelUser, 0);
                    type_module = 1;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\Cxa-25P.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = true;
                    ButtonVisibilityRefresh = false;
                    ButtonVisibilityDO = true;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);
                    readRegister();
                    nodo.FirstDigitalStatus = utility.getDecimalsFromHex(registersValue["H0007"]); 
                    nodo.LenghtDigitalStatus = utility.getDecimalsFromHex(registersValue["H0005"]); 
                }
                if (nodeSelected.Contains("CXA-37"))
                {
                    Registers = libro.Add_parameters(Registers, "DO", nodeSelected, currentLevelUser, 0);
                    type_module = 1;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\Cxa-37P.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = true;
                    ButtonVisibilityRefresh = false;
                    ButtonVisibilityDO = true;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);
                    readRegister();
                    nodo.FirstDigitalStatus = utility.getDecimalsFromHex(registersValue["H0007"]); 
                    nodo.LenghtDigitalStatus = utility.getDecimalsFromHex(registersValue["H0005"]); 
                }

                // Analog modules use type code 2. The original name is kept in node, because
                // nodeSelected may be replaced by the analog configuration string for the
                // parameter lookup.
                if (nodeSelected.Contains("-AL"))
                {
                    var node = nodeSelected;
                    // Unless the analog board has been modified locally, the configuration is
                    // queried from the device. The query uses the part of the name after the first
                    // underscore, so for "X_Y" it is "Y". A name with no underscore makes the [1]
                    // index throw, and the catch reports it.
                    if (!modifiedAnalogicBoard)
                    {
                        nodeSelected =
                            utility.check_analog_configuration(serialCommunication, EnableLog,
                                nodeSelected.Split('_')[1]);
                    }

                    // This uses the possibly replaced nodeSelected, so the "ANALOG" parameters
                    // follow the device's reported configuration rather than the tree label.
                    Registers = libro.Add_parameters(Registers, "ANALOG", nodeSelected, currentLevelUser, 0);
                    type_module = 2;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\SDanalog.jpg";
                    Type_node = "Node: " + nodeSelected;
                    // The label shows the tree name, while Type_node above shows the
                    // configuration-derived name.
                    NodeNameLabel = node;
                    ButtonEnabledDO = false;
                    ButtonVisibilityRefresh = true;
                    ButtonVisibilityAN = true;
                    ButtonVisibilityDO = false;

                    Registers = utility.SelectAllRegister(Registers);

                    readRegister();
                    // The tree name is restored. The later checks for "-SL", "CX99" and "CPU" then
                    // test the tree name, and refresh_IO looks the node up by the name the tree
                    // uses.
                    nodeSelected = node;
                }

                // Expansion and bridge modules use group "EXPANSION" and type code 3. refresh_IO
                // builds no grid rows for type 3, so their status grid stays empty.
                if (nodeSelected.Contains("-SL"))
                {
                    Registers = libro.Add_parameters(Registers, "EXPANSION", nodeSelected, currentLevelUser, 0);
                    type_module = 3;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\Seo-espansione.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = false;
                    ButtonVisibilityRefresh = false;
                    ButtonVisibilityDO = false;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);

                    readRegister();
                }                
                if (nodeSelected.Contains("CX99"))
                {
                    Registers = libro.Add_parameters(Registers, "EXPANSION", nodeSelected, currentLevelUser, 0);
                    type_module = 3;
                    DisplayedImagePath = GenericUtility.getCurrentPath() + "\\Images\\Cx99-bridge.jpg";
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = nodeSelected;
                    ButtonEnabledDO = false;
                    ButtonVisibilityRefresh = false;
                    ButtonVisibilityDO = false;
                    ButtonVisibilityAN = false;
                    Registers = utility.SelectAllRegister(Registers);

                    readRegister();
                }

                // The CPU or master node takes its model from the root tree node's name. When
                // several CX0x codes appear in that name, the last match (highest number) wins.
                if (nodeSelected.Contains("CPU") || nodeSelected.Contains("Master"))
                {
                    if (TreeNodes[0].Name.Contains("CX01"))
                    {
                        nodeSelected = "CX01";
                    }

                    if (TreeNodes[0].Name.Contains("CX02"))
                    {
                        nodeSelected = "CX02";
                    }

                    if (TreeNodes[0].Name.Contains("CX03"))
                    {
                        nodeSelected = "CX03";
                    }

                    if (TreeNodes[0].Name.Contains("CX04"))
                    {
                        nodeSelected = "CX04";
                    }

                    if (TreeNodes[0].Name.Contains("CX05"))
                    {
                        nodeSelected = "CX05";
                    }

                    if (TreeNodes[0].Name.Contains("CX06"))
                    {
                        nodeSelected = "CX06";
                    }

                    // Type code 4 is the CPU. refresh_IO adds no grid rows for it, so only the
                    // register table is shown.
                    Registers = libro.Add_parameters(Registers, "CPU", nodeSelected, currentLevelUser, 0);
                    type_module = 4;
                    // Unlike the other branches, the CPU image path comes from utility.GetImage,
                    // based on the model code.
                    DisplayedImagePath = utility.GetImage(nodeSelected);
                    Type_node = "Node: " + nodeSelected;
                    NodeNameLabel = TreeNodes[0].Name;
                    // The model code was needed only for the lookup and the image. nodeSelected is
                    // set back to the full root name, which refresh_IO later uses.
                    nodeSelected = NodeNameLabel;
                    ButtonVisibilityRefresh = false;
                    ButtonVisibilityDO = false;
                    ButtonEnabledDO = false;
                    ButtonVisibilityAN = false;
                    if (ButtonVisibilityLevel2)
                    {
                        ButtonVisibilityHandlePassword = true;
                    }
                    else
                    {
                        ButtonVisibilityHandlePassword = false;
                    }

                    Registers = utility.SelectAllRegister(Registers);
                    // CPU parameters are read first and stored as the only entry in _DataCPU. A
                    // new CommunicationViewModel is then built from them, so it reflects this
                    // selection.
                    dict_param_CPU = serialCommunication.ReadParam_CPU(CPU, EnableLog);
                    _DataCPU.Clear();
                    _DataCPU.Add(dict_param_CPU);
                    comm = new Configuratore_XC3.ViewModel.CommunicationViewModel(_DataCPU, networkSpix, userManagement, serialCommunication, mainViewModel.LoggedUser, mainViewModel);
                    readRegister();
                    // This runs after readRegister, so ReadParamCPU receives the registersValue it
                    // just filled and returns the updated Registers.
                    Registers = nodo.ReadParamCPU(Registers, serialCommunication, CPU, EnableLog, registersValue,
                        Type_node);
                    enableNewPwd = true;
                }


                // Runs for every matched branch and also when no branch matched, using the
                // type_module and nodeSelected set above.
                refresh_IO();
                Cursor = Cursors.Arrow;
            }
            catch (Exception e)
            {
                Cursor = Cursors.Arrow;
                // The error is reported through writeFeedback. The registers and labels already
                // changed before the failure keep their new values.
                writeFeedback = "Error reading the node: " + e.Message;
            }            
        }

        /// <summary>
        /// Joins the two names with an underscore; for example, ("Node", "CX01") gives "Node_CX01".
        /// </summary>
        private string ConcatNodeNameLabel(string nodeName, string selectedNode)
        {
            return string.Concat(nodeName, "_", selectedNode);
        }


        /// <summary>
        /// Reads the I/O status of the selected node and shows it in the status grid
        /// </summary>
        public void refresh_IO()
        {
            // statusGrid is a fresh AnalogValues object for each refresh. Only the analog branch
            // fills it, and it becomes the single entry of statusGridAN.dictAn.
            var utility = new Configuratore_XC3.Model.Common.Class_utility();
            var statusGrid = new AnalogValues();
            try
            {
                // The analog table is cleared before getStatusNode, which receives it together
                // with the DI and DO tables and fills them for nodeSelected.
                StatusTableAnalog.Clear();
                var val =_treeUtils.getStatusNode(statusTableDI, statusTableDO, StatusTableAnalog, nodeSelected,
                        Items, Items2,
                        ItemsAn, nodo, serialCommunication, networkSpix, headerAN1, headerAN2, Channel0Analog,
                        Channel1Analog);

                // Item1 is the index of the selected node as returned by getStatusNode, and Item2
                // carries the bit offsets used for the offset message.
                Num_index_sel_node = val.Item1;

                // The grid is cleared every time, so module types 3 and 4, which match none of the
                // branches below, end up with an empty grid.
                StatusGrid.Clear();

                // Input modules (type 0) show the NbitII offset. Every other type, including
                // analog, expansion and CPU, shows NbitOI.
                if (type_module == 0) message_offset = "Offset: " + val.Item2.NbitII;
                else message_offset = "Offset: " + val.Item2.NbitOI;

                if (type_module == 0)
                {
                    // Each input channel becomes its own grid row holding a single cell. The cell
                    // is keyed by the channel name and holds the picture string from the first
                    // entry of that StatusTableDI row; hit testing is turned off, so it cannot be
                    // clicked.
                    for (var i = 0; i < StatusTableDI.Count; i++)
                    {
                        var statusGridDi = new ClassStatusGrid();
                        statusGridDi.IsHitEnable = false;
                        statusGridDi.dictIN = new Dictionary<Class_DigitalInput, string>
                        {
                            {new Class_DigitalInput() {Name = StatusTableDI[i][0].Name}, StatusTableDI[i][0].PictureString}
                        };
                        statusGridDi.tipo = "IN";
                        StatusGrid.Add(new List<ClassStatusGrid>
                        {
                            statusGridDi
                        });
                    }

                }

                if (type_module == 1)
                {
                    // Same layout as the input rows, built from StatusTableDO and tagged "OUT".
                    // These cells are not clickable either.
                    for (var i = 0; i < StatusTableDO.Count; i++)
                    {
                        var statusGridDo = new ClassStatusGrid();
                        statusGridDo.IsHitEnable = false;
                        statusGridDo.dictOUT = new Dictionary<Class_DigitalOutput, string>
                        {
                            {new Class_DigitalOutput() {Name = StatusTableDO[i][0].Name}, StatusTableDO[i][0].PictureString}
                        };
                        statusGridDo.tipo = "OUT";
                        StatusGrid.Add(new List<ClassStatusGrid>
                        {
                            statusGridDo
                        });
                    }

                }

                if (type_module == 2)
                {
                    // The analog cell reuses the statusGridAN field rather than a new object, and
                    // it is the only cell with hit testing turned on.
                    statusGridAN.IsHitEnable = true;
                    var analogReadValues = new AnalogReadValues();
                    // The global edit flags for each channel are copied onto this refresh's
                    // AnalogValues object before it is handed to the conversion call.
                    statusGrid.EnableEditGridAN1 = EnableEditGridAN1Glob;
                    statusGrid.EnableEditGridAN2 = EnableEditGridAN2Glob;

                    // dictAn is replaced with a new list holding one entry, so analog values from
                    // an earlier refresh are not kept.
                    statusGridAN.dictAn = new List<AnalogValues>();
                    statusGridAN.dictAn.Add(statusGrid);
                    var val1 = new List<string>();
                    Tuple<string, string> val2 = null;

                    // The channel labels, the registers, the analog status table, the headers and
                    // the stored channel values go in. The conversion works on the statusGrid
                    // object that was added to dictAn above.
                    val2 = utility.getMeasureConvertedAN(Channel0Analog, Channel1Analog, val1, Registers, StatusTableAnalog, headerAN1, headerAN2, statusGrid, valoreCH1, valoreCH2);
                    
                    statusGridAN.tipo = "AN";
                    StatusGrid.Add(new List<ClassStatusGrid>
                    {
                        statusGridAN
                    });

                }
            }
            catch (Exception e)
            {
                // After an error the grid is emptied, so no partly built set of rows is shown.
                StatusGrid.Clear();
                writeFeedback = "Error reading the I/O status: " + e.Message;
            }
        }

        /// <summary>
        /// Reads the current register values for the selected node through nodo. The result
        /// replaces both Registers and registersValue, and the values are then converted for
        /// display.
        /// </summary>
        public void readRegister()
        {
            // Cleared before the read and passed to nodo.readRegister as the write flag, so this
            // is a read-only pass.
            enableWrite = false;

            Tuple<ObservableCollection<System.Collections.Generic.List<Register>>, System.Collections.Generic.Dictionary<string, string>> res = null;
            // Emptied before the read, so a key left over from a previously selected node cannot
            // satisfy the H000x lookups in handle_selection_tree.
            registersValue.Clear();

            res = nodo.readRegister(Registers, registersValue, serialCommunication, _selected_object, currentLevelUser, EnableLog, enableWrite);

            // Both collections are replaced with the returned ones, so callers must read Registers
            // and registersValue again after this call rather than keep earlier references.
            Registers = res.Item1;
            registersValue = res.Item2;

            // Runs last, because it works on the values just read.
            HexToHumanReadable();
        }



    }
}
