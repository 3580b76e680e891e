using System;
using System.Globalization;
using RenvoLor.Charts.Business;
using RenvoLor.Charts.ViewModels;

namespace RenvoLor.Charts.Models
{
    /// <summary>
    /// A line chart over time: one line per measure.
    /// </summary>
    public class LineDataViewModel : ChartDataViewModel
    {
        public const string TimeColumn = "Time";

        public TimeColumnModel TimeField { get; set; } = new TimeColumnModel { ColumnName = TimeColumn, DataType = SupportDataTypes.Date, DateGranularity = DateGranularitys.Second };

        public MeasureFieldCollection Measures { get; set; } = new MeasureFieldCollection();

        public LineDataViewModel()
        {
            ChartType = "Line";
        }

        /// <summary>
        /// The streaming counters of ChartSettingHelper.LatencyMeasures.
        /// </summary>
        public static LineDataViewModel ForLatency()
        {
            var model = new LineDataViewModel { Title = "Latency" };
            foreach (var name in ChartSettingHelper.LatencyMeasures)
            {
                var measure = new MeasureColumnModel { ColumnName = name, DataType = SupportDataTypes.Number };
                measure.Init();
                model.Measures.Add(measure);
            }
            return model;
        }

        /// <summary>
        /// A table with the time column and one column per measure.
        /// </summary>
        public AdapterDataTable NewTable()
        {
            var table = new AdapterDataTable();
            table.ColumnNames.Add(new AdapterDataColumnName { Name = TimeColumn });
            foreach (var measure in Measures)
            {
                table.ColumnNames.Add(new AdapterDataColumnName { Name = measure.ColumnName });
            }
            return table;
        }

        /// <summary>
        /// One row from the driver's statistics text ("key value" lines, values with a unit such as
        /// "12.5ms" or "300Packets"); a measure the text lacks or that does not parse stays null.
        /// </summary>
        public AdapterDataRow ParseSample(AdapterDataTable table, string statistics, DateTime time)
        {
            var row = table.NewRow();
            row[TimeColumn] = time;
            foreach (var line in (statistics ?? "").Split('\n'))
            {
                var keyValue = line.Trim().Split(new[] { ' ' }, 2);
                if (keyValue.Length < 2)
                {
                    continue;
                }
                int end = 0;
                string value = keyValue[1].Trim();
                while (end < value.Length && (char.IsDigit(value[end]) || value[end] == '.' || value[end] == '-'))
                {
                    end++;
                }
                if (double.TryParse(value.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                {
                    row[keyValue[0]] = number;
                }
            }
            return row;
        }
    }
}
