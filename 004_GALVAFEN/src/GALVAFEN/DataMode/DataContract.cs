/*
 * Declares device classification enums. EDevType numbers its kinds from zero upward.
 * EWifiRemoteDevType sets eDefault to -1 and pins the first models to 1 and 2, and the remaining
 * members count up from there, ending at 15.
 */
using OBTAVEX;

namespace GALVAFEN.DataMode
{
    public  enum EDevType
    {
        eUnknown=0,
        eWifiDevice,
        eUSBDevice,
        ePSVRDevice,
        eGalvorioGlass,
        eSonic,
        eCMCCCM1,
    };
    public enum EWifiRemoteDevType
    {
        eUnkown =0,

        eDefault = -1,

        eXiaoMiVR=1,//1

        ePicoVR=2,//2
        eDaPengVR,//3
        eTeltaFenVR,//4

        eAiQiYiVR,//5
        eOculusGo,//6
        eSSGearVR,//7

        eIdealens,//8
        eCWV901,//9
        eGalvoRioGlass,//10
        eTeltaFenS1,//11
        eValrevioX1,//12
        eSonic,//13
        eBrasatorS802,//14
        eCMCCCM1,//15
    }
}
