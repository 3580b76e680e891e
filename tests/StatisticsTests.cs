/*
 * Writes statistics records through the app's singletons and reads back the JSON file each leaves
 * under StatisticsRoot/<type number>. The checks tie each folder to the MimeVo endpoint that
 * uploads it. Each test clears the root first, and OnlyRecord expects exactly one file in the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DravoRix;
using GALVAFEN;
using GALVAFEN.CoreFiles;
using GALVAFEN.DataRecords;
using GALVAFEN.DataRecords.SaveInfo;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The records the app writes for MimeVo to upload.
    /// </summary>
    [Collection("AppData")]
    public class StatisticsTests
    {
        /// <summary>
        /// Fails unless exactly one record exists for the type. Values are read into a string
        /// dictionary, so assertions compare text such as "7".
        /// </summary>
        static Dictionary<string, string> OnlyRecord(ButtonTypes type)
        {
            var files = Directory.GetFiles(Path.Combine(AppDataFixture.StatisticsRoot, ((int)type).ToString()), "*.json");
            Assert.Single(files);
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(files[0]));
        }

        [Fact]
        public void SettingsClick_IsWrittenWhereMimeVoUploadsItAsAButtonMessage()
        {
            AppDataFixture.ClearStatistics();
            // The setup click lands in folder 7 with buttontype "7", the shared StatisticsTotalId
            // and a non-empty userid. Folder 7 uploads as a GalvaFen button message.
            DataStatistics.Instance.SaveBase(ClickBase.CreateInstance(ButtonTypes.SetupButton));

            var record = OnlyRecord(ButtonTypes.SetupButton);
            Assert.Equal("7", record["buttontype"]);
            Assert.Equal(DataStatistics.Instance.StatisticsTotalId, record["totalid"]);
            Assert.False(string.IsNullOrEmpty(record["userid"]));
            Assert.Equal("saveTallyGalvaFenButtonMsg", MimeVo.Program.GetReportUrlByType((int)ButtonTypes.SetupButton));
        }

        [Fact]
        public void ScreenProjection_CountsLatencyExceptionsAndTheirDuration()
        {
            AppDataFixture.ClearStatistics();
            var statistics = ScreenProjectionStatistics.Instance;
            statistics.Start();
            // Four of the five render samples are 100, and the single 1 splits them into a run of
            // three and a run of one. The record's 2 exceptions and duration of 4 match those
            // runs. A lone decode sample of 1 counts nothing.
            foreach (var render in new[] { 100.0, 100, 100, 1, 100 })
            {
                statistics.RenderWatcher.Watch(render);
            }
            statistics.DecodeExceptionWatcher.Watch(1);
            // Stop is what writes the record, into folder 16.
            statistics.Stop();

            var record = OnlyRecord(ButtonTypes.screensprojection);
            Assert.Equal("2", record["renderexceptiontimes"]);
            Assert.Equal("4", record["renderexceptionduration"]);
            Assert.Equal("0", record["decodeexceptiontimes"]);
            Assert.Equal("16", record["buttontype"]);
        }

        [Fact]
        public void Connect_RecordsStatusAndReason_AndANullRecordIsSkipped()
        {
            AppDataFixture.ClearStatistics();
            // A null connect record writes nothing, so folder 1 is never created.
            DataStatistics.Instance.SaveConnect(null, 0, "none");
            Assert.False(Directory.Exists(Path.Combine(AppDataFixture.StatisticsRoot, "1")));

            var connect = new ClickConnect { buttontype = 1, equipmenttype = CommonHelper.GetDeviceName(GALVAFEN.DataMode.EDevType.eGalvorioGlass), channel = (int)CommonHelper.GetEquipmentTypes(GALVAFEN.DataMode.EDevType.eGalvorioGlass) };
            // Status 0 and the given reason are stored as text. The channel taken from
            // eGalvorioGlass must equal the YouxianVRGlass number.
            DataStatistics.Instance.SaveConnect(connect, 0, "设备下线");

            var record = OnlyRecord(ButtonTypes.connect);
            Assert.Equal("0", record["connectstatus"]);
            Assert.Equal("设备下线", record["errormsg"]);
            Assert.Equal(((int)EquipmentTypes.YouxianVRGlass).ToString(), record["channel"]);
            Assert.Equal("saveTallyConnectButtonMsg", MimeVo.Program.GetReportUrlByType(1));
        }
    }
}
