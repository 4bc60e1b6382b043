using System;
namespace MireRex.SSMSTools2019.DataAccess.SqlServer.Results {
    /// <summary>
    /// A cell of the result grid: its row and its grid column (column 0 is the row-number column).
    /// </summary>
    public class GridResultSelectCell {
        private long _rowIndex = -1;
        private int _columnIndex = -1;
        #region CTR
        public GridResultSelectCell(long RowIndex, int ColumnIndex) {
            _rowIndex = RowIndex;
            _columnIndex = ColumnIndex;
        }
        #endregion
        #region Props
        public long RowIndex { get { return _rowIndex; } set { _rowIndex = value; } }
        public int ColumnIndex { get { return _columnIndex; } set { _columnIndex = value; } }
        #endregion
    }
}
