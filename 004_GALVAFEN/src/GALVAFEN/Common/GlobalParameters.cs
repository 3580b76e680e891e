/*
 * Holds the app's shared connection and debug state in a single instance with change notification,
 * so views can bind to it and background code can update it. Each settable property stores its
 * value through Set, which raises PropertyChanged with the property's name only when the value
 * actually differs; assigning the same value again is silent. Notifications fire on whichever
 * thread assigns the value, for example the tracking-data callback in ValrevioManager.OnNewData.
 * The latency thresholds and the device list are get-only, so bindings to them never see a
 * replaced object.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GALVAFEN.Common
{
    /// <summary>
    /// The runtime state shared by the pages, the listeners and the statistics. Every change raises
    /// PropertyChanged.
    /// </summary>
    public class GlobalParameters : INotifyPropertyChanged
    {
        /// <summary>
        /// Created when the type is first used; the private constructor makes this the only
        /// instance.
        /// </summary>
        public static GlobalParameters Instance { get; } = new GlobalParameters();

        public event PropertyChangedEventHandler PropertyChanged;

        private GlobalParameters()
        {
        }

        /// <summary>
        /// The headsets found over Wi-Fi and USB.
        /// </summary>
        public ObservableCollection<DataMode.WifiDeviceInfo> ALLWifiDevList { get; } = new ObservableCollection<DataMode.WifiDeviceInfo>();

        /// <summary>
        /// Latency thresholds in ms of the screen-projection statistics.
        /// </summary>
        public double MaxDecodeLatency { get; } = 15;

        /// <summary>
        /// Like MaxDecodeLatency, these are fixed: get-only with initializers, so nothing can
        /// change them at runtime.
        /// </summary>
        public double MaxTransportLatency { get; } = 30;

        public double MaxRenderLatency { get; } = 60;

        /// <summary>
        /// Every backing field starts at its type's default (false, null or the enum's zero value)
        /// except m_PreConnectedDevice.
        /// </summary>
        private bool m_AudioListening;
        public bool AudioListening
        {
            get { return m_AudioListening; }
            set { Set(ref m_AudioListening, value); }
        }

        private string m_ChangeChannelIp;
        public string ChangeChannelIp
        {
            get { return m_ChangeChannelIp; }
            set { Set(ref m_ChangeChannelIp, value); }
        }

        private string m_CurrentConnectIp;
        public string CurrentConnectIp
        {
            get { return m_CurrentConnectIp; }
            set { Set(ref m_CurrentConnectIp, value); }
        }

        private EButtonShowStatus m_CurrentConnectStatus;
        public EButtonShowStatus CurrentConnectStatus
        {
            get { return m_CurrentConnectStatus; }
            set { Set(ref m_CurrentConnectStatus, value); }
        }

        private string m_CurrentConnectingIp;
        public string CurrentConnectingIp
        {
            get { return m_CurrentConnectingIp; }
            set { Set(ref m_CurrentConnectingIp, value); }
        }

        private string m_CurrentSelectIp;
        public string CurrentSelectIp
        {
            get { return m_CurrentSelectIp; }
            set { Set(ref m_CurrentSelectIp, value); }
        }

        private DataMode.EWifiRemoteDevType m_CurrentWifiDevType;
        public DataMode.EWifiRemoteDevType CurrentWifiDevType
        {
            get { return m_CurrentWifiDevType; }
            set { Set(ref m_CurrentWifiDevType, value); }
        }

        /// <summary>
        /// Set on each tracking callback to whether the head's track status is non-zero; Set keeps
        /// repeated identical values from notifying.
        /// </summary>
        private bool m_IsHeadConnected;
        public bool IsHeadConnected
        {
            get { return m_IsHeadConnected; }
            set { Set(ref m_IsHeadConnected, value); }
        }

        /// <summary>
        /// True while the base station reports a non-zero battery, as computed in OnNewData.
        /// </summary>
        private bool m_IsBaseConnected;
        public bool IsBaseConnected
        {
            get { return m_IsBaseConnected; }
            set { Set(ref m_IsBaseConnected, value); }
        }

        private bool m_IsLeftHandConnected;
        public bool IsLeftHandConnected
        {
            get { return m_IsLeftHandConnected; }
            set { Set(ref m_IsLeftHandConnected, value); }
        }

        private bool m_IsRightHandConnected;
        public bool IsRightHandConnected
        {
            get { return m_IsRightHandConnected; }
            set { Set(ref m_IsRightHandConnected, value); }
        }

        private bool m_IsPrintBroadcastLog;
        public bool IsPrintBroadcastLog
        {
            get { return m_IsPrintBroadcastLog; }
            set { Set(ref m_IsPrintBroadcastLog, value); }
        }

        private bool m_IsPrintPCDiscoverLog;
        public bool IsPrintPCDiscoverLog
        {
            get { return m_IsPrintPCDiscoverLog; }
            set { Set(ref m_IsPrintPCDiscoverLog, value); }
        }

        private bool m_IsSupportZMQ;
        public bool IsSupportZMQ
        {
            get { return m_IsSupportZMQ; }
            set { Set(ref m_IsSupportZMQ, value); }
        }

        private bool m_IsTestNetBandwidth;
        public bool IsTestNetBandwidth
        {
            get { return m_IsTestNetBandwidth; }
            set { Set(ref m_IsTestNetBandwidth, value); }
        }

        private bool m_IsUsbMode;
        public bool IsUsbMode
        {
            get { return m_IsUsbMode; }
            set { Set(ref m_IsUsbMode, value); }
        }

        /// <summary>
        /// Starts as eUnknownDevice instead of the enum's default value.
        /// </summary>
        private OBTAVEX.EValrevioDeviceType m_PreConnectedDevice = OBTAVEX.EValrevioDeviceType.eUnknownDevice;
        public OBTAVEX.EValrevioDeviceType PreConnectedDevice
        {
            get { return m_PreConnectedDevice; }
            set { Set(ref m_PreConnectedDevice, value); }
        }

        private int m_ShowSelectedIndex;
        public int ShowSelectedIndex
        {
            get { return m_ShowSelectedIndex; }
            set { Set(ref m_ShowSelectedIndex, value); }
        }

        private string m_UserGuideWifiType;
        public string UserGuideWifiType
        {
            get { return m_UserGuideWifiType; }
            set { Set(ref m_UserGuideWifiType, value); }
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so each setter
        /// passes only the field and the value.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // EqualityComparer<T>.Default compares strings by content and enums and bools by
            // value; null equals null, so clearing an already-null string raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            // The null-conditional call skips raising when nobody is subscribed; the event field
            // is read once for both the test and the call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
