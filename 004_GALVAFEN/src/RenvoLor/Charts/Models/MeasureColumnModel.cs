/*
 * Measure column: Init sets the query role to Measure and appends "_Measure" to the alias, leaving
 * the sort settings unchanged.
 */
namespace RenvoLor.Charts.Models
{
    /// <summary>
    /// 指标字段信息
    /// </summary>
    public class MeasureColumnModel : DataColumnModel
    {
        public override void Init()
        {
            base.Init();
            this.ColumnQueryType = QueryTypes.Measure;
            this.AsName += "_Measure";
        }
    }
}
