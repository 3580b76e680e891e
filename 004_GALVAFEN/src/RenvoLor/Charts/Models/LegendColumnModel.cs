/*
 * Legend column: Init groups by it, sorts ascending and adds "_Legend" to the alias.
 */
namespace RenvoLor.Charts.Models
{
    /// <summary>
    /// 图例列
    /// </summary>
    public class LegendColumnModel : DataColumnModel
    {
        public override void Init()
        {
            base.Init();
            this.ColumnQueryType = QueryTypes.Group;
            this.OrderType = Models.OrderTypes.Ascending;
            // Each call appends again, so with ColumnName Region two calls give
            // Region_Legend_Legend.
            this.AsName += "_Legend";
        }
    }
}
