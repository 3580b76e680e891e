/*
 * Turns a headset's JSON announcement, received together with its IP, into a bindable device
 * record used to pick, label and reach that headset. The two-argument constructor deserializes the
 * text into PhoneNameStruct, classifies the device string into WifiDevType, derives StrShowName
 * from that type and parses the protocol version. GetDevID, GetRemoteAlvrPort, BVersionOK and
 * IsTimeValid then read only that stored state. HmdSettings and HmdOffset are plain holders
 * pairing a version string with per-device-type eye offsets.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using GALVAFEN.CoreFiles;
using DravoRix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GALVAFEN.DataMode
{
    /// <summary>
    /// Shape of the JSON the headset sends; Newtonsoft.Json matches keys to these property names,
    /// and a key that is absent leaves its property null, or 0 for alvrPort.
    /// </summary>
    public class PhoneNameStruct
    {
        // 一体机APP的版本
        public string appVcode { get; set; } // "appVcode":"130",
        public string battery { get; set; } // "battery":"57",
        public string serial { get; set; }
        public string device { get; set; } // "device":"Pico G2",
        /// <summary>
        /// Protocol version as text; the constructor parses it into ALVRVersion, which becomes 0
        /// when this is missing or not a number.
        /// </summary>
        public string ALVRcode { get; set; } // "ALVRcode":"1"
        // 1:则是高通项目
        public string noloSupport { get; set; }
        /// <summary>
        /// Replaced with an empty string by the constructor when absent, so after a successful
        /// construction readers see a non-null value.
        /// </summary>
        public string channel { get; set; }

        public string activity { get; set; }
        /// <summary>
        /// "alvrPort":"9944",
        /// </summary>
        public int alvrPort { get; set; }
    }

    public class WifiDeviceInfo : ViewModelBase
    {
        private bool m_IsAcceleratedRouter = false;
        // 设备类型
        public EDevType DevType { get; set; }

        /// <summary>
        /// USB串流设备
        /// </summary>
        public bool IsUsbDefice { get; set; }
        /// <summary>
        /// Leaves PNS null; GetRemoteAlvrPort and GetDevID handle that, while GetDevItemName and
        /// bVALREVIOSuport need PNS to be set.
        /// </summary>
        public WifiDeviceInfo()
        {
        }
        public WifiDeviceInfo(string phoneName, string phoneIP)
        {
            this.StrValrevioDevIP = phoneIP;
            // Default of 1 stays in place if anything in the try block throws before the parse
            // completes.
            this.ALVRVersion = 1;
            // Holds DateTime ticks (100 ns units), not milliseconds; IsTimeValid converts the
            // difference.
            this.TimeStampmilliSecond = DateTime.Now.Ticks;
            try
            {
                PhoneNameStruct szPhoneData = Newtonsoft.Json.JsonConvert.DeserializeObject<PhoneNameStruct>(phoneName);
                // Assigned before InitWifiDevType because the type lookup and the show name both
                // read PNS.
                PNS = szPhoneData;
                this.InitWifiDevType();
                if(this.PNS.channel == null)
                {
                    this.PNS.channel = "";
                }
                int alvrVersion = 0;
                int.TryParse(szPhoneData.ALVRcode, out alvrVersion);
                this.ALVRVersion = alvrVersion;
            }
            catch (Exception ex)
            {
                // Any failure in deserializing, classifying or parsing is logged and swallowed, so
                // the object still exists with its IP and whatever fields were set before the
                // failure.
                LogHelper.WriteLog("一体机信息异常2", ex);
            }
        }

        /// <summary>
        /// 是否为加速路由器
        /// </summary>
        public bool IsAcceleratedRouter
        {
            get
            {
                return m_IsAcceleratedRouter;
            }
            set
            {
                m_IsAcceleratedRouter = value;
                this.RaisePropertyChanged("IsAcceleratedRouter");
            }
        }

        /// <summary>
        /// True whenever noloSupport holds any non-empty text, not only "1"; PNS must be non-null.
        /// </summary>
        public bool bVALREVIOSuport()
        {
            if (string.IsNullOrEmpty(this.PNS.noloSupport))
            {
                return false;
            }
            return true;
        }
        public PhoneNameStruct PNS;

        /// <summary>
        /// 时间截
        /// </summary>
        public long TimeStampmilliSecond
        {
            get;
            set;
        }

        /// <summary>
        /// Rejects replies that arrive more than 8000 ms after the stamp. Dividing the tick
        /// difference by 10,000 gives milliseconds. A reply 90,000,000 ticks later is 9000 ms and
        /// returns false, while 80,000,000 ticks is exactly 8000 and passes. A tick earlier than
        /// the stamp gives a negative value and also passes.
        /// </summary>
        public bool IsTimeValid(long tickTime)
        {
            // 如果响应 time 和握手发送的 时间超过 8000ms 则不用理会
            if ((tickTime - this.TimeStampmilliSecond) / 10000 > 8000)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 版本匹配
        /// </summary>
        /// <returns></returns>
        public bool BVersionOK()
        {
            // ALVRVersion is 0 when ALVRcode could not be parsed, or 1 if the constructor threw
            // early, so such devices match only if the app reports that same number.
            return this.ALVRVersion == TheApp.GetALVRProtocolVersion();
        }

        /// <summary>
        /// USB devices always use 9941 whatever they announced. A Wi-Fi device uses its announced
        /// alvrPort when positive, so an absent key (0) or a null PNS falls back to 9944.
        /// </summary>
        public int GetRemoteAlvrPort
        {
            get
            {
                if (this.IsUsbDefice)
                {
                    return 9941;
                }
                if (PNS != null && PNS.alvrPort > 0)
                {
                    return PNS.alvrPort;
                }
                return 9944;
            }
        }

        public string WifiType { get; set; }

        /// <summary>
        /// Tests the device string against a fixed chain of substrings, with two prefixes at the
        /// end, in order. The first match wins, so a string containing two markers gets the earlier
        /// type. Two different markers map to the same eSonic type, and unmatched strings stay
        /// eUnkown. StrShowName is recomputed at the end, so it reflects the type just chosen.
        /// </summary>
        private void InitWifiDevType()
        {
            this.WifiDevType = EWifiRemoteDevType.eUnkown;
            if (this.PNS.device.Contains("Mi-v1o"))
            {
                this.WifiDevType = EWifiRemoteDevType.eXiaoMiVR;
            }
            else if (this.PNS.device.Contains("Pico G2"))
            {
                this.WifiDevType = EWifiRemoteDevType.ePicoVR;
            }
            else if (this.PNS.device.Contains("Lexiang"))
            {
                this.WifiDevType = EWifiRemoteDevType.eDaPengVR;
            }
            else if (this.PNS.device.Contains("Skyworth VR"))
            {
                this.WifiDevType = EWifiRemoteDevType.eTeltaFenVR;
            }
            else if (this.PNS.device.Contains("Skyworth-S1"))
            {
                this.WifiDevType = EWifiRemoteDevType.eTeltaFenS1;
            }
            else if (this.PNS.device.Contains("V901"))
            {
                this.WifiDevType = EWifiRemoteDevType.eCWV901;
            }
            else if (this.PNS.device.Contains("iQIYI"))
            {
                this.WifiDevType = EWifiRemoteDevType.eAiQiYiVR;
            }
            else if (this.PNS.device.Contains("SDM845"))
            {
                this.WifiDevType = EWifiRemoteDevType.eSonic;
            }
            else if (this.PNS.device.Contains("Sonic"))
            {
                this.WifiDevType = EWifiRemoteDevType.eSonic;
            }
            else if (this.PNS.device.Contains("CMCC-CM1"))
            {
                this.WifiDevType = EWifiRemoteDevType.eCMCCCM1;
            }
            else if (this.PNS.device.Contains("QUALCOMM"))
            {
                this.WifiDevType = EWifiRemoteDevType.eIdealens;
            }
            else if (this.PNS.device.Contains("HUAWEI"))
            {
                WifiDevType = EWifiRemoteDevType.eGalvoRioGlass;
            }
            else if (this.PNS.device.StartsWith("NOLO-X1") || this.PNS.device.StartsWith("JVA2"))
            {
                WifiDevType = EWifiRemoteDevType.eValrevioX1;
            }

            StrShowName = GetDevItemName();
        }

        /// <summary>
        /// USB devices are identified by their display name. Wi-Fi devices are identified by
        /// "Wifi:" plus the announced serial, with "0000" used only when PNS is null; a null serial
        /// yields just "Wifi:".
        /// </summary>
        public string GetDevID()
        {
            if (this.IsUsbDefice)
            {
                return this.StrShowName;
            }

            string strPhoneSerial = "0000";
            if (PNS != null)
            {
                strPhoneSerial = PNS.serial;
            }
            return "Wifi:" + strPhoneSerial;
        }

        /// <summary>
        /// Starts from a default resource string, then replaces it with a per-type label taken from
        /// application resources, a fixed literal, or the raw device string (for eUnkown and
        /// eGalvoRioGlass), and finally appends "-" and the serial. Types without a case keep the
        /// default. Example: an eUnkown device whose device is "XYZ" and serial "A1" yields
        /// "XYZ-A1".
        /// </summary>
        public string GetDevItemName()
        {
            var PhoneNames = Application.Current.Resources["Switchingdevice1"]
                as String;
            switch (this.WifiDevType)
            {
                case EWifiRemoteDevType.eUnkown:
                    PhoneNames = PNS.device;
                    break;
                case EWifiRemoteDevType.eXiaoMiVR:
                    PhoneNames = Application.Current.Resources["eXiaoMiVR"]
                        as String;
                    break;
                case EWifiRemoteDevType.ePicoVR:
                    PhoneNames = "Pico G2";
                    break;
                case EWifiRemoteDevType.eDaPengVR:
                    PhoneNames = Application.Current.Resources["eDaPengVR"]
                        as String;
                    break;
                case EWifiRemoteDevType.eTeltaFenVR:
                    PhoneNames = Application.Current.Resources["eChuangWeiVR"]
                        as String;
                    break;
                case EWifiRemoteDevType.eCWV901:
                    PhoneNames = Application.Current.Resources["eCWV901"]
                        as String;
                    break;
                case EWifiRemoteDevType.eTeltaFenS1:
                    PhoneNames = Application.Current.Resources["eChuangWeiS1"].ToString();
                    break;
                case EWifiRemoteDevType.eAiQiYiVR:
                    PhoneNames = "iQUT A2";
                    break;
                case EWifiRemoteDevType.eIdealens:
                    PhoneNames = "IDEALENS K4";
                    break;
                case EWifiRemoteDevType.eGalvoRioGlass:
                    PhoneNames = PNS.device;
                    break;
                case EWifiRemoteDevType.eValrevioX1:
                    PhoneNames = "NOLO-X1";
                    break;
                case EWifiRemoteDevType.eSonic:
                    PhoneNames = "Sonic";
                    break;
                case EWifiRemoteDevType.eCMCCCM1:
                    PhoneNames = "CMCC-CM1";
                    break;
                default:
                    break;
            }
            return PhoneNames + "-" + this.PNS.serial;
        }


        /// <summary>
        /// Address the device was discovered at; ToString returns it, so list bindings display the
        /// IP.
        /// </summary>
        public string StrValrevioDevIP { get; set; }

        /// <summary>
        /// 客户端的IP
        /// </summary>
        public string ALVRConnetIP { get; set; }

        public int ALVRVersion
        {
            get;
            set;
        }

        public EWifiRemoteDevType WifiDevType { get; set; }

        /// <summary>
        /// 用于显示的名称
        /// </summary>
        public string StrShowName { get; set; }

        public override string ToString()
        {
            return this.StrValrevioDevIP;
        }
    }

    /// <summary>
    /// Pairs a version string with a list of per-type eye offsets; the list starts empty rather
    /// than null.
    /// </summary>
    internal class HmdSettings
    {
        public string m_strVersion = "";
        public List<HmdOffset> m_HmdList = new List<HmdOffset>();
    }

    /// <summary>
    /// Correction pair for one device type; per the field notes each value lies in 1-3, and a
    /// larger value gives a larger texture.
    /// </summary>
    public class HmdOffset
    {
        /// <summary>
        /// 设备类型
        /// </summary>
        public EWifiRemoteDevType m_StrDevType;

        /// <summary>
        /// 左眼矫正，Size[1-3] 值越大所得纹理越大
        /// </summary>
        public float LeftOffset;

        /// <summary>
        /// 右眼矫正，Size[1-3] 值越大所得纹理越大
        /// </summary>
        public float RightOffset;
    }
}
