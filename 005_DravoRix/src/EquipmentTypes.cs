/*
 * Device or channel codes run from 1 to 23, then from 50 to 56, with OTHER at 100 as the
 * catch-all.
 */
namespace DravoRix
{
    public enum EquipmentTypes
    {
        SKYWORTH = 1,
        IQIYI,
        PICO,
        DP,
        IDEALENS,
        /// <summary>
        /// The leading underscore makes this a valid identifier, and the converter also accepts
        /// "3GLASSES" for it.
        /// </summary>
        _3GLASSES,
        MI,
        OCULUSSTORE,
        GEAR,
        SAMSUNGCN,
        POLARTRAQ,
        NOLOCARDBOARD,
        NOLOCARDBOARDTELECOM,
        HTC,
        ALLWINNER,
        NIBIRU,
        HUAWEI,
        VRGLASS,
        SERVER,
        QUDAO_UNKNOWN,
        MUNIFIED,
        VALREVIO_X1,
        VALREVIO_X1_4K,

        VR2 = 50,
        PSVR,
        YouxianVRGlass,
        YouxianSonic,
        SONIC,
        YouxianCMCCCM1,
        CMCCCM1,
        OTHER = 100,
    }
}
