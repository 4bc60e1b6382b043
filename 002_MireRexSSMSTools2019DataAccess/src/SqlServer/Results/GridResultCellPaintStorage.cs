/*
 * Holds a background color for one grid cell, addressed by a column index and a row index, and
 * passes the color to the base class constructor.
 */
using System;
using System.Data.SqlClient;
namespace MireRex.SSMSTools2019.DataAccess.SqlServer.Results {
    internal class GridResultCellPaintStorage : GridResultPaintStorage {
        private bool _isDisposed = false;
        private int _columnIndex = -1;
        private long _rowIndex = -1;
        #region CTR
        public GridResultCellPaintStorage(int ColumnIndex, long RowIndex, System.Windows.Media.Color? BackgroundColor) : base(BackgroundColor) {
            _columnIndex = ColumnIndex;
            _rowIndex = RowIndex;
        } 
        #endregion
        #region Props
        internal bool IsDisposed { get { return _isDisposed; } private set { _isDisposed = value; } }
        internal int ColumnIndex { get { return _columnIndex; } set { _columnIndex = value; } }
        internal long RowIndex { get { return _rowIndex; } set { _rowIndex = value; } }
        #endregion

        #region Methods
        /// <summary>
        /// Declared with new rather than override, so a call through a GridResultPaintStorage
        /// reference runs only the base Dispose. The IsDisposed flag makes repeat calls do nothing.
        /// </summary>
        public new void Dispose() {
            if (!IsDisposed) {
                GC.ReRegisterForFinalize(_columnIndex);
                GC.ReRegisterForFinalize(_rowIndex);
                base.Dispose();
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        #endregion
    }
}
