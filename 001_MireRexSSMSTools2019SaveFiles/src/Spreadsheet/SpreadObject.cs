/*
 * Builds an Excel XML Spreadsheet (SpreadsheetML) document as one string from column names, rows
 * of string cells and a palette of background colors. Callers add columns first, then rows, and
 * fill cells by zero-based row and column index. Palette colors are registered with AddColor, and
 * cells, whole rows or whole columns are then pointed at them. The rows and a parallel byte matrix
 * always have the same shape, and each byte holds a palette index that becomes the style ID "s"
 * plus that index, with 12 meaning the plain bordered "Blank" style. ToString joins the workbook
 * prolog, the style list, a single worksheet and the closing tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using System.Windows.Media;

namespace MireRex.SSMSTools2019.SaveFiles.Spreadsheet
{
    /// <summary>
    /// Spreadsheet Object
    /// </summary>
    public class SpreadObject : IDisposable
    {
        #region "Variables"
        /// <summary>
        /// Is class disposable
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// Columns
        /// </summary>
        private List<string> _columns = null;
        /// <summary>
        /// Rows
        /// </summary>
        private List<List<string>> _rows = null;
        /// <summary>
        /// Colors
        /// </summary>
        private List<Color> _colors = null;
        /// <summary>
        /// Cell Colors
        /// </summary>
        private List<List<byte>> _cellColors = null;
        #endregion

        #region "Properties"
        /// <summary>
        /// Is class disposable
        /// </summary>
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }
        /// <summary>
        /// File Begin
        /// </summary>
        private string FileBegin
        {
            // Builds the workbook prolog: the XML declaration, the processing instruction that
            // marks the file as an Excel sheet, the namespace declarations behind every ss:, x:
            // and o: prefix used later, the document properties and the window settings. The
            // Workbook element opened here stays open until FileEnd is appended last.
            get
            {
                StringBuilder returnValue = null;
                try
                {
                    returnValue = new StringBuilder();
                    returnValue.Append(@"<?xml version=""1.0""?>");
                    returnValue.Append("<?mso-application progid=\"Excel.Sheet\"?>");
                    returnValue.Append("<Workbook ");
                    returnValue.Append(@" xmlns=""urn:schemas-microsoft-com:office:spreadsheet""");
                    returnValue.Append(@" xmlns:o=""urn:schemas-microsoft-com:office:office""");
                    returnValue.Append(@" xmlns:x=""urn:schemas-microsoft-com:office:excel""");
                    returnValue.Append(@" xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet""");
                    returnValue.Append(@" xmlns:html=""http://www.w3.org/TR/REC-html40""");
                    returnValue.Append(@">");
                    returnValue.Append(" <DocumentProperties xmlns=\"urn:schemas-microsoft-com:office:office\">");
                    returnValue.Append(" <Author>Jordan Lee</Author>");
                    returnValue.Append(" <LastAuthor>Jordan Lee</LastAuthor>");
                    returnValue.Append(" <Created>");
                    // Reads DateTime.Now on every access, so each ToString call stamps a new
                    // creation time, written as year-month-day, a T, hours:minutes:seconds and a
                    // trailing Z.
                    returnValue.AppendFormat("{0:yyyy-MM-dd}T{0:HH:mm:ss}Z", DateTime.Now);
                    returnValue.Append("</Created>");
                    returnValue.Append(" <Version>16.00</Version>");
                    returnValue.Append(" </DocumentProperties>");
                    returnValue.Append(" <OfficeDocumentSettings xmlns=\"urn:schemas-microsoft-com:office:office\">");
                    returnValue.Append("  <AllowPNG/>");
                    returnValue.Append(" </OfficeDocumentSettings>");
                    returnValue.Append(" <ExcelWorkbook xmlns=\"urn:schemas-microsoft-com:office:excel\">");
                    returnValue.Append("  <WindowHeight>7650</WindowHeight>");
                    returnValue.Append("  <WindowWidth>20490</WindowWidth>");
                    returnValue.Append("  <WindowTopX>0</WindowTopX>");
                    returnValue.Append("  <WindowTopY>0</WindowTopY>");
                    returnValue.Append("  <ProtectStructure>False</ProtectStructure>");
                    returnValue.Append("  <ProtectWindows>False</ProtectWindows>");
                    returnValue.Append("</ExcelWorkbook>");
                }
                catch (Exception) { throw; }
                return returnValue.ToString();
            }
        }
        /// <summary>
        /// File End
        /// </summary>
        private string FileEnd
        {
            // Closes the Workbook element opened in FileBegin, so it must be the final piece that
            // ToString appends.
            get
            { return "</Workbook>"; }
        }
        /// <summary>
        /// File Spreadsheet
        /// </summary>
        private string FileSpreadsheet
        {
            // Emits a single worksheet named "Grid Result": the Table extent, one Column per
            // column name, a header row, then one Row per data row. Each data row writes exactly
            // _columns.Count cells, so every inner list of _rows and _cellColors must hold at
            // least that many entries, which AddRow guarantees only for columns added before the
            // row.
            get
            {
                StringBuilder returnValue = null;
                try
                {
                    returnValue = new StringBuilder();
                    returnValue.Append(" <Worksheet ss:Name=\"Grid Result\">");
                    returnValue.Append("  <Table ss:ExpandedColumnCount=\"");
                    returnValue.Append(_columns.Count);
                    returnValue.Append("\" ss:ExpandedRowCount=\"");
                    // With 3 data rows this declares 4 rows.
                    returnValue.Append(_rows.Count + 1); // Add an extra for headers
                    returnValue.Append("\" x:FullColumns=\"1\" x:FullRows=\"1\" ss:DefaultRowHeight=\"15\">");
                    for (int i = 0; i < _columns.Count; i++)
                    {
                        returnValue.Append("   <Column ss:StyleID=\"Blank\" AutoFitWidth=\"1\" ss:Width=\"");
                        // The width is the name length times 12, so "Name" gives 48. Length is
                        // read directly here, so column names must not be null at this point even
                        // though the header loop below checks for null.
                        returnValue.Append(_columns[i].Length * 12);
                        returnValue.Append("\"/>");
                    }
                    returnValue.Append("   <Row ss:AutoFitHeight=\"0\" ss:Height=\"16.5\">");
                    for (int i = 0; i < _columns.Count; i++)
                    {
                        returnValue.Append("    <Cell ss:StyleID=\"DBHeader\"><Data ss:Type=\"String\">");
                        if (_columns[i] != null)
                        {
                            // SecurityElement.Escape turns <, >, &, quote and apostrophe into XML
                            // entities, so column text cannot break the markup; a null name gives
                            // an empty header cell.
                            returnValue.Append(SecurityElement.Escape(_columns[i]));
                        }
                        returnValue.Append("</Data></Cell>");
                    }
                    returnValue.Append("   </Row>");
                    for (int i = 0; i < _rows.Count; i++)
                    {
                        returnValue.Append("   <Row ss:AutoFitHeight=\"0\" ss:Height=\"16.5\">");
                        for (int j = 0; j < _columns.Count; j++)
                        {
                            returnValue.Append("    <Cell ss:StyleID=\"");
                            // 12 is the value AddRow puts in every new cell and maps to the
                            // "Blank" style. Any other value v becomes style "sv", for example 0
                            // becomes "s0", which FileStyle defines for palette entry 0.
                            if (_cellColors[i][j] == 12)
                            {
                                returnValue.Append("Blank");
                            }
                            else
                            {
                                returnValue.Append("s");
                                returnValue.Append(_cellColors[i][j].ToString());
                            }
                            returnValue.Append("\"><Data ss:Type=\"String\">");
                            // A null cell value produces an empty String Data element rather than
                            // an omitted cell, so column positions stay aligned.
                            if (_rows[i][j] != null)
                            {
                                returnValue.Append(SecurityElement.Escape(_rows[i][j]));
                            }
                            returnValue.Append("</Data></Cell>");
                        }
                        returnValue.Append("   </Row>");
                    }
                    returnValue.Append("  </Table>");
                    // The page setup, print and pane settings below are fixed text and do not
                    // depend on the data.
                    returnValue.Append("  <WorksheetOptions xmlns=\"urn:schemas-microsoft-com:office:excel\">");
                    returnValue.Append("   <PageSetup>");
                    returnValue.Append("    <Header x:Margin=\"0.31496062000000002\"/>");
                    returnValue.Append("    <Footer x:Margin=\"0.31496062000000002\"/>");
                    returnValue.Append("    <PageMargins x:Bottom=\"0.78740157499999996\" x:Left=\"0.511811024\" x:Right=\"0.511811024\" x:Top=\"0.78740157499999996\"/>");
                    returnValue.Append("   </PageSetup>");
                    returnValue.Append("   <Unsynced/>");
                    returnValue.Append("   <Print>");
                    returnValue.Append("    <ValidPrinterInfo/>");
                    returnValue.Append("    <PaperSizeIndex>9</PaperSizeIndex>");
                    returnValue.Append("    <HorizontalResolution>600</HorizontalResolution>");
                    returnValue.Append("    <VerticalResolution>600</VerticalResolution>");
                    returnValue.Append("   </Print>");
                    returnValue.Append("   <Selected/>");
                    returnValue.Append("   <Panes>");
                    returnValue.Append("    <Pane>");
                    returnValue.Append("     <Number>3</Number>");
                    returnValue.Append("     <ActiveRow>1</ActiveRow>");
                    returnValue.Append("     <ActiveCol>2</ActiveCol>");
                    returnValue.Append("    </Pane>");
                    returnValue.Append("   </Panes>");
                    returnValue.Append("   <ProtectObjects>False</ProtectObjects>");
                    returnValue.Append("   <ProtectScenarios>False</ProtectScenarios>");
                    returnValue.Append("  </WorksheetOptions>");
                    returnValue.Append(" </Worksheet>");
                }
                catch (Exception) { throw; }
                return returnValue.ToString();
            }
        }
        /// <summary>
        /// File Style
        /// </summary>
        private string FileStyle
        {
            // Emits the Styles block: "Default", "Blank" (thin borders on all sides, Verdana 12),
            // "DBHeader" (the same borders and font, bold, on a #CCCCCC fill) and then one style
            // per palette color. These IDs must match the ones FileSpreadsheet writes, so the
            // palette order fixes each color's style name.
            get
            {
                StringBuilder returnValue = null;
                try
                {
                    returnValue = new StringBuilder();
                    returnValue.Append(" <Styles>");
                    returnValue.Append("  <Style ss:ID=\"Default\" ss:Name=\"Normal\">");
                    returnValue.Append("   <Alignment ss:Vertical=\"Center\"/>");
                    returnValue.Append("   <Borders/>");
                    returnValue.Append("   <Font ss:FontName=\"Calibri\" x:Family=\"Swiss\" ss:Size=\"11\" ss:Color=\"#000000\"/>");
                    returnValue.Append("   <Interior/>");
                    returnValue.Append("   <NumberFormat/>");
                    returnValue.Append("   <Protection/>");
                    returnValue.Append("  </Style>");
                    returnValue.Append("  <Style ss:ID=\"Blank\">");
                    returnValue.Append("   <Alignment ss:Vertical=\"Center\"/>");
                    returnValue.Append("   <Borders>");
                    returnValue.Append("    <Border ss:Position=\"Bottom\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                    returnValue.Append("    <Border ss:Position=\"Left\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                    returnValue.Append("    <Border ss:Position=\"Right\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                    returnValue.Append("    <Border ss:Position=\"Top\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                    returnValue.Append("   </Borders>");
                    returnValue.Append("   <Font ss:FontName=\"Verdana\" x:Family=\"Swiss\" ss:Size=\"12\" ss:Color=\"#000000\"/>");
                    returnValue.Append("   <Interior/>");
                    returnValue.Append("   <NumberFormat/>");
                    returnValue.Append("   <Protection/>");
                    returnValue.Append("  </Style>");
                    returnValue.Append("  <Style ss:ID=\"DBHeader\">");
                    returnValue.Append("   <Alignment ss:Vertical=\"Center\"/>");
                    returnValue.Append("   <Borders>");
                    returnValue.Append("    <Border ss:Position=\"Bottom\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                    returnValue.Append("    <Border ss:Position=\"Left\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                    returnValue.Append("    <Border ss:Position=\"Right\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                    returnValue.Append("    <Border ss:Position=\"Top\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                    returnValue.Append("   </Borders>");
                    returnValue.Append("   <Font ss:FontName=\"Verdana\" x:Family=\"Swiss\" ss:Size=\"12\" ss:Color=\"#000000\" ss:Bold=\"1\"/>");
                    returnValue.Append("   <Interior ss:Color=\"#CCCCCC\" ss:Pattern=\"Solid\"/>");
                    returnValue.Append("   <NumberFormat/>");
                    returnValue.Append("   <Protection/>");
                    returnValue.Append("  </Style>");
                    for (int i = 0; i < _colors.Count; i++)
                    {
                        // The style ID is "s" followed by the palette position, the same number
                        // the Set...BackgroundColors methods store in the cell color matrix.
                        returnValue.Append("  <Style ss:ID=\"s");
                        returnValue.Append(i);
                        returnValue.Append("\">");
                        returnValue.Append("   <Alignment ss:Vertical=\"Center\"/>");
                        returnValue.Append("   <Borders>");
                        returnValue.Append("    <Border ss:Position=\"Bottom\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                        returnValue.Append("    <Border ss:Position=\"Left\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                        returnValue.Append("    <Border ss:Position=\"Right\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                        returnValue.Append("    <Border ss:Position=\"Top\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                        returnValue.Append("   </Borders>");
                        returnValue.Append("   <Font ss:FontName=\"Verdana\" x:Family=\"Swiss\" ss:Size=\"12\" ss:Color=\"#000000\"/>");
                        returnValue.Append("   <Interior ss:Color=\"#");
                        // Writes the fill as six hex digits from R, G and B, dropping alpha, so R
                        // 255, G 242, B 157 becomes #FFF29D.
                        returnValue.AppendFormat("{0:X2}{1:X2}{2:X2}", _colors[i].R, _colors[i].G, _colors[i].B);
                        returnValue.Append("\" ss:Pattern=\"Solid\"/>");
                        returnValue.Append("   <NumberFormat/>");
                        returnValue.Append("   <Protection/>");
                        returnValue.Append("  </Style>");
                    }
                    returnValue.Append(" </Styles>");
                }
                catch (Exception) { throw; }
                return returnValue.ToString();
            }
        }
        #endregion

        #region "Construction"
        /// <summary>
        /// Constructon
        /// </summary>
        public SpreadObject()
        {
            // All four lists start empty and are never reassigned, so the other methods never see
            // them null.
            _columns = new List<string>();
            _rows = new List<List<string>>();
            _colors = new List<Color>();
            _cellColors = new List<List<byte>>();
        }
        #endregion

        #region "Functions"
        /// <summary>
        /// Add a Color
        /// </summary>
        /// <param name="Color">Color to add</param>
        public void AddColor(Color Color)
        {
            // The color's position in the palette becomes its style index. Duplicates are
            // accepted, but FindIndex in the setters returns the first match, so a later duplicate
            // is never used.
            try { _colors.Add(Color); }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Add a Column
        /// </summary>
        /// <param name="ColumnName">ColumnName</param>
        public void AddColumn(string ColumnName)
        {
            // Rows that already exist keep their old cell count, so all columns have to be added
            // before the first AddRow; otherwise FileSpreadsheet indexes past the end of those
            // rows.
            try { _columns.Add(ColumnName); }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Add Columns
        /// </summary>
        /// <param name="ColumnName">List of Column Names</param>
        public void AddColumns(List<string> ColumnName)
        {
            // Forwards to the array overload; a null list throws when ToArray is called.
            try { AddColumns(ColumnName.ToArray()); }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Add Columns
        /// </summary>
        /// <param name="ColumnName">Array of Column Names</param>
        public void AddColumns(string[] ColumnName)
        {
            // AddRange throws ArgumentNullException for a null array; null entries inside it are
            // accepted as column names.
            try { _columns.AddRange(ColumnName); }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Add Row
        /// </summary>
        public void AddRow()
        {
            // Appends a value row and its parallel color row, each sized to the current column
            // count, with null values and color byte 12. Count - 1 targets the lists just added.
            // With 3 columns the new row is null, null, null with colors 12, 12, 12, and its index
            // for SetRowValue is the number of rows added before it.
            try
            {
                _rows.Add(new List<string>());
                _cellColors.Add(new List<byte>());
                for (int i = 0; i < _columns.Count; i++)
                {
                    _rows[_rows.Count - 1].Add(null);
                    _cellColors[_cellColors.Count - 1].Add(12);
                }
            }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Dispose Class and its' contents
        /// </summary>
        public void Dispose()
        {
            // The body runs only once, because IsDisposed becomes true at its end; the lists keep
            // their contents and later calls do nothing.
            if (!this.IsDisposed)
            {
                if (_columns != null)
                {
                    GC.ReRegisterForFinalize(_columns);
                }
                if (_rows != null)
                {
                    GC.ReRegisterForFinalize(_rows);
                }
                if (_colors != null)
                {
                    GC.ReRegisterForFinalize(_colors);
                }
                if (_cellColors != null)
                {
                    GC.ReRegisterForFinalize(_cellColors);
                }
                GC.ReRegisterForFinalize(this);
                this.IsDisposed = true;
            }
        }
        /// <summary>
        /// Set a value
        /// </summary>
        /// <param name="RowIndex"></param>
        /// <param name="ColumnIndex"></param>
        /// <param name="Value"></param>
        public void SetRowValue(long RowIndex, int ColumnIndex, string Value)
        {
            // Convert.ToInt32 throws OverflowException for indexes outside the int range before
            // the int overload is reached.
            try { SetRowValue(Convert.ToInt32(RowIndex), ColumnIndex, Value); }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Set a value
        /// </summary>
        /// <param name="RowIndex"></param>
        /// <param name="ColumnIndex"></param>
        /// <param name="Value"></param>
        public void SetRowValue(int RowIndex, int ColumnIndex, string Value)
        {
            // Overwrites a cell that AddRow has already created; an index outside the existing
            // rows or cells throws ArgumentOutOfRangeException, and null is allowed and renders as
            // an empty cell.
            try { _rows[RowIndex][ColumnIndex] = Value; }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Set Cell Background Colors
        /// </summary>
        /// <param name="Values">Dictionary(long[row index, column index], ColorColor)</param>
        public void SetCellBackgroundColors(Dictionary<long[], Color> Values)
        {
            // Each key is a two-element array holding a row index and then a column index. The
            // color must already be in the palette through AddColor, otherwise FindIndex returns
            // -1 and that entry is skipped without an error.
            int pos = 0;
            try
            {
                foreach (long[] item in Values.Keys)
                {
                    pos = _colors.FindIndex(x => x == Values[item]);
                    if (pos > -1)
                    {
                        // The palette position is stored as a byte, so Convert.ToByte throws
                        // OverflowException for positions above 255, and a row or column index
                        // outside the matrix throws ArgumentOutOfRangeException.
                        _cellColors[Convert.ToInt32(item[0])][Convert.ToInt32(item[1])] = Convert.ToByte(pos.ToString());
                    }
                }
            }
            catch (Exception) { throw; }
            finally { GC.ReRegisterForFinalize(pos); }
        }
        /// <summary>
        /// Set Column Background Colors
        /// </summary>
        /// <param name="Values">Dictionary(Column index, Color)</param>
        public void SetColumnBackgroundColors(Dictionary<int, Color> Values)
        {
            // Each key is a column index, and the matched palette position is written into that
            // column of every row that exists now. Rows added later start again at 12, and a key
            // past the column count throws.
            int pos = 0;
            try
            {
                foreach (int item in Values.Keys)
                {
                    pos = _colors.FindIndex(x => x == Values[item]);
                    if (pos > -1)
                    {
                        for (int i = 0; i < _rows.Count; i++)
                        {
                            _cellColors[i][item] = Convert.ToByte(pos.ToString());
                        }
                    }
                }
            }
            catch (Exception) { throw; }
            finally { GC.ReRegisterForFinalize(pos); }
        }
        /// <summary>
        /// Set Row Background Colors
        /// </summary>
        /// <param name="Values">Dictionary(Row index, Color)</param>
        public void SetRowBackgroundColors(Dictionary<long, Color> Values)
        {
            // Each key is a row index, and every cell of that row, up to the current column count,
            // gets the matched palette position. Convert.ToInt32 rejects a row index outside the
            // int range.
            int pos = 0;
            try
            {
                foreach (long item in Values.Keys)
                {
                    pos = _colors.FindIndex(x => x == Values[item]);
                    if (pos > -1)
                    {
                        for (int i = 0; i < _columns.Count; i++)
                        {
                            _cellColors[Convert.ToInt32(item)][i] = Convert.ToByte(pos.ToString());
                        }
                    }
                }
            }
            catch (Exception) { throw; }
            finally { GC.ReRegisterForFinalize(pos); }
        }
        /// <summary>
        /// Spreadsheet
        /// </summary>
        /// <returns>Spreadhseet</returns>
        public override string ToString()
        {
            // Joins the prolog, styles, worksheet and closing tag in that order. Every call
            // rebuilds the whole document from the current lists and restamps the creation time.
            string returnValue = null;
            try { returnValue = string.Format("{0}{1}{2}{3}", this.FileBegin, this.FileStyle, this.FileSpreadsheet, this.FileEnd); }
            catch (Exception) { throw; }
            return returnValue;
        }
        #endregion
    }
}
