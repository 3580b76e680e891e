using System.Runtime.InteropServices;

namespace OBTAVEX
{
    /// <summary>
    /// Pack = 1, as every struct of the tracking DLL that holds it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NVector3
    {
        public float x;
        public float y;
        public float z;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NQuaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;
    };

    /// <summary>
    /// P/Invoke facade of the tracking DLL (the headset, controllers and base station of the wired
    /// devices and the tracking data streamed from a headset).
    /// </summary>
    public static class ValrevioDevice
    {
        const string DllName = "ValrevioTracking.dll";

        /// <summary>
        /// Opens the tracking device; it delivers data through the callbacks it was given.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool OpenValrevioApi();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseValrevioApi();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegistCallBack(ECallBackTypes type, pfnDataCallBack callBack);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern EValrevioDeviceType GetConnectedType();

        /// <summary>
        /// 0 when no tracking product is connected.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetConnectedProductsType();

        /// <summary>
        /// Asks a device for its serial, material code, hardware and firmware versions; each buffer takes
        /// at least 64 bytes. False when the device does not answer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern bool QueryDeviceInfo(EValrevioDeviceType type, System.Text.StringBuilder sn, System.Text.StringBuilder wuliao, System.Text.StringBuilder hardwareVersion, System.Text.StringBuilder softwareVersion);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDeviceBattery(EValrevioDeviceType type);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void StartFixTopWndAlpha();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopFixTopWndAlpha();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetHeadOriginPosition(double x, double y, double z);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetHmdTrackingCenter(ref NVector3 center);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void SetConfig_Bool(string key, bool value);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultHandData GetRunDbgData();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EnableUsbDataMode();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void EnableUDPDateMode(string ip);

        /// <summary>
        /// Whether the display adapter of that name drives an output.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern bool bAdapterHasOutPut(string adapterName);
    }
}
