/*
 * Tests GridResultController on an in-memory ResultsGrid registered in ResultsGridHost under a new
 * GUID window name, with a null DTE, so the controller finds the grid by window name alone. It
 * covers reading cells, counting and stepping through matches by mode and scope, selection, a
 * window with no grid, bitmap capture and background colours. In every call grid column 0 is the
 * row-number column, so data columns start at 1 while rows start at 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MireRex.SSMSTools2019.DataAccess.SqlServer.Results;
using SSMSHost.Grid;
using Xunit;

namespace MireRex.SSMSTools2019.Tests {
    public class GridResultControllerTests {
        /// <summary>
        /// Runs only where WPF exists: Mono can't load System.Windows.Media.Color.
        /// </summary>
        internal sealed class WpfFactAttribute : FactAttribute {
            /// <summary>
            /// Type.GetType finds Mono.Runtime only under Mono; setting Skip makes xUnit report the
            /// test as skipped instead of running it.
            /// </summary>
            public WpfFactAttribute() { if (Type.GetType("Mono.Runtime") != null) Skip = "Mono has no WPF (System.Windows.Media.Color)"; }
        }

        /// <summary>
        /// The grid has three rows and two data columns: Apple / apple pie, Pineapple / a tab b,
        /// APPLE / x.y. The GUID name keeps each test's grid apart in the static registry, which
        /// has no way to remove entries.
        /// </summary>
        private static GridResultController NewController(out ResultsGrid Grid) {
            Grid = new ResultsGrid { Width = 300, Height = 100 };
            Grid.AddColumn("Name");
            Grid.AddColumn("Note");
            Grid.AddRow("Apple", "apple pie");
            Grid.AddRow("Pineapple", "a\tb");
            Grid.AddRow("APPLE", "x.y");
            string windowName = Guid.NewGuid().ToString();
            ResultsGridHost.Register(windowName, Grid);
            EnvDTE80.DTE2 dte = null;
            return new GridResultController(ref dte, windowName);
        }

        private static string At(GridResultSelectCell Cell) {
            return Cell is null ? null : Cell.RowIndex + "," + Cell.ColumnIndex;
        }

        [Fact]
        public void ReadsHeadersCellsAndCountsWithRowNumberColumnZero() {
            GridResultController controller = NewController(out ResultsGrid grid);
            Assert.Equal(new[] { "Name", "Note" }, controller.GetColumnHeaders());
            // Header 2 is the second data column. ColumnCount includes the row-number column,
            // giving 3, and cell (1,1) is row 1's Name.
            Assert.Equal("Note", controller.GetColumnHeader(2));
            Assert.Equal(3, controller.ColumnCount);
            Assert.Equal(3, controller.RowCount);
            Assert.Equal("Pineapple", controller.GetCellValue(1, 1));
        }

        /// <summary>
        /// Counts are of cells. Plain apple with case ignored hits Apple, apple pie, Pineapple and
        /// APPLE (4); match case keeps apple pie and Pineapple (2); whole word drops Pineapple (3).
        /// A plain dot hits only x.y, a regex dot all six cells. Extended turns \t into a tab and
        /// matches a tab b, while plain looks for a backslash and finds nothing.
        /// </summary>
        [Theory]
        [InlineData("apple", false, false, false, false, 4)]
        [InlineData("apple", false, false, true, false, 2)]
        [InlineData("apple", false, false, false, true, 3)]
        [InlineData(".", false, false, false, false, 1)]
        [InlineData(".", true, false, false, false, 6)]
        [InlineData(@"a\tb", false, true, false, false, 1)]
        [InlineData(@"a\tb", false, false, false, false, 0)]
        public void CountsMatchingCellsByModeAndOptions(string Text, bool Regex, bool Extended, bool MatchCase, bool WholeWord, long Expected) {
            GridResultController controller = NewController(out ResultsGrid grid);
            Assert.Equal(Expected, controller.FindCount(Text, !Regex && !Extended, Regex, Extended, MatchCase, WholeWord));
        }

        [Fact]
        public void FindsNextAndPreviousInGridWithoutWrapping() {
            GridResultController controller = NewController(out ResultsGrid grid);
            List<string> found = new List<string>();
            GridResultSelectCell cell = new GridResultSelectCell(0, 0);
            while ((cell = controller.FindNextInGrid("apple", true, false, false, false, false, cell.RowIndex, cell.ColumnIndex)) != null) found.Add(At(cell));
            // Each call starts after the cell the last one returned and goes along each row before
            // the next. Past the last match it returns null instead of wrapping, which ends the
            // loop.
            Assert.Equal(new[] { "0,1", "0,2", "1,1", "2,1" }, found);
            // Searching back from (1,1) finds (0,2); from (0,1), the first match, nothing lies
            // before it.
            Assert.Equal("0,2", At(controller.FindPreviousInGrid("apple", true, false, false, false, false, 1, 1)));
            Assert.Null(controller.FindPreviousInGrid("apple", true, false, false, false, false, 0, 1));
        }

        [Fact]
        public void SearchesStayInTheirRowOrColumn() {
            GridResultController controller = NewController(out ResultsGrid grid);
            Assert.Equal("0,2", At(controller.FindNextInRow("apple", true, false, false, false, false, 0, 1)));
            Assert.Null(controller.FindNextInRow("apple", true, false, false, false, false, 1, 1));
            Assert.Equal("0,1", At(controller.FindPreviousInRow("apple", true, false, false, false, false, 0, 2)));
            Assert.Equal("2,1", At(controller.FindNextInColumn("apple", true, false, false, false, false, 1, 1)));
            Assert.Equal("0,1", At(controller.FindPreviousInColumn("apple", true, false, false, false, false, 1, 1)));
            // When a single row or column is given, only its cells count: row 2 holds APPLE and
            // column 2 holds apple pie, one match each.
            Assert.Equal(1, controller.FindCount("apple", true, false, false, false, false, 2, null));
            Assert.Equal(1, controller.FindCount("apple", true, false, false, false, false, null, 2));
            // A new search starts at column 0: it runs in the selected cell's column, from the row
            // given, or in the selected cell's row.
            grid.SelectCell(2, 2, false);
            // With cell (2,2) selected, the column search runs down column 2 from row 0 and meets
            // apple pie; the row search runs along row 2 and meets APPLE.
            Assert.Equal("0,2", At(controller.FindNextInColumn("apple", true, false, false, false, false, 0, 0)));
            Assert.Equal("2,1", At(controller.FindNextInRow("apple", true, false, false, false, false, 0, 0)));
        }

        [Fact]
        public void FindAllReturnsGridColumns() {
            GridResultController controller = NewController(out ResultsGrid grid);
            Assert.Equal(new[] { "0,2" }, controller.FindAll("pie", true, false, false, false, false).Select(At));
        }

        [Fact]
        public void SelectsCellsAloneOrAdded() {
            GridResultController controller = NewController(out ResultsGrid grid);
            // The third argument replaces the selection when true and adds to it when false. The
            // cell last added is the one GetSelectedCell returns, and row 3 lies past the three
            // rows.
            Assert.True(controller.SetSelectedCell(1, 2, true));
            Assert.True(controller.SetSelectedCell(2, 1, false));
            Assert.Equal(new[] { "1,2", "2,1" }, controller.GetSelectedCells().Select(At));
            Assert.Equal("2,1", At(controller.GetSelectedCell()));
            Assert.True(controller.SetSelectedCell(0, 1, true));
            Assert.Equal(new[] { "0,1" }, controller.GetSelectedCells().Select(At));
            Assert.False(controller.SetSelectedCell(3, 1, true));
        }

        [Fact]
        public void WindowWithoutGridReadsNothing() {
            EnvDTE80.DTE2 dte = null;
            GridResultController controller = new GridResultController(ref dte, "no grid here");
            // With no grid registered, selection and capture give null but FindAll gives an empty
            // list.
            Assert.Null(controller.GetSelectedCells());
            Assert.Null(controller.GetPrintScreen());
            Assert.Empty(controller.FindAll("a", true, false, false, false, false));
        }

        [Fact]
        public void CapturesTheGridIntoABitmap() {
            GridResultController controller = NewController(out ResultsGrid grid);
            using (System.Drawing.Bitmap bitmap = controller.GetPrintScreen()) {
                Assert.Equal(new System.Drawing.Size(300, 100), bitmap.Size);
            }
        }

        [WpfFact]
        public void ColoursAreStoredPaintedListedAndRemovedByColour() {
            System.Windows.Media.Color red = System.Windows.Media.Colors.Red, blue = System.Windows.Media.Colors.Blue;
            GridResultController controller = NewController(out ResultsGrid grid);
            // The row-number column 0 takes no marker.
            Assert.True(controller.SetCellsBackground(new List<GridResultSelectCell> { new GridResultSelectCell(0, 1), new GridResultSelectCell(1, 0) }, red, false));
            controller.SetColumnsBackground(new[] { 0, 2 }, blue);
            controller.SetRowsBackground(new long[] { 1 }, red);
            // Stored keys use data column numbers: cell (0,1) is kept as 0,0 and column 2 as 1,
            // while cell (1,0) and column 0 are dropped.
            Assert.Equal(new[] { "0,0=" + red }, controller.GetCellDefinedBackgroundColors().Select(item => item.Key[0] + "," + item.Key[1] + "=" + item.Value));
            Assert.Equal(new[] { "1=" + blue }, controller.GetColumnDefinedBackgroundColors().Select(item => item.Key + "=" + item.Value));
            Assert.Equal(red, controller.GetRowDefinedBackgroundColors()[1]);
            using (System.Drawing.Bitmap bitmap = controller.GetPrintScreen()) {
                // Cell (row 0, column 1) is drawn at x 100..200, y 20..40 under the header row.
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), bitmap.GetPixel(150, 30).ToArgb());
            }
            // Removing red from the cells leaves the red row. Each remove touches only its own
            // kind, so removing red from the columns keeps the blue one.
            Assert.True(controller.RemoveCellBackgraoundByColor(red));
            Assert.Empty(controller.GetCellDefinedBackgroundColors());
            Assert.Single(controller.GetRowDefinedBackgroundColors());
            controller.RemoveRowBackgraoundByColor(red);
            controller.RemoveColumnBackgraoundByColor(red);
            Assert.Empty(controller.GetRowDefinedBackgroundColors());
            Assert.Single(controller.GetColumnDefinedBackgroundColors());
        }
    }
}
