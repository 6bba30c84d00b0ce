/*
 * Checks the four text values of a dummy entry and, when they pass, appends them in a fixed order
 * to a list the caller supplies. The first failed check shows a message box and returns the list
 * untouched.
 */
using Configuratore_XC3.Model;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Configuratore_XC3.Model.Node
{
    class DummyUtils
    {
        public string Addr { get; set; }
        public string AdholeContent { get; set; }
        public string NbitsinpContent { get; set; }
        public string NbitsiOutContent { get; set; }


        public List<DummyUtils> lst_dummy = new List<DummyUtils>();

        public List<string> AddItem(string LAddr, string LAdholeContent, string LNbitsinpContent, string LNbitsiOutContent, List<string> lst_add)
        {
            // An empty or null value in any of the four fields stops here.
            if (LAddr == "" || LAdholeContent == "" || LNbitsinpContent == "" || LNbitsiOutContent == "" || LAddr == null || LAdholeContent == null || LNbitsinpContent == null || LNbitsiOutContent == null)
            {
                MessageBox.Show("Warning: Insert all values");
                return lst_add;
            }


            // Both bit counts must parse as 16-bit integers in 0..64; a non-numeric value makes
            // Convert.ToInt16 throw, and this method does not catch it.
            if (!(Convert.ToInt16(LNbitsinpContent) >= 0 && Convert.ToInt16(LNbitsinpContent) <= 64) || !(Convert.ToInt16(LNbitsiOutContent) >= 0 && Convert.ToInt16(LNbitsiOutContent) <= 64))
            {
                MessageBox.Show("Warning: The number of bits must be positive and the max value is 64");
                return lst_add;
            }



            // Valid addresses are 1..Cpu.NumberOfNodes; while that static count is 0, every
            // address is rejected.
            if (Convert.ToInt16(LAddr) <= 0 || Convert.ToInt16(LAddr) > Model.Cpu.NumberOfNodes)
            {
                MessageBox.Show("Warning: The address must be between 1 and the total number of nodes of the SPIx");
                return lst_add;
            }

            Addr = LAddr;
            AdholeContent = LAdholeContent;
            NbitsinpContent = LNbitsinpContent;
            NbitsiOutContent = LNbitsiOutContent;


            // The order is address, hole, input bits, output bits; the same list instance that was
            // passed in is returned.
            lst_add.Add(Addr);
            lst_add.Add(AdholeContent);
            lst_add.Add(NbitsinpContent);
            lst_add.Add(NbitsiOutContent);

            return lst_add;


        }
    }
}
