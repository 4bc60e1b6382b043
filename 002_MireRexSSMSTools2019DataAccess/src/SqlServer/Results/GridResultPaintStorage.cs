/*
 * Holds a nullable background colour for the result grid and clears it on the first Dispose. A
 * flag makes any later Dispose call do nothing.
 */
using System;
namespace MireRex.SSMSTools2019.DataAccess.SqlServer.Results {
    /// <summary>
    /// Holds a background colour painted on the result grid; null means no colour.
    /// </summary>
    internal class GridResultPaintStorage : IDisposable {
        /// <summary>
        /// Set by the first Dispose and read through IsBaseDisposed. A derived class keeps its own
        /// flag apart from this one.
        /// </summary>
        private bool _isDisposed = false;
        private System.Windows.Media.Color? _backgroundColor = null;
        #region CTR
        public GridResultPaintStorage(System.Windows.Media.Color? BackgroundColor) {
            _backgroundColor = BackgroundColor;
        }
        #endregion
        #region Props
        internal bool IsBaseDisposed { get { return _isDisposed; } private set { _isDisposed = value; } }
        internal System.Windows.Media.Color? BackgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }
        #endregion
        #region Methods
        public void Dispose() {
            // A second call finds the flag set and skips the body, so the colour is cleared only
            // once.
            if (!IsBaseDisposed) {
                _backgroundColor = null;
                GC.ReRegisterForFinalize(this);
                IsBaseDisposed = true;
            }
        }
        #endregion
    }
}
