/*
 * Device type codes stored in spix_member.ID; SEX to X3P (131 to 134) equal BIT_EXTENSION (0x80)
 * plus 3 to 6.
 */
namespace GenericNet.Model.Network
{
    public enum EN_SPIX_ID_DEVICE
    {
        BIT_EXTENSION = 0x80,
        MST = 254,                                                        
        DUMMY = 253,
        SDI4 = 1,
        SDI8 = 2,
        SAI2    = 3 ,
        SAIO = 4,
        SDO4 = 5,
        SAO2 = 6,
        AVF = 7,
        AVH = 8,
        AV3 = 9,
        SEX = 131,
        X2P = 132,
        SEO = 133,
        X3P = 134,
    }
}
