/*
 * Filter condition node that is either a leaf, with a column, a judgment type and a value, or a
 * group whose nested conditions sit in CompoundConditions. SpliceType says how the node joins with
 * others, and both enums serialize as their names through StringEnumConverter.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenvoLor.Charts.Models
{
    /// <summary>
    /// 过滤条件 适配器
    /// </summary>

    public class AdapterConditionModel : SynchronousObject
    {
        /// <summary>
        /// 符合条件集合
        /// </summary>
        public List<AdapterConditionModel> CompoundConditions { get; set; } = new List<AdapterConditionModel>();

        /// <summary>
        /// 拼接方式
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ConditionSpliceTypes SpliceType { get; set; }

        /// <summary>
        /// 筛选条件
        /// </summary>
        public DataColumnModel Column { get; set; }

        /// <summary>
        /// 判断类型
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ConditionJudgmentTypes JudgmentType { get; set; }

        /// <summary>
        /// 判断对象
        /// </summary>
        public object JudgmentObject { get; set; }


        /// <summary>
        /// A node with no column and no value shows a child count, so a group of 3 gives the text
        /// with 3. Any node with a column shows the column text and a filtered marker. A value
        /// without a column gives an empty string.
        /// </summary>
        public override string ToString()
        {
            if (CompoundConditions !=null && Column == null && JudgmentObject == null)
            {
                return $"筛选条件：{CompoundConditions.Count}条";
            }
            if (Column != null)
            {
                return Column.ToString()+" - 已筛选";
            }
            return string.Empty;
        }
    }

}
