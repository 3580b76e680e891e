using System;
using System.IO;
using Newtonsoft.Json.Linq;
using ValrevioWpfCommon;

namespace GALVAFEN.Utils
{
    public static class PathTools
    {
        /// <summary>
        /// Steam's config folder, which holds steamvr.vrsettings (no separator at the end).
        /// </summary>
        public static string GetSteamVRConfigFilePath()
        {
            return CommonFun.GetSteamPath() + "config";
        }
    }

    /// <summary>
    /// SteamVR keeps the controller bindings it uses for this app's drivers in
    /// &lt;Steam&gt;/config/&lt;driver&gt;/. A binding file that is no longer valid JSON (a crash while it was
    /// written leaves it so) makes the controllers unusable; it is removed, so that SteamVR falls back
    /// to the driver's default bindings.
    /// </summary>
    public static class SteamVrBindinRepair
    {
        static readonly string[] DriverNames = { "alvr_server", "valrevio", "psvrnolo", "huaweinolo", "huaweicv1pro" };

        public static void StartRepair()
        {
            string config = PathTools.GetSteamVRConfigFilePath();
            foreach (var driver in DriverNames)
            {
                string folder = Path.Combine(config, driver);
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                foreach (var file in Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories))
                {
                    try
                    {
                        JToken.Parse(File.ReadAllText(file));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("SteamVrBindinRepair: removing " + file, ex);
                        File.Delete(file);
                    }
                }
            }
        }
    }
}
