/*
 * Holds one process-wide set of VR options that raise change notifications, plus static helpers
 * that edit SteamVR and driver JSON files through Json.NET. Each helper reads a whole file into a
 * JObject, removes or changes keys, and writes the whole file back. The file edits run inside try
 * blocks that log exceptions rather than pass them to the caller. ResetControllerOffset copies
 * per-model timing offsets from the app's own HmdSettings.json into the driver's
 * default.vrsettings.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValrevioWpfCommon;
using GALVAFEN.Common;
using GALVAFEN.DataMode;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Management;

namespace GALVAFEN.Utils
{
    public class SteamVRSettingManager : INotifyPropertyChanged
    {
        /// <summary>
        /// These public fields change without raising PropertyChanged, unlike BaseDistance and
        /// ReceiveBroadCast.
        /// </summary>
        public bool bUsePPGun = false;
        public bool bUseValrevioModel = true;
        /// <summary>
        /// Created once when the class is first used. The constructor is private, so Instance is
        /// the only way to reach this object.
        /// </summary>
        private static SteamVRSettingManager m_Instance = new SteamVRSettingManager();
        private double m_BaseDistance = 1.5;
        public bool     baseWaring = true;
        private bool m_ReceiveBroadCast = true;
        public static SteamVRSettingManager Instance { get { return m_Instance; } }
        private SteamVRSettingManager()
        {
        }
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged,
        /// so bound views refresh each time.
        /// </summary>
        public double BaseDistance
        {
            set
            {
                this.m_BaseDistance = value;
                if ( this.PropertyChanged != null ) {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("BaseDistance"));
                }
            }
            get    
            {
                return this.m_BaseDistance;
            }
        }

        public bool ReceiveBroadCast
        {
            set
            {
                this.m_ReceiveBroadCast = value;
                if ( this.PropertyChanged != null ) {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ReceiveBroadCast"));
                }
            }
            get    
            {
                return this.m_ReceiveBroadCast;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Edits steamvr.vrsettings in place. It drops the "driver_valrevio_vr" section and forces
        /// steamvr.activateMultipleDrivers on. If the "steamvr" section is missing or malformed,
        /// the exception is logged and the file is left untouched.
        /// </summary>
        public static void CheckMutiHandDriver()
        {
            string SteamVRConfigFile = PathTools.GetSteamVRConfigFilePath() + "\\steamvr.vrsettings";
            try
            {
                if ( !File.Exists(SteamVRConfigFile) ) {
                    return;
                }
                bool bWriteFile = false;
                JObject jSteamVrSettingObj = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(SteamVRConfigFile));
                JToken jMutiHandValue = jSteamVrSettingObj.GetValue("steamvr").ToObject<JObject>().GetValue("activateMultipleDrivers");
                if ( jSteamVrSettingObj.ContainsKey("driver_valrevio_vr") ) {
                    jSteamVrSettingObj.Remove("driver_valrevio_vr");
                    bWriteFile = true;
                }

                // Only an explicit false is flipped: a missing key stays missing. A non-boolean
                // value makes the cast throw into the catch below, before anything is written.
                if ( jMutiHandValue != null && !(bool)jMutiHandValue ) {
                    jSteamVrSettingObj["steamvr"]["activateMultipleDrivers"] = true;
                    bWriteFile = true;
                }

                // The file is rewritten only when a key was removed or changed, using the indented
                // JSON that JObject.ToString produces.
                if ( bWriteFile ) {
                    string strjSteamVrSettingObj = jSteamVrSettingObj.ToString();
                    File.WriteAllText(SteamVRConfigFile, strjSteamVrSettingObj);
                }
            } catch ( Exception exp ) {
                LogHelper.WriteLog("CheckMutiHandDriver", exp);
            }
        }

        /// <summary>
        /// Removes any of five driver sections from steamvr.vrsettings and writes the file once if
        /// at least one was present. A missing file is a silent no-op, and failures are logged
        /// under the tag driver_alvr_server.
        /// </summary>
        public static void CheckEnableValrevioServerDriver()
        {
            string SteamVRConfigFile = PathTools.GetSteamVRConfigFilePath() + "\\steamvr.vrsettings";
            try
            {
                if ( !File.Exists(SteamVRConfigFile) ) {
                    return;
                }
                JObject jSteamVrSettingObj = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(SteamVRConfigFile));
                bool bWriteFile = false;
                if ( jSteamVrSettingObj.ContainsKey("driver_valrevio_vr") ) {
                    bWriteFile = true;
                    jSteamVrSettingObj.Remove("driver_valrevio_vr");
                }
                if ( jSteamVrSettingObj.ContainsKey("driver_huaweicv1pro") ) {
                    bWriteFile = true;
                    jSteamVrSettingObj.Remove("driver_huaweicv1pro");
                }
                if ( jSteamVrSettingObj.ContainsKey("driver_huaweinolo") ) {
                    bWriteFile = true;
                    jSteamVrSettingObj.Remove("driver_huaweinolo");
                }
                if ( jSteamVrSettingObj.ContainsKey("driver_psvrnolo") ) {
                    bWriteFile = true;
                    jSteamVrSettingObj.Remove("driver_psvrnolo");
                }
                if ( jSteamVrSettingObj.ContainsKey("driver_valrevio") ) {
                    bWriteFile = true;
                    jSteamVrSettingObj.Remove("driver_valrevio");
                }
                if ( bWriteFile ) {
                    string strjSteamVrSettingObj = jSteamVrSettingObj.ToString();
                    File.WriteAllText(SteamVRConfigFile, strjSteamVrSettingObj);
                }
            } catch ( Exception exp ) {
                LogHelper.WriteLog("driver_alvr_server", exp);
            }
        }


        /// <summary>
        /// Removes only the "driver_valrevio" section, writing the file only when that section
        /// existed.
        /// </summary>
        public static void CheckEnableValrevioHand()
        {
            string SteamVRConfigFile = PathTools.GetSteamVRConfigFilePath() + "\\steamvr.vrsettings";
            try
            {
                if ( !File.Exists(SteamVRConfigFile) ) {
                    return;
                }
                JObject jSteamVrSettingObj = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(SteamVRConfigFile));
                if ( jSteamVrSettingObj.ContainsKey("driver_valrevio") ) {
                    jSteamVrSettingObj.Remove("driver_valrevio");
                    string strjSteamVrSettingObj = jSteamVrSettingObj.ToString();
                    File.WriteAllText(SteamVRConfigFile, strjSteamVrSettingObj);
                }
            } catch ( Exception exp ) {
                LogHelper.WriteLog("CheckEnableValrevioHand", exp);
            }
        }

        /// <summary>
        /// Does not read BaseDistance: it sets the third translation component of the first
        /// universe's standing pose in chaperone_info.vrchap to 0. There is no existence check, so
        /// a missing file ends in the catch and is logged.
        /// </summary>
        public static void SaveBaseDistanceForM1()
        {
            try
            {
                string ChapterFilePath = CommonFun.GetSteamPath() + @"config\chaperone_info.vrchap";
                JObject jChapterObj = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(ChapterFilePath));

                // Needs universes[0].standing.translation to hold at least three entries.
                // Otherwise the indexer throws and the file is not written.
                jChapterObj["universes"][0]["standing"]["translation"][2] = 0;
                string OutPutPath = JsonConvert.SerializeObject(jChapterObj, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(ChapterFilePath, OutPutPath);
            } catch ( Exception exp ) {
                LogHelper.WriteLog("ResetSteamCharpter Faile", exp);
                LogHelper.Loginfo.Info("ResetSteamCharpter Faile");
            }
        }





        /// <summary>
        /// Zeroes the first two translation components and the yaw of the first standing universe,
        /// leaving the third component that SaveBaseDistanceForM1 sets. A missing file returns
        /// without any log entry.
        /// </summary>
        public static void ResetSteamCharpter()
        {
            string SteamChargteFile = CommonFun.GetSteamPath() + @"config\chaperone_info.vrchap";
            if ( !File.Exists(SteamChargteFile) ) {
                return;
            }

            try
            {
                JObject ChapterOBj = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(SteamChargteFile));
                ChapterOBj["universes"][0]["standing"]["translation"][0] = 0;
                ChapterOBj["universes"][0]["standing"]["translation"][1] = 0;
                ChapterOBj["universes"][0]["standing"]["yaw"] = 0;
                // Serializing the whole JObject with indentation rewrites the entire file, not
                // only the three changed values.
                string OutPutPath = JsonConvert.SerializeObject(ChapterOBj, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(SteamChargteFile, OutPutPath);
            } catch ( Exception exp ) {
                LogHelper.WriteLog("ResetSteamCharpter Faile", exp);
                LogHelper.Loginfo.Info("ResetSteamCharpter Faile");
            }
            // This runs after the try/catch, so it is logged whether or not the edit succeeded.
            LogHelper.Loginfo.Info("ResetSteamCharpter Success");
        }

        public static void ExcuteClickProcess()
        {
            ValrevioWpfCommon.Utils.ExecuteProcess("WindowMonitorUtil/WindowMonitorExe64.exe",  "");
        }

        /// <summary>
        /// Copies the left and right time offsets stored for the given model into the
        /// Valrevio_Global section of default.vrsettings under CommonFun.GetDriverPathALVR(). The
        /// source is Configs/HmdSettings.json, a path relative to the current directory.
        /// </summary>
        public static void ResetControllerOffset(EWifiRemoteDevType type)
        {
            string HmdSettingFile = "Configs/HmdSettings.json";
            try
            {
                // Find returns the first entry whose m_StrDevType equals type, or null when none
                // does.
                HmdOffset hmdOffset = JsonConvert.DeserializeObject<HmdSettings>(File.ReadAllText(HmdSettingFile)).m_HmdList.Find(p => p.m_StrDevType == type);
                // Returns without writing when there is no entry. It also returns for the eDefault
                // model, even when that model has an entry.
                if ( hmdOffset == null || hmdOffset.m_StrDevType == EWifiRemoteDevType.eDefault ) {
                    return;
                }
                string ConfigFileFullPath = CommonFun.GetDriverPathALVR() + @"\resources\settings\default.vrsettings";
                JObject jDriverConfObj = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(ConfigFileFullPath));
                // If the Valrevio_Global section is absent, this assignment throws and the catch
                // below logs it.
                jDriverConfObj["Valrevio_Global"]["TimeOffSetLeft"] = hmdOffset.LeftOffset;
                jDriverConfObj["Valrevio_Global"]["TimeOffSetRight"] = hmdOffset.RightOffset;

                // The whole driver settings file is rewritten with the serializer's indented
                // formatting.
                string OutPutPath = JsonConvert.SerializeObject(jDriverConfObj, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(ConfigFileFullPath, OutPutPath);
            } catch ( Exception exp ) {
                // Both lines log the same message, and the second also records the exception.
                LogHelper.Loginfo.Info("写配置文件时出现问题");
                LogHelper.WriteLog("写配置文件时出现问题", exp);
            }
        }
    }
}
