using System;
using System.Linq;
using System.Windows;
using GALVAFEN.CoreFiles;
using RenvoLor.Charts.Controllers;
using RenvoLor.Charts.Models;
using Steema.TeeChart.WPF;
using Steema.TeeChart.WPF.Styles;

namespace RenvoLor
{
    /// <summary>
    /// The debug panel's line chart: the streaming counters that the device page reads from the driver
    /// every second (ChartSettingHelper.LatencyMeasures), one line each, live.
    /// </summary>
    public class ChartWindow : Window
    {
        private readonly LineDataViewModel m_Model = LineDataViewModel.ForLatency();
        private readonly LineHPController m_Controller;
        private readonly TChart m_Chart = new TChart();
        private readonly DateTime m_Start = DateTime.Now;

        public ChartWindow()
        {
            Title = "LineChart";
            Width = 900;
            Height = 500;
            Content = m_Chart;
            m_Controller = new LineHPController(m_Model) { DT = m_Model.NewTable() };
            foreach (var measure in m_Model.Measures)
            {
                m_Chart.Series.Add(new Line { Title = measure.ColumnName });
            }
            if (TheApp.TheWifiDevPage != null)
            {
                TheApp.TheWifiDevPage.A_OnNewData += OnNewData;
                Closed += (s, e) => TheApp.TheWifiDevPage.A_OnNewData -= OnNewData;
            }
        }

        private void OnNewData(string statistics)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var row = m_Model.ParseSample(m_Controller.DT, statistics, DateTime.Now);
                m_Controller.DT.Rows.Add(row);
                double seconds = (DateTime.Now - m_Start).TotalSeconds;
                foreach (var line in m_Chart.Series)
                {
                    if (row[line.Title] is double value)
                    {
                        line.Add(seconds, value);
                    }
                }
                m_Chart.Refresh();
            }));
        }
    }
}
