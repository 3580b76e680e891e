using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GALVAFEN.RemoteDisplay;

namespace GALVAFEN.ViewModel
{
    /// <summary>
    /// The toolkit's view of the connected headset and its measured delay.
    /// </summary>
    public class ToolWndViewModel : ViewModelBase
    {
        private static ToolWndViewModel m_Instance;

        public static ToolWndViewModel CreateInstance()
        {
            return m_Instance ?? (m_Instance = new ToolWndViewModel());
        }

        private string m_DeviceIp;
        public string DeviceIp { get => m_DeviceIp; set => Set(ref m_DeviceIp, value); }

        private string m_DeviceName;
        public string DeviceName { get => m_DeviceName; set => Set(ref m_DeviceName, value); }

        private string m_Networkdelay;
        public string Networkdelay { get => m_Networkdelay; set => Set(ref m_Networkdelay, value); }
    }

    /// <summary>
    /// One part of the wired Sonic headset ("head", "left", "right"): its battery and, asked for when
    /// the pointer rests on it, its firmware version.
    /// </summary>
    public class SonicDeviceItemViewModel : ViewModelBase
    {
        public SonicDeviceItemViewModel(string type)
        {
            Type = type;
        }

        public string Type { get; }

        private int m_Battery;
        public int Battery { get => m_Battery; set => Set(ref m_Battery, value); }

        private string m_Version;
        public string Version { get => m_Version; set => Set(ref m_Version, value); }

        public async Task QueryVersionAsync()
        {
            var version = await ZMQSession.Instance.QuerySonicVersionAsync(Type);
            if (!string.IsNullOrEmpty(version))
            {
                Version = version;
            }
        }
    }

    /// <summary>
    /// The status of the wired Sonic headset, shared by every status control.
    /// </summary>
    public class SonicDeviceStatusViewModel : ViewModelBase
    {
        public static SonicDeviceStatusViewModel Instance { get; } = new SonicDeviceStatusViewModel();

        public ObservableCollection<SonicDeviceItemViewModel> Items { get; } = new ObservableCollection<SonicDeviceItemViewModel>
        {
            new SonicDeviceItemViewModel("head"),
            new SonicDeviceItemViewModel("left"),
            new SonicDeviceItemViewModel("right"),
        };
    }
}
