/*
 * Declares three UI-state enums: a button's connection phase, and the kinds of wired and wireless
 * device, each with zero as the none or disconnected value.
 */
namespace GALVAFEN
{
    public enum EButtonShowStatus
    {
        eDisConnected = 0,
        eConnecting,
        eConnected,
        eDisConnecting,
    }

    public enum Wireddevice
    {
        NoDevice = 0,
        VRGlass,
        VR2,
        PSVR,
    }

    public enum Wirelessdevice
    {
        NoDevice = 0,
        VRGlass,
        Android,
        VRHeadset,
    }
}
