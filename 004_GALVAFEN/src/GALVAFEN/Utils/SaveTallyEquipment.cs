/*
 * Builds one device-connection record whose public properties are serialized as a whole by
 * Json.NET and handed to TheApp.TheSaveTallyHttpClient.SaveTongjiInfoToFile under
 * "tally/saveTallyEquipment". ConnectSetValue must run first: it sets equipmenttype, which every
 * save checks, and connecttime. DisconnectSave and SendsaveTallyEquipment1 save on the thread pool
 * and then clear connecttime. CloseSave saves only while connecttime is still set, so a session
 * already saved is not written twice at shutdown. The packet figures are read from
 * TheApp.TheWifiDevPage, and DisconnectSave resets those counters after saving.
 */
using Newtonsoft.Json;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataRecords;
using GALVAFEN.Pages;
using ValrevioWpfCommon;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace GALVAFEN.Utils
{
    class SaveTallyEquipment
    {
        /// <summary>
        /// connectstatus stays "0" until ConnectSetValue changes it to "1"; the MAC address is read
        /// once, here.
        /// </summary>
        public SaveTallyEquipment()
        {
            LogHelper.Loginfo.Info("SaveTallyEquipment开始");

            connectstatus = "0";
            macip = CommonFun.GetMacAddr();
            LogHelper.Loginfo.Info("SaveTallyEquipment结束");
        }
        /// <summary>
        /// 设备连接时保存
        /// </summary>
        public async void SendsaveTallyEquipment1()
        {
            // The method is async void, so callers get no task; this catch is where faults from
            // the background save are logged.
            try
            {
                await SendsaveTallyEquipment();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SendsaveTallyEquipment", ex);
            }
        }

        private async Task SendsaveTallyEquipment()
        {
            await Task.Run(() =>
            {
                // breaktime is stamped even when no device type is set and nothing gets written.
                DateTime time = DateTime.Now;
                time = time.ToLocalTime();
                breaktime = time.ToString("yyyy-MM-dd HH:mm:ss");
                if (equipmenttype != null)
                {
                    TheApp.TheSaveTallyHttpClient.SaveTongjiInfoToFile("tally/saveTallyEquipment", JsonConvert.SerializeObject(this));
                }
                // Cleared even when nothing was saved, so a later CloseSave does nothing for this
                // connection.
                connecttime = null;//表示在windows关闭时，Tally是否需要保存我记住了
            });
        }

        public void CloseSave()
        {
            // Runs synchronously on the caller's thread, unlike the two async saves.
            if (connecttime != null && equipmenttype != null)
            {
                if (TheApp.TheWifiDevPage != null)
                {
                    totalpackage = TheApp.TheWifiDevPage.TotalPackets1.ToString();
                    packageslosttotal = TheApp.TheWifiDevPage.PacketsLostTotal1.ToString();
                    // Either count being zero gives "0", which also avoids dividing by a zero
                    // total.
                    if (TheApp.TheWifiDevPage.TotalPackets1 == 0 || TheApp.TheWifiDevPage.PacketsLostTotal1 == 0)
                    {
                        packagemissrate = "0";
                    }
                    else
                    {
                        // Lost × 100 / total, rounded to 6 places; for example 3 lost of 200 gives
                        // 300 / 200 = "1.5".
                        packagemissrate = Math.Round(Convert.ToDouble(TheApp.TheWifiDevPage.PacketsLostTotal1 * 100) / Convert.ToDouble(TheApp.TheWifiDevPage.TotalPackets1), 6).ToString();

                    }
                }
                DateTime time = DateTime.Now;
                time = time.ToLocalTime();
                breaktime = time.ToString("yyyy-MM-dd HH:mm:ss");

                TheApp.TheSaveTallyHttpClient.SaveTongjiInfoToFile("tally/saveTallyEquipment", JsonConvert.SerializeObject(this));//如果已经调用过
            }
        }
        /// <summary>
        /// 设备断开时保存
        /// </summary>
        public async void DisconnectSave()
        {
            try
            {
                await SendsaveTallyEquipment3();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SendsaveTallyEquipment", ex);
            }
        }

        private async Task SendsaveTallyEquipment3()
        {
            await Task.Run(() =>
            {
                DateTime time = DateTime.Now;
                time = time.ToLocalTime();
                breaktime = time.ToString("yyyy-MM-dd HH:mm:ss");
                if (equipmenttype != null)
                {
                    if (TheApp.TheWifiDevPage != null)
                    {
                        totalpackage = TheApp.TheWifiDevPage.TotalPackets1.ToString();
                        packageslosttotal = TheApp.TheWifiDevPage.PacketsLostTotal1.ToString();
                        if (TheApp.TheWifiDevPage.TotalPackets1 == 0 || TheApp.TheWifiDevPage.PacketsLostTotal1 == 0)
                        {
                            packagemissrate = "0";
                        }
                        else
                        {
                            packagemissrate = Math.Round(Convert.ToDouble(TheApp.TheWifiDevPage.PacketsLostTotal1 * 100) / Convert.ToDouble(TheApp.TheWifiDevPage.TotalPackets1), 6).ToString();

                        }
                    }
                    // The rate is pushed into the shared statistics singleton before it is
                    // stopped, so the stop sees the final value.
                    DataRecords.SaveInfo.ScreenProjectionStatistics.Instance.packagemissrate = this.packagemissrate;
                    DataRecords.SaveInfo.ScreenProjectionStatistics.Instance.Stop();
                    TheApp.TheSaveTallyHttpClient.SaveTongjiInfoToFile("tally/saveTallyEquipment", JsonConvert.SerializeObject(this));//如果已经调用过
                    // Counters are zeroed only after serializing, so the record keeps this
                    // session's totals and the next connection starts from zero.
                    if (TheApp.TheWifiDevPage != null)
                    {
                        TheApp.TheWifiDevPage.TotalPackets1 = 0;
                        TheApp.TheWifiDevPage.PacketsLostTotal1 = 0;
                    }
                }


                connecttime = null;//表示在windows关闭时，Tally是否需要保存我记住了
            });
        }

        /// <summary>
        /// Reconnecting overwrites the type and start time, and connecttime being non-null re-arms
        /// CloseSave.
        /// </summary>
        public void ConnectSetValue(string equipmenttype1)
        {
            equipmenttype = equipmenttype1;
            connectstatus = "1";
            DateTime time = DateTime.Now;
            time = time.ToLocalTime();
            connecttime = time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public void Setincludenolo(string nolo)
        {
            includenolo = nolo;
        }

        /// <summary>
        /// Property names become the JSON keys, so renaming one changes the saved record.
        /// </summary>
        public string macip { get; set; }
        public string equipmenttype { get; set; }
        public string includenolo { get; set; }
        public string connecttime { get; set; }
        public string connectstatus { get; set; }
        public string breaktime { get; set; }//设备断开时間
        public string totalpackage { get; set; }//总数
        public string packageslosttotal { get; set; } //丢包数量
        public string packagemissrate { get; set; }//丢包率单位万分之


    }
}
