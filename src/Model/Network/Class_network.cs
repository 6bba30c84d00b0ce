using Configuratore_XC3.Model.Common;
using GenericNet.Model.Node;
using GenericNet.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace GenericNet.Model.Network
{
    public class Class_network
    {
        public int num_nodes;
        public struct spix_member
        {
            #region attributes
            public EN_SPIX_ID_DEVICE ID; // identificativo del tipo di nodo come riportato nella specifica sottne
            public short myOwnAddr;
            public short bitIN; // modifica 07/10/2015
            public short bitOUT;
            public short obitIN;
            public short obitOUT;
            public short AddrHole;
            public string Name;
            public string TreeNode;
            public string Description; // usato per il nodo MST per specificare la descrizione del device
            public short Alive;
            #endregion
            public int ADC0_CFG;
            public int ADC1_CFG;
            public int DAC0_CFG;
            public int DAC1_CFG;
        } // 09/10/2015 si eliminano i campi fissi dei registri condizionali.

        /// <summary>
        /// Fixed capacity of 300 entries, allocated with the network, each starting zeroed with
        /// null strings. Because spix_member is a struct, change entries through spix[i] directly;
        /// editing a copied element leaves the array unchanged.
        /// </summary>
        public spix_member[] spix = new spix_member[300];
        

        #region methods
        public Class_network()   
     {
        
      }
   
        #endregion
    }
}
