/*
 * Pairs a source column description with a target column name string.
 */
namespace RenvoLor.Charts.Models
{
    /// <summary>
    /// 数据查询字段名称使用
    /// </summary>
    public class DataColumnMap : SynchronousObject
    {
        public DataColumnModel OriginalColumn { get; set; }

        public string TargetColumnName { get; set; }
    }
}
