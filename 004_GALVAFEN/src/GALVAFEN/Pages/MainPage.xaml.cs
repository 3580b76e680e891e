using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GALVAFEN.Common;
using GALVAFEN.CoreFiles;

namespace GALVAFEN.Pages
{
    /// <summary>
    /// The main window's page: the device page, the tutorial button and the tracked parts' status.
    /// </summary>
    public partial class MainPage : UserControl
    {
        private readonly DispatcherTimer m_StatusTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
        private bool m_Started;

        /// <summary>
        /// The user asked for the first-run guide.
        /// </summary>
        public event Action UserGuidStart;

        public MainPage()
        {
            InitializeComponent();
            m_StatusTimer.Tick += (s, e) => UpdateStatus();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (m_Started)
            {
                return;
            }
            m_Started = true;
            DevPage.InitDevListeners();
            m_StatusTimer.Start();
        }

        private void OnJiaoChengClicked(object sender, RoutedEventArgs e)
        {
            UserGuidStart?.Invoke();
        }

        private void UpdateStatus()
        {
            var state = GlobalParameters.Instance;
            var manager = TheApp.TheValrevioManager;
            HmdIcon.CurrentEnergy = state.IsHeadConnected ? 100 : 0;
            LeftIcon.CurrentEnergy = state.IsLeftHandConnected && manager != null ? manager.LeftHandBattery : 0;
            RightIcon.CurrentEnergy = state.IsRightHandConnected && manager != null ? manager.RightHandBattery : 0;
            BaseIcon.CurrentEnergy = state.IsBaseConnected ? 100 : 0;
        }

        public void Dispose()
        {
            m_StatusTimer.Stop();
            DevPage.Dispose();
        }
    }
}
