/*
 * Holds the main window's bindable state: the connection flag, the device count, the selected
 * device and some display flags. The computed properties DeviceComboBoxEnabled, ImageState and
 * IsCv1ProSelected raise no notifications of their own. Instead, the setters of the values they
 * read raise them. Selecting a device also writes its IP address into the shared GlobalParameters
 * instance.
 */
using GalaSoft.MvvmLight;
using GALVAFEN.Common;
using GALVAFEN.DataMode;
using GALVAFEN.Model;
using System.Net.Http;
using System.Windows;

namespace GALVAFEN.ViewModel
{
    public class MainViewModel:ViewModelBase
    {
        #region Property
        private bool _bTcpConnected;
        /// <summary>
        /// This also raises DeviceComboBoxEnabled and ImageState, because both are computed from
        /// this flag. Without that, their bindings would keep showing stale values.
        /// </summary>
        public bool BTcpConnected { get => _bTcpConnected; set { if (_bTcpConnected != value) { _bTcpConnected = value; RaisePropertyChanged(() => BTcpConnected);
                    RaisePropertyChanged("DeviceComboBoxEnabled");
                    this.RaisePropertyChanged(() => ImageState);
                } } }


        private int m_DeviceCount = 0;
        public int DeviceCount { get => m_DeviceCount; set {
                if (m_DeviceCount != value)
                {
                    m_DeviceCount = value;
                    RaisePropertyChanged(() => DeviceCount);
                    // DeviceComboBoxEnabled reads the count, so its binding is refreshed here as
                    // well.
                    RaisePropertyChanged("DeviceComboBoxEnabled");

                }
            } }

        public bool IsCv1ProSelected
        {
            get {

                // The checks run in order. A selected device whose WifiDevType is neither eSonic
                // nor eCMCCCM1 returns true here, before the USB check runs. Otherwise a USB
                // device qualifies when its DevType is neither of those two. A null selection
                // gives false.
                if (m_SelectedDevice != null && (m_SelectedDevice.WifiDevType != EWifiRemoteDevType.eSonic && m_SelectedDevice.WifiDevType != EWifiRemoteDevType.eCMCCCM1))
                {
                    return true;
                }

                if (m_SelectedDevice != null && m_SelectedDevice.IsUsbDefice && m_SelectedDevice.DevType != EDevType.eSonic && m_SelectedDevice.DevType != EDevType.eCMCCCM1) {

                    return true;

                    }

                return false;

            }
        }

        private WifiDeviceInfo m_SelectedDevice;

        public WifiDeviceInfo SelectedDevice
        {
            get { return m_SelectedDevice; }
            set {
                if (m_SelectedDevice != value)
                {
                    m_SelectedDevice = value;
                    RaisePropertyChanged(() => this.SelectedDevice);
                    RaisePropertyChanged(() => this.ImageState);
                    RaisePropertyChanged(() => this.IsCv1ProSelected);
                }
                // This runs even when the same device is assigned again, so CurrentSelectIp is
                // rewritten on every set. Clearing the selection stores an empty string.
                if (m_SelectedDevice != null)
                {
                    GlobalParameters.Instance.CurrentSelectIp = m_SelectedDevice.StrValrevioDevIP;
                }
                else
                {
                    GlobalParameters.Instance.CurrentSelectIp = string.Empty;
                }
            }
        }

        /// <summary>
        /// This is true only while disconnected with more than one device. For example,
        /// disconnected with 2 devices gives true, but 1 device, or any count while connected,
        /// gives false.
        /// </summary>
        public bool DeviceComboBoxEnabled => _bTcpConnected==false && m_DeviceCount > 1;

        private bool m_NeedShowYunjiasu = true;
        public bool NeedShowYunjiasu
        {
            get => m_NeedShowYunjiasu; set
            {
                m_NeedShowYunjiasu = value;
                RaisePropertyChanged("NeedShowYunjiasu");
            }
        }

        private ImageStates m_ImageState;
        /// <summary>
        /// With a device selected, the result comes from its USB flag and the connection flag: USB
        /// and connected gives UsbConnected, and wireless and disconnected gives
        /// WirelessDisconnect. The stored field is returned only when nothing is selected.
        /// </summary>
        public ImageStates ImageState { get {

                if (SelectedDevice != null)
                {
                    if (SelectedDevice.IsUsbDefice)
                    {
                        if (BTcpConnected)
                        {
                            return ImageStates.UsbConnected;
                        }
                        else
                        {
                            return ImageStates.UsbDisconnect;
                        }
                    }
                    else 
                    {
                        if (BTcpConnected)
                        {
                            return ImageStates.WirelessConnected;
                        }
                        else
                        {
                            return ImageStates.WirelessDisconnect;

                        }
                    }
                }
                return m_ImageState;
            } set {
                if (m_ImageState != value)
                {
                    m_ImageState = value;
                    RaisePropertyChanged("ImageState");
                }
            } }

        private bool m_IsShowConnectTip = false;
        public bool IsShowConnectTip { get => m_IsShowConnectTip; set {
                m_IsShowConnectTip = value;
                RaisePropertyChanged("IsShowConnectTip");
            } }


        private bool m_ShowTestVersion;

        public bool ShowTestVersion
        {
            get { return m_ShowTestVersion; }
            set
            {
                m_ShowTestVersion = value;
                RaisePropertyChanged("ShowTestVersion");
            }
        }
        #endregion

        #region Method
        public MainViewModel()
        {


        }
        #endregion
    }
}
