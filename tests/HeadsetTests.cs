/*
 * Feeds the app's headset-facing code in process and checks what comes out. Raw ZMQ request
 * strings go straight into the session's request handler, and the JSON replies are checked. A
 * shell script written in adb's place logs the commands the app runs. A temporary folder
 * registered as the current user's Steam path supplies the settings and game manifest files. The
 * tests share singletons (ZMQSession.Instance, ServerConfig.Instance and CommonHelper's static
 * caches), so a test that changes one restores it in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using GALVAFEN;
using GALVAFEN.Common;
using GALVAFEN.RemoteDisplay;
using GALVAFEN.Utils;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What the app answers the headset over ZMQ, and the SteamVR files it edits and lists.
    /// </summary>
    [Collection("AppData")]
    public class HeadsetTests
    {
        /// <summary>
        /// Passes the request through OnRequestRecvType with no socket involved and parses the
        /// reply. A reply that is not JSON makes JObject.Parse throw, which fails the test.
        /// </summary>
        static JObject Ask(string request)
        {
            return JObject.Parse(ZMQSession.Instance.OnRequestRecvType(request));
        }

        [Fact]
        public void ZmqRequests_AreAnsweredWithThePcNamePortsAndAudioSetting()
        {
            // Each reply carries a numeric "code" and a "body". For MessageType 0406 the body's
            // PcName must equal this machine's DNS host name.
            var name = Ask("{\"MessageType\":\"0406\",\"Body\":{}}");
            Assert.Equal(200, (int)name["code"]);
            Assert.Equal(Dns.GetHostName(), (string)name["body"]["PcName"]);

            // The expected ports are read from the live ServerConfig singleton, so the check
            // follows whatever driver config is loaded rather than fixed numbers.
            var ports = Ask("{\"MessageType\":\"0407\",\"Body\":{}}")["body"];
            Assert.Equal(ALVR.ServerConfig.Instance.DriverConfig.ReceiveDataPort, (int)ports["receiveDataPort"]);
            Assert.Equal(ALVR.ServerConfig.Instance.DriverConfig.listenPort, (int)ports["alvrPort"]);

            // AudioConfig comes back as the string "False", not a JSON boolean. Input that is not
            // JSON at all still gets code 200.
            Assert.Equal("False", (string)Ask("{\"MessageType\":\"0401\"}")["body"]["AudioConfig"]);
            Assert.Equal(200, (int)Ask("not json")["code"]);
        }

        [Fact]
        public void ZmqSessionEvents_ReachTheDevicePage()
        {
            // The handlers are kept in locals so the same delegate instances can be removed in
            // finally. Otherwise they would stay attached to the singleton for later tests.
            string connected = null;
            var disconnected = new ManualResetEventSlim();
            Action<string> onConnected = ip => connected = ip;
            Action onDisconnected = () => disconnected.Set();
            ZMQSession.Instance.ASessionConnected += onConnected;
            ZMQSession.Instance.ASessionDisConnected += onDisconnected;
            try
            {
                // The connect request carries the ip in its Body. The disconnect event is waited
                // on for up to 5 seconds rather than checked at once, so it may arrive after Ask
                // returns.
                Ask("{\"MessageType\":\"0405\",\"Body\":{\"ip\":\"10.1.2.3\"}}");
                Ask("{\"MessageType\":\"0002\",\"Body\":{\"reason\":\"user\"}}");
            }
            finally
            {
                ZMQSession.Instance.ASessionConnected -= onConnected;
                ZMQSession.Instance.ASessionDisConnected -= onDisconnected;
            }
            // The connected ip is asserted directly with no wait. This expects ASessionConnected
            // to have fired before Ask returned, along with IsSupportZMQ being set.
            Assert.Equal("10.1.2.3", connected);
            Assert.True(GlobalParameters.Instance.IsSupportZMQ);
            Assert.True(disconnected.Wait(5000));
        }

        [Fact]
        public void PortConfig_ReportsFailureWhenTheHeadsetCannotBeReached()
        {
            // No headset listens during the test, so the send is expected to complete with false
            // rather than throw. .Result blocks until the task finishes.
            Assert.False(ZMQSession.Instance.SendPortConfigAsync().Result);
        }

        /// <summary>
        /// Puts a shell script in adb's place that logs its arguments and prints the given device
        /// lines for "devices -l" and the given app version for "pm dump".
        /// </summary>
        static string FakeAdb(string devices, string appVersion)
        {
            // The log has a unique name per call, so it holds only this script's invocations. The
            // script appends its whole argument list to the log. Arguments containing "devices"
            // print the header plus the given lines, and "pm dump" prints a versionName line.
            // Anything else prints nothing.
            string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
            // Overwrites adb.exe in AdbHelper.ExeFolder on each call. chmod marks it executable so
            // the shebang line runs it under /bin/sh.
            string adb = Path.Combine(AdbHelper.ExeFolder, "adb.exe");
            File.WriteAllText(adb, "#!/bin/sh\necho \"$*\" >> " + log + "\ncase \"$*\" in\n" +
                "*devices*) printf 'List of devices attached\\n" + devices + "\\n';;\n" +
                "*'pm dump'*) printf 'Packages:\\n    versionName=" + appVersion + "\\n    flags=[ ]\\n';;\nesac\n");
            Process.Start("chmod", "+x \"" + adb + "\"").WaitForExit();
            return log;
        }

        [Fact]
        public void AdbDeviceId_IsTheFirstOnlineSerial_AndNullWithNoDevice()
        {
            try
            {
                // The devices text is pasted into printf, so a C# "\\n" becomes a printf newline.
                // With no device lines the id is null. With two lines, OLD1 is passed over because
                // its state is "offline", and SER123 is returned without its usb: and product:
                // fields.
                FakeAdb("", "1.0");
                Assert.Null(AdbHelper.GetDeviceId());
                FakeAdb("OLD1 offline\\nSER123 device usb:1-1 product:sonic", "1.0");
                Assert.Equal("SER123", AdbHelper.GetDeviceId());
            }
            finally
            {
                // Removes the script so no later test runs a leftover adb.
                File.Delete(Path.Combine(AdbHelper.ExeFolder, "adb.exe"));
            }
        }

        [Fact]
        public void WiredSetup_ForwardsTheAudioPortOnlyForAHeadsetAppAfter1_6_100()
        {
            int audio = ALVR.ServerConfig.Instance.DriverConfig.ReceiveAudioPort;
            // Puts the two config files from the test output into ExeFolder\Configs before any
            // push, overwriting copies left by an earlier run.
            Directory.CreateDirectory(Path.Combine(AdbHelper.ExeFolder, "Configs"));
            foreach (string config in new[] { "portTransfer.json", "proxyServer_pc.json" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs", config), Path.Combine(AdbHelper.ExeFolder, "Configs", config), true);
            }
            // The trailing space pins the exact port. With port 90, for example, "forward tcp:90 "
            // will not match a line for port 9000.
            string data = "forward tcp:" + ALVR.ServerConfig.Instance.DriverConfig.ReceiveDataPort + " ";
            string audioForward = "forward tcp:" + audio + " tcp:" + audio;
            // Starts the push without awaiting it. Then it polls the log every 100 ms, up to 100
            // times (about 10 s), for the expected line, and waits 500 ms more so later commands
            // reach the log before it is read.
            Func<string, string, string> pushAndWaitFor = (version, line) =>
            {
                string log = FakeAdb("SER123 device", version);
                AdbHelper.PushProxyFilesAsync();
                for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains(line)); i++)
                {
                    Thread.Sleep(100);
                }
                Thread.Sleep(500);
                return File.ReadAllText(log);
            };
            try
            {
                // For 1.6.9 it waits for the data forward, because the audio line must never
                // appear. Versions compare part by part: 1.6.9 is below 1.6.100 (9 < 100), and
                // 1.10.0 is above it (10 > 6). A plain string comparison would order both pairs
                // the other way.
                Assert.DoesNotContain(audioForward, pushAndWaitFor("1.6.9", data));
                Assert.Contains(audioForward, pushAndWaitFor("1.10.0", audioForward));
            }
            finally
            {
                File.Delete(Path.Combine(AdbHelper.ExeFolder, "adb.exe"));
            }
        }

        [Fact]
        public void SteamVrSettingsAndGameList_ComeFromTheSteamFolderInTheRegistry()
        {
            // Builds a temporary Steam folder. The vrsettings file holds the multi-driver flag and
            // three driver sections. The manifest lists Zed before Alpha.
            string steam = Path.Combine(Path.GetTempPath(), "steam-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(steam, "config"));
            string settings = Path.Combine(steam, "config", "steamvr.vrsettings");
            File.WriteAllText(settings, "{\"steamvr\":{\"activateMultipleDrivers\":false},\"driver_valrevio_vr\":{},\"driver_psvrnolo\":{},\"driver_lighthouse\":{}}");
            File.WriteAllText(Path.Combine(steam, "config", "steamapps.vrmanifest"),
                "{\"applications\":[{\"app_key\":\"steam.app.2\",\"url\":\"steam://launch/2\",\"strings\":{\"en_us\":{\"name\":\"Zed\"}}},{\"app_key\":\"steam.app.1\",\"url\":\"steam://launch/1\",\"strings\":{\"en_us\":{\"name\":\"Alpha\"}}}]}");
            // Remembers whether Software\Valve existed, so finally removes the whole Valve key
            // only when this test created it and otherwise just the Steam subkey.
            bool hadValve = Registry.CurrentUser.OpenSubKey(@"Software\Valve") != null;
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Valve\Steam"))
            {
                key.SetValue("SteamPath", steam.Replace('\\', '/'));
            }
            // Clears CommonHelper's cached game lists so the reply is built from this folder
            // rather than from a list cached by an earlier test. They are cleared again in
            // finally.
            CommonHelper.steamapps = null;
            CommonHelper.local_addcinema = null;
            try
            {
                // After these calls activateMultipleDrivers must be true. The driver_valrevio_vr
                // and driver_psvrnolo sections must be gone, while driver_lighthouse stays.
                SteamVRSettingManager.CheckMutiHandDriver();
                SteamVRSettingManager.CheckEnableValrevioServerDriver();
                var cleaned = JObject.Parse(File.ReadAllText(settings));
                Assert.True((bool)cleaned["steamvr"]["activateMultipleDrivers"]);
                Assert.Null(cleaned["driver_valrevio_vr"]);
                Assert.Null(cleaned["driver_psvrnolo"]);
                Assert.NotNull(cleaned["driver_lighthouse"]);

                // The list arrives in one reply (IsGameListEnd true). "VR Cinema" comes first,
                // then the manifest apps and a SteamVR entry in name order (Alpha, SteamVR, Zed),
                // even though the manifest had Zed first. appconfig.json must appear in the config
                // folder.
                var games = Ask("{\"MessageType\":\"0400\"}")["body"];
                Assert.True((bool)games["IsGameListEnd"]);
                Assert.Equal(new[] { "VR Cinema", "Alpha", "SteamVR", "Zed" }, games["applications"].Select(a => (string)a["strings"]["en_us"]["name"]));
                Assert.True(File.Exists(Path.Combine(steam, "config", "appconfig.json")));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(hadValve ? @"Software\Valve\Steam" : @"Software\Valve");
                CommonHelper.steamapps = null;
                CommonHelper.local_addcinema = null;
            }
        }
    }
}
