using System;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Points LocalApplicationData (XDG_DATA_HOME under Mono) at a fresh folder for the tests that
    /// write the app's files; they run one after another.
    /// </summary>
    public class AppDataFixture
    {
        public AppDataFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "galvafen-tests-" + Guid.NewGuid().ToString("N")));
        }

        public static string LocalAppData => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public static string StatisticsRoot => Path.Combine(LocalAppData, "GALVAFEN_For_Sonic", "TongjiV2");

        public static void ClearStatistics()
        {
            if (Directory.Exists(StatisticsRoot))
            {
                Directory.Delete(StatisticsRoot, true);
            }
        }
    }

    [CollectionDefinition("AppData")]
    public class AppDataCollection : ICollectionFixture<AppDataFixture>
    {
    }
}
