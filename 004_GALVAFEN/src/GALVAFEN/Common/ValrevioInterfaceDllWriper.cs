/*
 * Declares native entry points from ValrevioInterface.dll and EnvTest2.dll for managed callers,
 * and wires two native callbacks back into managed code. The static constructor passes function
 * pointers for CalibrationCallBack and ChangeChannelResult to the DLL. Those methods then forward
 * to delegates held by ValrevioInterfaceCLI. The delegates are kept in static fields so the
 * garbage collector cannot reclaim them while native code holds their pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace GALVAFEN.Common {
    public class ValrevioInterfaceDllWriper {
        /// <summary>
        /// Both names refer to the same file, so entries declared with either bind to one library.
        /// </summary>
        const string IsR1RouterDllName = "ValrevioInterface.dll";
        const string DllName = "ValrevioInterface.dll";
        const string EnvTestDllName = "EnvTest2.dll";

        /// <summary>
        /// A bool return is marshalled by default as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(EnvTestDllName, CharSet = CharSet.Ansi)]
        public static extern bool SupportNvAmdEncoder();

        /// <summary>
        /// Only the two registration functions declare Cdecl; the other imports use the platform
        /// default calling convention.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private extern static void RegisterReceiveDataCallback(IntPtr intptr);

        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private extern static void RegisterChangeCahnelResultCallback(IntPtr intptr);

        [DllImport(DllName)]
        public static extern void Test();

        [DllImport(DllName)]
        public static extern void InitServer();

        /// <summary>
        /// String arguments are passed as ANSI text, and a string return is read from the native
        /// pointer as ANSI.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern string ConnectToServer(string ip);

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern string StartALVR();

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern string GetWifiType();

        [DllImport(IsR1RouterDllName, CharSet = CharSet.Ansi)]
        public static extern int SupportNetVersion(string ip);
        [DllImport(IsR1RouterDllName, CharSet = CharSet.Ansi)]
        public static extern string SendDirect(string command, string body);

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern string StopALVR();

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern string IsUnexpectedDisconnect();

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern string ChangeChannel(string ip);

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern bool CheckWinSockState();

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern Int32 SetAndroidLogConfig(string str1, string str2);

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern Int32 GetNetworkDelayFromAndroid();

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern Int32 GetNetworkBandwidthFromAndroid();

        /// <summary>
        /// 检测带宽接口，返回值为在检测过程中的最低带宽
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern Int32 DectectNetworkBandwidth(Int32 atLeastDelay, Int32 timePerSeconds, Int32 force);

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern string GetWifiChannel();

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern void Stop();

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern void Dispose();

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern void Disconnect();

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern string GetAndroidLogs(string path);

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern string CheckPCPort(string body);

        [DllImport(IsR1RouterDllName, CharSet = CharSet.Ansi)]
        public static extern Int32 DectectNetworkDelay(Int32 timePerSeconds, Int32 force);

        [DllImport(DllName, CharSet = CharSet.Ansi)]
        public static extern string SendLowNetwork(string ip);

        [DllImport(IsR1RouterDllName, CharSet = CharSet.Ansi)]
        public static extern bool IsAcceleratedRouter(string ip);

        static ReceiveDataCallbackEventHandler _CalibrationCallback;
        static ChangeChannelResultEventHandler _changeChannelResultEvent;
        /// <summary>
        /// The first access to any static member runs this constructor, so ValrevioInterface.dll
        /// must load for anything in the class to work. If registration throws, the type stays
        /// unusable for the rest of the process.
        /// </summary>
        static ValrevioInterfaceDllWriper() {
            _CalibrationCallback = CalibrationCallBack;
            RegisterReceiveDataCallback(Marshal.GetFunctionPointerForDelegate(_CalibrationCallback));

            _changeChannelResultEvent = ChangeChannelResult;
            RegisterChangeCahnelResultCallback(Marshal.GetFunctionPointerForDelegate(_changeChannelResultEvent));
        }

        /// <summary>
        /// Called from native code. Returns "" when ValrevioInterfaceCLI has no handler set.
        /// </summary>
        public static string CalibrationCallBack(string req) {
            if (ValrevioInterfaceCLI._requestDelegate != null) {
                return ValrevioInterfaceCLI._requestDelegate(req);
            }

            return "";
        }

        /// <summary>
        /// Forwards the channel-change result from native code, and does nothing when no handler is
        /// set.
        /// </summary>
        public static void ChangeChannelResult(bool succeed) {
            if (ValrevioInterfaceCLI._changeChannelResultEvent != null) {
                ValrevioInterfaceCLI._changeChannelResultEvent(succeed);
            }
        }
    }
}
