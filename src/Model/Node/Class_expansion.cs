/*
 * Declares an empty internal class in the node namespace, with no members.
 */
namespace GenericNet.Model.Node  
{  
    using Configuratore_XC3.Model.Common;  
    using Serial_communication;  
    using Model.Serial_communication;  
    using Node; 

    class Class_expansion  
    {  
    }  
}  
