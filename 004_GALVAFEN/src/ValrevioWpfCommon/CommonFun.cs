using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using Microsoft.Win32;
using GALVAFEN;

namespace ValrevioWpfCommon
{
    /// <summary>
    /// Helpers shared by the app's windows: Steam and SteamVR paths and processes, the statistics' MAC
    /// address and time stamps.
    /// </summary>
    public static class CommonFun
    {
        static readonly string[] SteamVRProcesses = { "vrserver", "vrmonitor", "vrcompositor", "vrdashboard", "vrwebhelper", "vrstartup" };

        /// <summary>
        /// The MAC address of the first network adapter with IP enabled, or "".
        /// </summary>
        public static string GetMacAddr()
        {
            string retStr = "";
            try
            {
                ManagementClass macAddr = new ManagementClass("Win32_NetworkAdapterConfiguration");
                foreach (ManagementObject obj in macAddr.GetInstances())
                {
                    if ((bool)obj["IPEnabled"])
                    {
                        retStr = obj["MacAddress"].ToString();
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return retStr;
        }

        public static string GetNowFullString()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Steam's folder from the registry, ending in a separator, or "" when Steam is not installed.
        /// </summary>
        public static string GetSteamPath()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Valve\Steam"))
                {
                    var path = key?.GetValue("SteamPath") as string;
                    if (string.IsNullOrEmpty(path))
                    {
                        return "";
                    }
                    path = path.Replace('/', Path.DirectorySeparatorChar);
                    return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GetSteamPath", ex);
                return "";
            }
        }

        /// <summary>
        /// The folder of the streaming driver that ships beside the exe.
        /// </summary>
        public static string GetDriverPathALVR()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "drivers", "alvr_server");
        }

        public static bool BVrServerRunning()
        {
            return Process.GetProcessesByName("vrserver").Any();
        }

        public static void KillSteamVR()
        {
            foreach (var name in SteamVRProcesses)
            {
                foreach (var process in Process.GetProcessesByName(name))
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("KillSteamVR " + name, ex);
                    }
                }
            }
        }

        /// <summary>
        /// A vrserver left running without its monitor is what a crashed SteamVR leaves behind; it is
        /// killed so that SteamVR can start again.
        /// </summary>
        public static void KillVRServerifError()
        {
            if (BVrServerRunning() && !Process.GetProcessesByName("vrmonitor").Any())
            {
                KillSteamVR();
            }
        }

        /// <summary>
        /// True while a debugger runs the app.
        /// </summary>
        public static bool IsCodeEnviroment()
        {
            return Debugger.IsAttached;
        }

        public static void ShowExceptionDlg(Exception ex)
        {
            if (ex != null)
            {
                System.Windows.MessageBox.Show(ex.Message, CommonHelper.ExeName);
            }
        }
    }

    public static class Utils
    {
        /// <summary>
        /// Starts a program, given relative to the exe folder, without a window.
        /// </summary>
        public static void ExecuteProcess(string exe, string args)
        {
            try
            {
                var info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe), args)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                };
                Process.Start(info);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ExecuteProcess " + exe, ex);
            }
        }
    }
}
