// Stand-in for the part of SSMS that owns each query window's results grid: a registry of the
// grids by the name of their query window (the document's full name), where the host puts the
// grid it shows and GridResultController looks it up.
using System.Collections.Generic;
namespace SSMSHost.Grid {
    public static class ResultsGridHost {
        private static readonly Dictionary<string, ResultsGrid> _grids = new Dictionary<string, ResultsGrid>();
        public static void Register(string WindowName, ResultsGrid Grid) { lock (_grids) _grids[WindowName] = Grid; }
        /// <summary>
        /// The grid of the window, or null when the window shows none.
        /// </summary>
        public static ResultsGrid Find(string WindowName) {
            ResultsGrid grid = null;
            lock (_grids) { if (WindowName != null) _grids.TryGetValue(WindowName, out grid); }
            return grid;
        }
    }
}
