/*
 * Builds the register tables of one network node: three parallel arrays that hold, for each
 * register index, a description string, a 16-bit value and a 16-bit flag word. The shape of these
 * arrays depends on the device type found in the spix_member passed to LoadNode. LoadNode picks a
 * length from that device's register enum and allocates fresh arrays. It then has textCommonReg
 * fill the leading shared registers, writes the device-specific names and flags, and blanks a tail
 * range. For the types that carry an output mapping block, it calls textIOMATRIXReg last. Each
 * call replaces all three arrays, so values stored before the call are not carried over. The two
 * helpers only write into arrays LoadNode has already allocated, and they bound their loops by the
 * array length.
 */
using System;
using System.Linq;

namespace GenericNet.Model.Node
{
    public partial class Class_node
    {
        /// <summary>
        /// Rebuilds the register tables for the device type in rete.ID. The matching case decides
        /// the array length, which named slots get the ConfigReg, StatusReg or CalibRegs flag, and
        /// whether mapping slots are added. A device ID with no case of its own falls to the
        /// default case and gets only the common registers.
        /// </summary>
        public void LoadNode(int idx, Network.Class_network.spix_member rete)
        {
            // j holds the table length chosen by each case. i is reused in each case as the cursor
            // of the blanking loop.
            int j;
            int i = idx;
            // Most cases follow the same order: allocate, common names, device names, tail
            // blanking, then mapping names where present. The order matters because each step may
            // write over slots that an earlier step already filled.
            switch (rete.ID)
            {
                case Network.EN_SPIX_ID_DEVICE.MST:
                    // Convert.ToInt32 on an enum member gives its underlying integer.
                    // REGISTERS_NUMBER therefore serves as the array length, and the K_TBL_
                    // members serve as indexes into the arrays.
                    j = Convert.ToInt32(eKreg_MST.REGISTERS_NUMBER);
                    // All three arrays get the same length j, so one index names the same register
                    // in each. The value array starts all zero because new UInt16 arrays are
                    // zero-filled.
                    _RegsDescr = new string[j];
                    _RegsValue = new UInt16[j];
                    _RegsFlags = new UInt16[j];

                    // Runs before the device-specific writes. Where a device index coincides with
                    // one of the first ten common slots, the device entry is the one that stays.
                    textCommonReg();

                    // The four bus setup registers of this type, each flagged ConfigReg.
                    _RegsDescr[Convert.ToInt32(eKreg_MST.K_TBL_BUS_SPEED)] = "SPIX_SPEED fftt";
                    _RegsFlags[Convert.ToInt32(eKreg_MST.K_TBL_BUS_SPEED)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_MST.K_TBL_BUS_MODE)] = "SPIX_MODE";
                    _RegsFlags[Convert.ToInt32(eKreg_MST.K_TBL_BUS_MODE)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_MST.K_TBL_BUS_MODEINP)] = "SPIX_MODE_INP";
                    _RegsFlags[Convert.ToInt32(eKreg_MST.K_TBL_BUS_MODEINP)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_MST.K_TBL_BUS_MODEOUT)] = "SPIX_MODE_OUT";
                    _RegsFlags[Convert.ToInt32(eKreg_MST.K_TBL_BUS_MODEOUT)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;

                    // The start index equals the array length in this case, so the loop body below
                    // does not run.
                    i = Convert.ToInt32(eKreg_MST.REGISTERS_NUMBER);
                    // The bound is Count() - 1, so the loop stops one short of the last slot. For
                    // example, with 10 slots and a start of 6 it clears indexes 6, 7 and 8. Index
                    // 9 is left as allocated: a null description and a zero flag, unless a later
                    // step writes it.
                    while (i < _RegsDescr.Count() - 1)
                    {
                        _RegsDescr[i] = "";
                        _RegsFlags[i] = 0;
                        i++;
                    }
                    break;
                // X3P and X2P share one table.
                case Network.EN_SPIX_ID_DEVICE.X3P:
                case Network.EN_SPIX_ID_DEVICE.X2P:
                    // The length is the IOMATRIX_REGISTERS index plus 31. The array therefore runs
                    // past the device registers and holds 31 slots starting at the mapping start,
                    // covering indexes up to IOMATRIX_REGISTERS + 30.
                    j = Convert.ToInt32(eKreg_common.IOMATRIX_REGISTERS) + 31;
                    _RegsDescr = new string[j];
                    _RegsValue = new UInt16[j];
                    _RegsFlags = new UInt16[j];

                    textCommonReg();

                    // Device slots are addressed through eKreg_X2P indexes. SPIX_STATUS and the
                    // P24/M24 value slots get StatusReg; all the others get ConfigReg.
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_REG)] = "SPIX_REG";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_REG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_STATUS)] = "SPIX_STATUS";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_STATUS)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_LOW_P24)] = "LOW_P24";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_LOW_P24)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    // This index is labelled Reserved for these types but keeps the ConfigReg
                    // flag, so it is still grouped with the configuration registers.
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_DUTY_CYTCLE)] = "Reserved";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_DUTY_CYTCLE)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_0)] = "FAILSAFE_0";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_0)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_1)] = "FAILSAFE_1";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_1)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_2)] = "FAILSAFE_2";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_2)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_3)] = "FAILSAFE_3";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_3)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_P24_VALUE)] = "P24_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_P24_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_M24_1_VALUE)] = "M24_1_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_M24_1_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_M24_2_VALUE)] = "M24_2_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_M24_2_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_DUTY_CYCLE_VNQ)] = "PWM_DUTY_CYCLE_VNQ";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_DUTY_CYCLE_VNQ)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_ACTIVATION_TIME)] = "ACTIVATION_TIME_VNQ";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_ACTIVATION_TIME)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_FREQ)] = "PWM_FREQ_VNQ";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_FREQ)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;

                    // Blanks the slots from the end of the X2P registers up to the next-to-last
                    // slot. It runs before textIOMATRIXReg so that the mapping names written next
                    // are not erased.
                    i = Convert.ToInt32(eKreg_X2P.REGISTERS_NUMBER);
                    while (i < _RegsDescr.Count() - 1)
                    {
                        _RegsDescr[i] = "";
                        _RegsFlags[i] = 0;
                        i++;
                    }

                    // Names the mapping slots from IOMATRIX_REGISTERS onward. This overwrites the
                    // blanks the loop above left in that range, and it can reach the final slot
                    // that the loop skipped.
                    textIOMATRIXReg();
  
                    break;
                // AVF and AV3 reuse the X2P index layout and array length.
                case Network.EN_SPIX_ID_DEVICE.AVF:
                case Network.EN_SPIX_ID_DEVICE.AV3:
                    // The length is the same as the X2P case, so these types also get a mapping
                    // block after their own registers.
                    j = Convert.ToInt32(eKreg_common.IOMATRIX_REGISTERS) + 31;
                    _RegsDescr = new string[j];
                    _RegsValue = new UInt16[j];
                    _RegsFlags = new UInt16[j];

                    textCommonReg();

                    // The SPIX_REG and SPIX_STATUS descriptions are left empty, but their flags
                    // are still set. The slots keep their config and status categories without a
                    // label.
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_REG)] = "";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_REG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_STATUS)] = "";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_STATUS)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_LOW_P24)] = "LOW_P24";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_LOW_P24)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_DUTY_CYTCLE)] = "Reserved";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_DUTY_CYTCLE)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_0)] = "FAILSAFE_0";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_0)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_1)] = "FAILSAFE_1";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_1)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_2)] = "FAILSAFE_2";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_2)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_3)] = "FAILSAFE_3";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_3)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    // Only P24_VALUE is named among the supply values here. The M24 slots that X2P
                    // names are not written by this case.
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_P24_VALUE)] = "P24_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_P24_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_DUTY_CYCLE_VNQ)] = "PWM_DUTY_CYCLE_VNQ";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_DUTY_CYCLE_VNQ)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_ACTIVATION_TIME)] = "ACTIVATION_TIME_VNQ";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_ACTIVATION_TIME)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_FREQ)] = "PWM_FREQ_VNQ";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_FREQ)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;

                    // Same tail blanking as the X2P case, placed before the mapping names for the
                    // same reason.
                    i = Convert.ToInt32(eKreg_X2P.REGISTERS_NUMBER);
                    while (i < _RegsDescr.Count() - 1)
                    {
                        _RegsDescr[i] = "";
                        _RegsFlags[i] = 0;
                        i++;
                    }

                    textIOMATRIXReg();

                    break;
                // AVH also uses the X2P index layout and length. It exposes the PWM_DUTY_CYTCLE
                // slot by that name and stops after P24_VALUE, with no VNQ or M24 entries.
                case Network.EN_SPIX_ID_DEVICE.AVH:
                    j = Convert.ToInt32(eKreg_common.IOMATRIX_REGISTERS) + 31;
                    _RegsDescr = new string[j];
                    _RegsValue = new UInt16[j];
                    _RegsFlags = new UInt16[j];

                    textCommonReg();

                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_REG)] = "";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_REG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_STATUS)] = "";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SPIX_STATUS)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_LOW_P24)] = "LOW_P24";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_LOW_P24)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    // On X3P/X2P and AVF/AV3 this same index is labelled Reserved. AVH gives it a
                    // real name.
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_DUTY_CYTCLE)] = "PWM_DUTY_CYTCLE";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_PWM_DUTY_CYTCLE)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_0)] = "FAILSAFE_0";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_0)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_1)] = "FAILSAFE_1";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_1)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_2)] = "FAILSAFE_2";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_2)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_3)] = "FAILSAFE_3";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_SLAVE_FAILSAFE_3)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_X2P.K_TBL_P24_VALUE)] = "P24_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_X2P.K_TBL_P24_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;

                    // As in the other X2P-layout cases, blanking happens before the mapping names
                    // are written.
                    i = Convert.ToInt32(eKreg_X2P.REGISTERS_NUMBER);
                    while (i < _RegsDescr.Count() - 1)
                    {
                        _RegsDescr[i] = "";
                        _RegsFlags[i] = 0;
                        i++;
                    }

                    textIOMATRIXReg();

                    break;
                // SDI4 and SDI8 share a table sized exactly by eKreg_SDI.REGISTERS_NUMBER. There
                // is no room for a mapping block, and textIOMATRIXReg is not called.
                case Network.EN_SPIX_ID_DEVICE.SDI4:
                case Network.EN_SPIX_ID_DEVICE.SDI8:
                    j = Convert.ToInt32(eKreg_SDI.REGISTERS_NUMBER);
                    _RegsDescr = new string[j];
                    _RegsValue = new UInt16[j];
                    _RegsFlags = new UInt16[j];

                    textCommonReg();

                    // As on AVF/AV3/AVH, the two bus slots keep their flags but get empty
                    // descriptions.
                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_SPIX_REG)] = "";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_SPIX_REG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_SPIX_STATUS)] = "";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_SPIX_STATUS)] = (UInt16)EN_NODEREGS_Flags.StatusReg;

                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_LOW_P24)] = "LOW_P24";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_LOW_P24)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;

                    // The input timing and reserve slots are configuration registers. The two
                    // input words and the special status word that follow are flagged as status
                    // registers.
                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_ANTIBOUNCING_TIME)] = "ANTIBOUNCING_TIME";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_ANTIBOUNCING_TIME)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_EXTENSION_TIME)] = "EXTENSION_TIME";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_EXTENSION_TIME)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_RESERVE1)] = "Reserve1";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_RESERVE1)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_RESERVE2)] = "Reserve2";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_RESERVE2)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_INPUTS_1)] = "INPUTS_1";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_INPUTS_1)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_INPUTS_2)] = "INPUTS_2";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_INPUTS_2)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_SPECIAL_STATUS)] = "SPECIAL_STATUS";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_SLAVE_SPECIAL_STATUS)] = (UInt16)EN_NODEREGS_Flags.StatusReg;

                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_P24_VALUE)] = "P24_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_P24_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_M24_1_VALUE)] = "M24_1_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_M24_1_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDI.K_TBL_M24_2_VALUE)] = "M24_2_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_SDI.K_TBL_M24_2_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;

                    // The start equals the array length, so this loop does not run for SDI types.
                    i = Convert.ToInt32(eKreg_SDI.REGISTERS_NUMBER);
                    while (i < _RegsDescr.Count() - 1)
                    {
                        _RegsDescr[i] = "";
                        _RegsFlags[i] = 0;
                        i++;
                    }
                    break;
                // SDO4 alone sizes its array as the mapping start plus the mapping count.
                case Network.EN_SPIX_ID_DEVICE.SDO4:
                    // Because of this length, textIOMATRIXReg at the end of the case fills the
                    // array exactly up to its last slot. For example, a start of 40 and a count of
                    // 8 would give 48 slots, with 40 to 47 named MAPPING_CHANNEL_0 to
                    // MAPPING_CHANNEL_7.
                    j = Convert.ToInt32(eKreg_common.IOMATRIX_REGISTERS) + Convert.ToInt32(eKreg_common.IOMATRIX_REGISTERS_N);
                    _RegsDescr = new string[j];
                    _RegsValue = new UInt16[j];
                    _RegsFlags = new UInt16[j];

                    textCommonReg();

                    // SDO4 uses its own eKreg_SDO indexes. The bus slots are again unlabelled but
                    // flagged.
                    _RegsDescr[Convert.ToInt32(eKreg_SDO.K_TBL_SPIX_REG)] = "";
                    _RegsFlags[Convert.ToInt32(eKreg_SDO.K_TBL_SPIX_REG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDO.K_TBL_SPIX_STATUS)] = "";
                    _RegsFlags[Convert.ToInt32(eKreg_SDO.K_TBL_SPIX_STATUS)] = (UInt16)EN_NODEREGS_Flags.StatusReg;

                    _RegsDescr[Convert.ToInt32(eKreg_SDO.K_TBL_LOW_P24)] = "LOW_P24";
                    _RegsFlags[Convert.ToInt32(eKreg_SDO.K_TBL_LOW_P24)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;

                    _RegsDescr[Convert.ToInt32(eKreg_SDO.K_TBL_PWM_DUTY_CYTCLE)] = "PWM_DUTY_CYTCLE";
                    _RegsFlags[Convert.ToInt32(eKreg_SDO.K_TBL_PWM_DUTY_CYTCLE)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;

                    // Four failsafe slots, all configuration registers, matching the X2P-layout
                    // types.
                    _RegsDescr[Convert.ToInt32(eKreg_SDO.K_TBL_SLAVE_FAILSAFE_0)] = "FAILSAFE_0";
                    _RegsFlags[Convert.ToInt32(eKreg_SDO.K_TBL_SLAVE_FAILSAFE_0)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDO.K_TBL_SLAVE_FAILSAFE_1)] = "FAILSAFE_1";
                    _RegsFlags[Convert.ToInt32(eKreg_SDO.K_TBL_SLAVE_FAILSAFE_1)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDO.K_TBL_SLAVE_FAILSAFE_2)] = "FAILSAFE_2";
                    _RegsFlags[Convert.ToInt32(eKreg_SDO.K_TBL_SLAVE_FAILSAFE_2)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDO.K_TBL_SLAVE_FAILSAFE_3)] = "FAILSAFE_3";
                    _RegsFlags[Convert.ToInt32(eKreg_SDO.K_TBL_SLAVE_FAILSAFE_3)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;

                    _RegsDescr[Convert.ToInt32(eKreg_SDO.K_TBL_P24_VALUE)] = "P24_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_SDO.K_TBL_P24_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDO.K_TBL_M24_1_VALUE)] = "M24_1_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_SDO.K_TBL_M24_1_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SDO.K_TBL_M24_2_VALUE)] = "M24_2_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_SDO.K_TBL_M24_2_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;

                    // Blanks from the end of the SDO registers onward. textIOMATRIXReg then
                    // rewrites the mapping range, so only slots below IOMATRIX_REGISTERS remain
                    // blank.
                    i = Convert.ToInt32(eKreg_SDO.REGISTERS_NUMBER);
                    while (i < _RegsDescr.Count() - 1)
                    {
                        _RegsDescr[i] = "";
                        _RegsFlags[i] = 0;
                        i++;
                    }

                    textIOMATRIXReg();

                    break;
                // SEO writes its four device slots before textCommonReg, the reverse of the other
                // cases. If any of these indexes falls among the first ten slots, the common name
                // and flag replace the device entry.
                case Network.EN_SPIX_ID_DEVICE.SEO:
                    j = Convert.ToInt32(eKreg_SEO.REGISTERS_NUMBER);
                    _RegsDescr = new string[j];
                    _RegsValue = new UInt16[j];
                    _RegsFlags = new UInt16[j];

                    _RegsDescr[Convert.ToInt32(eKreg_SEO.K_TBL_SPIX_REG)] = "SPIX_REG";
                    _RegsFlags[Convert.ToInt32(eKreg_SEO.K_TBL_SPIX_REG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SEO.K_TBL_SPIX_STATUS)] = "SPIX_STATUS";
                    _RegsFlags[Convert.ToInt32(eKreg_SEO.K_TBL_SPIX_STATUS)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SEO.K_TBL_LOW_P24)] = "LOW_P24";
                    _RegsFlags[Convert.ToInt32(eKreg_SEO.K_TBL_LOW_P24)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SEO.K_TBL_P24_VALUE)] = "P24_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_SEO.K_TBL_P24_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;

                    textCommonReg();

                    i = Convert.ToInt32(eKreg_SDO.REGISTERS_NUMBER);
                    while (i < _RegsDescr.Count() - 1)
                    {
                        _RegsDescr[i] = "";
                        _RegsFlags[i] = 0;
                        i++;
                    }
                    break;
                // SEX uses the usual order: common registers first, then its four device slots, in
                // an array sized by its own REGISTERS_NUMBER.
                case Network.EN_SPIX_ID_DEVICE.SEX:
                    j = Convert.ToInt32(eKreg_SEX.REGISTERS_NUMBER);
                    _RegsDescr = new string[j];
                    _RegsValue = new UInt16[j];
                    _RegsFlags = new UInt16[j];

                    textCommonReg();

                    _RegsDescr[Convert.ToInt32(eKreg_SEX.K_TBL_SPIX_REG)] = "SPIX_REG";
                    _RegsFlags[Convert.ToInt32(eKreg_SEX.K_TBL_SPIX_REG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SEX.K_TBL_SPIX_STATUS)] = "SPIX_STATUS";
                    _RegsFlags[Convert.ToInt32(eKreg_SEX.K_TBL_SPIX_STATUS)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SEX.K_TBL_LOW_P24)] = "LOW_P24";
                    _RegsFlags[Convert.ToInt32(eKreg_SEX.K_TBL_LOW_P24)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SEX.K_TBL_P24_VALUE)] = "P24_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_SEX.K_TBL_P24_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;

                    // The start equals the array length, so nothing is blanked here.
                    i = Convert.ToInt32(eKreg_SEX.REGISTERS_NUMBER);
                    while (i < _RegsDescr.Count() - 1)
                    {
                        _RegsDescr[i] = "";
                        _RegsFlags[i] = 0;
                        i++;
                    }
                    break;
                // SAI2, SAIO and SAO2 share one analog table. Channel configuration and failsafe
                // slots are ConfigReg, supply and special status slots are StatusReg, and the
                // coefficient and offset slots are CalibRegs.
                case Network.EN_SPIX_ID_DEVICE.SAI2:
                case Network.EN_SPIX_ID_DEVICE.SAIO:
                case Network.EN_SPIX_ID_DEVICE.SAO2:
                    j = Convert.ToInt32(eKreg_SAIO.REGISTERS_NUMBER);
                    _RegsDescr = new string[j];
                    _RegsValue = new UInt16[j];
                    _RegsFlags = new UInt16[j];

                    textCommonReg();

                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SPIX_REG)] = "SPIX_REG";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SPIX_REG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SPIX_STATUS)] = "SPIX_STATUS";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SPIX_STATUS)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_LOW_P24)] = "LOW_P24";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_LOW_P24)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;

                    // The ANO indexes are labelled as DAC and the ANI indexes as ADC, so the
                    // display names differ from the enum names.
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO0_CFG)] = "DAC 0 CONFIG";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO0_CFG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO1_CFG)] = "DAC 1 CONFIG";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO1_CFG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI0_CFG)] = "ADC 0 CONFIG";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI0_CFG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI1_CFG)] = "ADC 1 CONFIG";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI1_CFG)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;

                    // Only two failsafe slots, one per DAC, where the digital output types have
                    // four.
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_FAILSAFE_0)] = "DAC 0 FAILSAFE";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_FAILSAFE_0)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_FAILSAFE_1)] = "DAC 1 FAILSAFE";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_FAILSAFE_1)] = (UInt16)EN_NODEREGS_Flags.ConfigReg;

                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_P24_VALUE)] = "P24_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_P24_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_M24_1_VALUE)] = "M24_1_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_M24_1_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_M24_2_VALUE)] = "M24_2_VALUE";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_M24_2_VALUE)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    // Two special status words, one more than the SDI types have.
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_SPECIAL_STATUS0)] = "SPECIAL_STATUS0";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_SPECIAL_STATUS0)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_SPECIAL_STATUS1)] = "SPECIAL_STATUS1";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_SPECIAL_STATUS1)] = (UInt16)EN_NODEREGS_Flags.StatusReg;
                    // Each of the four analog channels has four calibration slots (Vcoef, Voff,
                    // Ccoef, Coff), sixteen in all. All of them carry the CalibRegs flag, which
                    // sets them apart from ordinary configuration registers.
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO0_Vcoef)] = "ANO0_Vcoef";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO0_Vcoef)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO0_Voff)] = "ANO0_Voff";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO0_Voff)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO0_Ccoef)] = "ANO0_Ccoef";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO0_Ccoef)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO0_Coff)] = "ANO0_Coff";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO0_Coff)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO1_Vcoef)] = "ANO1_Vcoef";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO1_Vcoef)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO1_Voff)] = "ANO1_Voff";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO1_Voff)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO1_Ccoef)] = "ANO1_Ccoef";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO1_Ccoef)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO1_Coff)] = "ANO1_Coff";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANO1_Coff)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI0_Vcoef)] = "ANI0_Vcoef";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI0_Vcoef)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI0_Voff)] = "ANI0_Voff";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI0_Voff)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI0_Ccoef)] = "ANI0_Ccoef";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI0_Ccoef)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI0_Coff)] = "ANI0_Coff";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI0_Coff)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI1_Vcoef)] = "ANI1_Vcoef";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI1_Vcoef)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI1_Voff)] = "ANI1_Voff";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI1_Voff)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI1_Ccoef)] = "ANI1_Ccoef";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI1_Ccoef)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;
                    _RegsDescr[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI1_Coff)] = "ANI1_Coff";
                    _RegsFlags[Convert.ToInt32(eKreg_SAIO.K_TBL_SLAVE_ANI1_Coff)] = (UInt16)EN_NODEREGS_Flags.CalibRegs;

                    // The array is sized exactly by REGISTERS_NUMBER, so this loop does not run,
                    // and no mapping block follows.
                    i = Convert.ToInt32(eKreg_SAIO.REGISTERS_NUMBER);
                    while (i < _RegsDescr.Count() - 1)
                    {
                        _RegsDescr[i] = "";
                        _RegsFlags[i] = 0;
                        i++;
                    }

                    break;
                // DUMMY gets only the common registers, in an array of its own REGISTERS_NUMBER
                // length.
                case Network.EN_SPIX_ID_DEVICE.DUMMY:
                    j = Convert.ToInt32(eKreg_DUMMY.REGISTERS_NUMBER);

                    _RegsDescr = new string[j];
                    _RegsValue = new UInt16[j];
                    _RegsFlags = new UInt16[j];

                    textCommonReg();

                    i = Convert.ToInt32(eKreg_DUMMY.REGISTERS_NUMBER);
                    while (i < _RegsDescr.Count() - 1)
                    {
                        _RegsDescr[i] = "";
                        _RegsFlags[i] = 0;
                        i++;
                    }
                    break;
                // Any device ID without its own case lands here with INTERNAL_REGISTERS slots. If
                // that count is under ten, textCommonReg writes only as many common names as fit.
                default:
                    j = Convert.ToInt32(eKreg_common.INTERNAL_REGISTERS);
                    _RegsDescr = new string[j];
                    _RegsValue = new UInt16[j];
                    _RegsFlags = new UInt16[j];

                    textCommonReg();

                    // The start equals the length, so the loop body does not run.
                    i = Convert.ToInt32(eKreg_common.INTERNAL_REGISTERS);
                    while (i < _RegsDescr.Count() - 1)
                    {
                        _RegsDescr[i] = "";
                        _RegsFlags[i] = 0;
                        i++;
                    }

                    break;
            }

        }

        // names and flags of the registers every node has
        private void textCommonReg()
        {
            // Ten shared register names in index order: name k is written to slot k for k from 0
            // to 9.
            string[] names = { "ID", "ADDRESS_DEVICE", "NETWORK_ID", "NADDR_SIZE", "NBIT_IN", "NBIT_OUT", "NBIT_IN_OFFSET", "NBIT_OUT_OFFSET", "STATUS", "HWFW_REV" };
            // Both bounds are needed because the array may hold fewer than ten slots. With 6
            // slots, for example, only ID through NBIT_OUT are written and no index error occurs.
            for (int i = 0; i < names.Length && i < _RegsDescr.Length; i++)
            {
                _RegsDescr[i] = names[i];
                // Slots before the K_TBL_REG_STATUS index get NetSpixReg; that slot and the ones
                // after it get StatusReg. If that index were 8, for example, STATUS and HWFW_REV
                // would be the two status registers.
                _RegsFlags[i] = (UInt16)(i < Convert.ToInt32(eKreg_common.K_TBL_REG_STATUS) ? EN_NODEREGS_Flags.NetSpixReg : EN_NODEREGS_Flags.StatusReg);
            }
        }

        // names and flags of the output mapping registers, as many as the node's register array holds
        private void textIOMATRIXReg()
        {
            // Mapping entries start at the IOMATRIX_REGISTERS index and are numbered from zero
            // relative to it.
            int first = Convert.ToInt32(eKreg_common.IOMATRIX_REGISTERS);
            // Stops at whichever comes first: the end of the array or IOMATRIX_REGISTERS_N
            // entries. If the array is no longer than the start index, nothing is written. With
            // the X2P-layout length of start plus 31, at most 31 entries fit.
            for (int i = first; i < _RegsDescr.Length && i < first + Convert.ToInt32(eKreg_common.IOMATRIX_REGISTERS_N); i++)
            {
                // The number in the name is the offset from the start index, so the slot three
                // past the start becomes MAPPING_CHANNEL_3.
                _RegsDescr[i] = "MAPPING_CHANNEL_" + (i - first);
                // Every mapping slot is flagged as a configuration register.
                _RegsFlags[i] = (UInt16)EN_NODEREGS_Flags.ConfigReg;
            }
        }

    }
}
