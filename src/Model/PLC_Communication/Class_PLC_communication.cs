/*
 * Empty type in the PLC communication namespace; it has only a parameterless constructor.
 */
namespace GenericNet.Model.PLC_Communication
{
    class Class_PLC_communication
    {

        public Class_PLC_communication() { }

    }

}
