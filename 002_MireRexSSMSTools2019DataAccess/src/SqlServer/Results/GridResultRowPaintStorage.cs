/*
 * Adds a row index to the painted colour, so that a whole grid row can carry a background. Dispose
 * calls the base Dispose under its own once-only flag.
 */
using System;
namespace MireRex.SSMSTools2019.DataAccess.SqlServer.Results {
    /// <summary>
    /// Holds the background colour applied to a whole result-grid row.
    /// </summary>
    internal class GridResultRowPaintStorage : GridResultPaintStorage {
        /// <summary>
        /// This flag is separate from the base flag behind IsBaseDisposed; both are true after this
        /// Dispose runs.
        /// </summary>
        private bool _isDisposed = false;
        private long _rowIndex = -1;
        #region CTR
        public GridResultRowPaintStorage(long RowIndex, System.Windows.Media.Color? BackgroundColor) : base(BackgroundColor) {
            _rowIndex = RowIndex;
        }
        #endregion

        #region Props
        internal bool IsDisposed { get { return _isDisposed; } private set { _isDisposed = value; } }
        internal long RowIndex { get { return _rowIndex; } set { _rowIndex = value; } }
        #endregion

        #region Methods
        /// <summary>
        /// Declared with new rather than override, so this body runs only when called through a
        /// GridResultRowPaintStorage reference. A call through IDisposable or the base type runs
        /// only the base body.
        /// </summary>
        public new void Dispose() {
            if (!IsDisposed) {
                GC.ReRegisterForFinalize(_rowIndex);
                base.Dispose();
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        #endregion
    }
}
