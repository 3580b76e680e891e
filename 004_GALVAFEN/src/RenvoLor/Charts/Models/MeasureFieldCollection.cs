/*
 * List of measure columns, with a per-item copy and a slash-joined label of their field names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RenvoLor.Charts.Models
{
    /// <summary>
    /// 计算字段集合
    /// </summary>
    public class MeasureFieldCollection : List<MeasureColumnModel>
    {
        /// <summary>
        /// Each item is copied through its own Clone, so the new list holds separate column objects
        /// whose Key is null; a null entry throws.
        /// </summary>
        public object Clone()
        {
            MeasureFieldCollection copy = new MeasureFieldCollection();
            foreach (MeasureColumnModel item in this)
            {
                copy.Add(item.Clone() as MeasureColumnModel);
            }
            return copy;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (MeasureColumnModel p in this)
            {
                sb.Append(p.ColumnName + "/");
            }
            // Drops the trailing slash, so Sales and Cost give "Sales/Cost"; an empty list gives
            // an empty string.
            int length = sb.Length;
            if (length > 0)
            {
                sb.Remove(length - 1, 1);
            }
            return sb.ToString();
        }
    }
}
