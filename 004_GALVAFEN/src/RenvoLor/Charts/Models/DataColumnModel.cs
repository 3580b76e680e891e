/*
 * Describes one data column of a chart: source table and field, display alias, data type, date
 * granularity, aggregation, sort, level hierarchy and query role, with each enum property written
 * to JSON by name instead of number. GetDataColumnString builds a reflection-based signature from
 * most property values, ToString gives a short label, and Init fills the alias from the field
 * name. Subclasses override Init to set the query role and append a suffix to the alias.
 * ColumnName must be set before Init runs if AsName is to be filled from it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Linq;
using System.Reflection;

namespace RenvoLor.Charts.Models
{
    /// <summary>
    /// 列数据类型信息，用于内置了滑块的图表设置里显示可用的数据类型，也可以用于保存某数据集合的列信息
    /// </summary>
    public class DataColumnModel : SynchronousObject
    {
        /// <summary>
        /// 对于设置里的列，此属性可以不设，由界面代码控制传什么值
        /// </summary>
        public int ColumnNumber { get; set; }
        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; set; }
        /// <summary>
        /// 字段名
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// 显示的别名，实际存储的名字是有时是不相同的，这个名字随图表对象存储在数据库中，可以与表名字段名不相同
        /// </summary>
        public string AsName { get; set; }

        /// <summary>
        /// 字段数据类型
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SupportDataTypes DataType { get; set; }
        /// <summary>
        /// Only ToString reads this, and only when DataType is Date, but GetDataColumnString
        /// includes it for every column.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public DateGranularitys DateGranularity { get; set; }

        /// <summary>
        /// 百分比类型 ，主要在滑块图表的编辑界面中，展现百分比占比的数据
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public PercenptionTypes PercenptionType { get; set; }

        /// <summary>
        /// 统计方法
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public CountModes CountMode { get; set; }
        /// <summary>
        /// 排序类型
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public OrderTypes OrderType { get; set; }
        /// <summary>
        /// 排序值
        /// </summary>
        public int OrderIndex { get; set; }

        /// <summary>
        /// 父层对象的ID
        /// </summary>
        public long ParentLevelID { get; set; }
        /// <summary>
        /// 本对象的ID
        /// </summary>
        public long LevelID { get; set; }
        /// <summary>
        /// 层类型
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public LevelTypes LevelType { get; set; }
        /// <summary>
        /// 层的顺序
        /// </summary>
        public int LevelIndex { get; set; }

        /// <summary>
        /// 相关数据用户类型
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public UserTypes RelateAxis { get; set; }

        /// <summary>
        /// 端点信息
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public EndpointInfo EndpointInfo { get; set; }

        /// <summary>
        /// 查询类型
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public QueryTypes ColumnQueryType { get; set; }

        public string Tips { get; set; } 

        /// <summary>
        /// 获取全部值，用于排序
        /// </summary>
        /// <returns></returns>
        public string GetDataColumnString()
        {
            // Each kept property adds an underscore and then its value, so the result begins with
            // "_"; a null value adds just the underscore.
            string key = "";
            // Sorting by name fixes the order regardless of how reflection returns the properties,
            // and GetType also brings in any subclass properties. For this class the kept order is
            // AsName, ColumnName, ColumnNumber, ColumnQueryType, DataType, DateGranularity,
            // EndpointInfo, LevelID, LevelIndex, LevelType, ParentLevelID, PercenptionType,
            // RelateAxis, TableName, Tips.
            foreach (PropertyInfo p in this.GetType().GetProperties().OrderBy(l => l.Name).ToArray())
            {
                // Matching is by substring, so any property whose name contains one of these words
                // is skipped. Two columns that differ only in Key, sort settings or CountMode
                // therefore give the same string.
                if (p.Name.Contains("Key")
                 || p.Name.Contains("OrderType")
                 || p.Name.Contains("OrderIndex")
                 || p.Name.Contains("CountMode")
                    )
                    continue;

                // Concatenation calls ToString on each value, so enum values add their member
                // names and numbers add their digits.
                key += "_" + p.GetValue(this, null);
            }
            return key;
        }
        public override string ToString()
        {
            // A Date column carries its granularity in the label, so the same field at two
            // granularities gives two strings: ColumnName, "_", then the DateGranularity member
            // name. Every other type returns ColumnName alone, which may be null.
            if (this.DataType == SupportDataTypes.Date)
            {
                return this.ColumnName + "_" + this.DateGranularity.ToString();
            }

            return ColumnName;
        }

        /// <summary>
        /// 未设置别名时使用字段名
        /// </summary>
        public virtual  void Init()
        {
            // An alias that is already set is kept, even one set by an earlier Init. If ColumnName
            // is null or empty, AsName stays null or empty.
            if (string.IsNullOrEmpty(this.AsName))
                AsName = ColumnName;
        }
    }
}
