using System;
using System.IO;
using DravoRix;
using MimeVo;
using Xunit;

namespace Tests
{
    [Collection("AppData")]
    public class MimeVoTests
    {
        [Fact]
        public void SendHistoryData_UploadsKnownRecords_DeletesAccepted_KeepsRejectedUnknownAndDropsOld()
        {
            // Starts from an empty root, so only the six files below exist.
            AppDataFixture.ClearStatistics();
            string received = Path.GetTempFileName();
            string root = AppDataFixture.StatisticsRoot;
            Func<int, string, string> write = (folder, json) =>
            {
                string dir = Path.Combine(root, folder.ToString());
                Directory.CreateDirectory(dir);
                string file = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".json");
                File.WriteAllText(file, json);
                return file;
            };
            // Folders 1, 16 and 31 hold records that must be uploaded and deleted. Folder 99 has
            // no endpoint and stays. The folder 9 record stays and is not among the three lines
            // received.
            string connect = write(1, "{\"userid\":\"u1\",\"buttontype\":\"1\"}");
            string projection = write(16, "{\"userid\":\"u1\",\"latency\":null}");
            string pcInfo = write(31, "{\"cpu\":\"x\"}");
            string unknown = write(99, "{\"cpu\":\"x\"}");
            string rejected = write(9, "{\"buttontype\":\"9\"}");
            string old = write(4, "{}");
            // Backdated eight days: this record must be deleted without reaching the server.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-8));

            // The server is stopped in finally even if SendHistoryData throws, so the port is
            // released.
            var server = new StatServer.Program("http://127.0.0.1:18088/", received);
            server.Start();
            try
            {
                Program.SendHistoryData();
            }
            finally
            {
                server.Stop();
            }

            Assert.False(File.Exists(connect));
            Assert.False(File.Exists(projection));
            Assert.False(File.Exists(pcInfo));
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(unknown));
            Assert.True(File.Exists(rejected));
            string[] lines = File.ReadAllLines(received);
            Assert.Equal(3, lines.Length);
            // Uploads are reshaped: the connect record gains "nhversion":"1", and the null latency
            // is sent as an empty string.
            Assert.Contains(lines, l => l.StartsWith("saveTallyConnectButtonMsg ") && l.Contains("\"userid\":\"u1\"") && l.Contains("\"nhversion\":\"1\""));
            Assert.Contains(lines, l => l.StartsWith("saveTallyUserScreenProjectInfo ") && l.Contains("\"latency\":\"\""));
            Assert.Contains(lines, l => l.StartsWith("saveTallyUserPcInfo "));
        }

        [Fact]
        public void GetReportUrlByType_MapsEveryFolderTheAppWrites()
        {
            // Several folders (4, 6, 7, 15, 17) share one endpoint. A folder with no mapping, such
            // as 8, yields null.
            Assert.Equal("saveTallyConnectButtonMsg", Program.GetReportUrlByType(1));
            foreach (int folder in new[] { 4, 6, 7, 15, 17 })
            {
                Assert.Equal("saveTallyGalvaFenButtonMsg", Program.GetReportUrlByType(folder));
            }
            Assert.Equal("saveTallyToolButtonMsg", Program.GetReportUrlByType(5));
            Assert.Equal("saveTallyUninstallButtonMsg", Program.GetReportUrlByType(9));
            Assert.Equal("saveTallyUserPcGalvafenSettingFunctionInfo", Program.GetReportUrlByType(11));
            Assert.Equal("saveTallyUserScreenProjectInfo", Program.GetReportUrlByType(16));
            Assert.Equal("saveTallyWebEnvironment", Program.GetReportUrlByType(18));
            Assert.Equal("saveTallyUserPcInfo", Program.GetReportUrlByType(31));
            Assert.Equal("saveTallyUserValrevioDeviceInfo", Program.GetReportUrlByType(32));
            Assert.Null(Program.GetReportUrlByType(8));
        }

        [Fact]
        public void EquipmentTypesConverter_NameAliasAndUnknown()
        {
            // Lookup is by enum member name. "3GLASSES" reaches _3GLASSES, and lower-case "pico"
            // gets 100 instead of the PICO value, so matching is case-sensitive.
            Assert.Equal((int)EquipmentTypes.PICO, EquipmentTypesConverter.GetTypeNumber("PICO"));
            Assert.Equal((int)EquipmentTypes._3GLASSES, EquipmentTypesConverter.GetTypeNumber("3GLASSES"));
            Assert.Equal(100, EquipmentTypesConverter.GetTypeNumber("pico"));
        }
    }
}
