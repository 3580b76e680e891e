/*
 * One legend entry: a value, an index used to pick its color from a scheme, a color string and an
 * icon path.
 */
namespace RenvoLor.Charts.Models
{
    /// <summary>
    /// 图例信息
    /// </summary>
    public class LegendItemModel : SynchronousObject
    {
        /// <summary>
        /// 值
        /// </summary>
        public string LegendValue { get; set; }
        /// <summary>
        /// 图例的索引，用于颜色方案的配色
        /// </summary>
        public int LegendIndex { get; set; }
        /// <summary>
        /// 颜色字符串
        /// </summary>
        public string ColorString { get; set; }

        //国家和地区图表的需求
        public string IconPath { get; set; }


        /// <summary>
        /// Must stay, because SynchronousObject.Clone creates copies through a public parameterless
        /// constructor.
        /// </summary>
        public LegendItemModel() { }

        /// <summary>
        /// LegendIndex is left at 0, and IconPath and Key are left null.
        /// </summary>
        public LegendItemModel(string legendValue,string colorString)
        {
            this.LegendValue = legendValue;
            this.ColorString = colorString;
        }

    }
}
