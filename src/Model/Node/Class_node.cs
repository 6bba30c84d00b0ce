/*
 * Register address tables for each device family, a bit set of register groups, and a struct
 * carrying one register exchange. Every family enum begins at eKreg_common.INTERNAL_REGISTERS, so
 * addresses 0 to 9 form a header common to all nodes and each family's own registers follow from
 * 10. REGISTERS_NUMBER in each family is one past its last internal register, and SDO and X2P add
 * 32 mapping registers from 50. The same member name can sit at different addresses in different
 * families, so an address only has meaning together with the enum of its node type.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Runtime.CompilerServices;
using GenericNet.ViewModel;
using Configuratore_XC3.Model.Common;

namespace GenericNet.Model.Node
{
    public partial class Class_node
    {
        #region definizioni enumerativi             

        /// <summary>
        /// Each member is a distinct bit (1, 2, 4, 16), so groups can be combined with | and tested
        /// with &amp;; the value 8 has no member. Without a [Flags] attribute, ToString on a
        /// combination prints the number rather than the names.
        /// </summary>
        public enum EN_NODEREGS_Flags
        {
            NetSpixReg = 1,
            StatusReg = 2,
            ConfigReg = 4,
            CalibRegs = 0x10
        }

        /// <summary>
        /// Plain value fields only; assigning it to a variable copies every field, so edits to that
        /// copy do not reach the original.
        /// </summary>
        public struct StrNodoRegValues
        {
            public int NodeIdx;
            public int Nreg;
            public int status;
            public int Add;
            public int RegN;
            public int RegVal;
            public Boolean WriteEnable;
        }

        // definizione dei registri di gestione per la MST
        public enum eKreg_common
        {
            /// <summary>
            /// Header registers 0 to 9 exist for every node type; the family enums below do not
            /// repeat them and start after them.
            /// </summary>
            K_TBL_REG_ID = 0,
            K_TBL_REG_ADDRESS_DEVICE = 1,
            K_TBL_REG_NETWORK_ID = 2,
            K_TBL_REG_NADDR_SIZE = 3,
            K_TBL_REG_NBIT_IN = 4,
            K_TBL_REG_NBIT_OUT = 5,
            K_TBL_REG_NBIT_IN_OFFSET = 6,
            K_TBL_REG_NBIT_OUT_OFFSET = 7,
            K_TBL_REG_STATUS = 8,
            K_TBL_REG_HWFW_REV = 9,
            /// <summary>
            /// Has no explicit value, so it is 10, one past K_TBL_REG_HWFW_REV; every family enum
            /// starts here, so inserting a header register above would shift all of them.
            /// </summary>
            INTERNAL_REGISTERS,
            /// <summary>
            /// Fixed start of the mapping block; an internal block growing to 50 would give two
            /// members the same value, which C# accepts without error.
            /// </summary>
            IOMATRIX_REGISTERS = 50,
            /// <summary>
            /// A count, not an address: 32 mapping registers at 50 to 81, matching
            /// K_TBL_MAPPING_CHANNEL_0 to _31 in the SDO and X2P enums.
            /// </summary>
            IOMATRIX_REGISTERS_N = 32
        };


        public enum eKreg_DUMMY
        {
            /// <summary>
            /// DUMMY has no registers of its own, so its count equals the header size, 10.
            /// </summary>
            REGISTERS_NUMBER = (int)eKreg_common.INTERNAL_REGISTERS,
        };

        //******************************************************************
        // definizione dei registri per qualsiasi tipo di SDI
        public enum eKreg_SDI
        {
            /// <summary>
            /// SDI internal registers occupy addresses 10 to 22.
            /// </summary>
            K_TBL_SPIX_REG = (int)eKreg_common.INTERNAL_REGISTERS,     
            K_TBL_SPIX_STATUS,                                   
            K_TBL_LOW_P24,
            K_TBL_SLAVE_ANTIBOUNCING_TIME,                        
            K_TBL_SLAVE_EXTENSION_TIME,                           
            K_TBL_SLAVE_RESERVE1,                                  
            K_TBL_SLAVE_RESERVE2,                                  
            K_TBL_SLAVE_INPUTS_1,                                  
            K_TBL_SLAVE_INPUTS_2,                                  
            K_TBL_SLAVE_SPECIAL_STATUS,                           
            K_TBL_P24_VALUE,                                       
            K_TBL_M24_1_VALUE,                                    
            K_TBL_M24_2_VALUE,                                    
            /// <summary>
            /// Equals 23, one past K_TBL_M24_2_VALUE.
            /// </summary>
            REGISTERS_NUMBER
        };
        //******************************************************************

        // definizione dei registri per qualsiasi tipo di SDO
        public enum eKreg_SDO
        {
            K_TBL_SPIX_REG = (int)eKreg_common.INTERNAL_REGISTERS,      
            K_TBL_SPIX_STATUS,                                    
            K_TBL_LOW_P24,                                         
            /// <summary>
            /// From here the SDO layout departs from SDI, so K_TBL_P24_VALUE is 18 here but 20 for
            /// SDI.
            /// </summary>
            K_TBL_PWM_DUTY_CYTCLE,                                
            K_TBL_SLAVE_FAILSAFE_0,                               
            K_TBL_SLAVE_FAILSAFE_1,                                
            K_TBL_SLAVE_FAILSAFE_2,                                
            K_TBL_SLAVE_FAILSAFE_3,                                
            K_TBL_P24_VALUE,                                       
            K_TBL_M24_1_VALUE,                                    
            K_TBL_M24_2_VALUE,                                    
            /// <summary>
            /// Equals 21; declared before the mapping block, so it counts only internal registers
            /// and excludes the 32 channels.
            /// </summary>
            REGISTERS_NUMBER,

            /// <summary>
            /// Restarts numbering at 50, so channel n is at 50 + n; channel 31 is 81.
            /// </summary>
            K_TBL_MAPPING_CHANNEL_0 = (int)eKreg_common.IOMATRIX_REGISTERS,
            K_TBL_MAPPING_CHANNEL_1,
            K_TBL_MAPPING_CHANNEL_2,
            K_TBL_MAPPING_CHANNEL_3,
            K_TBL_MAPPING_CHANNEL_4,
            K_TBL_MAPPING_CHANNEL_5,
            K_TBL_MAPPING_CHANNEL_6,
            K_TBL_MAPPING_CHANNEL_7,
            K_TBL_MAPPING_CHANNEL_8,
            K_TBL_MAPPING_CHANNEL_9,
            K_TBL_MAPPING_CHANNEL_10,
            K_TBL_MAPPING_CHANNEL_11,
            K_TBL_MAPPING_CHANNEL_12,
            K_TBL_MAPPING_CHANNEL_13,
            K_TBL_MAPPING_CHANNEL_14,
            K_TBL_MAPPING_CHANNEL_15,
            K_TBL_MAPPING_CHANNEL_16,
            K_TBL_MAPPING_CHANNEL_17,
            K_TBL_MAPPING_CHANNEL_18,
            K_TBL_MAPPING_CHANNEL_19,
            K_TBL_MAPPING_CHANNEL_20,
            K_TBL_MAPPING_CHANNEL_21,
            K_TBL_MAPPING_CHANNEL_22,
            K_TBL_MAPPING_CHANNEL_23,
            K_TBL_MAPPING_CHANNEL_24,
            K_TBL_MAPPING_CHANNEL_25,
            K_TBL_MAPPING_CHANNEL_26,
            K_TBL_MAPPING_CHANNEL_27,
            K_TBL_MAPPING_CHANNEL_28,
            K_TBL_MAPPING_CHANNEL_29,
            K_TBL_MAPPING_CHANNEL_30,
            K_TBL_MAPPING_CHANNEL_31             
        };
        //******************************************************************

        // definizione dei registri per qualsiasi tipo di SAI
        public enum eKreg_SAIO
        {
            /// <summary>
            /// SAIO internal registers run from 10 to 39.
            /// </summary>
            K_TBL_SPIX_REG = (int)eKreg_common.INTERNAL_REGISTERS,      // registro principale di stato del dispositivo
            K_TBL_SPIX_STATUS,                                     // solo per alcuni tipi di dispositivi indica dealarmi
            K_TBL_LOW_P24,
            K_TBL_SLAVE_ANO0_CFG,                                  
            K_TBL_SLAVE_ANO1_CFG,                                  
            K_TBL_SLAVE_ANI0_CFG,                                  
            K_TBL_SLAVE_ANI1_CFG,                                              
            K_TBL_SLAVE_FAILSAFE_0,                                
            K_TBL_SLAVE_FAILSAFE_1,                                
            K_TBL_P24_VALUE,                                       // Condition  Standard
            K_TBL_M24_1_VALUE,                                     
            K_TBL_M24_2_VALUE,                                     
            K_TBL_SLAVE_SPECIAL_STATUS0,
            K_TBL_SLAVE_SPECIAL_STATUS1,
            /// <summary>
            /// Block 24 to 39 holds four registers (Vcoef, Voff, Ccoef, Coff) for each of ANO0,
            /// ANO1, ANI0, ANI1 in that order, so Vcoef of the k-th is 24 + 4k; ANI0 gives 32.
            /// </summary>
            K_TBL_SLAVE_ANO0_Vcoef,                                  
            K_TBL_SLAVE_ANO0_Voff,                                 
            K_TBL_SLAVE_ANO0_Ccoef,                                  
            K_TBL_SLAVE_ANO0_Coff,                                  
            K_TBL_SLAVE_ANO1_Vcoef,                                  
            K_TBL_SLAVE_ANO1_Voff,                                 
            K_TBL_SLAVE_ANO1_Ccoef,                                 
            K_TBL_SLAVE_ANO1_Coff,                                  
            K_TBL_SLAVE_ANI0_Vcoef,                                 
            K_TBL_SLAVE_ANI0_Voff,                                 
            K_TBL_SLAVE_ANI0_Ccoef,                                 
            K_TBL_SLAVE_ANI0_Coff,                                  
            K_TBL_SLAVE_ANI1_Vcoef,                                 
            K_TBL_SLAVE_ANI1_Voff,                                  
            K_TBL_SLAVE_ANI1_Ccoef,                                  
            K_TBL_SLAVE_ANI1_Coff,                                  
            /// <summary>
            /// Equals 40, the largest internal count here, still below the mapping start of 50.
            /// </summary>
            REGISTERS_NUMBER
        };


        public enum eKreg_MST
        {
            /// <summary>
            /// MST bus settings take addresses 10 to 13, so REGISTERS_NUMBER is 14.
            /// </summary>
            K_TBL_BUS_SPEED = (int)eKreg_common.INTERNAL_REGISTERS,
            K_TBL_BUS_MODE,
            K_TBL_BUS_MODEINP,
            K_TBL_BUS_MODEOUT,
           REGISTERS_NUMBER
        };

        #endregion

        public enum eKreg_SEO
        {
            /// <summary>
            /// SEO and SEX share this layout, 10 to 13, so K_TBL_P24_VALUE is 13 in both and
            /// REGISTERS_NUMBER is 14.
            /// </summary>
            K_TBL_SPIX_REG = (int)eKreg_common.INTERNAL_REGISTERS,      // registro principale di stato del dispositivo
            K_TBL_SPIX_STATUS,                                   // solo per alcuni tipi di dispositivi indica dealarmi
            K_TBL_LOW_P24,
            K_TBL_P24_VALUE,                                       // Condition  Standard
            REGISTERS_NUMBER,

        };

        /// <summary>
        /// Same numbering as eKreg_SEO, member for member.
        /// </summary>
        public enum eKreg_SEX
        {
            K_TBL_SPIX_REG = (int)eKreg_common.INTERNAL_REGISTERS,      // registro principale di stato del dispositivo
            K_TBL_SPIX_STATUS,                                   // solo per alcuni tipi di dispositivi indica dealarmi
            K_TBL_LOW_P24,
            K_TBL_P24_VALUE,                                       // Condition  Standard
            REGISTERS_NUMBER,

        };

        public enum eKreg_X2P
        {
            /// <summary>
            /// X2P repeats the SDO addresses 10 to 20 exactly, then adds three registers.
            /// </summary>
            K_TBL_SPIX_REG = (int)eKreg_common.INTERNAL_REGISTERS,      // registro principale di stato del dispositivo
            K_TBL_SPIX_STATUS,                                   // solo per alcuni tipi di dispositivi indica dealarmi
            K_TBL_LOW_P24,
            K_TBL_PWM_DUTY_CYTCLE,                               // duty cycle PWM in percentuale con range 0..100          
            K_TBL_SLAVE_FAILSAFE_0,                                           
            K_TBL_SLAVE_FAILSAFE_1,
            K_TBL_SLAVE_FAILSAFE_2,
            K_TBL_SLAVE_FAILSAFE_3,
            K_TBL_P24_VALUE,                                       // Condition  Standard
            K_TBL_M24_1_VALUE,
            K_TBL_M24_2_VALUE,
            /// <summary>
            /// These take 21 to 23, after K_TBL_M24_2_VALUE at 20, so REGISTERS_NUMBER becomes 24.
            /// </summary>
            K_TBL_PWM_DUTY_CYCLE_VNQ,
            K_TBL_ACTIVATION_TIME,
            K_TBL_PWM_FREQ,
            REGISTERS_NUMBER,
            /// <summary>
            /// Same 50-based channel block as SDO, channel n at 50 + n.
            /// </summary>
            K_TBL_MAPPING_CHANNEL_0 = (int)eKreg_common.IOMATRIX_REGISTERS,
            K_TBL_MAPPING_CHANNEL_1,
            K_TBL_MAPPING_CHANNEL_2,
            K_TBL_MAPPING_CHANNEL_3,
            K_TBL_MAPPING_CHANNEL_4,
            K_TBL_MAPPING_CHANNEL_5,
            K_TBL_MAPPING_CHANNEL_6,
            K_TBL_MAPPING_CHANNEL_7,
            K_TBL_MAPPING_CHANNEL_8,
            K_TBL_MAPPING_CHANNEL_9,
            K_TBL_MAPPING_CHANNEL_10,
            K_TBL_MAPPING_CHANNEL_11,
            K_TBL_MAPPING_CHANNEL_12,
            K_TBL_MAPPING_CHANNEL_13,
            K_TBL_MAPPING_CHANNEL_14,
            K_TBL_MAPPING_CHANNEL_15,
            K_TBL_MAPPING_CHANNEL_16,
            K_TBL_MAPPING_CHANNEL_17,
            K_TBL_MAPPING_CHANNEL_18,
            K_TBL_MAPPING_CHANNEL_19,
            K_TBL_MAPPING_CHANNEL_20,
            K_TBL_MAPPING_CHANNEL_21,
            K_TBL_MAPPING_CHANNEL_22,
            K_TBL_MAPPING_CHANNEL_23,
            K_TBL_MAPPING_CHANNEL_24,
            K_TBL_MAPPING_CHANNEL_25,
            K_TBL_MAPPING_CHANNEL_26,
            K_TBL_MAPPING_CHANNEL_27,
            K_TBL_MAPPING_CHANNEL_28,
            K_TBL_MAPPING_CHANNEL_29,
            K_TBL_MAPPING_CHANNEL_30,
            K_TBL_MAPPING_CHANNEL_31,
        };
    }
}
