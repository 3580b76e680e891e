/*
 * Time column: Init only fills the alias and appends "_TimeField", leaving the query role and sort
 * unchanged.
 */
namespace RenvoLor.Charts.Models
{
    /// <summary>
    /// 时间列
    /// </summary>
    public class TimeColumnModel : DataColumnModel
    {
        public override void Init()
        {
            base.Init();
            this.AsName += "_TimeField";
        }
    }
}
