/*
 * Abstract model holding a chart's shared data settings: chart type, filter flag and group name,
 * whether data loads right after creation, and linkage with its group name. The
 * PropertyDescription attributes attach a display text, category and subcategory to the last three
 * of these.
 */
namespace RenvoLor.Charts.Models
{
    public abstract class ChartDataViewModel : BaseDataViewModel
    {
        protected ChartDataViewModel() { }

        public string ChartType { get; set; }

        public bool IsFilter { get; set; }

        public string FliterGroupName { get; set; }


        /// <summary>
        /// 客户定义刚创建的对象后，是否立即加载查询数据
        /// </summary>
        [PropertyDescription("初始化加载全部数据", Category = "数据设置", SubCategory = "其他")]
        public bool IsGetFirstDataImmediate { get; set; }

        [PropertyDescription("是否联动", Category = "数据设置", SubCategory = "其他")]
        public bool IsLinkage { get; set; }

        [PropertyDescription("联动组名称", Category = "数据设置", SubCategory = "其他")]
        public string LinkageGroupName { get; set; }
    }
}
