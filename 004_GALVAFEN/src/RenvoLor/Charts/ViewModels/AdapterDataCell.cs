/*
 * Value slot in an AdapterDataRow, linked to its column by position and name; Release resets it,
 * with -1 as the column number.
 */
using System;

namespace RenvoLor.Charts.ViewModels
{
    [Serializable]
    public class AdapterDataCell
    {
        public int ColumnNumber { get; set; }
        public AdapterDataColumnName ColumnName { get; set; }
        public object Content { get; set; }

        internal void Release()
        {
            ColumnNumber = -1;
            ColumnName = null;
            Content = null;
        }
    }
}
