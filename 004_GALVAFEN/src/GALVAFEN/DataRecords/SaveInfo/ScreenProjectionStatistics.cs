/*
 * Builds usage and diagnostic records and writes each one as a JSON file in a per-category folder
 * obtained from DataStatistics. Most records derive from ClickBase, whose Initialize stamps the
 * shared identity fields (total id, user id, MAC address, time, category) that factories and
 * constructors fill first. ScreenProjectionStatistics is a single shared session record: three
 * latency watchers feed its counters through events between Start, which zeroes them, and Stop,
 * which adds encoder settings and saves. NoloHardwareInfo collects firmware details of up to four
 * tracked devices through asynchronous queries and writes its file once all four are known. The
 * remaining classes are plain records or small factories for one-shot statistics.
 */
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using GALVAFEN.Common;
using GALVAFEN.CoreFiles;
using GALVAFEN.Model;
using DravoRix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace GALVAFEN.DataRecords.SaveInfo
{
    /// <summary>
    /// One shared instance whose counters accumulate over a session; it is serialized with
    /// DataStatistics.SerializerSettings rather than plain indentation.
    /// </summary>
    public class ScreenProjectionStatistics : ClickBase
    {
        /// <summary>
        /// Built on first access, so the identity fields copied in the constructor reflect
        /// DataStatistics values at that moment and are not refreshed by Start.
        /// </summary>
        public static ScreenProjectionStatistics Instance { get; } = new ScreenProjectionStatistics();

        /// <summary>
        /// 解码时间大于timeout
        /// </summary>
        [JsonIgnore]
        public LatencyWatcher DecodeExceptionWatcher
        {
            get;
            private set;
        }

        /// <summary>
        /// 传输时间大于timeout
        /// </summary>
        [JsonIgnore]
        public LatencyWatcher TransportExceptionWatcher
        {
            get;
            private set;
        }

        /// <summary>
        /// 本地绘制时间大于timeout
        /// </summary>
        [JsonIgnore]
        public LatencyWatcher RenderWatcher
        {
            get;
            private set;
        }

        private bool m_IsStart = false;

        public int equipmenttype { get; set; }

        public string starttime { get; set; }

        public string endtime { get; set; }

        /// <summary>
        /// 解码时间大于timeout
        /// </summary>
        public int decodeexceptiontimes { get; set; }

        /// <summary>
        /// 解码时间大于timeout
        /// </summary>
        public int decodelatencyduration { get; set;}

        /// <summary>
        /// 传输时间大于timeout
        /// </summary>
        public int transportexceptiontimes { get; set; }

        /// <summary>
        /// 传输时间大于timeout
        /// </summary>
        public int transportexceptionduration { get; set; }

        /// <summary>
        /// 绘制时间大于timeout
        /// </summary>
        public int renderexceptiontimes { get; set; }

        /// <summary>
        /// 绘制时间大于timeout
        /// </summary>
        public int renderexceptionduration { get; set; }

        /// <summary>
        /// 丢包率
        /// </summary>
        public string packagemissrate { get; set; }

        /// <summary>
        /// WiFi类型1：5g，2：2.4g  3:有线连接
        /// </summary>
        public int wifitype { get; set; }

        /// <summary>
        /// 码流控制模式（1：动态码率，2：定码率）
        /// </summary>
        public int bitratetype { get; set; }

        /// <summary>
        /// 模式配置（4Mbps/8Mbps/12Mbps/20Mbps/40Mbps）
        /// </summary>
        public int bitrate { get; set; }

        /// <summary>
        /// 私有构造
        /// </summary>
        private ScreenProjectionStatistics()
        {
            // The three watchers share one Enter handler and one Stay handler, which tell them
            // apart by the sender reference.
            buttontype = (int)ButtonTypes.screensprojection;
            totalid = DataStatistics.Instance.StatisticsTotalId;
            macip = ValrevioWpfCommon.CommonFun.GetMacAddr();
            userid = DataStatistics.Instance.UserId;
            DecodeExceptionWatcher = new LatencyWatcher(GlobalParameters.Instance.MaxDecodeLatency);
            TransportExceptionWatcher = new LatencyWatcher(GlobalParameters.Instance.MaxTransportLatency);
            RenderWatcher = new LatencyWatcher(GlobalParameters.Instance.MaxRenderLatency);
            DecodeExceptionWatcher.Enter += MDecodeexceptionWatcherEnter;
            DecodeExceptionWatcher.Stay += MDecodeexceptionWatcherStay;
            TransportExceptionWatcher.Enter += MDecodeexceptionWatcherEnter;
            TransportExceptionWatcher.Stay += MDecodeexceptionWatcherStay;
            RenderWatcher.Enter += MDecodeexceptionWatcherEnter;
            RenderWatcher.Stay += MDecodeexceptionWatcherStay;
        }

        /// <summary>
        /// Each Stay event adds one to the duration counter of the watcher that raised it; an
        /// unrecognised sender changes nothing.
        /// </summary>
        private void MDecodeexceptionWatcherStay(object sender, EventArgs e)
        {
            if (sender == DecodeExceptionWatcher)
            {
                this.decodelatencyduration += 1;
            }
            else if(sender == TransportExceptionWatcher)
            {
                this.transportexceptionduration += 1;
            }
            else if (sender == RenderWatcher)
            {
                this.renderexceptionduration += 1;
            }
        }

        /// <summary>
        /// Enter counts a new episode and also its first unit of duration, so Stay adds only the
        /// later units. Example: one Enter followed by two Stay events on the decode watcher leaves
        /// decodeexceptiontimes at 1 and decodelatencyduration at 3.
        /// </summary>
        private void MDecodeexceptionWatcherEnter(object sender, EventArgs e)
        {
            if (sender == DecodeExceptionWatcher)
            {
                this.decodeexceptiontimes += 1;
                this.decodelatencyduration += 1;
            }
            else if (sender == TransportExceptionWatcher)
            {
                this.transportexceptiontimes += 1;
                this.transportexceptionduration += 1;
            }
            else if (sender == RenderWatcher)
            {
                this.renderexceptiontimes += 1;
                this.renderexceptionduration += 1;
            }
        }

        /// <summary>
        /// starttime is stamped before Clear, and Clear resets only the counters, the miss rate and
        /// the watchers, so the start time survives.
        /// </summary>
        public void Start()
        {
            m_IsStart = true;
            this.starttime = ValrevioWpfCommon.CommonFun.GetNowFullString();
            Clear();
        }

        /// <summary>
        /// Encoder settings are read at stop, not at start. fixedvalue 1 maps to bitratetype 2
        /// (fixed rate) and any other value to 1 (dynamic). When no config can be read, the
        /// previous bitrate fields are kept. The end time is stamped before Save so that it appears
        /// in the file.
        /// </summary>
        public void Stop()
        {
            var encfg = CommonHelper.ReadEncoderConfig();
            if(encfg != null)
            {
                this.bitratetype = encfg.fixedvalue == 1 ? 2 : 1;
                this.bitrate = encfg.maxBitRate;
            }
            m_IsStart = false;
            this.endtime = ValrevioWpfCommon.CommonFun.GetNowFullString();
            Save();
        }

        /// <summary>
        /// The folder comes from DataStatistics for the screen projection category. File names have
        /// one-second resolution, so two saves within the same second share a name.
        /// </summary>
        private void Save()
        {
            string strFile = DataStatistics.Instance.InitFolder(ButtonTypes.screensprojection);

            string fileName = DateTime.Now.ToString("yyyyMMddHHmmss") + ".json";
            // JsonIgnore keeps the three watcher objects out of the output, leaving only the
            // counters and settings.
            string strJson = JsonConvert.SerializeObject(this, DataStatistics.SerializerSettings);
            DataStatistics.WriteContentToFile(Path.Combine(strFile, fileName), strJson);
        }

        /// <summary>
        /// Watchers are reset together with the counters they feed, so a new session starts from
        /// zero on both sides.
        /// </summary>
        private void Clear()
        {
            decodeexceptiontimes = 0;
            decodelatencyduration = 0;
            transportexceptiontimes = 0;
            transportexceptionduration = 0;
            renderexceptiontimes = 0;
            renderexceptionduration = 0;
            packagemissrate = "";
            DecodeExceptionWatcher.Reset();
            TransportExceptionWatcher.Reset();
            RenderWatcher.Reset();
        }
    }

    /// <summary>
    /// 成功加载HOME广告时调用接口
    /// </summary>
    public class AdStatistics : ClickBase
    {
        /// <summary>
        /// 广告展示时间
        /// </summary>
        public string showtime { get; set; }

        /// <summary>
        /// 广告关闭时间
        /// </summary>
        public string closetime { get; set; }

        public int notshow { get; set; }

        public int isclickurl { get; set; }

        /// <summary>
        /// Stamps showtime rather than clicktime, which stays null; closetime, notshow and
        /// isclickurl are left for the caller to fill.
        /// </summary>
        public static AdStatistics CreateAdStatisticsInstance()
        {
            return new AdStatistics()
            {
                buttontype = (int)ButtonTypes.hadshowad,
                totalid = DataStatistics.Instance.StatisticsTotalId,
                macip = ValrevioWpfCommon.CommonFun.GetMacAddr(),
                userid = DataStatistics.Instance.UserId,
                showtime = ValrevioWpfCommon.CommonFun.GetNowFullString(),
            };
        }
    }

    /// <summary>
    /// 既有开始也有结束时间的统计
    /// </summary>
    public class ClickWithClose : ClickBase
    {
        /// <summary>
        /// 记录关闭时间
        /// </summary>
        public string closetime { get; set; }

        /// <summary>
        /// Start records are plain ClickBase objects carrying clicktime. Close records are separate
        /// ClickWithClose objects carrying closetime and no clicktime, so the two are linked only
        /// by the shared identity fields and buttontype.
        /// </summary>
        public static ClickBase CreateStartInstance(ButtonTypes operation)
        {
            ClickBase ans = new ClickBase();
            Initialize(ans, operation);
            return ans;
        }

        public static ClickBase CreateCloseInstance(ButtonTypes operation)
        {
            // Fields are assigned directly instead of through Initialize, which would also set
            // clicktime.
            return new ClickWithClose()
            {
                totalid = DataStatistics.Instance.StatisticsTotalId,
                macip = ValrevioWpfCommon.CommonFun.GetMacAddr(),
                userid = DataStatistics.Instance.UserId,
                closetime = ValrevioWpfCommon.CommonFun.GetNowFullString(),
                buttontype = (int)operation,
            };
        }
    }

    /// <summary>
    /// 统计基类
    /// </summary>
    public class ClickBase
    {
        /// <summary>
        /// Get-only, but Newtonsoft.Json still writes it, so every record carries this fixed format
        /// marker.
        /// </summary>
        public string nhversion { get; } = "1";

        /// <summary>
        /// 统计总id，对平台是唯一的
        /// </summary>
        public string totalid { get; set; }

        /// <summary>
        /// 点击时间
        /// </summary>
        public string clicktime { get; set; }

        /// <summary>
        /// 程序生成的唯一id
        /// </summary>
        public string userid { get; set; }

        /// <summary>
        /// 客户网卡的MAC
        /// </summary>
        public string macip { get; set; }

        /// <summary>
        /// 功能ID别
        /// </summary>
        public int buttontype { get; set; }

        public static ClickBase CreateInstance(ButtonTypes buttontype)
        {
            ClickBase ans = new ClickBase();
            Initialize(ans, buttontype);
            return ans;
        }

        /// <summary>
        /// Shared by factories and subclasses; it overwrites all five identity fields with current
        /// values, including a fresh clicktime, so calling it again restamps the record.
        /// </summary>
        public static void Initialize(ClickBase clickBase, ButtonTypes buttontype)
        {
            clickBase.totalid = DataStatistics.Instance.StatisticsTotalId;
            clickBase.macip = ValrevioWpfCommon.CommonFun.GetMacAddr();
            clickBase.userid = DataStatistics.Instance.UserId;
            clickBase.clicktime = ValrevioWpfCommon.CommonFun.GetNowFullString();
            clickBase.buttontype = (int)buttontype;
        }
    }

    /// <summary>
    /// 连接串流一些状态信息
    /// </summary>
    public class ClickConnect:ClickBase
    {
        public string connectstatus { get; set; }

        public string errormsg { get; set; }

        public string equipmenttype { get; set; }

        public int channel { get; set; }
    }

    /// <summary>
    /// 记录使用的工具 
    /// </summary>
    public class ClickVALREVIOToolkit : ClickBase
    {
        public string toolname { get; set; }

        /// <summary>
        /// 点击关闭的时间
        /// </summary>
        public string closetime { get; set; }

        /// <summary>
        /// Registers the record under its tool name, replacing any earlier start for that name that
        /// was never closed, so only the latest start can be saved. closetime holds a fixed
        /// placeholder until CreateCloseInstance stamps the real time.
        /// </summary>
        public static ClickVALREVIOToolkit CreateStartInstance(string toolname)
        {
            ClickVALREVIOToolkit ans = new ClickVALREVIOToolkit();
            Initialize(ans, ButtonTypes.usetool);
            ans.toolname = toolname;
            ans.closetime = "1970-01-01 08:00:00";
            if (m_tookitStartDatas.ContainsKey(toolname) == false)
            {
                m_tookitStartDatas.Add(toolname, ans);
            }
            else
            {
                m_tookitStartDatas[toolname] = ans;
            }
            return ans;
        }
        /// <summary>
        /// Stamps, saves and removes the pending record for the tool; a close without a matching
        /// start, or a second close, does nothing.
        /// </summary>
        public static void CreateCloseInstance(string toolname)
        {
            if (m_tookitStartDatas.ContainsKey(toolname))
            {
                ClickVALREVIOToolkit data = m_tookitStartDatas[toolname];
                data.closetime = ValrevioWpfCommon.CommonFun.GetNowFullString();
                DataStatistics.Instance.SaveBase(data);
                m_tookitStartDatas.Remove(toolname);
            }
        }

        /// <summary>
        /// Pending starts keyed by tool name, shared by all callers through this static field.
        /// </summary>
        public static Dictionary<string, ClickVALREVIOToolkit> m_tookitStartDatas = new Dictionary<string, ClickVALREVIOToolkit>();
    }

    /// <summary>
    /// 网络环境检测结果上报
    /// </summary>
    public class NetworkEnvironmentInfo
    {
        /// <summary>
        /// Identity fields are filled only on the first Start; later Starts refresh only the
        /// measurements.
        /// </summary>
        private bool m_HasStarted = false;

        public string nhversion { get; } = "1";
        public string totalid { get; set; }
        public string userid { get; set; }
        public string macip { get; set; }
        public string networkenvironment { get; set; }
        public int netdelay { get; set; }
        public int netbandwidth { get; set; }

        /// <summary>
        /// Each call overwrites delay and bandwidth from the item and clears networkenvironment,
        /// which the caller sets before Save if it has a value.
        /// </summary>
        public void Start(NetPerformanceItem item)
        {
            if(m_HasStarted == false)
            {
                this.totalid = DataStatistics.Instance.StatisticsTotalId;
                this.userid = DataStatistics.Instance.UserId;
                this.macip = ValrevioWpfCommon.CommonFun.GetMacAddr();            
            }
            m_HasStarted = true;
            this.netdelay = item.NetDelay;
            this.netbandwidth = item.NetBandWidth;
            this.networkenvironment = null;
        }

        /// <summary>
        /// Serializes with default settings plus indentation and puts pageinfo in the file name, so
        /// a save with pageinfo "home" produces a name like "yyyyMMddHHmmss_home.json".
        /// </summary>
        public void Save(string pageinfo)
        {
            string strFile = DataStatistics.Instance.InitFolder(ButtonTypes.networktest);

            string fileName = DateTime.Now.ToString("yyyyMMddHHmmss") +"_" + pageinfo +".json";
            string strJson = JsonConvert.SerializeObject(this, Formatting.Indented);
            DataStatistics.WriteContentToFile(Path.Combine(strFile, fileName), strJson);
        }

    }

    /// <summary>
    /// 相关硬件信息上报
    /// </summary>
    public class NoloHardwareInfo
    {
        /// <summary>
        /// m_IsStarted gates every query and the single save; m_IsQuerring stops GetInfo from
        /// starting a second query sequence while one is running.
        /// </summary>
        private bool m_IsStarted = false;
        private bool m_IsQuerring = false;

        public string nhversion { get; } = "1";
        public string totalid { get; set; }
        public string userid { get; set; }
        public string macip { get; set; }
        public string clicktime { get; set; }
        public int connecttype { get; set; }
        public int nolodevicetype { get; set; }
        public int buttontype { get; } = (int)ButtonTypes.noloinfo;
        public string hmdhardwareversion { get; set; }
        public string hmdmaterialmessage { get; set; }
        public string hmdfirewareversion { get; set; }
        public string hmdsn { get; set; }
        public string basehardwareversion { get; set; }
        public string basematerialmessage { get; set; }
        public string basefirewareversion { get; set; }
        public string basesn { get; set; }
        public string lefthandhardwareversion { get; set; }
        public string lefthandmaterialmessage { get; set; }
        public string lefthandfirewareversion { get; set; }
        public string lefthandsn { get; set; }
        public string righthandhardwareversion { get; set; }
        public string righthandmaterialmessage { get; set; }
        public string righthandfirewareversion { get; set; }
        public string righthandsn { get; set; }

        /// <summary>
        /// Excluded from the JSON; it reports whether a Start is still waiting for its record to be
        /// written.
        /// </summary>
        [JsonIgnore]
        public bool IsStarted
        {
            get
            {
                return m_IsStarted;
            }
        }

        /// <summary>
        /// Clears every device field so values from an earlier session cannot complete the new
        /// record; the per-device getters then query again because their firmware fields are empty.
        /// </summary>
        public void Start(int conntype)
        {
            this.m_IsStarted = true;
            this.totalid = DataStatistics.Instance.StatisticsTotalId;
            this.userid = DataStatistics.Instance.UserId;
            this.macip = ValrevioWpfCommon.CommonFun.GetMacAddr();
            this.clicktime = ValrevioWpfCommon.CommonFun.GetNowFullString();
            this.connecttype = conntype;
            this.hmdhardwareversion = null;
            this.hmdmaterialmessage = null;
            this.hmdfirewareversion = null;
            this.hmdsn = null;
            this.basehardwareversion = null;
            this.basematerialmessage = null;
            this.basefirewareversion = null;
            this.basesn = null;
            this.lefthandhardwareversion = null;
            this.lefthandmaterialmessage = null;
            this.lefthandfirewareversion = null;
            this.lefthandsn = null;
            this.righthandhardwareversion = null;
            this.righthandmaterialmessage = null;
            this.righthandfirewareversion = null;
            this.righthandsn = null;
        }

        /// <summary>
        /// Writes only after Start and only when all four firmware versions are present. It then
        /// clears m_IsStarted, so the record is written once per Start and the getters stop
        /// querying. When a base or hand count is zero, that firmware field stays empty and no file
        /// is written.
        /// </summary>
        private void Save()
        {
            if(m_IsStarted == false)
            {
                return;
            }
            if (string.IsNullOrEmpty(hmdfirewareversion) || string.IsNullOrEmpty(basefirewareversion) 
                || string.IsNullOrEmpty(lefthandfirewareversion) || string.IsNullOrEmpty(righthandfirewareversion))
            {
                return;
            }

            // Cleared before writing, so any later call returns early.
            m_IsStarted = false;

            string strFile = DataStatistics.Instance.InitFolder(ButtonTypes.noloinfo);

            string fileName = DateTime.Now.ToString("yyyyMMddHHmmss") + ".json";
            string strJson = JsonConvert.SerializeObject(this, Formatting.Indented);
            DataStatistics.WriteContentToFile(Path.Combine(strFile, fileName), strJson);
        }

        /// <summary>
        /// 获取所有信息
        /// </summary>
        /// <param name="station">基站数量</param>
        /// <param name="leftHand">左手柄数量</param>
        /// <param name="rightHand">右手柄数量</param>
        /// <returns></returns>
        public async Task GetInfo(int station, int leftHand, int rightHand)
        {
            // Returns at once when not started, when a sequence is already running, or when all
            // four versions are known.
            if(m_IsStarted == false || m_IsQuerring)
            {
                return;
            }
            if (string.IsNullOrEmpty(hmdfirewareversion) == false 
                && string.IsNullOrEmpty(basefirewareversion) == false
                && string.IsNullOrEmpty(lefthandfirewareversion) == false
                && string.IsNullOrEmpty(righthandfirewareversion) == false)
            {
                return;
            }

            // Sets nolodevicetype on the record held by DataStatistics.Instance.ValrevioHareware:
            // 1 when no products are reported, 2 for the eHmd type and 3 for eCv1HeadAir. Any
            // other type leaves the earlier value.
            var ableconctype = OBTAVEX.ValrevioDevice.GetConnectedType();
            if (OBTAVEX.ValrevioDevice.GetConnectedProductsType() == 0)
            {
                DataStatistics.Instance.ValrevioHareware.nolodevicetype = 1;
            }
            else if (ableconctype == OBTAVEX.EValrevioDeviceType.eHmd)
            {
                DataStatistics.Instance.ValrevioHareware.nolodevicetype = 2;
            }
            else
            {
                if ((ableconctype == OBTAVEX.EValrevioDeviceType.eCv1HeadAir))
                {
                    DataStatistics.Instance.ValrevioHareware.nolodevicetype = 3;
                }
            }

            // The flag is set before the background task starts and cleared at its end. Queries
            // run in order: head device first, then base, left and right only when their counts
            // are positive. For example, counts (1, 0, 2) query head, base and right.
            m_IsQuerring = true;
            await Task.Run(async()=> {
                await GetHmdInfo();
                if(station > 0)
                {
                    await GetBaseInfo();
                }
                if(leftHand > 0)
                {
                    await GetLeftInfo();
                }
                if(rightHand > 0)
                {
                    await GetRightInfo();
                }
                m_IsQuerring = false;
            });   
        }

        /// <summary>
        /// 获取设备内件信息
        /// </summary>
        /// <returns></returns>
        public async Task GetHmdInfo()
        {
            // Skips a device that is already known. A null result leaves the fields empty, so a
            // later GetInfo retries. Each successful query tries Save, which writes only once the
            // last missing version arrives.
            if (m_IsStarted == false || string.IsNullOrEmpty(hmdfirewareversion) == false)
            {
                return;
            }
            var result = await TheApp.TheValrevioManager.QueryDeviceInfo(OBTAVEX.EValrevioDeviceType.eHmd);
            if (result != null)
            {
                hmdhardwareversion = result.HardwareVersion;
                hmdfirewareversion = result.SoftwareVersion;
                hmdmaterialmessage = result.Wuliao;
                hmdsn = result.SN;
                Save();
            }

        }

        /// <summary>
        /// 获取设备内件信息
        /// </summary>
        /// <returns></returns>
        public async Task GetBaseInfo()
        {
            // Same pattern as GetHmdInfo, applied to the base station fields.
            if (m_IsStarted == false || string.IsNullOrEmpty(basefirewareversion) == false)
            {
                return;
            }
            var result = await TheApp.TheValrevioManager.QueryDeviceInfo(OBTAVEX.EValrevioDeviceType.eBaseStation);
            if (result != null)
            {
                basehardwareversion = result.HardwareVersion;
                basefirewareversion = result.SoftwareVersion;
                basematerialmessage = result.Wuliao;
                basesn = result.SN;
                Save();
            }
        }

        /// <summary>
        /// 获取设备内件信息
        /// </summary>
        /// <returns></returns>
        public async Task GetLeftInfo()
        {
            // Same pattern as GetHmdInfo, applied to the left controller fields.
            if (m_IsStarted == false || string.IsNullOrEmpty(lefthandfirewareversion) == false)
            {
                return;
            }
            var result = await TheApp.TheValrevioManager.QueryDeviceInfo(OBTAVEX.EValrevioDeviceType.eLeftController);
            if (result != null)
            {
                lefthandhardwareversion = result.HardwareVersion;
                lefthandfirewareversion = result.SoftwareVersion;
                lefthandmaterialmessage = result.Wuliao;
                lefthandsn = result.SN;
                Save();
            }
        }

        /// <summary>
        /// 获取设备内件信息
        /// </summary>
        /// <returns></returns>
        public async Task GetRightInfo()
        {
            // Same pattern as GetHmdInfo, applied to the right controller fields.
            if (m_IsStarted == false || string.IsNullOrEmpty(righthandfirewareversion) == false)
            {
                return;
            }
            var result = await TheApp.TheValrevioManager.QueryDeviceInfo(OBTAVEX.EValrevioDeviceType.eRightController);
            if (result != null)
            {
                righthandhardwareversion = result.HardwareVersion;
                righthandfirewareversion = result.SoftwareVersion;
                righthandmaterialmessage = result.Wuliao;
                righthandsn = result.SN;
                Save();
            }
        }
    }

    /// <summary>
    /// pc信息上报
    /// </summary>
    public class PcInfo
    {
        /// <summary>
        /// Not derived from ClickBase: only nhversion and buttontype are fixed here, and every
        /// other field is set by whoever builds the record.
        /// </summary>
        public string nhversion { get; } = "1";
        public int pctype { get; set; }
        public int buttontype { get; } = (int)ButtonTypes.pcreport;
        public string userid { get; set; }
        public string macip { get; set; }
        public string totalid { get; set; }
        public string opentime { get; set; }
        public string ipaddr { get; set; }
        public string cpu { get; set; }
        public string memory { get; set; }
        public string graphicscardbrand1 { get; set; }
        public string graphicscardnumber1 { get; set; }
        public string graphicscardtype1 { get; set; }
        public string graphicscardbrand2 { get; set; }
        public string graphicscardnumber2 { get; set; }
        public string graphicscardtype2 { get; set; }
        public string galvafenversion { get; set; }
        public string closetime { get; set; }
    }

    /// <summary>
    /// 用户设置统计信息
    /// </summary>
    public class UserSettingInfo
    {
        /// <summary>
        /// Same fixed format marker as ClickBase. This record does not derive from ClickBase, so
        /// its identity fields are filled by its builder.
        /// </summary>
        public string nhversion { get; } = "1";
        /// <summary>
        /// 统计总id，对平台是唯一的
        /// </summary>
        public string totalid { get; set; }

        /// <summary>
        /// 记录打开程序的时间
        /// </summary>
        public string opentime { get; set; }

        /// <summary>
        /// 记录关闭程序的时间
        /// </summary>
        public string closetime { get; set; }

        /// <summary>
        /// 客户网卡的MAC
        /// </summary>
        public string macip { get; set; }

        /// <summary>
        /// 程序生成的唯一id
        /// </summary>
        public string userid { get; set; }

        /// <summary>
        /// 电脑机型
        /// </summary>
        public string equipmenttype { get; set; }

        /// <summary>
        /// 手柄模式
        /// </summary>
        public int bNoloModel { get; set; }

        /// <summary>
        /// 基站振动提醒
        /// </summary>
        public int basewaring { get; set; }

        /// <summary>
        /// 安全线屏幕提醒距离
        /// </summary>
        public double basedistance { get; set; }

        /// <summary>
        /// 振枪效果开关
        /// </summary>
        public int bppgun { get; set; }

        /// <summary>
        /// 瞳距
        /// </summary>
        public int ipd { get; set; }

        /// <summary>
        /// 开启音效
        /// </summary>
        public int enablesound { get; set; }

        /// <summary>
        /// 输入法音效
        /// </summary>
        public int inputsound { get; set; }

        /// <summary>
        /// 串流清晰度
        /// </summary>
        public string definition { get; set; }

        /// <summary>
        /// 自定义分辨率码流
        /// </summary>
        public string encodeBitrateInMBits { get; set; }

        /// <summary>
        /// 自定义串流分辨率
        /// </summary>
        public string resolution { get; set; }

        /// <summary>
        /// 自定义丢包率设置
        /// </summary>
        public int clientRecvBufferSize { get; set; }

        /// <summary>
        /// 硬盘视野
        /// </summary>
        public int cardboardfov { get; set; }

        /// <summary>
        /// 语言
        /// </summary>
        public string language { get; set; }

        /// <summary>
        /// 最小化程序
        /// </summary>
        public int closegalvafentype { get; set; }

        /// <summary>
        /// 功能ID别
        /// </summary>
        public int buttontype { get; set; }

        /// <summary>
        /// 控制器类型
        /// </summary>
        public int controllermodel { get; set; }

        /// <summary>
        /// 输出清晰度
        /// </summary>
        public int clarity { get; set; }
    }
}
