/*
 * Lightweight table whose column list sets the layout of each row. NewRow builds a separate row
 * with one cell per distinct column name and does not add it to Rows.
 */
using System.Collections.Generic;

namespace RenvoLor.Charts.ViewModels
{
    /// <summary>
    /// 数据筛选器  适配器
    ///  以 传入的ColumnNames 为 准
    /// 原先的以 ColumnNames  为 准  筛选 rows
    /// </summary>
    public class AdapterDataTable
    {
        public List<AdapterDataColumnName> ColumnNames
        {
            get { return m_ColumnNames; }
        }
        public List<AdapterDataRow> Rows
        {
            get { return m_Rows; }
        }

        private readonly List<AdapterDataColumnName> m_ColumnNames = new List<AdapterDataColumnName>();
        private readonly List<AdapterDataRow> m_Rows = new List<AdapterDataRow>();

        public AdapterDataRow NewRow()
        {
            AdapterDataRow adapterDataRow = new AdapterDataRow();

            // Duplicate names keep only the first column: names [a, b, a] give cells at positions
            // 0 and 1, and this[2] reads null. Names must be non-null because they become
            // dictionary keys.
            for (int i = 0; i < m_ColumnNames.Count; i++)
            {
                AdapterDataColumnName columnName = m_ColumnNames[i];
                string columnNameKey = columnName.Name;

                if (!adapterDataRow.NameIndexedCells.ContainsKey(columnNameKey))
                {
                    AdapterDataCell cell = new AdapterDataCell();

                    cell.ColumnNumber = i;
                    cell.ColumnName = columnName;

                    adapterDataRow.Cells.Add(cell);

                    adapterDataRow.NumberIndexedCells.Add(i, cell);
                    adapterDataRow.NameIndexedCells.Add(columnNameKey, cell);
                }
            }
            return adapterDataRow;
        }
    }
}
