/*
 * Holds a node's process image: fixed 128-byte input and output buffers plus a 100-entry
 * StrNodoRegValues array.
 */
using Configuratore_XC3.Model.Common;

namespace GenericNet.Model.Node
{
    public partial class Class_node
    {
        #region Costruttore
        public Class_node()
        {
        }
        #endregion

        #region variabili locali
        /// <summary>
        /// 1024 bits is the 128 input bytes times 8 bits each.
        /// </summary>
        public int MAXNINPUTBITS = 1024;
        #endregion      // variabili locali

        public byte[] ByteInput = new byte[128];	// Ingressi del nodo		
		public byte[] ByteOutput = new byte[128];	// Ueite del nodo		
		public StrNodoRegValues[] node_info = new StrNodoRegValues[100]; // quanti devices
        int Offset = 0;

    }
}
