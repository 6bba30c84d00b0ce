/*
 * Sends operator-entered analog output values for the selected node over the serial link, and
 * saves the CPU password. WriteAnalogChannels reads each channel's mode from Channel0Analog and
 * Channel1Analog, finds that channel's resolution in the Registers table, and scales the value
 * typed in the status grid to a raw count. It then sends that count with cmd_IOWriteOut.
 * getBitSizeOffset reads the node's ADC/DAC configuration words to give the bit position at which
 * channel 1 is written. The nested ClassStatusGrid and AnalogValues types hold the grid rows the
 * UI binds to. AnalogValues.header1 and header2 carry the channel 0 and channel 1 values read
 * here.
 */
using log4net;
using Configuratore_CX3.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using System.Windows.Forms.VisualStyles;
using System.Diagnostics;
using Configuratore_XC3.ViewModel;
using System.Windows;
using Configuratore_XC3;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.Node;
using Configuratore_XC3.Model.Common;
using System.Reflection;
using GenericNet.Model.Network;
using GenericNet.Model.Tree;
using System.Windows.Threading;
using Microsoft.Win32;


namespace GenericNet.ViewModel
{
    public partial class HomeViewModel : ObservableObject, IPageViewModel
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection, so log lines from
        /// every part of HomeViewModel share one logger.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static object refreshTreeLock = new object();
        



        /// <summary>
        /// Each channel/mode pair is checked in its own block, and within a block the 12-bit and
        /// 8-bit paths are tested separately. A value that fails its range check shows a warning
        /// and sends nothing for that channel, while the other channel's block still runs.
        /// </summary>
        public void WriteAnalogChannels()
        {
            List<string> LadderCX3 = new List<string>();
            Class_utility utility = new Class_utility();
            double outputAnalog = 0;
            string analogValuetoSend = "";
            // The offset is the bit width of the channel 0 field, so channel 1 is written just
            // after it at NbitOI + offset.
            int offset = getBitSizeOffset();
            // Auto refresh is switched off before writing and is not switched back on in this
            // method.
            this.AutoRefreshStatus = false;
            this.writeFeedback = "";
            logger.Debug("Calculating measurements from Analogic node...");
            // When exactly one channel is an output, channel 1 has no channel 0 field in front of
            // it. For example, with channel 0 an input and channel 1 "OUT 0-10", channel 1 is
            // written at NbitOI itself.
            if (Channel0Analog.Contains("OUT") && !Channel1Analog.Contains("OUT") || !Channel0Analog.Contains("OUT") && Channel1Analog.Contains("OUT"))
            {
                /// we do not have offset in this case
                offset = 0;
            }
            if (Channel0Analog.Contains("OUT 0-10"))
            {
                // LadderCX3 keeps growing across blocks, so when both channels are outputs the
                // channel 1 search receives both names. Only the key of the current block is read
                // from the result.
                LadderCX3.Add("H000D");
                /// SEARCH DIM REGISTER
                var Cx3Dict = utility.searchRegisters(LadderCX3, Registers);

                ///analog output 12 bit 
                if (Registers[Cx3Dict["H000D"]+4][0].value.Contains("12"))
                {
                    // The resolution text sits four entries after the H000D row in Registers, and
                    // text containing "12" selects this path. header1 holds the channel 0 value.
                    analogValuetoSend = this.StatusGrid[0][0].dictAn[0].header1;
                    // The 12-bit count is multiplied by 16, which places it in the upper 12 bits
                    // of the 16-bit field. For example, 5 V gives 5*4095/10 = 2047.5, and
                    // 2047.5*16 = 32760; 10 V gives 65520.
                    outputAnalog = Convert.ToInt32((Convert.ToDouble(analogValuetoSend) * 4095 / 10) *16); // conversion 0-10V in 12bit value!
                    if (Convert.ToDouble(analogValuetoSend) < 0 || Convert.ToDouble(analogValuetoSend) > 10)
                    {
                        MessageBox.Show("Warning: Insert a valid value in range!");
                    }

                    else
                    {
                        //Ch0
                        serialCommunication.cmd_IOWriteOut(EnableLog, outputAnalog, this._treeUtils.NbitOI, 16);
                        this.writeFeedback = "The outputs of voltage have been succesfully overwritten";
                        StartTimerResetWriteRegResult();
                    }
                }

                /// analog output 8 bit
                if (Registers[Cx3Dict["H000D"] + 4][0].value.Contains("8"))
                {
                    analogValuetoSend = this.StatusGrid[0][0].dictAn[0].header1;
                    // For 8 bits no shift is applied. For example, 5 V gives 127.5, which
                    // Convert.ToInt32 rounds to the even value 128, and 10 V gives 255.
                    outputAnalog = Convert.ToInt32(Convert.ToDouble(analogValuetoSend) * 255 / 10); // conversion 0-10V in 8bit value!
                    if(Convert.ToDouble(analogValuetoSend) < 0 || Convert.ToDouble(analogValuetoSend) > 10)
                    {
                        MessageBox.Show("Warning: Insert a valid value in range!");
                    }
                    else
                    {
                        //Ch0
                        serialCommunication.cmd_IOWriteOut(EnableLog, outputAnalog, this._treeUtils.NbitOI, 8);
                        this.writeFeedback = "The outputs of voltage have been succesfully overwritten";
                        StartTimerResetWriteRegResult();
                    }
                } 
                

            }
            if (Channel1Analog.Contains("OUT 0-10"))
            {
                LadderCX3.Add("H000E");
                /// SEARCH DIM REGISTER
                var Cx3Dict = utility.searchRegisters(LadderCX3, Registers);

                ///analog output 12 bit 
                if (Registers[Cx3Dict["H000E"] + 4][0].value.Contains("12"))
                {
                    // header2 holds the channel 1 value, which is written at NbitOI + offset so
                    // that it follows the channel 0 field.
                    analogValuetoSend = this.StatusGrid[0][0].dictAn[0].header2;
                    outputAnalog = Convert.ToInt32((Convert.ToDouble(analogValuetoSend) * 4095 / 10) *16); // conversion 0-10V in 12bit value!
                    if (Convert.ToDouble(analogValuetoSend) < 0 || Convert.ToDouble(analogValuetoSend) > 10)
                    {
                        MessageBox.Show("Warning: Insert a valid value in range!");
                    }
                    else
                    {
                        //Ch1
                        serialCommunication.cmd_IOWriteOut(EnableLog, outputAnalog, this._treeUtils.NbitOI + offset, 16);
                        this.writeFeedback = "The outputs of voltage have been succesfully overwritten";
                        StartTimerResetWriteRegResult();
                    }
                }
                
                /// analog output 8 bit
                if (Registers[Cx3Dict["H000E"] + 4][0].value.Contains("8"))
                {
                    analogValuetoSend = this.StatusGrid[0][0].dictAn[0].header2;
                    outputAnalog = Convert.ToInt32(Convert.ToDouble(analogValuetoSend) * 255/ 10); // conversion 0-10V in 8bit value!
                    if (Convert.ToDouble(analogValuetoSend) < 0 || Convert.ToDouble(analogValuetoSend) > 10)
                    {
                        MessageBox.Show("Warning: Insert a valid value in range!");
                    }
                    else
                    {
                        //Ch1
                        serialCommunication.cmd_IOWriteOut(EnableLog, outputAnalog, this._treeUtils.NbitOI + offset, 8);
                        this.writeFeedback = "The outputs of voltage have been succesfully overwritten";
                        StartTimerResetWriteRegResult();
                    }
                }
                   


            }
            if (Channel0Analog.Contains("OUT 4-20"))
            {
                LadderCX3.Add("H000D");
                /// SEARCH DIM REGISTER
                var Cx3Dict = utility.searchRegisters(LadderCX3, Registers);

                ///analog output 12 bit 
                if (Registers[Cx3Dict["H000D"] + 4][0].value.Contains("12"))
                {
                    // Current is mapped from 4–20 mA onto 0–4095 and then shifted by 16. For
                    // example, 12 mA gives (12-4)*4095/16 = 2047.5, which becomes 32760.
                    analogValuetoSend = this.StatusGrid[0][0].dictAn[0].header1;
                    // conversion 4-20mA in 12bit value!
                    outputAnalog = Convert.ToInt32(((Convert.ToDouble(analogValuetoSend)-4  )* 4095 / 16) * 16); 
                    // The range check for current is 4 to 20 mA, not 0 to 10.
                    if (Convert.ToDouble(analogValuetoSend) < 4 || Convert.ToDouble(analogValuetoSend) > 20)
                    {
                        MessageBox.Show("Warning: Insert a valid value in range!");
                    }
                    else
                    {
                        //Ch0
                        serialCommunication.cmd_IOWriteOut(EnableLog, outputAnalog, this._treeUtils.NbitOI, 16);
                        this.writeFeedback = "The outputs of current have been succesfully overwritten";
                        StartTimerResetWriteRegResult();
                    }
                }


                /// analog output 8 bit
                if (Registers[Cx3Dict["H000D"] + 4][0].value.Contains("8"))
                {
                    analogValuetoSend = this.StatusGrid[0][0].dictAn[0].header1;
                    // For 8-bit current, 4 mA gives 0 and 20 mA gives 255, while 12 mA gives
                    // 127.5, which rounds to 128.
                    outputAnalog =Convert.ToInt32((Convert.ToDouble(analogValuetoSend) - 4) * 255 / 16); // conversion 4-20mA in 8bit value!
                    if (Convert.ToDouble(analogValuetoSend) < 4 || Convert.ToDouble(analogValuetoSend) > 20)
                    {
                        MessageBox.Show("Warning: Insert a valid value in range!");
                    }
                    else
                    {
                        //Ch0
                        serialCommunication.cmd_IOWriteOut(EnableLog, outputAnalog, this._treeUtils.NbitOI, 8);
                        this.writeFeedback = "The outputs of current have been succesfully overwritten";
                        StartTimerResetWriteRegResult();
                    }
                }

            }
            if (Channel1Analog.Contains("OUT 4-20"))
            {
                LadderCX3.Add("H000E");
                /// SEARCH DIM REGISTER
                var Cx3Dict = utility.searchRegisters(LadderCX3, Registers);

                ///analog output 12 bit 
                if (Registers[Cx3Dict["H000E"] + 4][0].value.Contains("12"))
                {
                    // This is the channel 1 current path, using the same scaling as channel 0 but
                    // written after the channel 0 field.
                    analogValuetoSend = this.StatusGrid[0][0].dictAn[0].header2;
                    // conversion 4-20mA in 12bit value!
                    outputAnalog = Convert.ToInt32(((Convert.ToDouble(analogValuetoSend) - 4) * 4095 / 16) * 16);
                    if (Convert.ToDouble(analogValuetoSend) < 4 || Convert.ToDouble(analogValuetoSend) > 20)
                    {
                        MessageBox.Show("Warning: Insert a valid value in range!");
                    }
                    else
                    {
                        //Ch1
                        serialCommunication.cmd_IOWriteOut(EnableLog, outputAnalog, this._treeUtils.NbitOI + offset, 16);
                        this.writeFeedback = "The outputs of current have been succesfully overwritten";
                        StartTimerResetWriteRegResult();
                    }
                }


                /// analog output 8 bit
                if (Registers[Cx3Dict["H000E"] + 4][0].value.Contains("8"))
                {
                    analogValuetoSend = this.StatusGrid[0][0].dictAn[0].header2;
                    outputAnalog = Convert.ToInt32((Convert.ToDouble(analogValuetoSend) - 4) * 255 / 16); // conversion 4-20mA in 8bit value!
                    if (Convert.ToDouble(analogValuetoSend) < 4 || Convert.ToDouble(analogValuetoSend) > 20)
                    {
                        MessageBox.Show("Warning: Insert a valid value in range!");
                    }
                    else
                    {
                        //Ch1
                        serialCommunication.cmd_IOWriteOut(EnableLog, outputAnalog, this._treeUtils.NbitOI + offset, 8);
                        this.writeFeedback = "The outputs of current have been succesfully overwritten";
                        StartTimerResetWriteRegResult();
                    }
                }



            }

            // This line is logged after all blocks, even when a range warning stopped a write.
            logger.Debug("Analogic measurements are shown");



        }
        /// <summary>
        /// Bit 0x8000 marks the configuration word as carrying a resolution: with 0x4000 also set
        /// the result is 16, with 0x2000 set it is 12, and otherwise it is 8. For example, 0xA000
        /// gives 12. A word without 0x8000 gives 8, and a zero word leaves the result untouched.
        /// </summary>
        public int getBitSizeOffset()
        {
            int offset = 0;
            // nodeSelected must contain an underscore followed by a number, which is used as the
            // index into networkSpix.spix. Otherwise Split/Convert throws an
            // IndexOutOfRangeException or a FormatException.
            int i = Convert.ToInt32(this.nodeSelected.Split('_')[1]);
            /// first Analog input register Analog resolution (8-12-16 bit)
            if (this.networkSpix.spix[i].ADC0_CFG != 0 )
            { 
                if ((this.networkSpix.spix[i].ADC0_CFG & 0x8000) == 0x8000)
                {
                    if ((this.networkSpix.spix[i].ADC0_CFG & 0x4000) == 0x4000)
                    {
                        offset = 16;
                    }
                    else if ((this.networkSpix.spix[i].ADC0_CFG & 0x2000) == 0x2000)
                    {
                        offset = 12;
                    }
                    else
                        offset = 8;
                }
                else offset = 8;
            }
            /// second Analog input register Analog resolution (8-12-16 bit)
            if (this.networkSpix.spix[i].DAC0_CFG != 0 )
            {
                // A nonzero DAC0_CFG overrides whatever the ADC0_CFG check set. For example,
                // ADC0_CFG 0xA000 and DAC0_CFG 0xC000 give 16.
                if ((this.networkSpix.spix[i].DAC0_CFG & 0x8000) == 0x8000) 
                {
                    if ((this.networkSpix.spix[i].DAC0_CFG & 0x4000) == 0x4000)
                    {
                        offset = 16;
                    }
                    else if((this.networkSpix.spix[i].DAC0_CFG & 0x2000) == 0x2000)
                    {
                        offset = 12;
                    }
                    else
                        offset = 8;
                }
                else offset = 8;
            }
            // The method returns 0 only when both configuration words are zero.
            return offset;
        }

        /// <summary>
        /// The password is written through Class_utility using the CPU parameter dictionary, the
        /// serial link and the log flag.
        /// </summary>
        public void SavePassword()
        {
            Class_utility utility = new Class_utility();
            logger.Debug("Changin password...");
            // An empty password only closes the popup and warns the user; execution continues, so
            // the empty value is still saved when CPU parameters exist.
            if (Pwd_register == "")
            {
                this.HandlePwdIsOpen = false;
                MessageBox.Show("WARNING: The password field is empty, no password will be required for the login");

            }
            // Without CPU parameters nothing is saved and no confirmation is shown. In that case
            // the popup stays open unless the password was empty.
            if (dict_param_CPU != null)
            {
                utility.SavePassword(this.dict_param_CPU, this.CPU, this.serialCommunication, this.Pwd_register, this.EnableLog);

                this.HandlePwdIsOpen = false;
                MessageBox.Show("The password has been changed");
                logger.Debug("The password has been changed");
            }




        }
        /// <summary>
        /// One row of the status grid: the digital input and output maps, the analog values and
        /// display strings. Only IsHitEnable, Ch0Name and Ch1Name notify the UI when changed.
        /// </summary>
        public class ClassStatusGrid : ObservableObject 
        {
            /// <summary>
            /// These backing fields are public, so assigning them directly skips the change
            /// notification raised by the matching properties.
            /// </summary>
            public bool _IsHitEnable = true;
            public string _ch0Name = "";
            public string _ch1Name = "";
            /// <summary>
            /// Replacing these auto-properties raises no change event, so a bound view only sees
            /// new collections when the row is rebuilt or another change refreshes it.
            /// </summary>
            public Dictionary<Class_DigitalInput, string> dictIN { get; set; }
            public Dictionary<Class_DigitalOutput, string> dictOUT { get; set; }
            public List<AnalogValues> dictAn { get; set; }
            public string Offset { get; set; }
            public string Measured { get; set; }
            public string PictureString { get; set; }
            public string tipo { get; set; }
            public bool IsHitEnable
            {
                get
                {
                    return this._IsHitEnable;
                }
                set
                {
                    this._IsHitEnable = value;
                    this.RaisePropertyChangedEvent("IsHitEnable");
                }
            }
            public string Ch0Name
            {
                get
                {
                    return this._ch0Name;
                }
                set
                {
                    this._ch0Name = value;
                    // The event name must match the property name exactly, or bindings to Ch0Name
                    // will not update.
                    this.RaisePropertyChangedEvent("Ch0Name");
                }
            }
            public string Ch1Name
            {
                get
                {
                    return this._ch1Name;
                }
                set
                {
                    this._ch1Name = value;
                    this.RaisePropertyChangedEvent("Ch1Name");
                }
            }

        }

        /// <summary>
        /// Holds the text of the two analog channels: header1 is channel 0 and header2 is channel
        /// 1, as read by WriteAnalogChannels.
        /// </summary>
        public class AnalogValues : ObservableObject
        {
            public string _header1;
            public string _header2;
            public string header1
            { 
                get
                {
                    return this._header1;
                }
                set
                {
                    this._header1 = value;
                    this.RaisePropertyChangedEvent("header1");
                }
            }
            public string header2 
            
            {
                get
                {
                    return this._header2;
                }
                set
                {
                    this._header2 = value;
                    this.RaisePropertyChangedEvent("header2");
                }
            }
            /// <summary>
            /// These edit flags are plain auto-properties, so changing them after binding does not
            /// refresh the view.
            /// </summary>
            public bool EnableEditGridAN1 { get; set; }
            public bool EnableEditGridAN2 { get; set; }
         


        }

        public class temp_values
        {
            public string value_xml { get; set; }
        }

    }
}
