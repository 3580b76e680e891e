/*
 * Records one application session. The constructor stamps the open time, the app version and the
 * MAC address. Setpackage stamps the close time and writes the whole object as JSON under
 * "tally/saveTallyGalvaFen". It uses TheWifiDevPage's TotalPackets and PacketsLostTotal rather
 * than the "1" counters that the equipment record uses.
 */
using Newtonsoft.Json;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataRecords;
using ValrevioWpfCommon;
using System;

namespace GALVAFEN.Utils
{
    class SaveTallyGalvaFen
    {
        public SaveTallyGalvaFen()
        {
            LogHelper.Loginfo.Info("SaveTallyGalvaFen开始");
            macip = CommonFun.GetMacAddr();
            DateTime time = DateTime.Now;
            time = time.ToLocalTime();
            opentime = time.ToString("yyyy-MM-dd HH:mm:ss");
            versioncode = TheApp.AppVersion();
            LogHelper.Loginfo.Info("SaveTallyGalvaFen結束");
        }

        public void Setpackage()
        {
            // Packet fields stay null, and are serialized as null, unless some packets were lost.
            // With losses the total is presumably non-zero, so the division is guarded.
            if (TheApp.TheWifiDevPage != null && TheApp.TheWifiDevPage.PacketsLostTotal > 0)
            {
                totalpackage = TheApp.TheWifiDevPage.TotalPackets.ToString();
                packageslosttotal = TheApp.TheWifiDevPage.PacketsLostTotal.ToString();
                // For example, 5 lost of 1000 gives 500 / 1000 = "0.5".
                packagemissrate = Math.Round(Convert.ToDouble(TheApp.TheWifiDevPage.PacketsLostTotal * 100) / Convert.ToDouble(TheApp.TheWifiDevPage.TotalPackets), 6).ToString();
            }
            DateTime time = DateTime.Now;
            time = time.ToLocalTime();
            closetime = time.ToString("yyyy-MM-dd HH:mm:ss");
            TheApp.TheSaveTallyHttpClient.SaveTongjiInfoToFile("tally/saveTallyGalvaFen", JsonConvert.SerializeObject(this));

        }

        public string macip { get; set; }
        public string opentime { get; set; }
        public string closetime { get; set; }
        public string versioncode { get; set; }
        public string totalpackage { get; set; }//丢包数总数
        public string packageslosttotal { get; set; }
        public string packagemissrate { get; set; }//丢包率单位万分之
    }
}
