using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SSMSHost.Grid;
namespace MireRex.SSMSTools2019.DataAccess.SqlServer.Results {
    /// <summary>
    /// Reads, searches, colours and captures the results grid of one query window. The grid is
    /// looked up by the window's name on every call, so a grid shown after the controller was
    /// made is found. Column indexes are the grid's: column 0 is the row-number column and the
    /// data starts at column 1. The search and reading members touch no WPF type; only the colour
    /// members use System.Windows.Media.Color.
    /// </summary>
    public class GridResultController {
        private EnvDTE80.DTE2 _applicationObject = null;
        private string _windowName = null;
        private List<GridResultCellPaintStorage> _cellPaintStorage = null;
        private List<GridResultColumnPaintStorage> _columnPaintStorage = null;
        private List<GridResultRowPaintStorage> _rowPaintStorage = null;
        #region CTR
        public GridResultController(ref EnvDTE80.DTE2 ApplicationObject, string WindowName) {
            _applicationObject = ApplicationObject;
            _windowName = WindowName;
        }
        #endregion
        #region Props
        public string WindowName { get { return _windowName; } }
        /// <summary>
        /// 0 when the window shows no grid.
        /// </summary>
        public long RowCount { get { ResultsGrid grid = Grid; return grid is null ? 0 : grid.RowCount; } }
        /// <summary>
        /// Counts the row-number column 0; 0 when the window shows no grid.
        /// </summary>
        public int ColumnCount { get { ResultsGrid grid = Grid; return grid is null ? 0 : grid.ColumnCount; } }
        private ResultsGrid Grid { get { return ResultsGridHost.Find(_windowName); } }
        #endregion

        #region Reading
        /// <summary>
        /// The headers of columns 1.. (the row-number column 0 left out); null without a grid.
        /// </summary>
        public List<string> GetColumnHeaders() {
            ResultsGrid grid = Grid;
            if (grid is null) return null;
            List<string> ret = new List<string>();
            for (int i = 1; i < grid.ColumnCount; i++) ret.Add(grid.GetHeader(i));
            return ret;
        }
        public string GetColumnHeader(int Column) {
            ResultsGrid grid = Grid;
            return grid is null ? null : grid.GetHeader(Column);
        }
        public string GetCellValue(long Row, int Column) {
            ResultsGrid grid = Grid;
            return grid is null ? null : grid.GetCellText(Row, Column);
        }
        /// <summary>
        /// The selected cells, empty when none is selected; null when the window shows no grid.
        /// </summary>
        public List<GridResultSelectCell> GetSelectedCells() {
            ResultsGrid grid = Grid;
            if (grid is null) return null;
            return grid.SelectedCells.Select(item => new GridResultSelectCell(item.Row, item.Column)).ToList();
        }
        /// <summary>
        /// The current (last selected) cell; null when none.
        /// </summary>
        public GridResultSelectCell GetSelectedCell() {
            ResultsGrid grid = Grid;
            if (grid is null || !grid.CurrentCell.HasValue) return null;
            return new GridResultSelectCell(grid.CurrentCell.Value.Row, grid.CurrentCell.Value.Column);
        }
        /// <summary>
        /// Selects a cell; ClearSelection true makes it the only selected cell, false adds it to
        /// the selection. False when there is no grid or the cell is outside it.
        /// </summary>
        public bool SetSelectedCell(long Row, int Column, bool ClearSelection) {
            ResultsGrid grid = Grid;
            return grid is object && grid.SelectCell(Row, Column, !ClearSelection);
        }
        #endregion

        #region Search
        /// <summary>
        /// Counts the matching cells of the grid, or of one column or one row when given.
        /// </summary>
        public long FindCount(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, int? Column = null, long? Row = null) {
            return FindAll(Text, Normal, Regex, Extended, MatchCase, WholeWord, Column, Row).Count;
        }
        /// <summary>
        /// Every matching cell, row by row; empty without a grid.
        /// </summary>
        public List<GridResultSelectCell> FindAll(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord) {
            return FindAll(Text, Normal, Regex, Extended, MatchCase, WholeWord, null, null);
        }
        /// <summary>
        /// The first match after the cell (Row, Column), going along the rows; null when none.
        /// </summary>
        public GridResultSelectCell FindNextInGrid(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, long Row, int Column) {
            ResultsGrid grid = Grid;
            if (grid is null) return null;
            long columnCount = grid.ColumnCount;
            return FindFirst(grid, GetSearch(Text, Normal, Regex, Extended, MatchCase, WholeWord), Math.Max(Row * columnCount + Column + 1, 0), grid.RowCount * columnCount - 1, 1);
        }
        public GridResultSelectCell FindPreviousInGrid(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, long Row, int Column) {
            ResultsGrid grid = Grid;
            if (grid is null) return null;
            long columnCount = grid.ColumnCount;
            return FindFirst(grid, GetSearch(Text, Normal, Regex, Extended, MatchCase, WholeWord), Math.Min(Row * columnCount + Column - 1, grid.RowCount * columnCount - 1), 0, -1);
        }
        /// <summary>
        /// The first match in row Row after column Column; null when none. A new search starts at
        /// column 0, the row-number column: it then runs in the selected cell's row, as the column
        /// search runs in the selected cell's column.
        /// </summary>
        public GridResultSelectCell FindNextInRow(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, long Row, int Column) {
            ResultsGrid grid = Grid;
            long row = GetSearchRow(grid, Row, Column);
            if (grid is null || row < 0 || row >= grid.RowCount) return null;
            long columnCount = grid.ColumnCount;
            return FindFirst(grid, GetSearch(Text, Normal, Regex, Extended, MatchCase, WholeWord), row * columnCount + Math.Max(Column + 1, 0), row * columnCount + columnCount - 1, 1);
        }
        public GridResultSelectCell FindPreviousInRow(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, long Row, int Column) {
            ResultsGrid grid = Grid;
            long row = GetSearchRow(grid, Row, Column);
            if (grid is null || row < 0 || row >= grid.RowCount) return null;
            long columnCount = grid.ColumnCount;
            return FindFirst(grid, GetSearch(Text, Normal, Regex, Extended, MatchCase, WholeWord), row * columnCount + Math.Min(Column - 1, columnCount - 1), row * columnCount, -1);
        }
        /// <summary>
        /// The first match in column Column below row Row; null when none. The search window
        /// starts a new text at column 0, the row-number column: the search then runs in the
        /// selected cell's column, from row Row itself, as cell (Row, 0) comes before the row's data.
        /// </summary>
        public GridResultSelectCell FindNextInColumn(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, int Column, long Row) {
            ResultsGrid grid = Grid;
            int column = GetSearchColumn(grid, Column);
            if (column < 1) return null;
            long columnCount = grid.ColumnCount;
            return FindFirst(grid, GetSearch(Text, Normal, Regex, Extended, MatchCase, WholeWord), Math.Max(Column > 0 ? Row + 1 : Row, 0) * columnCount + column, (grid.RowCount - 1) * columnCount + column, columnCount);
        }
        public GridResultSelectCell FindPreviousInColumn(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, int Column, long Row) {
            ResultsGrid grid = Grid;
            int column = GetSearchColumn(grid, Column);
            if (column < 1) return null;
            long columnCount = grid.ColumnCount;
            return FindFirst(grid, GetSearch(Text, Normal, Regex, Extended, MatchCase, WholeWord), Math.Min(Row - 1, grid.RowCount - 1) * columnCount + column, column, -columnCount);
        }
        private List<GridResultSelectCell> FindAll(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord, int? Column, long? Row) {
            List<GridResultSelectCell> ret = new List<GridResultSelectCell>();
            ResultsGrid grid = Grid;
            if (grid is null) return ret;
            System.Text.RegularExpressions.Regex search = GetSearch(Text, Normal, Regex, Extended, MatchCase, WholeWord);
            for (long row = 0; row < grid.RowCount; row++) {
                if (Row.HasValue && Row.Value != row) continue;
                for (int column = 1; column < grid.ColumnCount; column++) {
                    if (Column.HasValue && Column.Value != column) continue;
                    if (IsMatch(grid, search, row, column)) ret.Add(new GridResultSelectCell(row, column));
                }
            }
            return ret;
        }
        /// <summary>
        /// Walks the cells from position From to To, both included (a position is
        /// Row * ColumnCount + Column), by Step, and returns the first match; column 0 is skipped.
        /// </summary>
        private static GridResultSelectCell FindFirst(ResultsGrid Grid, System.Text.RegularExpressions.Regex Search, long From, long To, long Step) {
            long columnCount = Grid.ColumnCount;
            for (long position = From; Step > 0 ? position <= To : position >= To; position += Step) {
                long row = position / columnCount;
                int column = (int)(position % columnCount);
                if (column > 0 && IsMatch(Grid, Search, row, column)) return new GridResultSelectCell(row, column);
            }
            return null;
        }
        /// <summary>
        /// The column a column search runs in: Column itself, or the selected cell's column when
        /// Column is the row-number column 0; below 1 when there is none.
        /// </summary>
        private static int GetSearchColumn(ResultsGrid Grid, int Column) {
            if (Grid is null || Column >= Grid.ColumnCount) return -1;
            if (Column > 0) return Column;
            return Grid.CurrentCell.HasValue ? Grid.CurrentCell.Value.Column : -1;
        }
        /// <summary>
        /// The row a row search runs in: Row itself, or the selected cell's row when Column is the
        /// row-number column 0; -1 when there is none.
        /// </summary>
        private static long GetSearchRow(ResultsGrid Grid, long Row, int Column) {
            if (Grid is null || Column > 0) return Row;
            return Grid.CurrentCell.HasValue ? Grid.CurrentCell.Value.Row : -1;
        }
        private static bool IsMatch(ResultsGrid Grid, System.Text.RegularExpressions.Regex Search, long Row, int Column) {
            string value = Grid.GetCellText(Row, Column);
            return value is object && Search.IsMatch(value);
        }
        /// <summary>
        /// Builds the search: Regex takes Text as a regular expression, Extended turns \n \r \t \0
        /// into their characters, Normal (or no mode) takes Text as it is. Without MatchCase the
        /// case is ignored; WholeWord wants no letter, digit or underscore on either side.
        /// </summary>
        private static System.Text.RegularExpressions.Regex GetSearch(string Text, bool Normal, bool Regex, bool Extended, bool MatchCase, bool WholeWord) {
            string pattern = Regex ? Text : System.Text.RegularExpressions.Regex.Escape(Extended ? Unescape(Text) : Text);
            if (WholeWord) pattern = @"(?<!\w)(?:" + pattern + @")(?!\w)";
            return new System.Text.RegularExpressions.Regex(pattern, (MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase) | RegexOptions.CultureInvariant);
        }
        private static string Unescape(string Text) {
            StringBuilder ret = new StringBuilder();
            for (int i = 0; i < Text.Length; i++) {
                int escape = i + 1 < Text.Length && Text[i] == '\\' ? "nrt0".IndexOf(Text[i + 1]) : -1;
                if (escape < 0) {
                    ret.Append(Text[i]);
                } else {
                    ret.Append("\n\r\t\0"[escape]);
                    i++;
                }
            }
            return ret.ToString();
        }
        #endregion

        #region Colours
        /// <summary>
        /// Paints the cells; ClearPrevious true first removes every cell colour. False when there
        /// is no grid or no cells.
        /// </summary>
        public bool SetCellsBackground(List<GridResultSelectCell> Cells, System.Windows.Media.Color BackgroundColor, bool ClearPrevious) {
            ResultsGrid grid = Grid;
            if (grid is null || Cells is null) return false;
            if (_cellPaintStorage is null) _cellPaintStorage = new List<GridResultCellPaintStorage>();
            if (ClearPrevious) Remove(_cellPaintStorage, item => true);
            // The row-number column 0 holds no data, so it takes no marker.
            foreach (GridResultSelectCell cell in Cells.Where(item => item.ColumnIndex > 0)) {
                Remove(_cellPaintStorage, item => item.RowIndex == cell.RowIndex && item.ColumnIndex == cell.ColumnIndex);
                _cellPaintStorage.Add(new GridResultCellPaintStorage(cell.ColumnIndex, cell.RowIndex, BackgroundColor));
            }
            Repaint(grid);
            return true;
        }
        public bool SetColumnsBackground(int[] Columns, System.Windows.Media.Color BackgroundColor) {
            ResultsGrid grid = Grid;
            if (grid is null || Columns is null) return false;
            if (_columnPaintStorage is null) _columnPaintStorage = new List<GridResultColumnPaintStorage>();
            foreach (int column in Columns.Where(item => item > 0)) {
                Remove(_columnPaintStorage, item => item.ColumnIndex == column);
                _columnPaintStorage.Add(new GridResultColumnPaintStorage(column, BackgroundColor));
            }
            Repaint(grid);
            return true;
        }
        public bool SetRowsBackground(long[] Rows, System.Windows.Media.Color BackgroundColor) {
            ResultsGrid grid = Grid;
            if (grid is null || Rows is null) return false;
            if (_rowPaintStorage is null) _rowPaintStorage = new List<GridResultRowPaintStorage>();
            foreach (long row in Rows) {
                Remove(_rowPaintStorage, item => item.RowIndex == row);
                _rowPaintStorage.Add(new GridResultRowPaintStorage(row, BackgroundColor));
            }
            Repaint(grid);
            return true;
        }
        /// <summary>
        /// Removes every cell colour equal to BackgroundColor; false when there is no grid.
        /// </summary>
        public bool RemoveCellBackgraoundByColor(System.Windows.Media.Color BackgroundColor) {
            ResultsGrid grid = Grid;
            if (grid is null) return false;
            Remove(_cellPaintStorage, item => item.BackgroundColor == BackgroundColor);
            Repaint(grid);
            return true;
        }
        public bool RemoveColumnBackgraoundByColor(System.Windows.Media.Color BackgroundColor) {
            ResultsGrid grid = Grid;
            if (grid is null) return false;
            Remove(_columnPaintStorage, item => item.BackgroundColor == BackgroundColor);
            Repaint(grid);
            return true;
        }
        public bool RemoveRowBackgraoundByColor(System.Windows.Media.Color BackgroundColor) {
            ResultsGrid grid = Grid;
            if (grid is null) return false;
            Remove(_rowPaintStorage, item => item.BackgroundColor == BackgroundColor);
            Repaint(grid);
            return true;
        }
        /// <summary>
        /// Cell colours keyed by {row, data column}: the data column leaves out the row-number
        /// column (grid column 1 is 0), as in GetColumnHeaders and the exported sheet.
        /// </summary>
        public Dictionary<long[], System.Windows.Media.Color> GetCellDefinedBackgroundColors() {
            Dictionary<long[], System.Windows.Media.Color> ret = new Dictionary<long[], System.Windows.Media.Color>();
            if (_cellPaintStorage is object) {
                foreach (GridResultCellPaintStorage item in _cellPaintStorage) ret.Add(new long[] { item.RowIndex, item.ColumnIndex - 1 }, item.BackgroundColor.Value);
            }
            return ret;
        }
        /// <summary>
        /// Column colours keyed by data column (grid column 1 is 0).
        /// </summary>
        public Dictionary<int, System.Windows.Media.Color> GetColumnDefinedBackgroundColors() {
            Dictionary<int, System.Windows.Media.Color> ret = new Dictionary<int, System.Windows.Media.Color>();
            if (_columnPaintStorage is object) {
                foreach (GridResultColumnPaintStorage item in _columnPaintStorage) ret.Add(item.ColumnIndex - 1, item.BackgroundColor.Value);
            }
            return ret;
        }
        public Dictionary<long, System.Windows.Media.Color> GetRowDefinedBackgroundColors() {
            Dictionary<long, System.Windows.Media.Color> ret = new Dictionary<long, System.Windows.Media.Color>();
            if (_rowPaintStorage is object) {
                foreach (GridResultRowPaintStorage item in _rowPaintStorage) ret.Add(item.RowIndex, item.BackgroundColor.Value);
            }
            return ret;
        }
        /// <summary>
        /// Disposes the stored colours that match and drops them from Storage.
        /// </summary>
        private static void Remove<T>(List<T> Storage, Predicate<T> Match) where T : GridResultPaintStorage {
            if (Storage is null) return;
            foreach (T item in Storage.FindAll(Match)) item.Dispose();
            Storage.RemoveAll(item => item.IsBaseDisposed);
        }
        private void Repaint(ResultsGrid Grid) {
            Grid.CellBackground = GetCellBackground;
            Grid.Invalidate();
        }
        /// <summary>
        /// The colour the grid paints a cell with: the cell's own, else its row's, else its column's.
        /// </summary>
        private System.Drawing.Color? GetCellBackground(long Row, int Column) {
            GridResultPaintStorage storage = _cellPaintStorage?.Find(item => item.RowIndex == Row && item.ColumnIndex == Column);
            if (storage is null) storage = _rowPaintStorage?.Find(item => item.RowIndex == Row);
            if (storage is null) storage = _columnPaintStorage?.Find(item => item.ColumnIndex == Column);
            if (storage is null || !storage.BackgroundColor.HasValue) return null;
            System.Windows.Media.Color color = storage.BackgroundColor.Value;
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        #endregion

        #region Capture
        /// <summary>
        /// The grid as it is drawn now; null when there is no grid or it can't be drawn.
        /// </summary>
        public System.Drawing.Bitmap GetPrintScreen() {
            System.Drawing.Bitmap ret = null;
            try {
                ResultsGrid grid = Grid;
                if (grid is null) return null;
                ret = new System.Drawing.Bitmap(grid.Width, grid.Height);
                grid.DrawToBitmap(ret, new System.Drawing.Rectangle(0, 0, grid.Width, grid.Height));
            } catch (Exception) {
                if (ret is object) ret.Dispose();
                ret = null;
            }
            return ret;
        }
        #endregion
    }
}
