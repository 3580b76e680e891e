using System;
using System.Threading;
using GALVAFEN.Common;

namespace GALVAFEN.VALREVIOUserControl.ToolWndUC
{
    /// <summary>
    /// Every two seconds while a headset is connected over Wi-Fi, TestTime asks for a time probe to
    /// that headset, whose answer gives the network delay.
    /// </summary>
    public class NetworkDelay
    {
        private static NetworkDelay m_Instance;
        private readonly Timer m_Timer;

        public event Action<string> TestTime;

        private NetworkDelay()
        {
            m_Timer = new Timer(o => Tick(), null, 2000, 2000);
        }

        public static NetworkDelay CreateInstance()
        {
            return m_Instance ?? (m_Instance = new NetworkDelay());
        }

        private void Tick()
        {
            string ip = GlobalParameters.Instance.CurrentConnectIp;
            if (!string.IsNullOrEmpty(ip) && ip != "127.0.0.1")
            {
                try
                {
                    TestTime?.Invoke(ip);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("NetworkDelay", ex);
                }
            }
        }
    }
}
