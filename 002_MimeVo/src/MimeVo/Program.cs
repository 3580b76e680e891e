/*
 * Uploads locally queued usage records. Each JSON file in a per-user folder is mapped to an API
 * endpoint by the name of its parent folder, completed with default fields, DES-encrypted, POSTed,
 * and deleted once the server confirms it. Files older than seven days are deleted without being
 * sent, and files that fail stay for a later run. Main blocks a second running instance and must
 * configure logging before SendHistoryData, which logs its failures through GALVAFEN.LogHelper.
 */
using Newtonsoft.Json;
using DravoRix;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Collections.Generic;

namespace MimeVo
{
    public class Program
    {
        static void Main(string[] args)
        {
            // The mutex is named after the process, so a second copy of the program finds it
            // already owned and kills itself.
            System.Threading.Mutex run = new System.Threading.Mutex(true, System.Diagnostics.Process.GetCurrentProcess().ProcessName, out bool createdNew);
            if (!createdNew)
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            log4net.Config.XmlConfigurator.Configure();
            SendHistoryData();
        }

        /// <summary>
        /// Maps the numeric folder name to an endpoint name that is appended to baseApiUrl; any
        /// value without a case returns null, and SendHistoryData then skips the file.
        /// </summary>
        public static string GetReportUrlByType(int buttonType)
        {
            switch ((ButtonTypes)buttonType)
            {
                case ButtonTypes.AppStartup:
                    return "saveTallyConnectButtonMsg";
                case ButtonTypes.InstallValrevioTool:
                    return "saveTallyToolButtonMsg";

                case ButtonTypes.BrowseUserPCGalvafenSetFunction:
                    return "saveTallyUserPcGalvafenSettingFunctionInfo";
                // All web home events share one endpoint, and it is the only endpoint for which
                // AddNotNullKeys fills extra fields.
                case ButtonTypes.WebHomeInitData:
                case ButtonTypes.WebHomeButtonClick:
                case ButtonTypes.WebHomeBannerClick:
                case ButtonTypes.WebHomeNewsClick:
                case ButtonTypes.WebHomeGameClick:
                case ButtonTypes.WebHomeVideoClick:
                case ButtonTypes.WebHomeSettingClick:
                case ButtonTypes.WebHomeHelpClick:
                case ButtonTypes.WebHomeStoreClick:
                case ButtonTypes.WebHomeFeedbackClick:
                case ButtonTypes.WebHomeShowPopup:
                case ButtonTypes.WebHomeClosePopup:
                    return "saveTallyGalvaFenButtonMsg";
                case ButtonTypes.NotifyUninstall:
                    return "saveTallyUninstallButtonMsg";
                case ButtonTypes.WebEnvironment:
                    return "saveTallyWebEnvironment";

                case ButtonTypes.BrowseFirmwareUpgradeOfUserValrevioDevice:
                    return "saveTallyUserValrevioDeviceFirewareUpdateInfo";

                case ButtonTypes.BrowseUserValrevioDeviceRunInfo:
                    return "saveTallyUserValrevioDeviceInfo";
                case ButtonTypes.BrowseUserPCInfo:
                    return "saveTallyUserPcInfo";

                case ButtonTypes.BrowseUserSendScreenHistory:
                    return "saveTallyUserScreenProjectInfo";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Adds defaults only for absent keys, so values already in the record, even null ones, are
        /// kept. nhversion is added for every endpoint, but the time and flag fields only for the
        /// shared web home endpoint.
        /// </summary>
        private static void AddNotNullKeys(Dictionary<string, string> dic, string url)
        {
            if (!dic.ContainsKey("nhversion"))
            {
                dic.Add("nhversion", "1");
            }

            if (url == "saveTallyGalvaFenButtonMsg")
            {
                if (!dic.ContainsKey("clicktime"))
                {
                    dic.Add("clicktime", "1970-01-01 8:00:00");
                }

                if (!dic.ContainsKey("showtime"))
                {
                    dic.Add("showtime", "1970-01-01 8:00:00");
                }

                if (!dic.ContainsKey("closetime"))
                {
                    dic.Add("closetime", "1970-01-01 8:00:00");
                }
                if (!dic.ContainsKey("notshow"))
                {
                    dic.Add("notshow", "0");
                }

                if (!dic.ContainsKey("isclickurl"))
                {
                    dic.Add("isclickurl", "0");
                }
            }
        }

        /// <summary>
        /// Returns true only when the reply decrypts to JSON whose ResponseCode is "0000". An empty
        /// or one-character reply, a failed decryption or a null model all give false, while
        /// request and HTTP errors throw to the caller.
        /// </summary>
        public static bool PostData(string url, byte[] bytes)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
            httpWebRequest.Method = "POST";
            using (Stream stream = httpWebRequest.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }

            string responseString = string.Empty;
            using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        responseString = sr.ReadToEnd();
                        if (responseString.Length > 1)
                        {
                            // The reply is read as hex text, turned back into raw ciphertext and
                            // decrypted with the same shared key that encrypted the request.
                            string res = DESEncrypt.DesDecrypt(DESEncrypt.StrToHexByte(responseString));
                            Console.WriteLine("Rigister Logoff Res:" + res);
                            if (string.IsNullOrEmpty(res))
                            {
                                return false;
                            }
                            var resModel = JsonConvert.DeserializeObject<ResponseBase>(res);
                            if (resModel != null)
                            {
                                if (resModel.ResponseCode == "0000")
                                    return true;
                                else
                                    return false;
                            }
                        }
                    }
                }
            }
            return false;
        }
        public static void SendHistoryData()
        {
            // The endpoint name is appended directly, so this setting has to end where an endpoint
            // path can follow.
            string baseApiUrl = System.Configuration.ConfigurationManager.AppSettings["baseApiUrl"];
            var report = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/GALVAFEN_For_Sonic/TongjiV2/");

            if (!report.Exists)
            {
                return;
            }

            // Records live in numbered subfolders, so TongjiV2/12/a.json is mapped through button
            // type 12; files placed directly in TongjiV2 fail the number parse below and are
            // skipped.
            var jsons = report.GetFiles("*.json", SearchOption.AllDirectories).ToList();
            var startime = DateTime.Now.AddDays(-7);

            // Deletes stale files before the loop and removes them from jsons, so they are never
            // posted.
            ClearOldFiles(jsons, startime);
            foreach( var jsonInfo in jsons)
            {
                string directoryName = jsonInfo.DirectoryName;
                int buttonType;
                if (string.IsNullOrEmpty(directoryName) || !int.TryParse(Path.GetFileName(directoryName), out buttonType))
                {
                    continue;
                }

                string reportUrl = GetReportUrlByType(buttonType);
                if (string.IsNullOrEmpty(reportUrl))
                {
                    continue;
                }

                string fileInfo = jsonInfo.FullName;
                try
                {
                    // Each file must hold one flat JSON object whose values read as strings.
                    var model = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(fileInfo));

                    AddNotNullKeys(model, reportUrl);
                    foreach(var key in model.Keys.ToList())
                    {
                        // Keys are copied to a list first so the dictionary can be changed inside
                        // the loop, and null values are sent as empty strings.
                        if (model[key] == null) model[key] = "";
                    }

                    var postInfo = JsonConvert.SerializeObject(model, Formatting.Indented);
                    try
                    {
                        string url = baseApiUrl + reportUrl;
                        byte[] bytes = DESEncrypt.DesEncrypt(postInfo);
                        // A file is deleted only after a confirmed success. A false result or an
                        // exception leaves it in place for the next run, and the exception is
                        // logged through the loginfo logger.
                        if (PostData(url, bytes))
                        {
                            File.Delete(fileInfo);
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        GALVAFEN.LogHelper.Loginfo.Error("SendHistoryData", ex);
                    }
                }
                catch (Exception error)
                {
                    GALVAFEN.LogHelper.Loginfo.Error("SendHistoryData", error);
                }
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries not yet visited. A file last written
        /// before startTime, such as one eight days old against the seven-day cutoff, is deleted
        /// from disk and from the list.
        /// </summary>
        private static void ClearOldFiles(List<FileInfo> allFiles,DateTime startTime)
        {
            for (int i = allFiles.Count -1; i >-1; i--)
            {
                if (allFiles[i].LastWriteTime < startTime)
                {
                    allFiles[i].Delete();
                    allFiles.RemoveAt(i);
                }
            }
        }
    }
}
