/*
 * Chart style holding a list of legend items with their colors.
 */
using System.Collections.Generic;

namespace RenvoLor.Charts.Models
{
    public class ChartStyleModel : SynchronousObject
    {
        public List<LegendItemModel> SolutionColorList { get; set; }
    }
}
