/*
 * Holds a background color for a whole grid column, identified by its column index, and passes the
 * color to the base class constructor.
 */
using System;
using System.Data.SqlClient;
using System.Windows;
namespace MireRex.SSMSTools2019.DataAccess.SqlServer.Results {
    internal class GridResultColumnPaintStorage : GridResultPaintStorage {
        private bool _isDisposed = false;
        private int _columnIndex = -1;
        #region CTR
        public GridResultColumnPaintStorage(int ColumnIndex, System.Windows.Media.Color? BackgroundColor) : base(BackgroundColor) {
            _columnIndex = ColumnIndex;
        }
        #endregion

        #region Props
        internal bool IsDisposed { get { return _isDisposed; } private set { _isDisposed = value; } }
        internal int ColumnIndex { get { return _columnIndex; } set { _columnIndex = value; } }
        #endregion

        #region Methods
        /// <summary>
        /// Because it is declared new, this Dispose runs only when called through a
        /// GridResultColumnPaintStorage reference; a call through the base type runs only
        /// base.Dispose.
        /// </summary>
        public new void Dispose() {
            if (!IsDisposed) {
                GC.ReRegisterForFinalize(_columnIndex);
                base.Dispose();
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        #endregion
    }
}
