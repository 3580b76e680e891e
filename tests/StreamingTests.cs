/*
 * Checks the encoder config, the network performance cache, the graphics card list, the driver
 * settings file and the device panel's derived state. Each test writes something through
 * CommonHelper, ALVR.ServerConfig or MainViewModel, then reads it back or checks the state that
 * results. The tests share static CommonHelper state, GlobalParameters.Instance and the
 * AppDataFixture folder. Membership in the "AppData" collection keeps xUnit from running them in
 * parallel with other tests in that collection.
 */
using System;
using System.IO;
using System.Linq;
using GALVAFEN;
using GALVAFEN.Common;
using GALVAFEN.DataMode;
using GALVAFEN.ViewModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The files the streaming driver reads, the network cache, and the device panel's state.
    /// </summary>
    [Collection("AppData")]
    public class StreamingTests
    {
        [Fact]
        public void EncoderConfig_IsWrittenPerQualityAndReadBack()
        {
            // In the custom quality case, the 30 passed in shows up as 30000000 for both the max
            // and average bit rate, and fixedvalue is 1.
            CommonHelper.WriteEncoderConfig((int)ERenderQuality.eCustome, 30, false);
            var custom = CommonHelper.ReadEncoderConfig();
            Assert.Equal(new[] { 1, 30000000, 30000000, 0 }, new[] { custom.fixedvalue, custom.maxBitRate, custom.averageBitRate, custom.gopLength });

            // With the third argument true, the expected values change and idrPeriod is checked as
            // well, so this case compares five fields instead of four.
            CommonHelper.WriteEncoderConfig(0, 30, true);
            var wired = CommonHelper.ReadEncoderConfig();
            Assert.Equal(new[] { 1, 40000000, 20000000, 700, 700 }, new[] { wired.fixedvalue, wired.maxBitRate, wired.averageBitRate, wired.gopLength, wired.idrPeriod });

            // At quality 2 the 30 passed in does not appear in the expected rates, and fixedvalue
            // is 0.
            CommonHelper.WriteEncoderConfig(2, 30, false);
            var preset = CommonHelper.ReadEncoderConfig();
            Assert.Equal(new[] { 0, 10000000, 10000000, 0 }, new[] { preset.fixedvalue, preset.maxBitRate, preset.averageBitRate, preset.gopLength });
        }

        [Fact]
        public void NetworkPerformance_IsCachedAcrossRuns_AndAnEmptyFileKeepsTheList()
        {
            CommonHelper.NetPerformanceItems.Clear();
            CommonHelper.NetPerformanceItems.Add(new NetPerformanceItem { GatewayMac = "aa-bb", WifiType = "5G", NetDelay = 4, NetBandWidth = 2400 });
            CommonHelper.SaveNetPerformanceItems();
            CommonHelper.NetPerformanceItems.Clear();
            // The in-memory list now holds a different entry, so the Single() check below proves
            // the load replaced the list rather than appending to it.
            CommonHelper.NetPerformanceItems.Add(new NetPerformanceItem { GatewayMac = "other" });

            CommonHelper.LoadNetPerformanceItems();
            var item = CommonHelper.NetPerformanceItems.Single();
            Assert.Equal(new object[] { "aa-bb", "5G", 4, 2400 }, new object[] { item.GatewayMac, item.WifiType, item.NetDelay, item.NetBandWidth });

            // An empty JSON array in the cache file must not wipe the loaded entry, so the list
            // still holds exactly one item afterwards.
            File.WriteAllText(Path.Combine(AppDataFixture.LocalAppData, CommonHelper.ExeName, "networkperformance.json"), "[]");
            CommonHelper.LoadNetPerformanceItems();
            Assert.Single(CommonHelper.NetPerformanceItems);
        }

        [Fact]
        public void GraphicsCardList_IsCopiedFromTheAssets_AndAFailedCopyDoesNotBlockTheNextRead()
        {
            string copy = Path.Combine(AppDataFixture.LocalAppData, CommonHelper.ExeName, "Graphicscard.json");
            // Deleting the cached copy forces GetRootGraphicsCards to copy the list again.
            if (File.Exists(copy))
            {
                File.Delete(copy);
            }
            string workingFolder = Environment.CurrentDirectory;
            // With the working directory moved to the temp folder, the copy is expected to fail
            // with an IOException.
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                Assert.ThrowsAny<IOException>(() => CommonHelper.GetRootGraphicsCards(true));
            }
            finally
            {
                // The working directory is restored even if the assertion fails, so later tests
                // still resolve their paths.
                Environment.CurrentDirectory = workingFolder;
            }

            RootGraphicsCards cards = null;
            // The read runs on a background thread with a five-second Join, so a read that never
            // returns fails the test instead of stalling the run.
            var reader = new System.Threading.Thread(() => cards = CommonHelper.GetRootGraphicsCards(true)) { IsBackground = true };
            reader.Start();
            Assert.True(reader.Join(5000));
            Assert.NotEmpty(cards.pchGraphicsCardsInfo);
        }

        [Fact]
        public void DriverSettings_KeepOtherSectionsAndTakeTheChannelsAndNetwork()
        {
            // A fresh GUID folder keeps this settings file apart from other runs.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "default.vrsettings");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{\"Valrevio_Global\":{\"TimeOffSetLeft\":1},\"driver_alvr_server\":{\"listenPort\":9950}}");

            var config = ALVR.ServerConfig.Load(file);
            Assert.Equal(9950, config.DriverConfig.listenPort);
            // No explicit save follows, so both calls must write the file themselves for the
            // checks below to pass.
            config.SetNumberChannel(6);
            config.SaveNetPerformance(new NetPerformanceItem { NetDelay = 7, NetBandWidth = 1500 });

            var written = JObject.Parse(File.ReadAllText(file));
            Assert.Equal(1, (int)written["Valrevio_Global"]["TimeOffSetLeft"]);
            // listenPort keeps its seeded value while the other three keys take the values just
            // set.
            Assert.Equal(new[] { 9950, 6, 7, 1500 }, new[] { "listenPort", "audioChannels", "netDelay", "netBandWidth" }.Select(k => (int)written["driver_alvr_server"][k]));
            Assert.Equal(6, ALVR.ServerConfig.Load(file).DriverConfig.audioChannels);
        }

        [Fact]
        public void DevicePanel_DerivesSelectionImageAndComboState()
        {
            var model = new MainViewModel();
            var usb = new WifiDeviceInfo { IsUsbDefice = true, StrValrevioDevIP = "127.0.0.1", DevType = EDevType.ePSVRDevice, WifiDevType = EWifiRemoteDevType.eSonic };
            var sonic = new WifiDeviceInfo { StrValrevioDevIP = "10.0.0.5", WifiDevType = EWifiRemoteDevType.eSonic };

            // Starting from Searching shows that the selection itself changes the image state.
            model.ImageState = ImageStates.Searching;
            // A USB device with BTcpConnected still false should give UsbDisconnect and mark
            // IsCv1ProSelected.
            model.SelectedDevice = usb;
            Assert.Equal("127.0.0.1", GlobalParameters.Instance.CurrentSelectIp);
            Assert.Equal(ImageStates.UsbDisconnect, model.ImageState);
            Assert.True(model.IsCv1ProSelected);
            model.BTcpConnected = true;
            Assert.Equal(ImageStates.UsbConnected, model.ImageState);

            model.SelectedDevice = sonic;
            // BTcpConnected is still true from above, so the wireless device shows as connected.
            Assert.Equal(ImageStates.WirelessConnected, model.ImageState);
            Assert.False(model.IsCv1ProSelected);

            // The combo box is enabled only with more than one device and no TCP connection, and
            // the next three checks cover each side of that rule.
            model.DeviceCount = 2;
            Assert.False(model.DeviceComboBoxEnabled);
            model.BTcpConnected = false;
            Assert.True(model.DeviceComboBoxEnabled);
            model.DeviceCount = 1;
            Assert.False(model.DeviceComboBoxEnabled);

            // Clearing the selection resets the shared selected IP and returns the image to
            // Searching.
            model.SelectedDevice = null;
            Assert.Equal("", GlobalParameters.Instance.CurrentSelectIp);
            Assert.Equal(ImageStates.Searching, model.ImageState);
        }
    }
}
