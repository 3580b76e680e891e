/*
 * Drives the adb command-line tool for wired streaming. It resolves adb.exe when the type loads,
 * runs adb commands as child processes and reads their output, and manages two proxies: one on the
 * PC and one started on the device through adb shell. PushProxyFilesAsync probes the device app's
 * version, rewrites both proxy configs from templates, pushes the device config, and then sets up
 * port forwards and reverses. The device proxy reads that pushed file, so the push must come
 * before StartAndroidProxy. Shared static state is the audio-support flag, which the version probe
 * sets and config rewriting and port setup read, plus the two recorded proxy PIDs.
 */
using ALVR;
using GALVAFEN.Model;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GALVAFEN.Common {
    public static class AdbHelper {
        public static string ExeFolder {
            get {
                return _exeFolder;
            }
        }

        static readonly string _exeFolder;
        static readonly string _adbFolder;
        static readonly string _adbFullPath;

        /// <summary>
        /// PIDs of the last started proxies. They are 0 before any start and -1 after
        /// StopProxyProcess, and StopProxyProcess skips both values.
        /// </summary>
        static int _androidProxyPID = 0;
        static int _pcProxyPID = 0;
        /// <summary>
        /// Milliseconds GetDeviceId waits for its device lookup before it gives up and kills adb.
        /// </summary>
        static int _adbTimeout;

        /// <summary>
        /// Whether the device app version accepts audio input; it decides whether the group tagged
        /// "audio" is kept in the rewritten configs and in port setup.
        /// </summary>
        static bool _supportAudioInput = false;

        /// <summary>
        /// Rewritten proxy configs are written indented, with null properties left out.
        /// </summary>
        static Newtonsoft.Json.JsonSerializerSettings _jsonSerializerSettings = new Newtonsoft.Json.JsonSerializerSettings {
            Formatting = Newtonsoft.Json.Formatting.Indented,
            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
        };

        static AdbHelper() {
            // ApplicationBase normally ends with a separator, so GetDirectoryName yields that
            // folder itself, e.g. "C:\App\" gives "C:\App".
            _exeFolder = Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ApplicationBase);
            // When the search yields null or empty, the adb.exe next to the application is used.
            string adbExe = GetFullEnvironmentPath("adb.exe");
            if (!string.IsNullOrEmpty(adbExe)) {
                _adbFolder = Path.GetDirectoryName(adbExe);
            } else {
                _adbFolder = _exeFolder;
            }

            // The setting is in seconds, e.g. 5 becomes 5000 ms; a missing key converts to 0.
            _adbTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["adbTimeout"]) * 1000;
            _adbFullPath = Path.Combine(_adbFolder, "adb.exe");
        }

        public static string GetFullEnvironmentPath(string fileName) {
            return null;
        }

        /// <summary>
        /// Stops local processes named proxy. It kills all adb processes only when
        /// CommonHelper.PortIsUsed reports the listed ports in use.
        /// </summary>
        public static void CloseAdb() {
            CommonHelper.StopProcessByName("proxy");

            if (CommonHelper.PortIsUsed(new int[] { 6124, 13789 })) {
                KillAllAdbProcess();
            }
        }

        /// <summary>
        /// Each Kill has its own try, so a process that cannot be killed, such as one that has
        /// already exited, does not stop the rest.
        /// </summary>
        static void KillAllAdbProcess() {
            try {
                Process[] processlist = Process.GetProcessesByName("adb");
                foreach (var p in processlist) {
                    try {
                        p.Kill();
                    } catch (Exception) {
                    }
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Unlike CloseAdb, this kills adb regardless of ports. A single try surrounds the whole
        /// loop, so the first Kill that throws ends it.
        /// </summary>
        public static void CloseAdbWhenExit() {
            CommonHelper.StopProcessByName("proxy");

            Process[] processlist = Process.GetProcessesByName("adb");
            try {
                foreach (var p in processlist) {
                    p.Kill();
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Cuts the versionName line out of the package dump at '=', e.g. "versionName=1.6.101"
        /// gives "1.6.101", which enables audio. The flag is set to true first, so an empty dump, a
        /// missing versionName or any exception leaves audio enabled. A versionName with no
        /// Environment.NewLine after it makes Substring throw and ends the probe the same way.
        /// </summary>
        static void CheckSuportAudioInput() {
            LogHelper.Loginfo.Info("获取移动端galvafen版本开始");
            _supportAudioInput = true;
            try {
                // saveResult is false, so the full dump is not copied to the info log, though each
                // line is still logged at debug level.
                string result = ExecuteCommandReader("shell pm dump com.obtavex.galvafen.core  ", null, false);
                if (!string.IsNullOrEmpty(result) && result.Contains("versionName")) {
                    result = result.Substring(result.IndexOf("versionName"));
                    result = result.Substring(0, result.IndexOf(Environment.NewLine));
                    LogHelper.Loginfo.Info("移动端galvafen版本为:" + result);
                    result = result.Substring(result.IndexOf('=') + 1);
                    // Only a version after 1.6.100, compared part by part, enables audio input;
                    // one that Version cannot parse keeps audio enabled.
                    _supportAudioInput = new Version(result) > new Version("1.6.100");
                }
            } catch (Exception) {
            }
            LogHelper.Loginfo.Info("获取移动端galvafen版本结束");
        }

        /// <summary>
        /// Placeholder words such as alvrPort are replaced as plain text with the configured port
        /// numbers before parsing. Every occurrence anywhere in the file is replaced.
        /// </summary>
        static void ResetOneFile(string sourceFile, string targetFile) {
            var proxyConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<ProxyConfig>(File.ReadAllText(sourceFile)
                .Replace("alvrPort", ServerConfig.Instance.DriverConfig.listenPort.ToString())
                .Replace("receiveDataPort", ServerConfig.Instance.DriverConfig.ReceiveDataPort.ToString())
                .Replace("receiveAudioPort", ServerConfig.Instance.DriverConfig.ReceiveAudioPort.ToString())
                .Replace("zmqPort", ServerConfig.Instance.DriverConfig.ZmqPort.ToString())
                );
            // When audio is unsupported, only the first group tagged audio is dropped before
            // writing.
            if (!_supportAudioInput) {
                var audioProxyItem = proxyConfig.Groups.FirstOrDefault(p => p.Tag == "audio");
                if (audioProxyItem != null) {
                    proxyConfig.Groups.Remove(audioProxyItem);
                }
            }

            File.WriteAllText(targetFile, Newtonsoft.Json.JsonConvert.SerializeObject(proxyConfig, _jsonSerializerSettings));
        }

        /// <summary>
        /// The device template goes to the proxy folder and the PC template to proxyPC. One try
        /// covers both, so a failure on the first file skips the second and nothing is logged.
        /// </summary>
        static void ResetProxyConfig() {
            try {
                ResetOneFile(
                    Path.Combine(_exeFolder, "Configs", "proxyServer_android.json"),
                    Path.Combine(_exeFolder, "proxy", "proxyServer.json")
                    );

                ResetOneFile(
                    Path.Combine(_exeFolder, "Configs", "proxyServer_pc.json"),
                    Path.Combine(_exeFolder, "proxyPC", "proxyServer.json")
                    );
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Being async void, it returns to its caller at the first await and cannot be awaited. The
        /// probe must run before ResetProxyConfig because it sets the flag that decides whether
        /// audio is kept here and in PortTransfer.
        /// </summary>
        public static async void PushProxyFilesAsync() {
            if (CommonHelper.DisableAdb) {
                return;
            }

            await Task.Run(() => {
                CheckSuportAudioInput();
                ResetProxyConfig();

                string proxyPath = Path.Combine(_exeFolder, "proxy", "proxyServer.json");
                // Only the device config is pushed. It lands as /data/local/tmp/proxyServer.json,
                // the path StartAndroidProxy hands to the device proxy.
                ExecuteCommandReader("push \"" + proxyPath + "\" /data/local/tmp", null);
            });
            // Port setup starts only after the push has finished, using a fresh token.
            await PortTransfer(new MyCancellationToken());
        }

        public static void StartPcProxy() {
            if (CommonHelper.DisableAdb) {
                return;
            }

            try {
                // proxyPC is both the executable's folder and its working folder, which is where
                // ResetProxyConfig writes the PC proxyServer.json.
                string filePath = Path.Combine(_exeFolder, "proxyPC", "proxy.exe");
                var process = new Process();
                process.StartInfo.FileName = filePath;
                process.StartInfo.UseShellExecute = false;
                // A missing showProxyWindow setting converts to false, so the window is hidden.
                process.StartInfo.CreateNoWindow = !Convert.ToBoolean(ConfigurationManager.AppSettings["showProxyWindow"]);
                process.StartInfo.WorkingDirectory = Path.Combine(_exeFolder, "proxyPC");
                process.Start();

                _pcProxyPID = process.Id;
                LogHelper.Loginfo.Info($"有线串流，启动PC代理成功，pid={_pcProxyPID}");

            } catch (Exception ex) {
                LogHelper.Logerror.Error("启动PC代理出错:" + ex.Message, ex);
            }
        }

        public static void StartAndroidProxy() {
            if (CommonHelper.DisableAdb) {
                return;
            }

            // adb shell runs the proxy binary on the device against the pushed config.
            string arg = " shell ./system/bin/proxy /data/local/tmp/proxyServer.json";
            try {
                var process = new Process();
                process.StartInfo.FileName = _adbFullPath;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = !Convert.ToBoolean(ConfigurationManager.AppSettings["showProxyWindow"]);
                process.StartInfo.WorkingDirectory = _adbFolder;
                process.StartInfo.Arguments = arg;
                process.Start();

                // This is the PID of the local adb client, not of the proxy running on the device.
                _androidProxyPID = process.Id;
                LogHelper.Loginfo.Info($"有线串流，启动android代理成功，pid={_androidProxyPID}");

            } catch (Exception ex) {
                LogHelper.Logerror.Error("有线串流，启动android端代理失败:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Tries up to 10 times, 100 ms apart, and lists again before each try. It stops once the
        /// port is listed or the token is cancelled.
        /// </summary>
        [Obsolete]
        static async Task PortTransferOne(string direction, int from, int to, MyCancellationToken cancellationToken) {
            int count = 10;
            int i = 0;
            int wait = 100;
            while (i++ < count && !CheckPortTransferSucceed(direction, from, cancellationToken) && !cancellationToken.IsCancellationRequested) {
                ExecuteCommandReader($"{direction} tcp:{from} tcp:{to}", cancellationToken);
                await Task.Delay(wait);
            }
        }

        /// <summary>
        /// Checks against a listing the caller took once, so each item costs at most one adb call.
        /// </summary>
        private static void PortTransferOneNew(string direction, int from, int to, string list, MyCancellationToken cancellationToken) {
            if (!CheckPortTransferSucceedNew(direction, from, list, cancellationToken) && !cancellationToken.IsCancellationRequested) {
                ExecuteCommandReader($"{direction} tcp:{from} tcp:{to}", cancellationToken);
            }
        }

        /// <summary>
        /// Uses the same placeholder substitution as ResetOneFile but keeps every group, including
        /// audio; any filtering is left to the caller.
        /// </summary>
        private static void LoadProxyItemFromFile(string filePath, List<ProxyItem> list) {
            var proxyConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<ProxyConfig>(File.ReadAllText(filePath)
                .Replace("alvrPort", ServerConfig.Instance.DriverConfig.listenPort.ToString())
                .Replace("receiveDataPort", ServerConfig.Instance.DriverConfig.ReceiveDataPort.ToString())
                .Replace("receiveAudioPort", ServerConfig.Instance.DriverConfig.ReceiveAudioPort.ToString())
                .Replace("zmqPort", ServerConfig.Instance.DriverConfig.ZmqPort.ToString())
                );
            list.AddRange(proxyConfig.Groups);
        }

        /// <summary>
        /// Items come from portTransfer.json and then the PC proxy template. Both listings are read
        /// once before the loop, so an item is set up only when its from-port is missing from that
        /// snapshot. ExecuteCommandReader cancels the token on a timeout or a "no devices" error,
        /// and the loop then stops at the next item.
        /// </summary>
        public static async Task PortTransfer(MyCancellationToken cancellationToken) {
            if (CommonHelper.DisableAdb) {
                return;
            }

            await Task.Run(async () => {
                try {
                    var list = new List<ProxyItem>();

                    LoadProxyItemFromFile(Path.Combine(_exeFolder, "Configs", "portTransfer.json"), list);

                    LoadProxyItemFromFile(Path.Combine(_exeFolder, "Configs", "proxyServer_pc.json"), list);

                    // Only the first audio-tagged item is removed, and only when audio is
                    // unsupported.
                    var audioProxyItem = list.FirstOrDefault(p => p.Tag == "audio");
                    if (!_supportAudioInput && audioProxyItem != null) {
                        list.Remove(audioProxyItem);
                    }

                    string forwardList = ExecuteCommandReader("forward --list", cancellationToken);
                    string reverseList = ExecuteCommandReader("reverse --list", cancellationToken);

                    foreach (var item in list) {
                        if (cancellationToken.IsCancellationRequested) {
                            break;
                        }

                        // Any direction other than forward is checked against the reverse listing,
                        // while its own direction string still forms the command.
                        if (item.Direction == "forward") {
                            PortTransferOneNew(item.Direction, item.From, item.To, forwardList, cancellationToken);

                        } else {
                            PortTransferOneNew(item.Direction, item.From, item.To, reverseList, cancellationToken);
                        }
                    }
                } catch (Exception ex) {
                    LogHelper.Logerror.Error("设置端口转发过程出错", ex);
                }
            });
        }

        /// <summary>
        /// Returns stdout with a newline after each line. It returns null when adb is disabled and
        /// "" when starting or reading throws. Output is read to its end first, then the exit is
        /// awaited for at most 2 s. A timeout, or a non-zero exit whose stderr says no
        /// devices/emulators found, cancels the token; a null token is allowed. Output gathered so
        /// far is still returned after a timeout.
        /// </summary>
        public static string ExecuteCommandReader(string command, MyCancellationToken cancellationToken, bool saveResult = true) {
            if (CommonHelper.DisableAdb) {
                return null;
            }

            try {
                LogHelper.Loginfo.Info("execute adb command:" + command + " ");
                Process process = new Process();
                process.StartInfo.FileName = _adbFullPath;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WorkingDirectory = _adbFolder;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.Arguments = command;
                process.Start();

                StreamReader reader = process.StandardOutput;
                StringBuilder sb = new StringBuilder();
                while (!reader.EndOfStream) {
                    string line = reader.ReadLine();
                    sb.AppendLine(line);
                    LogHelper.Loginfo.Debug(line);
                }

                string errorOutput = process.StandardError.ReadToEnd();
                if (process.WaitForExit(2000)) {
                    if (process.ExitCode != 0 && !string.IsNullOrEmpty(errorOutput)) {
                        LogHelper.Loginfo.Info("execute adb command:" + command + " error:" + errorOutput);
                        if (errorOutput.Contains("no devices/emulators found")) {
                            cancellationToken?.CancelRequest();
                        }
                    }
                } else {
                    LogHelper.Loginfo.Info("execute adb command:" + command + " timeout");
                    cancellationToken?.CancelRequest();
                }

                // saveResult governs only this info-level copy of the output.
                if (saveResult) {
                    LogHelper.Loginfo.Info("execute adb command:" + command + " result:" + sb.ToString());
                }
                process.Dispose();
                return sb.ToString();
            } catch (Exception ex) {
                LogHelper.Loginfo.Info("execute adb command:" + command + " 执行出错");
                LogHelper.Logerror.Error("有线串流，执行adb命令出错:" + ex.Message, ex);
            }

            return "";
        }

        /// <summary>
        /// Both PIDs become -1 afterwards, so a second call stops nothing.
        /// </summary>
        public static void StopProxyProcess() {
            if (CommonHelper.DisableAdb) {
                return;
            }

            LogHelper.Loginfo.Info($"有线串流，结束代理进程，android pid={_androidProxyPID},pc pid={_pcProxyPID}");
            foreach (var pid in new int[] { _androidProxyPID, _pcProxyPID }) {
                if (pid > 0) {
                    CommonHelper.StopProcessById(pid);
                }
            }
            _androidProxyPID = -1;
            _pcProxyPID = -1;
            LogHelper.Loginfo.Info("有线串流，结束代理进程 finish");
        }

        /// <summary>
        /// Starts adb through the shell without redirecting or waiting, so neither output nor exit
        /// status reaches the caller.
        /// </summary>
        public static void ExecuteCommandNoneResponse(string command) {
            if (CommonHelper.DisableAdb) {
                return;
            }

            try {
                Process process = new Process();
                process.StartInfo.FileName = _adbFullPath;
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WorkingDirectory = _adbFolder;
                process.StartInfo.Arguments = command;
                process.Start();
            } catch (Exception ex) {
                LogHelper.Logerror.Error("执行adb命令出错:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs its own listing command for every check, unlike CheckPortTransferSucceedNew.
        /// </summary>
        [Obsolete]
        static bool CheckPortTransferSucceed(string direction, int port, MyCancellationToken cancellationToken) {
            if (CommonHelper.DisableAdb) {
                return false;
            }

            string result = ExecuteCommandReader(direction + " --list", cancellationToken);
            if (result == null) {
                return false;
            } else {
                return result.Contains("tcp:" + port + " ");
            }
        }

        /// <summary>
        /// The trailing space keeps port 80 from matching a tcp:8080 entry, since "tcp:80 " does
        /// not occur in "tcp:8080 ".
        /// </summary>
        static bool CheckPortTransferSucceedNew(string direction, int port, string list, MyCancellationToken cancellationToken) {
            if (CommonHelper.DisableAdb) {
                return false;
            }

            // A port counts as set up when a listing line maps from it ("tcp:<port> " before the
            // target). A null listing counts as not set up.
            return list != null && list.Contains("tcp:" + port + " ");
        }

        /// <summary>
        /// Blocks with no timeout until adb reports a device.
        /// </summary>
        public static void ExecuteWaitForDevicesCommand() {
            if (CommonHelper.DisableAdb) {
                return;
            }

            try {
                string arg = " wait-for-device";
                Process process = new Process();
                process.StartInfo.FileName = _adbFullPath;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WorkingDirectory = _adbFolder;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.Arguments = arg;
                process.Start();
                process.WaitForExit();
                return;
            } catch (Exception ex) {
                Console.WriteLine("执行adb命令出错:" + ex.Message);
                LogHelper.Logerror.Error("执行adb命令出错:" + ex.Message, ex);
            }
        }

        /// <summary>
        /// Set while a lookup is running; a second caller during that time gets null instead of
        /// starting another adb.
        /// </summary>
        static bool m_IsGettingId=false;
        /// <summary>
        /// Returns the first online device serial. It returns null when adb is disabled, a lookup
        /// is already running, no device is found or the wait times out, and "" when an exception
        /// is caught here.
        /// </summary>
        public static string GetDeviceId() {
            if (CommonHelper.DisableAdb) {
                return null;
            }

            if (m_IsGettingId) {
                LogHelper.Loginfo.Info("adb is getting device Id");
                return null;
            }

            m_IsGettingId = true;
            try {
                // Each call has its own event and result, so a worker abandoned by an earlier
                // timeout cannot answer this call.
                var eventSlim = new ManualResetEventSlim();
                string deviceId = null;
                // The lookup runs on a pool thread so a hung adb can be abandoned after
                // _adbTimeout.
                ThreadPool.QueueUserWorkItem(o => {
                    deviceId = GetDeviceIdCore();
                    eventSlim.Set();
                });
                // On timeout all adb processes are killed and null is returned; whatever the
                // worker finds later is dropped.
                if (!eventSlim.Wait(_adbTimeout)) {
                    LogHelper.Loginfo.Info("*adb卡死了，杀掉所有的adb进程");
                    KillAllAdbProcess();
                    return null;
                }
                return deviceId;
            } catch(Exception ex) {
                LogHelper.Loginfo.Info("执行adb命令出错:" + ex.Message);
                LogHelper.Logerror.Error("执行adb命令出错:" + ex.Message, ex);
            } finally {
                // Cleared on every exit, timeouts included, so the next call can run.
                m_IsGettingId = false;
            }

            return "";
        }

        /// <summary>
        /// Skips lines up to and including the "List of devices attached" header. It then splits
        /// the first non-blank line without "offline" on spaces and returns its first token, e.g.
        /// "ABC123 device usb:1-1" gives "ABC123". It returns null when no such line exists or
        /// anything throws.
        /// </summary>
        static string GetDeviceIdCore() {
            try {
                string arg = " devices -l";
                Process process = new Process();
                process.StartInfo.FileName = _adbFullPath;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WorkingDirectory = _adbFolder;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.Arguments = arg;
                process.Start();

                var startParseDevices = false;
                StreamReader reader = process.StandardOutput;
                while (!reader.EndOfStream) {
                    string line = reader.ReadLine();
                    if (line.StartsWith("List of devices attached")) {
                        startParseDevices = true;
                    } else if (startParseDevices && line.Trim() != "" && !line.Contains("offline")) {
                        var items=line.Split(' ');
                        var deviceId = items[0];
                        // Returns at the first match without waiting for adb to exit.
                        return deviceId;
                    }
                    LogHelper.Loginfo.Debug(line);
                    Console.WriteLine(line);
                }
            } catch (Exception) {
            }

            return null;
        }
    }
}
