/*
 * Dimension column: Init makes it a grouping, ascending-sorted column and adds "_Dimension" to its
 * alias.
 */
namespace RenvoLor.Charts.Models
{
    public class DimensionColumnModel : DataColumnModel
    {
        public override void Init()
        {
            base.Init();
            this.ColumnQueryType = QueryTypes.Group;
            this.OrderType = Models.OrderTypes.Ascending;
            this.AsName += "_Dimension";
        }
    }
}
