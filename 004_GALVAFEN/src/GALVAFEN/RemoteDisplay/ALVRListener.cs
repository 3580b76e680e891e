/*
 * Finds Android headsets on the local network over UDP port 13789, answers their hello broadcasts,
 * and measures and caches network delay and bandwidth per Wi‑Fi type and gateway. The constructor
 * binds the receive socket. StartLisenter runs ReceiveUdpMsg on a background thread, which echoes
 * port‑probe packets and dispatches JSON messages by their msgtype. StartDiscover broadcasts a
 * PcDiscover message every two seconds while no device is connected. Both loops stop once Dispose
 * clears the shared m_IsThreadReceiving flag. The static helpers read a Windows network
 * performance counter and call the device through CommonHelper.cli, storing results in
 * CommonHelper.NetPerformanceItems.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValrevioWpfCommon;
using GALVAFEN.Common;
using GALVAFEN.DataMode;
using GALVAFEN.Model;
using GALVAFEN.Utils;
using GALVAFEN.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GALVAFEN.RemoteDisplay
{
    public class ALVRListener
    {
        /// <summary>
        /// Unbound client used only for sending replies, PcSayHello and lag probes, so these leave
        /// from an ephemeral local port rather than from 13789.
        /// </summary>
        UdpClient SendNoHelloClient;
        /// <summary>
        /// Bound to port 13789 on every local interface; the receive thread reads from it and
        /// port‑probe echoes are sent back through it, so they come from 13789.
        /// </summary>
        UdpClient client;
        Thread ReceiveThread;//接收数据线程
        Thread m_DiscoverThread;//PC端的Discover线程
        /// <summary>
        /// Raised from the receive thread, not the UI thread, with the device parsed from a hello,
        /// but only for the two device types checked in ReceiveUdpMsg.
        /// </summary>
        public delegate void OnDeviceConnect(WifiDeviceInfo devinfo);
        public event OnDeviceConnect TheConncet;
        /// <summary>
        /// Shared stop flag for both the receive loop and the discover loop; it starts true, so
        /// StartDiscover also works before StartLisenter, and Dispose clearing it ends both.
        /// </summary>
        private bool m_IsThreadReceiving = true;

        /// <summary>
        /// Binding 13789 here means constructing a second listener, or running while another
        /// process holds the port, throws a SocketException from the constructor.
        /// </summary>
        public ALVRListener()
        {
            SendNoHelloClient = new UdpClient();
            client = new UdpClient(new IPEndPoint(IPAddress.Any, 13789));
		}

		/// <summary>
		/// Errors from creating or starting the thread are logged, not thrown, so callers get no
		/// sign that listening failed.
		/// </summary>
		public void StartLisenter()
        {
            try
            {
                // The thread object is created once and then reused; a Thread can only be started
                // once, so a second call throws inside the try and is logged.
                if (ReceiveThread == null)
                {
                    ReceiveThread = new Thread(new ParameterizedThreadStart(ReceiveUdpMsg));
                    ReceiveThread.IsBackground = true;
                }

                // Reset to true so the loop runs even if Dispose had cleared the flag before this
                // call.
                m_IsThreadReceiving = true;
                ReceiveThread.Start(client);//启动线程接收客户端发送来的信息
            }
            catch(Exception ee)
            {
                LogHelper.WriteLog("StartLisenter", ee);
            }
        }

        /// <summary>
        /// Each call creates a new discover thread; calling it twice leaves two loops broadcasting.
        /// </summary>
        public void StartDiscover()
        {
            m_DiscoverThread = new Thread(DiscoverThreadStart) { IsBackground = true };
            m_DiscoverThread.Start();
        }


        /// <summary>
        /// Runs as async void on a plain thread. After the first await the loop continues on
        /// thread‑pool threads, and the thread started by StartDiscover ends at that point.
        /// </summary>
        private async void DiscoverThreadStart(object obj)
        {
            while (m_IsThreadReceiving )
            {
                try
                {
                    // Broadcasts only while no device is connected; once CurrentConnectIp is set,
                    // the loop keeps ticking every two seconds but sends nothing.
                    if (string.IsNullOrEmpty(GlobalParameters.Instance.CurrentConnectIp))
                    {
                        PcDiscover();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Logerror.Error("发送Discover失败", e);
                }

                // The delay runs even when a send fails, so a failing PcDiscover is retried every
                // two seconds rather than in a tight loop.
                await Task.Delay(2000);
            }
        }

        /// <summary>
        /// Clearing the flag first lets both loops see the stop request. Disposing the bound client
        /// frees port 13789.
        /// </summary>
        public void Dispose()
        {
            m_IsThreadReceiving = false;
            client.Dispose();
            SendNoHelloClient.Close();
        }



        /// <summary>
        /// 兼容移除PerformanceCounter测试网速时的特殊字符
        /// </summary>
        private static string RemoveSpecialCharacter(string origin)
        {
            // Removes every bracket and parenthesis. For example, "Adapter (2) [x]" becomes
            // "Adapter 2 x", so interface and counter instance names that differ only in these
            // characters compare equal.
            string retVal = origin;
            foreach (var item in specialCharacter)
            {
                retVal = retVal.Replace(item, "");
            }
            return retVal;
        }

        /// <summary>
        /// Only these four characters are stripped; other differences between adapter and counter
        /// names still prevent a match.
        /// </summary>
        private static List<string> specialCharacter = new List<string>() { "(", ")", "[", "]"};
        /// <summary>
        ///  当PerformanceCounter系统计数器超过300秒无数据时创建实例比较耗时，通过下面的方式可以更有效避免错误发生
        /// </summary>
		static async Task<float> TestNetSpeedAsync(string netInterfaceName)
        {
            // Moves the blocking, one‑second TestNetSpeed call onto the thread pool so it can be
            // awaited.
            return await Task.Run(() =>
            {
                return TestNetSpeed(netInterfaceName);
            });
        }

        /// <summary>
        /// Fire‑and‑forget warm‑up that lists the "Network Interface" counter instances once on a
        /// pool thread; any exception is swallowed, so this never reports failure.
        /// </summary>
        public static void LoadAssemblies()
        {

            ThreadPool.QueueUserWorkItem(s =>
            {
                try
                {
                    PerformanceCounterCategory p = new PerformanceCounterCategory("Network Interface");
                    p.GetInstanceNames();
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Returns bytes per second for the named interface, or 0 on any error, and blocks the
        /// caller for at least one second.
        /// </summary>
        private static float TestNetSpeed(string netInterfaceName)
        {
            try
            {
                // Falls back to the name as given when no counter instance matches, so the
                // PerformanceCounter constructor then decides whether that name is valid.
                string usedEaNetInterfaceName = netInterfaceName;
                PerformanceCounterCategory p = new PerformanceCounterCategory("Network Interface");
                string plainInterfaceName = RemoveSpecialCharacter(netInterfaceName);
                // An exact match is tried first, and then a match with brackets stripped from both
                // sides; the first instance that matches either way wins.
                foreach (string name in p.GetInstanceNames())
                {
                    if (netInterfaceName == name || plainInterfaceName == RemoveSpecialCharacter(name))
                    {
                        usedEaNetInterfaceName = name;
                        break;
                    }
                }
                using (PerformanceCounter pc = new PerformanceCounter("Network Interface", "Bytes Total/sec", usedEaNetInterfaceName))//创建PerformanceCounter对象
                {
                    // Rate counters such as Bytes Total/sec return 0 on their first NextValue,
                    // because they need two samples; the second read is the average over the
                    // one‑second gap.
                    pc.NextValue(); //初始化，必须调用一次
                    Thread.Sleep(1000); //暂停1秒，否则看不出值的变化
                    return pc.NextValue(); //获得值
                }
            }
            catch (Exception ee)
            {
                LogHelper.Loginfo.Info($"使用PerformanceCounter测试网速失败：netInterfaceName={netInterfaceName} " + ee.Message);
                LogHelper.Loginfo.Error($"使用PerformanceCounter测试网速失败：" + ee.Message, ee);
                // Zero doubles as the failure value, so callers cannot tell a failed read from an
                // idle link; TestNetworkPerformance treats both as below its busy threshold.
                return 0;
            }
        }

        /// <summary>
        /// Asks the device to probe the listed PC ports. It returns without contacting the device
        /// for loopback, an empty ip, or no ports, and all other failures are only logged.
        /// </summary>
        public static async Task NotifyAdroidCheckPcPort(string ip, string protocalType, params int[] ports) 
        {
            if (ip == "127.0.0.1" || (string.IsNullOrEmpty(ip)))
            {
                return;
            }

            if (ports == null || ports.Length == 0)
            {
                return;
            }

            // Runs on a pool thread because ConnectToServer and CheckPCPort are synchronous calls
            // to the device.
            await Task.Run(() =>
            {
                try
                {
                    CommonHelper.cli.ConnectToServer(ip);
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    // The url sent is the gateway this PC uses to reach the device; the interface
                    // name is discarded.
                    CommonHelper.GetGatewayForDestination(IPAddress.Parse(ip), out var netInterfaceName, out var strGatewayIp);
                    dic["url"] = strGatewayIp;
                    // Tells the device to send its probe results to the port this listener is
                    // bound to.
                    dic["recvPort"] = 13789;

                    List<object> lists = new List<object>();

                    // Example: ports 8000 and 8001 with type "tcp" give checklists
                    // [{port:8000,type:"tcp"},{port:8001,type:"tcp"}].
                    foreach (var port in ports)
                    {
                        Dictionary<string, object> single = new Dictionary<string, object>();
                        single["port"] = port;
                        single["type"] = protocalType;
                        lists.Add(single);
                    }

                    dic["checklists"] = lists;

                    var str = JsonConvert.SerializeObject(dic);
                    LogHelper.Loginfo.Info($"通知安卓开始检测PC端口 ip={ip} str=" + str);
                    // The result string is only logged and is not parsed.
                    string result = CommonHelper.cli.CheckPCPort(str);
                    //通知安卓开始检测PC端口
                    LogHelper.Loginfo.Info($"通知安卓开始检测PC端口 result=" + result+ "  str=" + str + " ");
                }
                catch (Exception ee)
                {
                    LogHelper.Loginfo.Error("通知安卓开始检测PC端口失败", ee);
                }
            });
        }

        /// <summary>
        /// Looks up, or reads from the device once, the delay and bandwidth for this device's Wi‑Fi
        /// type and gateway without running any measurement. It returns an empty item on errors or
        /// when another device is connected.
        /// </summary>
        public static async Task<NetPerformanceItem> GetNetworkPersormance(WifiDeviceInfo wifiDevice)
        {
            return await Task.Run(async () =>
            {
                // Takes the same global key as the test methods, so this lookup waits for any
                // running measurement, and the reverse.
                using (CacheLock cachelock = CacheLock.Lock("testnetworkperformance"))
                {
                    int count = 5;
                    var ip = wifiDevice.StrValrevioDevIP;
                    var remoteIpAddress = IPAddress.Parse(ip);

                    string netInterfaceName = null;
                    string strGatewayIp = null;
                    var gateway = CommonHelper.GetGatewayForDestination(remoteIpAddress, out netInterfaceName, out strGatewayIp);
                    string gatewayMac = CommonHelper.GetMacAddress(gateway);

                    // The second key narrows the lock to this remote address and gateway MAC; both
                    // locks are released by using on every exit path, including the early returns.
                    using (CacheLock cache = CacheLock.Lock($"{remoteIpAddress}_{gatewayMac}"))
                    {
                        try
                        {
                            // Returns an empty item when a different device is already connected,
                            // so one device's lookup cannot disturb another's session.
                            if (!string.IsNullOrEmpty(GlobalParameters.Instance.CurrentConnectIp) && GlobalParameters.Instance.CurrentConnectIp != ip)
                            {
                                return new NetPerformanceItem();
                            }

                            LogHelper.Loginfo.Info($"zmq 测试网络性能 1/{count} {ip} ConnectToServer  ");

                            // WifiType is fetched from the device only once per WifiDeviceInfo and
                            // is then kept on that object.
                            if (string.IsNullOrEmpty(wifiDevice.WifiType))
                            {
                                CommonHelper.cli.ConnectToServer(ip);
                                wifiDevice.WifiType = CommonHelper.GetWifiType();
                            }
                            string wifiType = wifiDevice.WifiType;
                            LogHelper.Loginfo.Info($"zmq 测试网络性能 2/{count} {ip} wifiType={wifiType}  ");

                            // Cache entries are keyed by Wi‑Fi type plus gateway MAC, so the same
                            // device on another router or band gets its own entry.
                            NetPerformanceItem performanceItem = CommonHelper.NetPerformanceItems.FirstOrDefault(p => p.WifiType == wifiType && p.GatewayMac == gatewayMac);
                            if (performanceItem == null)
                            {
                                performanceItem = new NetPerformanceItem() { WifiType = wifiType, GatewayMac = gatewayMac };
                                try
                                {
                                    performanceItem.NetDelay = CommonHelper.cli.GetNetworkDelayFromAndroid();
                                    performanceItem.NetBandWidth = CommonHelper.cli.GetNetworkBandwidthFromAndroid();
                                    LogHelper.Loginfo.Info($"从安卓读取延迟和带宽 NetDelay={performanceItem.NetDelay} NetBandWidth={performanceItem.NetBandWidth}  ");
                                }
                                catch (Exception ee)
                                {
                                    LogHelper.Loginfo.Info($"从安卓读取延迟和带宽报错");
                                    LogHelper.Loginfo.Error("从安卓读取延迟和带宽报错", ee);
                                }
                                // The new item is added even when reading from the device failed;
                                // it then keeps its default delay and bandwidth.
                                CommonHelper.NetPerformanceItems.Add(performanceItem);
                            }

                            // Saves the whole list on every call, including when nothing changed.
                            CommonHelper.SaveNetPerformanceItems();
                            LogHelper.Loginfo.Info($"zmq 测试网络性能 5/{count} {ip} wifiType={wifiType}, netDelay={performanceItem.NetDelay},bandwidth={performanceItem.NetBandWidth}  ");
                            return performanceItem;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("测试网络性能过程中出错", ex);
                        }
                    }
                }

                return new NetPerformanceItem();
            });
        }

        /// <summary>
        /// Measures only what looks stale or poor unless forceTest is set. isCallByDisCover only
        /// selects the force value passed to the device, and detectNetBandWidthTime is used only
        /// when forceTest is true.
        /// </summary>
        public static async Task<NetPerformanceItem> TestNetworkPerformance(WifiDeviceInfo wifiDevice, bool isCallByDisCover, bool forceTest, int detectNetBandWidthTime=-1)
        {
            var ip = wifiDevice.StrValrevioDevIP;
            // Loopback returns fixed values without touching the network or the cache.
            if (ip == "127.0.0.1")
            {
                return new NetPerformanceItem() { WifiType ="5G", NetDelay = 3, NetBandWidth = 15000 };
            }

            return await Task.Run(async () =>
            {
                // Set before the global lock is taken, so it already reads true while this call
                // waits for another test to finish.
                GlobalParameters.Instance.IsTestNetBandwidth = true;
                using (CacheLock cachelock = CacheLock.Lock("testnetworkperformance"))
                {
                    int count = 5;
                    var remoteIpAddress = IPAddress.Parse(ip);

                    string netInterfaceName = null;
                    string strGatewayIp = null;
                    var gateway = CommonHelper.GetGatewayForDestination(remoteIpAddress, out netInterfaceName, out strGatewayIp);
                    string gatewayMac = CommonHelper.GetMacAddress(gateway);
                    string lockStr = $"{remoteIpAddress}_{gatewayMac}";
                    using (CacheLock cache = CacheLock.Lock(lockStr))
                    {
                        try
                        {
                            // This early return still passes through the finally below, which
                            // clears IsTestNetBandwidth.
                            if (!string.IsNullOrEmpty(GlobalParameters.Instance.CurrentConnectIp) && GlobalParameters.Instance.CurrentConnectIp != ip)
                            {
                                return new NetPerformanceItem();
                            }

                            LogHelper.Loginfo.Info($"zmq 测试网络性能 1/{count} {ip} ConnectToServer  ");

                            if (string.IsNullOrEmpty(wifiDevice.WifiType))
                            {
                                CommonHelper.cli.ConnectToServer(ip);
                                wifiDevice.WifiType = CommonHelper.GetWifiType();
                            }
                            string wifiType = wifiDevice.WifiType;
                            LogHelper.Loginfo.Info($"zmq 测试网络性能 2/{count} {ip} wifiType={wifiType}  ");

                            // Shares cache entries with GetNetworkPersormance, so values read
                            // there are what the thresholds below compare against.
                            NetPerformanceItem performanceItem = CommonHelper.NetPerformanceItems.FirstOrDefault(p => p.WifiType == wifiType && p.GatewayMac == gatewayMac);
                            if (performanceItem == null)
                            {
                                performanceItem = new NetPerformanceItem() { WifiType = wifiType, GatewayMac = gatewayMac };
                                try
                                {
                                    performanceItem.NetDelay = CommonHelper.cli.GetNetworkDelayFromAndroid();
                                    performanceItem.NetBandWidth = CommonHelper.cli.GetNetworkBandwidthFromAndroid();
                                    LogHelper.Loginfo.Info($"从安卓读取延迟和带宽 NetDelay={performanceItem.NetDelay} NetBandWidth={performanceItem.NetBandWidth}  ");
                                }
                                catch (Exception ee)
                                {
                                    LogHelper.Loginfo.Info($"从安卓读取延迟和带宽报错");
                                    LogHelper.Loginfo.Error($"从安卓读取延迟和带宽报错", ee);
                                }
                                CommonHelper.NetPerformanceItems.Add(performanceItem);
                            }
                            // Discover‑triggered calls pass 0 and all others pass 1 to both device
                            // measurement calls.
                            int force = isCallByDisCover ? 0 : 1;
                            // Bandwidth is re‑measured if forced, or if the cached value is below
                            // 2000 while the VR server is not running. Example: cached 1500,
                            // server stopped, so the local speed check runs next.
                            if (forceTest || 
                                (performanceItem.NetBandWidth < 2000 && !CommonFun.BVrServerRunning()))
                            {
                                float netSpeed =await TestNetSpeedAsync(netInterfaceName);
                                LogHelper.Loginfo.Info($"测试网速结束 netInterfaceName={netInterfaceName} netSpeed={netSpeed} byte /s");
                                // Measures only while the local interface carries under 512000
                                // bytes per second, which avoids measuring a busy link; a failed
                                // counter read returns 0 and so also passes. Example: 100000 leads
                                // to a measurement, 600000 keeps the cached bandwidth.
                                if (netSpeed < 512000)
                                {                                
                                    if (forceTest)
                                    {
                                        performanceItem.NetBandWidth = CommonHelper.cli.DectectNetworkBandwidth(0, detectNetBandWidthTime, force);
                                    }
                                    else
                                    {
                                        performanceItem.NetBandWidth = CommonHelper.cli.DectectNetworkBandwidth(0, 6, force);
                                    }                                    
                                    LogHelper.Loginfo.Info($"zmq 测试网络性能 3/{count} {ip} 结束 网关mac {gatewayMac.ToString()}   netBandwidth {performanceItem.NetBandWidth}");
                                }
                            }

                            // Delay is re‑measured if forced, never measured (0), or above 15
                            // while the VR server is stopped. Example: a cached 20 with the server
                            // running is kept unchanged.
                            if (forceTest || performanceItem.NetDelay == 0 || 
                                (performanceItem.NetDelay > 15 && !CommonFun.BVrServerRunning()))
                            {
                                performanceItem.NetDelay = CommonHelper.cli.DectectNetworkDelay(5, force);
                                LogHelper.Loginfo.Info($"zmq 测试网络性能 4/{count}  {ip} DectectNetworkDelay 完成  netDelay = {performanceItem.NetDelay} ");
                            }
                            
                            CommonHelper.SaveNetPerformanceItems();
                            LogHelper.Loginfo.Info($"zmq 测试网络性能 5/{count} {ip} wifiType={wifiType}, netDelay={performanceItem.NetDelay},bandwidth={performanceItem.NetBandWidth}  ");
                            return performanceItem;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("测试网络性能过程中出错", ex);
                        }
                        finally
                        {
                            // Clears the flag on every path out of the try, including the early
                            // return and a caught exception.
                            GlobalParameters.Instance.IsTestNetBandwidth = false;
                        }
                    }
                }

                // Reached only after an exception was caught and logged; the flag is cleared again
                // here and an empty item is returned.
                GlobalParameters.Instance.IsTestNetBandwidth = false;
                return new NetPerformanceItem();
            });
        }

        /// <summary>
        /// Unconditional variant of TestNetworkPerformance: after the same lookup it always
        /// measures both bandwidth and delay with force 1, using detectNetBandWidthTime for both,
        /// and skips the local‑speed and VR‑server checks.
        /// </summary>
        public static async Task<NetPerformanceItem> TestNetworkPerformanceTest(WifiDeviceInfo wifiDevice, int detectNetBandWidthTime)
        {
            return await Task.Run(async () =>
            {
                GlobalParameters.Instance.IsTestNetBandwidth = true;
                using (CacheLock cachelock = CacheLock.Lock("testnetworkperformance"))
                {
                    var ip = wifiDevice.StrValrevioDevIP;
                    int count = 5;
                    var remoteIpAddress = IPAddress.Parse(ip);

                    string netInterfaceName = null;
                    string strGatewayIp = null;
                    var gateway = CommonHelper.GetGatewayForDestination(remoteIpAddress, out netInterfaceName, out strGatewayIp);
                    string gatewayMac = CommonHelper.GetMacAddress(gateway);
                    string lockStr = $"{remoteIpAddress}_{gatewayMac}";
                    using (CacheLock cache = CacheLock.Lock(lockStr))
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(GlobalParameters.Instance.CurrentConnectIp) && GlobalParameters.Instance.CurrentConnectIp != ip)
                            {
                                return new NetPerformanceItem();
                            }

                            LogHelper.Loginfo.Info($"zmq 测试网络性能 1/{count} {ip} ConnectToServer  ");

                            if (string.IsNullOrEmpty(wifiDevice.WifiType))
                            {
                                CommonHelper.cli.ConnectToServer(ip);
                                wifiDevice.WifiType = CommonHelper.GetWifiType();
                            }
                            string wifiType = wifiDevice.WifiType;
                            LogHelper.Loginfo.Info($"zmq 测试网络性能 2/{count} {ip} wifiType={wifiType}  ");

                            NetPerformanceItem performanceItem = CommonHelper.NetPerformanceItems.FirstOrDefault(p => p.WifiType == wifiType && p.GatewayMac == gatewayMac);
                            if (performanceItem == null)
                            {
                                performanceItem = new NetPerformanceItem() { WifiType = wifiType, GatewayMac = gatewayMac };
                                try
                                {
                                    performanceItem.NetDelay = CommonHelper.cli.GetNetworkDelayFromAndroid();
                                    performanceItem.NetBandWidth = CommonHelper.cli.GetNetworkBandwidthFromAndroid();
                                    LogHelper.Loginfo.Info($"从安卓读取延迟和带宽 NetDelay={performanceItem.NetDelay} NetBandWidth={performanceItem.NetBandWidth}  ");
                                }
                                catch (Exception ee)
                                {
                                    LogHelper.Loginfo.Info($"从安卓读取延迟和带宽报错");
                                    LogHelper.Loginfo.Error($"从安卓读取延迟和带宽报错", ee);
                                }
                                CommonHelper.NetPerformanceItems.Add(performanceItem);
                            }

                            // Always 1 here, unlike TestNetworkPerformance where discovery calls
                            // pass 0.
                            int force = 1;
                            performanceItem.NetBandWidth = CommonHelper.cli.DectectNetworkBandwidth(0, detectNetBandWidthTime, force);
                            LogHelper.Loginfo.Info($"zmq 测试网络性能 3/{count} {ip} 结束 网关mac {gatewayMac.ToString()}   netBandwidth {performanceItem.NetBandWidth}");

                            // The same time value used for bandwidth is passed as the delay
                            // argument, where TestNetworkPerformance passes a fixed 5.
                            performanceItem.NetDelay = CommonHelper.cli.DectectNetworkDelay(detectNetBandWidthTime, force);
                            LogHelper.Loginfo.Info($"zmq 测试网络性能 4/{count}  {ip} DectectNetworkDelay 完成  netDelay = {performanceItem.NetDelay} ");

                            CommonHelper.SaveNetPerformanceItems();
                            LogHelper.Loginfo.Info($"zmq 测试网络性能 5/{count} {ip} wifiType={wifiType}, netDelay={performanceItem.NetDelay},bandwidth={performanceItem.NetBandWidth}  ");
                            return performanceItem;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("测试网络性能过程中出错", ex);
                        }
                        finally
                        {
                            GlobalParameters.Instance.IsTestNetBandwidth = false;
                        }
                    }
                }

                GlobalParameters.Instance.IsTestNetBandwidth = false;
                return new NetPerformanceItem();
            });
        }

        /// <summary>
        /// Returns the local interface's current bytes per second toward the route for ip, or 0 if
        /// ip does not parse or the counter read fails. It takes no lock and does not contact the
        /// device.
        /// </summary>
        public static async Task<float> GetNetSpeed(string ip)
        {
            return await Task.Run(async () =>
            {
                // TryParse rather than Parse, so a malformed ip yields 0 instead of an exception.
                if (IPAddress.TryParse(ip, out var remoteIpAddress))
                {
                    int count = 3;
                    LogHelper.Loginfo.Info($"GetNetSpeed 1/{count}");
                    CommonHelper.GetGatewayForDestination(remoteIpAddress, out var netInterfaceName, out var strGatewayIp);
                    LogHelper.Loginfo.Info($"GetNetSpeed 2/{count}");
                    {
                        try
                        {
                            float netSpeed = TestNetSpeed(netInterfaceName);
                            LogHelper.Loginfo.Info($"获取到当前网速{netSpeed}");
                            return netSpeed;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("获取到当前网速 出错", ex);
                        }
                        finally
                        {
                            LogHelper.Loginfo.Info($"GetNetSpeed 3/{count}");
                        }
                    }
                }

                // Reached only when the ip failed to parse; TestNetSpeed catches its own errors,
                // so the catch above rarely runs.
                return 0;
            });
        }

        /// <summary>
        /// Receive loop for the bound client. It polls Available with 10 ms sleeps so that Receive
        /// is only called when data is queued, which lets the loop notice the stop flag without
        /// being stuck in a blocking Receive.
        /// </summary>
        private void ReceiveUdpMsg(object obj)
		{
			try
			{
                UdpClient client = obj as UdpClient;
                IPEndPoint remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
                while (m_IsThreadReceiving)
                {
                    // Once Dispose has disposed the client, this property throws; the outer
                    // catches then end the thread.
                    if (client.Available <= 0)
                    {
                        Thread.Sleep(10);
                        continue;
                    }

                    byte[] bytes = client.Receive(ref remoteIpEndPoint);//接收数据码阻塞
                    // Packets exactly 32 bytes long whose first four bytes match this fixed
                    // signature are echoed back unchanged and never parsed as JSON.
                    if (bytes.Length == 32 &&
                        bytes[0] == 0x15 &&
                        bytes[1] == 0x04 &&
                        bytes[2] == 0x20 &&
                        bytes[3] == 0x78)
                    {
                        LogHelper.Loginfo.Info($"接收到端口检测包 remoteIP={remoteIpEndPoint.Address} 13789");
                        // The echo runs on the thread pool so the receive loop is not held up by
                        // the send. It keeps its own copy of the sender, which the next Receive
                        // replaces.
                        IPEndPoint prober = remoteIpEndPoint;
                        ThreadPool.QueueUserWorkItem(o =>
                        {
                            try
                            {
                                LogHelper.Loginfo.Info($"回复端口检测包 remoteIP={prober.Address} 13789");
                                client.Send(bytes, bytes.Length, prober);
                            }
                            catch (Exception ee)
                            {
                                LogHelper.Loginfo.Info($"接收到端口检测包 remoteIP={prober.Address} 13789 失败", ee);
                                LogHelper.Loginfo.Error($"接收到端口检测包 remoteIP={prober.Address} 13789 失败", ee);
                            }
                        });
                        // Skips JSON parsing so the echoed probe is not also logged as a parse
                        // error.
                        continue;
                    }

                    // Everything other than a probe is treated as UTF‑8 JSON; text that is not
                    // JSON only logs the reader error and the loop goes on.
                    string msg = Encoding.UTF8.GetString(bytes); //bytes转换即可
                    // Checked again because Dispose may have run while Receive was returning.
                    if (m_IsThreadReceiving)
                    {
                        string remoteIp = remoteIpEndPoint.Address.ToString();
                        try
                        {
                            JObject jsonObj = JsonConvert.DeserializeObject<JObject>(msg);//解析json文件
                            // A message with no msgtype makes GetValue return null, so ToString
                            // throws; the general catch logs it together with the raw message.
                            string msgtype = jsonObj.GetValue("msgtype").ToString();

                            if (msgtype == "hello")
                            {
                                if (GlobalParameters.Instance.IsPrintBroadcastLog)
                                {
                                    LogHelper.Loginfo.Info(remoteIp + " -- say hello");
                                }

                                //receiveBroadCast  true=响应hello false=不响应hello
                                if (!SteamVRSettingManager.Instance.ReceiveBroadCast)
                                {
                                    LogHelper.Loginfo.Info($"调试模式 不响应 say hello");
                                    continue;
                                }

                                // The content is itself a JSON string: WifiDeviceInfo receives the
                                // raw text and it is parsed a second time below to read appVcode.
                                string strContent = jsonObj.GetValue("content").ToString();
                                WifiDeviceInfo wifiDevice = new WifiDeviceInfo(strContent, remoteIp);

                                JObject contentObj = JsonConvert.DeserializeObject<JObject>(jsonObj.GetValue("content").ToString());
                                string appVcode = (string)contentObj.GetValue("appVcode");

                                if (GlobalParameters.Instance.IsPrintBroadcastLog)
                                {
                                    LogHelper.Loginfo.Info(remoteIp + " -- " + JsonConvert.SerializeObject(contentObj));
                                }

                                //如果是sonic或cm1就强回
                                if (wifiDevice.WifiDevType == EWifiRemoteDevType.eSonic ||
                                    wifiDevice.WifiDevType == EWifiRemoteDevType.eCMCCCM1)
                                {
                                    // Sonic and CM1 devices raise the event on every hello, even
                                    // when another device is already connected.
                                    TheConncet?.Invoke(wifiDevice);
                                }                                

                                // Replies only when idle or to the device already connected. A
                                // missing or non‑numeric appVcode makes int.Parse throw, and then
                                // no reply is sent.
                                if (string.IsNullOrEmpty(GlobalParameters.Instance.CurrentConnectIp) || GlobalParameters.Instance.CurrentConnectIp == remoteIp)
                                {
                                    PcReplyHello(remoteIp, (int.Parse(appVcode) <= 87));//版本码小于等于87 传递true返回StringContentType
                                    PcSayHello(remoteIp);
                                }
                                else
                                {
                                    if (GlobalParameters.Instance.IsPrintBroadcastLog)
                                    {
                                        LogHelper.Loginfo.Info("当前已于" + GlobalParameters.Instance.CurrentConnectIp + "建立连接 不回复 say hello");
                                    }                                
                                }                                
                            }
                            else if (msgtype == "ReplyPcNetLagHint")
                            {
                                // The content is read as a DateTime tick count and compared with
                                // the current time.
                                long val = long.Parse(jsonObj.GetValue("content").ToString());
                                // Ticks are 100‑nanosecond units, so dividing by 20000 gives half
                                // the elapsed milliseconds. Example: 400000 ticks elapsed (40 ms)
                                // shows "20ms". The integer division happens before the conversion
                                // to double.
                                double delay = (((DateTime.Now.Ticks - val) / 20000));
                                ToolWndViewModel.CreateInstance().Networkdelay = delay + "ms";

                            }
                            else if (msgtype == "PortUnreachable")
                            {
                                // Only logged; no state changes.
                                LogHelper.Loginfo.Warn("收到端口不通--来自" + remoteIp + ",---" + msg);
                            }
                        }
                        catch (JsonReaderException jex)
                        {
                            // Malformed JSON is logged at info level without the raw message,
                            // unlike other failures.
                            LogHelper.Loginfo.Info(jex.Message);
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteLog("ReceiveUdpMsg --- " + msg, e);
                            LogHelper.Loginfo.Info(e.Message);
                        }
                    }
                }
			}
            catch(SocketException)
            {
            }
            catch (Exception e)
            {
                // Any non‑socket error, including use of the disposed client, ends the receive
                // thread after logging; only a new listener restarts receiving.
                LogHelper.WriteLog("接收UDP数据出错", e);
            }
        }

        /// <summary>
        /// Sends response_hello to port 13789 on the sender's address. With bUseStringContent, the
        /// content is the literal string "{}" instead of an object with PcName and zmqPort.
        /// </summary>
        void PcReplyHello(string remoteIP, bool bUseStringContent)
        {
            //发送UDP信息
            JObject jsonObj = new JObject();
            jsonObj["msgtype"] = "response_hello";
            JObject hellocontent = new JObject();
            hellocontent["PcName"] = CommonHelper.GetHostName();
            hellocontent["zmqPort"] = ALVR.ServerConfig.Instance.DriverConfig.ZmqPort;
            if (bUseStringContent)
            {                
                jsonObj["content"] = "{}";
            }
            else
            {
                jsonObj["content"] = hellocontent;
            }

            string str = jsonObj.ToString();

            byte[] returnbyte = Encoding.UTF8.GetBytes(str);
            // Replies go to the fixed port 13789, not to the source port the hello arrived from.
            IPEndPoint sendIpEndPoint = new IPEndPoint(IPAddress.Parse(remoteIP), 13789);
            if (GlobalParameters.Instance.IsPrintBroadcastLog)
            {
                LogHelper.Loginfo.Info($"PcReplyHello remoteIP:{remoteIP}  ");
            }

            // A send failure throws into ReceiveUdpMsg's catch, which then also skips PcSayHello
            // for that hello.
            SendNoHelloClient.Send(returnbyte, returnbyte.Length, sendIpEndPoint);
        }

        /// <summary>
        /// Sent right after PcReplyHello, always with the full PcName and zmqPort object, whatever
        /// the device's appVcode.
        /// </summary>
        void PcSayHello(string remoteIP)
        {
            JObject jsonObj = new JObject();
            jsonObj["msgtype"] = "PcSayHello";
            JObject hellocontent = new JObject();
            hellocontent["PcName"] = CommonHelper.GetHostName();
            hellocontent["zmqPort"] = ALVR.ServerConfig.Instance.DriverConfig.ZmqPort;


            jsonObj["content"] = hellocontent;


            string str = jsonObj.ToString();

            byte[] returnbyte = Encoding.UTF8.GetBytes(str);
            IPEndPoint sendIpEndPoint = new IPEndPoint(IPAddress.Parse(remoteIP), 13789);

            if (GlobalParameters.Instance.IsPrintBroadcastLog)
            {
                LogHelper.Loginfo.Info($"PcSayHello remoteIP:{remoteIP} ");

            }
            
            SendNoHelloClient.Send(returnbyte, returnbyte.Length, sendIpEndPoint);
        }

        /// <summary>
        /// Built on the first PcDiscover call and then reused, so later changes to the host name or
        /// ZmqPort do not reach discovery broadcasts until restart.
        /// </summary>
        private static byte[] m_DiscoverBytes;
        void PcDiscover()
        {
            // The discover loop is the only caller, so only one thread at a time builds this
            // buffer.
            if (m_DiscoverBytes == null)
            {
                JObject jsonObj = new JObject();
                jsonObj["msgtype"] = "PcDiscover";
                JObject hellocontent = new JObject();
                hellocontent["PcName"] = CommonHelper.GetHostName();
                hellocontent["zmqPort"] = ALVR.ServerConfig.Instance.DriverConfig.ZmqPort;

                jsonObj["content"] = hellocontent;
                string str = jsonObj.ToString();
                m_DiscoverBytes = Encoding.UTF8.GetBytes(str);
            }

            // An empty host name returns the local machine's own addresses, which gives one entry
            // per configured interface address.
            IPAddress[] ipAdressList = Dns.GetHostAddresses("");
            for (int i = 0; i < ipAdressList.Length; i++)
            {
                if (ipAdressList[i].AddressFamily != AddressFamily.InterNetworkV6)
                {
                    // Binding a new client to each IPv4 address, with an ephemeral port, sends one
                    // broadcast out of each interface instead of only the default one.
                    UdpClient sender = new UdpClient(new IPEndPoint(ipAdressList[i], 0));
                    IPEndPoint sendIpEndPoint = new IPEndPoint(IPAddress.Broadcast, 13789);
                    if (GlobalParameters.Instance.IsPrintPCDiscoverLog)
                    {
                        LogHelper.Loginfo.Info($"PcDiscover from：{ipAdressList[i].ToString()} remoteIP:{IPAddress.Broadcast} ");
                    }
                    
                    sender.Send(m_DiscoverBytes, m_DiscoverBytes.Length, sendIpEndPoint);
                    sender.Close();
                }
            }

        }

        /// <summary>
        /// Sends the current tick count as a PcNetLagHint. The delay shown in ToolWndViewModel is
        /// only updated when a ReplyPcNetLagHint with a tick count arrives on the receive loop.
        /// </summary>
        public void TestTimeLagToClient(string remoteIP)
        {
            JObject jsonObj = new JObject();
            jsonObj["msgtype"] = "PcNetLagHint";

            // Ticks are local time, so the delay computed in ReceiveUdpMsg depends on the tick
            // value in the reply coming from this same clock.
            jsonObj["content"] = DateTime.Now.Ticks.ToString();

            string str = jsonObj.ToString();

            byte[] returnbyte = Encoding.Default.GetBytes(str);
            IPEndPoint sendIpEndPoint = new IPEndPoint(IPAddress.Parse(remoteIP), 13789);
            SendNoHelloClient.Send(returnbyte, returnbyte.Length, sendIpEndPoint);
        }
    }
}
