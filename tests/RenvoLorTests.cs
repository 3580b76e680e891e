/*
 * Covers RenvoLor's chart model layer: driver text counters becoming table rows, the string forms
 * and Init defaults of column models, measure collection cloning, filter-condition trees and
 * AdapterDataTable row indexing. Everything here is in-memory, and no chart is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenvoLor.Charts.Business;
using RenvoLor.Charts.Models;
using RenvoLor.Charts.ViewModels;
using Xunit;

namespace Tests
{
    public class RenvoLorTests
    {
        [Fact]
        public void LineChart_TurnsTheDriverCountersIntoRowsOfTheLatencyMeasures()
        {
            var model = LineDataViewModel.ForLatency();
            // The table gets one column per LatencyMeasures entry plus the time column.
            var table = model.NewTable();
            var time = new DateTime(2026, 1, 2, 3, 4, 5);

            // Each line is a name followed by a value with a unit stuck to it. "12.5ms" gives 12.5
            // and "300Packets" gives 300.0 as a double. Connected is not a latency measure and
            // stays null. "broken" has no value and is skipped without an error.
            var row = model.ParseSample(table, "TotalLatency 12.5ms\nTotalPackets 300Packets\nConnected 1\nbroken\n", time);

            Assert.Equal(ChartSettingHelper.LatencyMeasures.Count + 1, table.ColumnNames.Count);
            Assert.Equal(ChartSettingHelper.LatencyMeasures, model.Measures.Select(m => m.ColumnName));
            // Each measure's AsName is its ColumnName plus "_Measure".
            Assert.Equal("TotalLatency_Measure", model.Measures.Single(m => m.ColumnName == "TotalLatency").AsName);
            Assert.Equal(time, row[LineDataViewModel.TimeColumn]);
            Assert.Equal(12.5, row["TotalLatency"]);
            Assert.Equal(300.0, row["TotalPackets"]);
            Assert.Null(row["DecodeLatency"]);
            Assert.Null(row["Connected"]);
        }

        [Fact]
        public void ColumnStrings_AddTheGranularityAndSuffixes_AndIgnoreSortSettings()
        {
            // A date column's ToString appends its granularity: "Day_Month". Init then suffixes
            // AsName, built from ColumnName when unset ("Day_Dimension"), and sets the query type
            // to Group.
            var date = new DimensionColumnModel { ColumnName = "Day", DataType = SupportDataTypes.Date, DateGranularity = DateGranularitys.Month };
            Assert.Equal("Day_Month", date.ToString());
            date.Init();
            Assert.Equal("Day_Dimension", date.AsName);
            Assert.Equal(QueryTypes.Group, date.ColumnQueryType);
            var legend = new LegendColumnModel { ColumnName = "Type", AsName = "Kind" };
            // A preset AsName is the one suffixed: "Kind" becomes "Kind_Legend". A time column's
            // preset query type survives Init.
            legend.Init();
            Assert.Equal("Kind_Legend", legend.AsName);
            var time = new TimeColumnModel { ColumnName = "T", ColumnQueryType = QueryTypes.Measure };
            time.Init();
            Assert.Equal(QueryTypes.Measure, time.ColumnQueryType);

            var a = new MeasureColumnModel { ColumnName = "x", OrderType = OrderTypes.Ascending, OrderIndex = 1, CountMode = CountModes.Sum };
            var b = new MeasureColumnModel { ColumnName = "x", OrderType = OrderTypes.Descending, OrderIndex = 5, CountMode = CountModes.Max };
            // Sort order, sort index and count mode do not enter GetDataColumnString, so a and b
            // match. Setting a date granularity does change it.
            Assert.Equal(a.GetDataColumnString(), b.GetDataColumnString());
            b.DateGranularity = DateGranularitys.Day;
            Assert.NotEqual(a.GetDataColumnString(), b.GetDataColumnString());
        }

        [Fact]
        public void MeasureCollection_ClonesEachItem_AndJoinsTheNames()
        {
            var measures = new MeasureFieldCollection { new MeasureColumnModel { ColumnName = "A", Key = 1 }, new MeasureColumnModel { ColumnName = "B" } };
            // Clone copies each item, but Key is not carried over. ToString joins the column names
            // with "/", and an empty collection gives "".
            var copy = (MeasureFieldCollection)measures.Clone();

            Assert.Equal("A/B", copy.ToString());
            Assert.NotSame(measures[0], copy[0]);
            Assert.Null(copy[0].Key);
            Assert.Equal("", new MeasureFieldCollection().ToString());
        }

        [Fact]
        public void Conditions_DescribeThemselves_AndSkipMissingColumns()
        {
            var columns = new List<DataColumnModel> { new DataColumnModel { ColumnName = "a" }, null, new DataColumnModel { ColumnName = "c" } };
            // The null column is skipped, so three values yield two conditions, and "c" ends up at
            // index 1. The root's text includes that count of 2.
            var root = AdapterConditionModelHelper.GetConditions(columns, new List<string> { "1", "2", "3" });

            Assert.Equal("筛选条件：2条", root.ToString());
            Assert.Equal("c - 已筛选", root.CompoundConditions[1].ToString());
            Assert.Equal(ConditionJudgmentTypes.Equal, root.CompoundConditions[1].JudgmentType);
            // A single condition made with Greater still splices with And. An empty list gives no
            // root (null), and a null CompoundConditions list describes itself as "".
            Assert.Equal(ConditionSpliceTypes.And, AdapterConditionModelHelper.GetCondition(columns[0], 2.5, ConditionJudgmentTypes.Greater).SpliceType);
            Assert.Null(AdapterConditionModelHelper.GetConditions(new List<AdapterConditionModel>()));
            Assert.Equal("", new AdapterConditionModel { CompoundConditions = null, JudgmentObject = 1 }.ToString());
        }

        [Fact]
        public void AdapterTable_RowsGetOneCellPerDistinctColumn()
        {
            var table = new AdapterDataTable();
            foreach (var name in new[] { "A", "B", "A" })
            {
                table.ColumnNames.Add(new AdapterDataColumnName { Name = name });
            }
            // The duplicate "A" is merged, so the row has two cells, addressable by name or
            // position. Index 2 and the name "missing" read as null, and writing to them neither
            // throws nor adds a cell. NewRow does not add the row to Rows.
            var row = table.NewRow();
            row["B"] = 7;
            row[0] = "first";
            row["missing"] = 1;

            Assert.Equal(2, row.Cells.Count);
            Assert.Equal(7, row[1]);
            Assert.Equal("first", row["A"]);
            Assert.Null(row[2]);
            Assert.Null(row["missing"]);
            Assert.Empty(table.Rows);
        }
    }
}
