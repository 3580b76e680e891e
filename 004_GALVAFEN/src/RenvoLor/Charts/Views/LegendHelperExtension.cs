/*
 * Hit-tests a point against a TeeChart legend and returns the index of the item under it, or -1.
 * Items whose symbol rectangles span the point's Y form a row, and X then picks the last item
 * whose left edge is at or before it.
 */
using Steema.TeeChart.WPF;
using System;
using System.Collections.Generic;

namespace RenvoLor.Charts.Views
{
    public static class LegendHelperExtension
    {
        /// <summary>
        /// 查找legend索引
        /// </summary>
        /// <param name="point"></param>
        /// <param name="tChart"></param>
        /// <returns></returns>
        public static int FindLegendIndex(System.Windows.Point point, TChart tChart)
        {
            List<LegendItem> target = new List<LegendItem>();
            foreach (var item in tChart.Legend.Items)
            {
                //先查询y所在的行
                if (point.Y <= item.SymbolRectangle.Bottom && point.Y >= item.SymbolRectangle.Top)
                {
                    target.Add(item);
                }
            }

            // No symbol spans this Y, so no legend row is under the point.
            if (target.Count == 0)
            {
                return -1;
            }
            int indexOfLegend = -1;
            //各维度的SymbolRectangle.Left肯定是从小到大依次递增的(目前它们是由一个字符串的TextSize后更新得到的),用它来定位
            if (point.X >= target[target.Count - 1].SymbolRectangle.Left)
            {
                // Any X at or right of the last item's left edge, however far right, selects that
                // last item.
                indexOfLegend = tChart.Legend.Items.IndexOf(target[target.Count - 1]);
            }
            else
            {
                // With left edges 10, 60 and 110 and X = 75, the pair (60, 110) matches and the
                // middle item is returned. An X of 5, left of the first edge, matches nothing and
                // returns -1.
                for (int i = 0; i < target.Count - 1; i++)
                {
                    var iLegendItem = target[i];
                    var i1LegendItem = target[i + 1];
                    if (point.X >= iLegendItem.SymbolRectangle.Left && point.X < i1LegendItem.SymbolRectangle.Left)
                    {
                        indexOfLegend = tChart.Legend.Items.IndexOf(iLegendItem);
                        break;
                    }
                }
            }
            return indexOfLegend;
        }
    }
}
