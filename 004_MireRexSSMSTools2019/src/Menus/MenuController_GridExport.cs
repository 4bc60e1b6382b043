/*
 * Exports the result grid of the active query window to JSON or to an Excel XML spreadsheet, or
 * captures it as a PNG file or a clipboard image, from menu button handlers of the partial
 * MenuController. Each handler finds the grid controller whose WindowName equals the active
 * document's full name, in the list that OnWindowCreated adds to for each new window. File exports
 * ask for a path through GetSaveFileDialog and add the extension if it is missing. They then read
 * headers and cells from that controller and write the whole file in one call. Each handler
 * catches its own exceptions and shows them in a message box.
 */
using Microsoft.VisualStudio.CommandBars;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MireRex.SSMSTools2019.Support;
using MireRex.SSMSTools2019.Highlights;
using MireRex.SSMSTools2019.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2019.SaveFiles.Spreadsheet;

namespace MireRex.SSMSTools2019.Menus
{
    public static partial class MenuController
    {
        #region Button Click Event
        /// <summary>
        /// Writes an object with a "Columns" array of header names and a "Rows" array holding one
        /// inner array of cell values per grid row, for example
        /// {"Columns":[...],"Rows":[[...],[...]]}.
        /// </summary>
        private static void onClickExportToJSON(CommandBarButton cntrl, ref bool cancel)
        {
            SaveFileDialog _sfd = null;
            DialogResult _dr = DialogResult.Cancel;
            int _gridIndex = 0;
            int _columnCount = 0;
            long _rowCount = 0;
            dynamic _jsonObj = null;

            try
            {
                _sfd = GetSaveFileDialog(new string[] { "JSON File" }, new string[] { "json" });
                _dr = _sfd.ShowDialog();

                // Both OK and Yes count as confirmation; any other result only shows the cancelled
                // message.
                if (_dr == DialogResult.OK || _dr == DialogResult.Yes)
                {
                    // The check is case-sensitive, so "data.JSON" becomes "data.JSON.json".
                    if (!_sfd.FileName.EndsWith(".json"))
                    {
                        _sfd.FileName += ".json";
                    }

                    _gridIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                    _jsonObj = new JObject();
                    // Headers are taken as GetColumnHeaders returns them, while the cell loop
                    // below starts at grid column 1.
                    _jsonObj["Columns"] = JArray.FromObject(_gridResultController[_gridIndex].GetColumnHeaders());

                    _rowCount = _gridResultController[_gridIndex].RowCount;
                    _columnCount = _gridResultController[_gridIndex].ColumnCount;
                    _jsonObj["Rows"] = new JArray();

                    for (long _i = 0; _i < _rowCount; _i++)
                    {
                        // The row's inner array is appended before it is filled, so the index _i
                        // used below refers to this new array.
                        _jsonObj["Rows"].Add(new JArray());

                        // Cell values are read from grid column 1 up to ColumnCount - 1, so grid
                        // column 0 is never written to a row.
                        for (int _j = 1; _j < _columnCount; _j++)
                        {
                            // JToken indexers take an int, so the long row counter is converted;
                            // Convert.ToInt32 throws OverflowException above int.MaxValue, and the
                            // catch block would report that.
                            _jsonObj["Rows"][Convert.ToInt32(_i)].Add(_gridResultController[_gridIndex].GetCellValue(_i, _j));
                        }
                    }

                    // The whole document is built in memory first and written in one call, which
                    // overwrites any existing file at that path.
                    File.WriteAllText(_sfd.FileName, _jsonObj.ToString());

                    MessageBox.Show("JSON File creation finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("JSON File creation cancelled.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (_sfd != null)
                {
                    _sfd.Dispose();
                }
                GC.ReRegisterForFinalize(_dr);
                GC.ReRegisterForFinalize(_gridIndex);
                GC.ReRegisterForFinalize(_columnCount);
                GC.ReRegisterForFinalize(_rowCount);

                if (_jsonObj != null)
                {
                    GC.ReRegisterForFinalize(_jsonObj);
                }
            }
        }

        /// <summary>
        /// Builds an Excel XML spreadsheet with the grid's headers, cell values and background
        /// colours, and writes it to a file the user picks.
        /// </summary>
        private static void onClickExportToExcel(CommandBarButton cntrl, ref bool cancel) 
        {
            SpreadObject _spreadObject = null;
            SaveFileDialog _sfd = null;
            DialogResult _dr = DialogResult.Cancel;
            int _gridIndex = 0;
            int _columnCount = 0;
            long _rowCount = 0;

            try
            {
                _sfd = GetSaveFileDialog(new string[] { "Excel XML File" }, new string[] { "xml" });
                _dr = _sfd.ShowDialog();

                if (_dr == DialogResult.OK || _dr == DialogResult.Yes)
                {
                    if (!_sfd.FileName.EndsWith(".xml"))
                    {
                        _sfd.FileName += ".xml";
                    }

                    _gridIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                    _spreadObject = new SpreadObject();
                    _spreadObject.AddColumns(_gridResultController[_gridIndex].GetColumnHeaders());

                    _rowCount = _gridResultController[_gridIndex].RowCount;
                    _columnCount = _gridResultController[_gridIndex].ColumnCount;

                    for (long _i = 0; _i < _rowCount; _i++)
                    {
                        // AddRow must come before SetRowValue for row _i, since values are set by
                        // row index into the row just added.
                        _spreadObject.AddRow();

                        for (int _j = 1; _j < _columnCount; _j++)
                        {
                            // Grid column _j goes to spreadsheet column _j - 1, so grid column 1
                            // becomes the first spreadsheet column and grid column 0 is skipped.
                            _spreadObject.SetRowValue(_i, _j - 1, _gridResultController[_gridIndex].GetCellValue(_i, _j));
                        }
                    }

                    // The selection highlight colour and the ten style marker colours are added in
                    // this fixed order before the cell, column and row background colour maps are
                    // passed in.
                    _spreadObject.AddColor(Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightColor);
                    _spreadObject.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
                    _spreadObject.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
                    _spreadObject.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
                    _spreadObject.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
                    _spreadObject.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
                    _spreadObject.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
                    _spreadObject.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
                    _spreadObject.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
                    _spreadObject.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
                    _spreadObject.AddColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);

                    _spreadObject.SetCellBackgroundColors(_gridResultController[_gridIndex].GetCellDefinedBackgroundColors());
                    _spreadObject.SetColumnBackgroundColors(_gridResultController[_gridIndex].GetColumnDefinedBackgroundColors());
                    _spreadObject.SetRowBackgroundColors(_gridResultController[_gridIndex].GetRowDefinedBackgroundColors());

                    // The spreadsheet's string form is the file content and replaces any existing
                    // file at that path.
                    File.WriteAllText(_sfd.FileName, _spreadObject.ToString());

                    MessageBox.Show("Excel XML File creation finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("Excel XML File creation cancelled.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (_sfd != null)
                {
                    _sfd.Dispose();
                }
                GC.ReRegisterForFinalize(_dr);
                GC.ReRegisterForFinalize(_gridIndex);
                GC.ReRegisterForFinalize(_columnCount);
                GC.ReRegisterForFinalize(_rowCount);

                // The spreadsheet object is disposed in every path that created it, including
                // after a failed write.
                if (_spreadObject != null)
                {
                    _spreadObject.Dispose();
                }
            }
        }

        /// <summary>
        /// Saves a bitmap of the active grid as a PNG file at a path the user picks.
        /// </summary>
        private static void onCaptureImageToFile(CommandBarButton cntrl, ref bool cancel) 
        {
            SaveFileDialog _sfd = null;
            DialogResult _dr = DialogResult.Cancel;
            int _gridIndex = 0;
            Bitmap _gridBitmap = null;

            try
            {
                _gridIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                // The bitmap is captured before the dialog opens, so the image shows the grid as
                // it was when the button was clicked.
                _gridBitmap = _gridResultController[_gridIndex].GetPrintScreen();
                _sfd = GetSaveFileDialog(new string[] { "PNG File" }, new string[] { "png" });
                _dr = _sfd.ShowDialog();

                if (_dr == DialogResult.OK || _dr == DialogResult.Yes)
                {
                    if (!_sfd.FileName.EndsWith(".png"))
                    {
                        _sfd.FileName += ".png";
                    }

                    // A null bitmap from GetPrintScreen is reported as a failure only after the
                    // user has confirmed a path, and no file is written.
                    if (_gridBitmap != null)
                    {
                        _gridBitmap.Save(_sfd.FileName, System.Drawing.Imaging.ImageFormat.Png);
                        MessageBox.Show("PNG File creation finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show("PNG File creation failed.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                else
                {
                    MessageBox.Show("PNG File creation cancelled.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (_sfd != null)
                {
                    _sfd.Dispose();
                }
                GC.ReRegisterForFinalize(_dr);
                GC.ReRegisterForFinalize(_gridIndex);
            }
        }

        /// <summary>
        /// Puts a bitmap of the active grid on the clipboard without asking for a file.
        /// </summary>
        private static void onCaptureImageToClipboard(CommandBarButton cntrl, ref bool cancel)
        {
            int _gridIndex = 0;
            Bitmap _gridBitmap = null;

            try
            {
                _gridIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);

                _gridBitmap = _gridResultController[_gridIndex].GetPrintScreen();

                if (_gridBitmap != null)
                {
                    // Clipboard.SetImage replaces the current clipboard contents with the bitmap.
                    Clipboard.SetImage(_gridBitmap);
                    MessageBox.Show("Image Capture process finished.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("Image Capture process failed.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                GC.ReRegisterForFinalize(_gridIndex);
            }
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// Registers a highlight controller and a grid result controller for a newly created
        /// window, keyed by the full name of its document.
        /// </summary>
        public static void OnWindowCreated(EnvDTE.Window Window)
        {
            try
            {
                _highlightControllers.Add(new HighlightController(_package, ref _applicationObject, Window.Document.FullName));
                // The controller just added is the last element, so Count - 1 selects it to
                // subscribe OnWindowClosed to its WPFWindowClosed event.
                _highlightControllers[_highlightControllers.Count - 1].WPFWindowClosed += OnWindowClosed;

                // Adding this entry with the document's full name is what lets the export handlers
                // find a grid for the window later.
                _gridResultController.Add(new GridResultController(ref _applicationObject, Window.Document.FullName));

            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region System Support Methods

        /// <summary>
        /// Builds a save dialog whose filter pairs each description with the extension at the same
        /// position, with the Desktop as start folder and "File.&lt;first extension&gt;" as default
        /// name. Returns null if either array is null or empty or the two lengths differ; callers
        /// then fail on ShowDialog and report it through their catch blocks.
        /// </summary>
        private static SaveFileDialog GetSaveFileDialog(string[] FileDescriptions, string[] FileExtensions)
        {
            SaveFileDialog _saveFileDialog = null;
            System.Text.StringBuilder _sb = null;

            try
            {
                if (FileDescriptions != null &&
                    FileExtensions != null)
                {
                    if (FileDescriptions.Length > 0 &&
                        FileExtensions.Length > 0 &&
                        FileDescriptions.Length == FileExtensions.Length)
                    {
                        _sb = new System.Text.StringBuilder();

                        for (int i = 0; i < FileDescriptions.Length; i++)
                        {
                            // A "|" goes between entries but not before the first, as the WinForms
                            // filter format needs.
                            if (_sb.Length > 0)
                            {
                                _sb.Append("|");
                            }

                            // For "JSON File" and "json" this produces "JSON File
                            // (*.json)|*.json"; the extension is lower-cased in the filter only.
                            _sb.AppendFormat("{0} (*.{1})|*.{1}", FileDescriptions[i], FileExtensions[i].ToLower());
                        }

                        _saveFileDialog = new SaveFileDialog();
                        _saveFileDialog.Filter = _sb.ToString();
                        _saveFileDialog.Title = "Select the Location";
                        _saveFileDialog.InitialDirectory = Constants.DesktopPath;
                        // The default file name uses FileExtensions[0] as given, without
                        // lower-casing, and is combined with the Desktop path so the dialog opens
                        // on a full path.
                        _saveFileDialog.FileName = System.IO.Path.Combine(Constants.DesktopPath, string.Format("File.{0}", FileExtensions[0]));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (_sb != null)
                {
                    GC.ReRegisterForFinalize(_sb);
                }
            }

            return _saveFileDialog;
        }

        #endregion Support Methods
    }
}
