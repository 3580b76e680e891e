using System;
using GALVAFEN.Common;

namespace GALVAFEN
{
    /// <summary>
    /// The headset link: a managed wrapper over ValrevioInterface.dll (ZMQ to the headset app) and
    /// EnvTest2.dll. The native callbacks are forwarded to the two static handlers.
    /// </summary>
    public class ValrevioInterfaceCLI : IDisposable
    {
        public static ReceiveDataCallbackEventHandler _requestDelegate;
        public static ChangeChannelResultEventHandler _changeChannelResultEvent;

        public ValrevioInterfaceCLI()
        {
            ValrevioInterfaceDllWriper.InitServer();
        }

        /// <summary>
        /// The routine that answers the headset's requests.
        /// </summary>
        public void setOnRequestRecvRoutine(ReceiveDataCallbackEventHandler routine)
        {
            _requestDelegate = routine;
        }

        public string ConnectToServer(string ip) => ValrevioInterfaceDllWriper.ConnectToServer(ip);

        public string StartALVR() => ValrevioInterfaceDllWriper.StartALVR();

        public string StopALVR() => ValrevioInterfaceDllWriper.StopALVR();

        public string SendDirect(string command, string body) => ValrevioInterfaceDllWriper.SendDirect(command, body);

        public string ChangeChannel(string ip) => ValrevioInterfaceDllWriper.ChangeChannel(ip);

        public string CheckPCPort(string body) => ValrevioInterfaceDllWriper.CheckPCPort(body);

        public int DectectNetworkBandwidth(int atLeastDelay, int timePerSeconds, int force) => ValrevioInterfaceDllWriper.DectectNetworkBandwidth(atLeastDelay, timePerSeconds, force);

        public int DectectNetworkDelay(int timePerSeconds, int force) => ValrevioInterfaceDllWriper.DectectNetworkDelay(timePerSeconds, force);

        public int GetNetworkDelayFromAndroid() => ValrevioInterfaceDllWriper.GetNetworkDelayFromAndroid();

        public int GetNetworkBandwidthFromAndroid() => ValrevioInterfaceDllWriper.GetNetworkBandwidthFromAndroid();

        public string GetWifiType() => ValrevioInterfaceDllWriper.GetWifiType();

        public bool IsAcceleratedRouter(string ip) => ValrevioInterfaceDllWriper.IsAcceleratedRouter(ip);

        public string IsUnexpectedDisconnect() => ValrevioInterfaceDllWriper.IsUnexpectedDisconnect();

        public string SendLowNetwork(string ip) => ValrevioInterfaceDllWriper.SendLowNetwork(ip);

        public bool SupportGpuEncoder() => ValrevioInterfaceDllWriper.SupportNvAmdEncoder();

        public int SupportNetVersion(string ip) => ValrevioInterfaceDllWriper.SupportNetVersion(ip);

        public void Stop() => ValrevioInterfaceDllWriper.Stop();

        public void Dispose() => ValrevioInterfaceDllWriper.Dispose();
    }
}
