using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using GALVAFEN.Common;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataMode;
using ValrevioWpfCommon;

namespace GALVAFEN
{
    /// <summary>
    /// Watches one latency: Enter when a sample first exceeds the maximum, Stay for each further sample
    /// that stays above it.
    /// </summary>
    public class LatencyWatcher
    {
        private readonly double m_MaxLatency;
        private bool m_Above;

        public event EventHandler Enter;
        public event EventHandler Stay;

        public LatencyWatcher(double maxLatency)
        {
            m_MaxLatency = maxLatency;
        }

        public void Watch(double latencyMs)
        {
            if (latencyMs <= m_MaxLatency)
            {
                m_Above = false;
                return;
            }
            if (m_Above)
            {
                Stay?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                m_Above = true;
                Enter?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Reset()
        {
            m_Above = false;
        }
    }

    /// <summary>
    /// Counts the phases of the connections, for the log.
    /// </summary>
    public class ConnectStatistics
    {
        public int TcpConnected;
        public int ZmqConectRequest;
        public int ZmqConnected;

        public override string ToString()
        {
            return $"TcpConnected={TcpConnected} ZmqConectRequest={ZmqConectRequest} ZmqConnected={ZmqConnected}";
        }
    }

    /// <summary>
    /// Checks the PC before a connect: Windows 10 or later, SteamVR installed, a graphics card that can
    /// encode the stream.
    /// </summary>
    public class EnvDetection
    {
        public EEnvErrorType Detection()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major < 10)
            {
                return EEnvErrorType.ENotWin10;
            }
            if (!Directory.Exists(CommonFun.GetSteamPath() + @"steamapps\common\SteamVR"))
            {
                return EEnvErrorType.ESteamVrNotInstall;
            }
            if (!CommonHelper.SupportGpuEncoder())
            {
                return EEnvErrorType.EGraphicsCardNotSuport;
            }
            return EEnvErrorType.ENoError;
        }
    }

    /// <summary>
    /// Talks to the app of a wired Sonic or CMCC-CM1 headset through the port that adb forwards: a
    /// hello every second keeps it alive, and StartAlvr asks it to start streaming.
    /// </summary>
    public class SonicSocket
    {
        public const int Port = 13790;

        public Task PcSayHelloAsync()
        {
            var hello = new JObject
            {
                ["msgtype"] = "PcSayHello",
                ["PcName"] = CommonHelper.GetHostName(),
                ["zmqPort"] = ALVR.ServerConfig.Instance.DriverConfig.ZmqPort,
            };
            return SendAsync(hello.ToString(Newtonsoft.Json.Formatting.None));
        }

        public Task StartAlvrAsync()
        {
            return SendAsync(new JObject { ["msgtype"] = "StartAlvr" }.ToString(Newtonsoft.Json.Formatting.None));
        }

        private static async Task SendAsync(string message)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    var connect = client.ConnectAsync("127.0.0.1", Port);
                    if (await Task.WhenAny(connect, Task.Delay(500)) != connect || !client.Connected)
                    {
                        return;
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(message + "\n");
                    await client.GetStream().WriteAsync(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Loginfo.Info("SonicSocket: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// The control channel of the streaming driver inside vrserver: a TCP connection on the control
    /// port. A command is one line; the reply is the text up to a NUL byte.
    /// </summary>
    public class ControlSocket
    {
        private TcpClient m_Client;
        private readonly SemaphoreSlim m_Lock = new SemaphoreSlim(1, 1);

        public bool Connected => m_Client != null && m_Client.Connected;

        /// <summary>
        /// Connects when not connected; called every second.
        /// </summary>
        public void Update()
        {
            if (Connected)
            {
                return;
            }
            try
            {
                m_Client?.Close();
                m_Client = new TcpClient();
                if (!m_Client.ConnectAsync("127.0.0.1", ALVR.ServerConfig.Instance.DriverConfig.controlListenPort).Wait(300))
                {
                    m_Client.Close();
                }
            }
            catch (Exception)
            {
                m_Client?.Close();
            }
        }

        /// <summary>
        /// The driver's reply, or "" when the channel is down.
        /// </summary>
        public async Task<string> SendCommand(string command)
        {
            if (!Connected)
            {
                return "";
            }
            await m_Lock.WaitAsync();
            try
            {
                var stream = m_Client.GetStream();
                byte[] bytes = Encoding.UTF8.GetBytes(command + "\n");
                await stream.WriteAsync(bytes, 0, bytes.Length);
                var reply = new MemoryStream();
                var buffer = new byte[4096];
                while (true)
                {
                    int read = await stream.ReadAsync(buffer, 0, buffer.Length);
                    if (read <= 0)
                    {
                        m_Client.Close();
                        return "";
                    }
                    int end = Array.IndexOf(buffer, (byte)0, 0, read);
                    reply.Write(buffer, 0, end < 0 ? read : end);
                    if (end >= 0)
                    {
                        return Encoding.UTF8.GetString(reply.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Loginfo.Info("ControlSocket " + command + ": " + ex.Message);
                m_Client.Close();
                return "";
            }
            finally
            {
                m_Lock.Release();
            }
        }
    }

    /// <summary>
    /// Watches the USB devices every two seconds and reports the wired headset that is plugged in (or
    /// eUnknown when it is unplugged): PSVR, Huawei VR2 and the VR glasses by their device names, the
    /// Sonic and CMCC-CM1 headsets through adb.
    /// </summary>
    public class HuaveiVR2Manager
    {
        public EDevType m_EUType = EDevType.eUnknown;

        public event Action<EDevType> OnUsbConnected;

        private Timer m_Timer;

        public void BeginSearch()
        {
            m_Timer = new Timer(o => Search(), null, 0, 2000);
        }

        private void Search()
        {
            EDevType found;
            try
            {
                found = FindDevice();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("HuaveiVR2Manager", ex);
                return;
            }
            if (found != m_EUType)
            {
                m_EUType = found;
                OnUsbConnected?.Invoke(found);
            }
        }

        private static EDevType FindDevice()
        {
            using (var searcher = new ManagementObjectSearcher("select Name from Win32_PnPEntity"))
            {
                foreach (ManagementObject item in searcher.Get())
                {
                    var type = TypeOfDeviceName(item["Name"] as string);
                    if (type != EDevType.eUnknown)
                    {
                        return type;
                    }
                }
            }
            if (!string.IsNullOrEmpty(AdbHelper.GetDeviceId()))
            {
                string model = AdbHelper.ExecuteCommandReader("shell getprop ro.product.model", null, false) ?? "";
                return model.IndexOf("CM1", StringComparison.OrdinalIgnoreCase) >= 0 ? EDevType.eCMCCCM1 : EDevType.eSonic;
            }
            return EDevType.eUnknown;
        }

        public static EDevType TypeOfDeviceName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return EDevType.eUnknown;
            }
            if (name.IndexOf("PlayStation VR", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("PSVR", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return EDevType.ePSVRDevice;
            }
            if (name.IndexOf("VR Glass", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return EDevType.eGalvorioGlass;
            }
            if (name.IndexOf("HUAWEI VR 2", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("HUAWEI VR2", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return EDevType.eUSBDevice;
            }
            return EDevType.eUnknown;
        }
    }

    /// <summary>
    /// Switches the Windows display topology through SetDisplayConfig. A wired PSVR or glasses needs the
    /// desktop extended, which the callers ask for with 2.
    /// </summary>
    public static class ScreenHelper
    {
        const uint SDC_APPLY = 0x80;
        const uint SDC_TOPOLOGY_EXTEND = 0x4;
        const uint SDC_TOPOLOGY_CLONE = 0x2;
        const uint SDC_TOPOLOGY_INTERNAL = 0x1;
        const uint SDC_TOPOLOGY_EXTERNAL = 0x8;

        [DllImport("user32.dll")]
        private static extern int SetDisplayConfig(uint numPathArrayElements, IntPtr pathArray, uint numModeInfoArrayElements, IntPtr modeInfoArray, uint flags);

        /// <summary>
        /// 1 internal only, 2 extend, 3 clone, 4 external only.
        /// </summary>
        public static void SetScreenMode(int mode)
        {
            uint topology = mode == 1 ? SDC_TOPOLOGY_INTERNAL : mode == 3 ? SDC_TOPOLOGY_CLONE : mode == 4 ? SDC_TOPOLOGY_EXTERNAL : SDC_TOPOLOGY_EXTEND;
            try
            {
                SetDisplayConfig(0, IntPtr.Zero, 0, IntPtr.Zero, SDC_APPLY | topology);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SetScreenMode", ex);
            }
        }
    }
}
