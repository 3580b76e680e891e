/*
 * Row of cells reached three ways: the Cells list in column order, and lookups by column position
 * and by column name that share the same cell objects. AdapterDataTable.NewRow fills all three, so
 * a row knows only the columns present when it was made.
 */
using System.Collections.Generic;

namespace RenvoLor.Charts.ViewModels
{
    public class AdapterDataRow
    {
        public readonly List<AdapterDataCell> Cells = new List<AdapterDataCell>();
        internal readonly Dictionary<int, AdapterDataCell> NumberIndexedCells = new Dictionary<int, AdapterDataCell>();
        internal readonly Dictionary<string, AdapterDataCell> NameIndexedCells = new Dictionary<string, AdapterDataCell>();


        /// <summary>
        /// Reading an unknown position returns null instead of throwing, and writing one is
        /// ignored, so the indexer cannot add cells.
        /// </summary>
        public object this[int index]
        {
            get
            {
                object cell;
                if (NumberIndexedCells.ContainsKey(index))
                {
                    cell = NumberIndexedCells[index].Content;
                }
                else
                {
                    cell = null;
                }
                return cell;
            }
            set
            {
                if (NumberIndexedCells.ContainsKey(index))
                {
                    NumberIndexedCells[index].Content = value;
                }
            }
        }

        /// <summary>
        /// Works the same by column name, so a missing column and a cell whose Content is null both
        /// read as null.
        /// </summary>
        public object this[string columnName]
        {
            get
            {
                object cell;
                if (NameIndexedCells.ContainsKey(columnName))
                {
                    cell = NameIndexedCells[columnName].Content;
                }
                else
                {
                    cell = null;
                }
                return cell;
            }
            set
            {
                if (NameIndexedCells.ContainsKey(columnName))
                {
                    NameIndexedCells[columnName].Content = value;
                }
            }
        }
    }
}
