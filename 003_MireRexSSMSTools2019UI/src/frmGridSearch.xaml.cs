/*
 * A modal WPF dialog that searches the cells of a query-results grid through a
 * GridResultController. It can step forward and backward through matches, count them, or toggle a
 * background highlight on them. StartWindow stores the highlight settings and controller, then
 * blocks in ShowDialog, and OnLoad fills the search combo and option controls from a saved
 * GridSearchHistory. Each search handler locks input with VerifyAvailabilitySearchButtons(true),
 * runs the search over the whole grid, the selected cell's row or its column, records the text
 * through UpdateGridSearchHistory, then unlocks input. Find Next and Find Previous share a stored
 * row/column position and a one-entry dictionary that tells whether the search text changed since
 * the last step.
 */
using Microsoft.VisualStudio.Shell;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2019.UI.Support;
using System;
using System.Drawing;
using System.Windows;

namespace MireRex.SSMSTools2019.UI
{
    public partial class frmGridSearch : System.Windows.Window
    {
        private Microsoft.VisualStudio.Shell.Package _package = null;
        /// <summary>
        /// Holds at most one key: the last text searched by Find Next or Find Previous, mapped to
        /// whether that search selected a cell. A missing key means the text has changed, so the
        /// stored positions must restart at zero.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, bool> _searchHasReturn = null;
        /// <summary>
        /// Zero-based column of the last cell selected by Find Next or Find Previous; it is passed
        /// back as the starting point for the next step.
        /// </summary>
        private int _currentColumnSearchPosition = 0;
        /// <summary>
        /// Zero-based row of the last cell selected by Find Next or Find Previous, kept as a long
        /// to match the controller's row arguments.
        /// </summary>
        private long _currentRowSearchPosition = 0;
        /// <summary>
        /// True while the highlight painted by OnHighlightClick is on the grid; it decides whether
        /// the Highlight button paints matches or clears them.
        /// </summary>
        private bool _isHighlighted = false;
        /// <summary>
        /// Supplied through StartWindow or, if that gave null, loaded in OnLoad; its
        /// SelectionHighlightColor is used both to paint matches and to clear them.
        /// </summary>
        private HighlightConfiguration _highlightConfiguration = null;
        private GridResultController _gridResultController = null;
        /// <summary>
        /// Loaded in OnLoad; option changes are written into it in memory and persisted only when
        /// UpdateGridSearchHistory saves it after a search.
        /// </summary>
        private GridSearchHistory _gridSearchHistory = null;
        public frmGridSearch()
        {
            this.InitializeComponent();
            // Created here so the Find handlers can query it before any search has run.
            _searchHasReturn = new System.Collections.Generic.Dictionary<string, bool>();
        }
        /// <summary>
        /// The fields are assigned before ShowDialog because the Loaded handler, which runs inside
        /// ShowDialog, reads _highlightConfiguration. The call returns only when the dialog closes.
        /// The ref parameter is only read, never assigned back.
        /// </summary>
        public void StartWindow(Microsoft.VisualStudio.Shell.Package Package, System.Drawing.Icon Icon, ref HighlightConfiguration HighlightConfiguration, GridResultController GridResultController)
        {
            _package = Package;
            _highlightConfiguration = HighlightConfiguration;
            _gridResultController = GridResultController;
            // Window.Icon takes a WPF ImageSource, so the GDI icon is converted first.
            this.Icon = Support.IconConverter.ConvertToImageSorce(Icon);
            this.ShowDialog();
        }
        private void OnCancelClick(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Closing the dialog ends the ShowDialog call in StartWindow.
                this.Close();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Counts matches without moving the grid selection. Text that is blank or whitespace-only
        /// skips the search and only re-runs the button check.
        /// </summary>
        private void OnCountClick(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            long Count = 0;
            SSMSTools2019.DataAccess.SqlServer.Results.GridResultSelectCell selectedCell = default;
            try
            {
                // Whitespace-only text counts as empty here, but the untrimmed text is what gets
                // searched and saved.
                if ((this.cmbSearchFor.Text.Trim().Length > 0))
                {
                    HideStatusBarItems();
                    this.cmbSearchFor.IsEnabled = false;
                    VerifyAvailabilitySearchButtons(true);
                    // The selected cell supplies the row or column filter; only the row and column
                    // scopes read it.
                    selectedCell = _gridResultController.GetSelectedCell();
                    if (this.rdoSearchOnEntireGrid.IsChecked.Value)
                    {
                        // The three scope radios are exclusive, so only one of these three calls
                        // assigns Count. The whole-grid call passes no row or column filter.
                        Count = _gridResultController.FindCount(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value);
                    }
                    if (this.rdoSearchOnRow.IsChecked.Value)
                    {
                        // Row scope passes a null column filter and the selected row; the column
                        // case below passes the selected column and a null row.
                        Count = _gridResultController.FindCount(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, null, selectedCell.RowIndex);
                    }
                    if (this.rdoSearchOnColumn.IsChecked.Value)
                    {
                        Count = _gridResultController.FindCount(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, selectedCell.ColumnIndex, null);
                    }
                    // Records and saves the search text even when the count is zero.
                    UpdateGridSearchHistory();
                    this.txbStatusCountText.Text = string.Format("{0} Matche(s).", Count);
                    this.sbiStatusCountLabel.Visibility = System.Windows.Visibility.Visible;
                    this.sbiStatusCountText.Visibility = System.Windows.Visibility.Visible;
                }
                // Restores the buttons and the combo after the search. This is also reached when
                // the text was blank.
                VerifyAvailabilitySearchButtons(false);
                this.cmbSearchFor.IsEnabled = true;
            }
            catch (System.Exception ex)
            {
                // On failure, Cancel and the combo are re-enabled so the dialog can still be
                // closed before the exception propagates.
                this.btnCancel.IsEnabled = true;
                this.cmbSearchFor.IsEnabled = true;
                throw ex;
            }
            finally
            {
                System.GC.ReRegisterForFinalize(Count);
            }
        }
        /// <summary>
        /// Toggles a highlight: one click paints the matches and the next clears them. Matches are
        /// recomputed on both clicks, so the status count reflects the current text and scope.
        /// </summary>
        private void OnHighlightClick(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            System.Collections.Generic.List<SSMSTools2019.DataAccess.SqlServer.Results.GridResultSelectCell> cells = default;
            SSMSTools2019.DataAccess.SqlServer.Results.GridResultSelectCell selectedCell = default;
            try
            {
                if ((this.cmbSearchFor.Text.Trim().Length > 0))
                {
                    HideStatusBarItems();
                    this.cmbSearchFor.IsEnabled = false;
                    VerifyAvailabilitySearchButtons(true);
                    // FindAll always searches the whole grid; row and column scopes are applied
                    // afterwards by filtering this list in memory. For example, with the selected
                    // cell on row 4 and matches at (2,1), (4,0) and (4,3), row scope keeps the two
                    // on row 4.
                    cells = _gridResultController.FindAll(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value);
                    selectedCell = _gridResultController.GetSelectedCell();
                    if (this.rdoSearchOnRow.IsChecked.Value)
                    {
                        cells.RemoveAll(delegate (SSMSTools2019.DataAccess.SqlServer.Results.GridResultSelectCell item)
                        {
                            return !(item.RowIndex == selectedCell.RowIndex);
                        });
                    }
                    if (this.rdoSearchOnColumn.IsChecked.Value)
                    {
                        cells.RemoveAll(delegate (SSMSTools2019.DataAccess.SqlServer.Results.GridResultSelectCell item)
                        {
                            return !(item.ColumnIndex == selectedCell.ColumnIndex);
                        });
                    }
                    if (!_isHighlighted)
                    {
                        // The state flips and the button caption changes only on success. On
                        // failure _isHighlighted stays false, so the next click tries painting
                        // again.
                        if (_gridResultController.SetCellsBackground(cells, _highlightConfiguration.SelectionHighlightColor, false))
                        {
                            _isHighlighted = true;
                            this.btnHighlight.Content = "Clean Highlight";
                            this.txbStatusCountText.Text = string.Format("{0} Matche(s).", cells.Count);
                            this.sbiStatusCountLabel.Visibility = System.Windows.Visibility.Visible;
                            this.sbiStatusCountText.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("The Highlight was unsuccessfully, try again.", "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                    }
                    else
                    {
                        // Clearing passes only the highlight color, not the list of matched cells,
                        // so what gets cleared does not depend on the current search text or
                        // scope.
                        if (_gridResultController.RemoveCellBackgraoundByColor(_highlightConfiguration.SelectionHighlightColor))
                        {
                            _isHighlighted = false;
                            this.btnHighlight.Content = "Highlight";
                            // The number shown is the match count for the current text and scope,
                            // not a count of cells that were cleared.
                            this.txbStatusCountText.Text = string.Format("{0} Matche(s).", cells.Count);
                            this.sbiStatusCountLabel.Visibility = System.Windows.Visibility.Visible;
                            this.sbiStatusCountText.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("The Cleaning of the Highlight was unsuccessfully, try again.", "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        }
                    }
                    UpdateGridSearchHistory();
                }
                VerifyAvailabilitySearchButtons(false);
                this.cmbSearchFor.IsEnabled = true;
            }
            catch (System.Exception ex)
            {
                this.btnCancel.IsEnabled = true;
                this.cmbSearchFor.IsEnabled = true;
                throw ex;
            }
        }
        /// <summary>
        /// Steps backward from the last found position. The flow mirrors OnFindNextClick, except
        /// that it does not change the Previous/Next button layout.
        /// </summary>
        private void OnFindPreviousClick(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if ((this.cmbSearchFor.Text.Trim().Length > 0))
                {
                    SSMSTools2019.DataAccess.SqlServer.Results.GridResultSelectCell foundCell = default;
                    HideStatusBarItems();
                    this.cmbSearchFor.IsEnabled = false;
                    VerifyAvailabilitySearchButtons(true);
                    // If the text differs from the last Find Next/Previous text, the search starts
                    // from (0,0). For example, "abc" last found at row 3, column 2 continues from
                    // there, while typing "xyz" resets both positions to zero.
                    if (!_searchHasReturn.ContainsKey(this.cmbSearchFor.Text))
                    {
                        _currentColumnSearchPosition = 0;
                        _currentRowSearchPosition = 0;
                    }
                    // Clearing and then setting keeps exactly one entry, marked false until a cell
                    // is actually selected.
                    _searchHasReturn.Clear();
                    _searchHasReturn[this.cmbSearchFor.Text] = false;
                    if (this.rdoSearchOnEntireGrid.IsChecked.Value)
                    {
                        foundCell = _gridResultController.FindPreviousInGrid(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, _currentRowSearchPosition, _currentColumnSearchPosition);
                    }
                    if (this.rdoSearchOnRow.IsChecked.Value)
                    {
                        foundCell = _gridResultController.FindPreviousInRow(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, _currentRowSearchPosition, _currentColumnSearchPosition);
                    }
                    if (this.rdoSearchOnColumn.IsChecked.Value)
                    {
                        // The column variant takes the column position before the row position,
                        // unlike the grid and row variants.
                        foundCell = _gridResultController.FindPreviousInColumn(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, _currentColumnSearchPosition, _currentRowSearchPosition);
                    }
                    if (foundCell != null)
                    {
                        // A hit counts only if the grid accepts the selection. The positions
                        // advance only then, so a refused selection leaves the next step starting
                        // from the same place.
                        if (_gridResultController.SetSelectedCell(foundCell.RowIndex, foundCell.ColumnIndex, true))
                        {
                            _currentColumnSearchPosition = foundCell.ColumnIndex;
                            _currentRowSearchPosition = foundCell.RowIndex;
                            _searchHasReturn[this.cmbSearchFor.Text] = true;
                            this.sbiStatusFindColumnLabel.Visibility = System.Windows.Visibility.Visible;
                            this.sbiStatusFindColumnText.Visibility = System.Windows.Visibility.Visible;
                            // The column is reported by its header text in brackets, not by its
                            // index.
                            this.txbStatusFindColumnText.Text = string.Format("[{0}]", _gridResultController.GetColumnHeader(foundCell.ColumnIndex));
                            this.sbiStatusFindRowLabel.Visibility = System.Windows.Visibility.Visible;
                            this.sbiStatusFindRowText.Visibility = System.Windows.Visibility.Visible;
                            // RowIndex is zero-based; adding one shows row 0 as "1".
                            this.txbStatusFindRowText.Text = (foundCell.RowIndex + 1).ToString();
                        }
                        else
                        {
                            _searchHasReturn[this.cmbSearchFor.Text] = false;
                            System.Windows.MessageBox.Show("The Search didn't find any previous value with the condition passed.", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        }
                    }
                    else
                    {
                        _searchHasReturn[this.cmbSearchFor.Text] = false;
                        System.Windows.MessageBox.Show("The Search didn't find any previous value with the condition passed.", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    }
                    UpdateGridSearchHistory();
                }
                VerifyAvailabilitySearchButtons(false);
                this.cmbSearchFor.IsEnabled = true;
            }
            catch (System.Exception ex)
            {
                this.btnCancel.IsEnabled = true;
                this.cmbSearchFor.IsEnabled = true;
                throw ex;
            }
        }
        /// <summary>
        /// Steps forward from the last found position, following the same flow as
        /// OnFindPreviousClick. The first successful hit also reveals the Previous button.
        /// </summary>
        private void OnFindNextClick(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if ((this.cmbSearchFor.Text.Trim().Length > 0))
                {
                    SSMSTools2019.DataAccess.SqlServer.Results.GridResultSelectCell foundCell = default;
                    HideStatusBarItems();
                    this.cmbSearchFor.IsEnabled = false;
                    VerifyAvailabilitySearchButtons(true);
                    if (!_searchHasReturn.ContainsKey(this.cmbSearchFor.Text))
                    {
                        _currentColumnSearchPosition = 0;
                        _currentRowSearchPosition = 0;
                    }
                    _searchHasReturn.Clear();
                    _searchHasReturn[this.cmbSearchFor.Text] = false;
                    // Grid and row scopes pass the stored row before the stored column; the column
                    // scope passes them in the reverse order.
                    if (this.rdoSearchOnEntireGrid.IsChecked.Value)
                    {
                        foundCell = _gridResultController.FindNextInGrid(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, _currentRowSearchPosition, _currentColumnSearchPosition);
                    }
                    if (this.rdoSearchOnRow.IsChecked.Value)
                    {
                        foundCell = _gridResultController.FindNextInRow(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, _currentRowSearchPosition, _currentColumnSearchPosition);
                    }
                    if (this.rdoSearchOnColumn.IsChecked.Value)
                    {
                        foundCell = _gridResultController.FindNextInColumn(this.cmbSearchFor.Text, this.rdoSearchModeNormal.IsChecked.Value, this.rdoSearchModeRegularExpression.IsChecked.Value, this.rdoSearchModeExtended.IsChecked.Value, this.chkMatchCase.IsChecked.Value, this.chkWholeWord.IsChecked.Value, _currentColumnSearchPosition, _currentRowSearchPosition);
                    }
                    if (foundCell != null)
                    {
                        if (_gridResultController.SetSelectedCell(foundCell.RowIndex, foundCell.ColumnIndex, true))
                        {
                            _currentColumnSearchPosition = foundCell.ColumnIndex;
                            _currentRowSearchPosition = foundCell.RowIndex;
                            _searchHasReturn[this.cmbSearchFor.Text] = true;
                            this.sbiStatusFindColumnLabel.Visibility = System.Windows.Visibility.Visible;
                            this.sbiStatusFindColumnText.Visibility = System.Windows.Visibility.Visible;
                            this.txbStatusFindColumnText.Text = string.Format("[{0}]", _gridResultController.GetColumnHeader(foundCell.ColumnIndex));
                            this.sbiStatusFindRowLabel.Visibility = System.Windows.Visibility.Visible;
                            this.sbiStatusFindRowText.Visibility = System.Windows.Visibility.Visible;
                            this.txbStatusFindRowText.Text = (foundCell.RowIndex + 1).ToString();
                        }
                        else
                        {
                            _searchHasReturn[this.cmbSearchFor.Text] = false;
                            System.Windows.MessageBox.Show("The Search didn't find any next value with the condition passed.", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        }
                    }
                    else
                    {
                        _searchHasReturn[this.cmbSearchFor.Text] = false;
                        System.Windows.MessageBox.Show("The Search didn't find any next value with the condition passed.", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    }
                    // After the first successful Next, the wide "Find Next" button is shrunk to 65
                    // and captioned "Next" so that Previous can sit beside it.
                    // VerifyAvailabilitySearchButtons restores width 138 and "Find Next" whenever
                    // Previous is not shown.
                    if (_searchHasReturn[this.cmbSearchFor.Text] && !this.btnFindPrevious.IsVisible)
                    {
                        this.btnFindNext.Width = 65;
                        this.btnFindNext.Content = "Next";
                        this.btnFindPrevious.Visibility = System.Windows.Visibility.Visible;
                        this.btnFindPrevious.IsEnabled = true;
                    }
                    // A miss disables Next for this text.
                    if (!_searchHasReturn[this.cmbSearchFor.Text])
                    {
                        this.btnFindNext.IsEnabled = false;
                    }
                    UpdateGridSearchHistory();
                }
                VerifyAvailabilitySearchButtons(false);
                this.cmbSearchFor.IsEnabled = true;
            }
            catch (System.Exception ex)
            {
                this.btnCancel.IsEnabled = true;
                this.cmbSearchFor.IsEnabled = true;
                throw ex;
            }
        }
        /// <summary>
        /// Fills any state that StartWindow did not supply and restores the last-used search texts
        /// and options from the saved history.
        /// </summary>
        private void OnLoad(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A configuration passed to StartWindow is kept; Load is used only when none was
                // given.
                if ((_highlightConfiguration is null))
                {
                    _highlightConfiguration = SaveFiles.HighlightConfiguration.Load();
                }
                if ((_gridSearchHistory is null))
                {
                    _gridSearchHistory = SaveFiles.GridSearchHistory.Load();
                }
                if (!(_gridSearchHistory is null))
                {
                    // Binds the combo's drop-down to the saved search texts; Refresh redraws the
                    // list.
                    this.cmbSearchFor.ItemsSource = _gridSearchHistory.SearchTexts;
                    this.cmbSearchFor.Items.Refresh();
                    // Each option group is set explicitly so that exactly one radio ends up
                    // checked. A saved value matching none of the constants leaves the group as
                    // declared in XAML.
                    if (_gridSearchHistory.SearchOn == SaveFiles.GridSearchHistory.SEARCH_ON_ENTIRE_GRID)
                    {
                        this.rdoSearchOnEntireGrid.IsChecked = true;
                        this.rdoSearchOnRow.IsChecked = false;
                        this.rdoSearchOnColumn.IsChecked = false;
                    }
                    if (_gridSearchHistory.SearchOn == SaveFiles.GridSearchHistory.SEARCH_ON_ROW)
                    {
                        this.rdoSearchOnEntireGrid.IsChecked = false;
                        this.rdoSearchOnRow.IsChecked = true;
                        this.rdoSearchOnColumn.IsChecked = false;
                    }
                    if (_gridSearchHistory.SearchOn == SaveFiles.GridSearchHistory.SEARCH_ON_COLUMN)
                    {
                        this.rdoSearchOnEntireGrid.IsChecked = false;
                        this.rdoSearchOnRow.IsChecked = false;
                        this.rdoSearchOnColumn.IsChecked = true;
                    }
                    if (_gridSearchHistory.SearchMode == SaveFiles.GridSearchHistory.SEARCH_MODE_NORMAL)
                    {
                        this.rdoSearchModeNormal.IsChecked = true;
                        this.rdoSearchModeRegularExpression.IsChecked = false;
                        this.rdoSearchModeExtended.IsChecked = false;
                    }
                    if (_gridSearchHistory.SearchMode == SaveFiles.GridSearchHistory.SEARCH_MODE_REGEX)
                    {
                        this.rdoSearchModeNormal.IsChecked = false;
                        this.rdoSearchModeRegularExpression.IsChecked = true;
                        this.rdoSearchModeExtended.IsChecked = false;
                    }
                    if (_gridSearchHistory.SearchMode == SaveFiles.GridSearchHistory.SEARCH_MODE_EXTENDED)
                    {
                        this.rdoSearchModeNormal.IsChecked = false;
                        this.rdoSearchModeRegularExpression.IsChecked = false;
                        this.rdoSearchModeExtended.IsChecked = true;
                    }
                    // Nullable IsChecked is assigned straight from the saved booleans.
                    chkMatchCase.IsChecked = _gridSearchHistory.IsMatchCase;
                    chkWholeWord.IsChecked = _gridSearchHistory.IsWholeWord;
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Changes are written only while the dialog is visible, so options set during loading are
        /// not written back. They stay in memory until the next search saves the history.
        /// </summary>
        private void OnOptionMatchCaseClicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (this.IsVisible)
                {
                    if (!(_gridSearchHistory is null))
                    {
                        _gridSearchHistory.IsMatchCase = this.chkMatchCase.IsChecked.Value;
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Same rule as the match-case handler: the change is kept in memory only, and only while
        /// the window is visible.
        /// </summary>
        private void OnOptionWholeWordClicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (this.IsVisible)
                {
                    if (!(_gridSearchHistory is null))
                    {
                        _gridSearchHistory.IsWholeWord = this.chkWholeWord.IsChecked.Value;
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Picking a past search from the list re-evaluates which buttons can run.
        /// </summary>
        private void OnSearchForSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                VerifyAvailabilitySearchButtons(false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Each keystroke re-evaluates the buttons, so clearing the text disables searching and
        /// collapses Previous.
        /// </summary>
        private void OnSearchForTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                VerifyAvailabilitySearchButtons(false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Stores the checked mode as one of the three GridSearchHistory constants;
        /// OnSearchOnClicked follows the same pattern for the scope.
        /// </summary>
        private void OnSearchModeClicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (this.IsVisible)
                {
                    if (!(_gridSearchHistory is null))
                    {
                        if (this.rdoSearchModeNormal.IsChecked == true)
                        {
                            _gridSearchHistory.SearchMode = SaveFiles.GridSearchHistory.SEARCH_MODE_NORMAL;
                        }
                        if (this.rdoSearchModeRegularExpression.IsChecked == true)
                        {
                            _gridSearchHistory.SearchMode = SaveFiles.GridSearchHistory.SEARCH_MODE_REGEX;
                        }
                        if (this.rdoSearchModeExtended.IsChecked == true)
                        {
                            _gridSearchHistory.SearchMode = SaveFiles.GridSearchHistory.SEARCH_MODE_EXTENDED;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Stores the checked scope (entire grid, row or column) as a GridSearchHistory constant
        /// for the next time the dialog opens.
        /// </summary>
        private void OnSearchOnClicked(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (this.IsVisible)
                {
                    if (!(_gridSearchHistory is null))
                    {
                        if (this.rdoSearchOnEntireGrid.IsChecked == true)
                        {
                            _gridSearchHistory.SearchOn = SaveFiles.GridSearchHistory.SEARCH_ON_ENTIRE_GRID;
                        }
                        if (this.rdoSearchOnRow.IsChecked == true)
                        {
                            _gridSearchHistory.SearchOn = SaveFiles.GridSearchHistory.SEARCH_ON_ROW;
                        }
                        if (this.rdoSearchOnColumn.IsChecked == true)
                        {
                            _gridSearchHistory.SearchOn = SaveFiles.GridSearchHistory.SEARCH_ON_COLUMN;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Uses Hidden rather than Collapsed, which keeps each item's layout space so the status
        /// bar does not shift when results reappear.
        /// </summary>
        private void HideStatusBarItems()
        {
            try
            {
                this.sbiStatusCountLabel.Visibility = System.Windows.Visibility.Hidden;
                this.sbiStatusCountText.Visibility = System.Windows.Visibility.Hidden;
                this.sbiStatusFindColumnLabel.Visibility = System.Windows.Visibility.Hidden;
                this.sbiStatusFindColumnText.Visibility = System.Windows.Visibility.Hidden;
                this.sbiStatusFindRowLabel.Visibility = System.Windows.Visibility.Hidden;
                this.sbiStatusFindRowText.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Adds the current text to the history, saves it, and rebinds the combo. Resetting
        /// ItemsSource can replace the combo's text, so the text is captured first and reselected
        /// afterwards.
        /// </summary>
        private void UpdateGridSearchHistory()
        {
            string searchTextState = default;
            bool searchForEnabledState = false;
            try
            {
                _gridSearchHistory.AddSearchText(this.cmbSearchFor.Text);
                _gridSearchHistory.Save();
                searchTextState = this.cmbSearchFor.Text;
                searchForEnabledState = this.cmbSearchFor.IsEnabled;
                // The combo is enabled for the rebind and then returned to its earlier state,
                // which is disabled when a search handler is the caller.
                this.cmbSearchFor.IsEnabled = true;
                this.cmbSearchFor.ItemsSource = _gridSearchHistory.SearchTexts;
                this.cmbSearchFor.Items.Refresh();
                this.cmbSearchFor.SelectedValue = searchTextState;
                this.cmbSearchFor.IsEnabled = searchForEnabledState;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!(searchTextState is null))
                {
                    System.GC.ReRegisterForFinalize(searchTextState);
                }
                System.GC.ReRegisterForFinalize(searchForEnabledState);
            }
        }
        /// <summary>
        /// With IsOnSearch true, meaning a search is running, every search button and Cancel are
        /// disabled. With false, the buttons follow the text: non-empty text enables Next,
        /// Highlight and Count, and empty text disables them and collapses Previous.
        /// </summary>
        private void VerifyAvailabilitySearchButtons(bool IsOnSearch = false)
        {
            try
            {
                if ((this.cmbSearchFor.Text.Trim().Length > 0 && !IsOnSearch))
                {
                    this.btnFindNext.IsEnabled = true;
                    this.btnHighlight.IsEnabled = true;
                    this.btnCount.IsEnabled = true;
                    // Previous is re-enabled only once it has been shown and the last match lies
                    // past the first cell of the grid.
                    if (this.btnFindPrevious.IsVisible && (_currentColumnSearchPosition > 0 || _currentRowSearchPosition > 0))
                    {
                        this.btnFindPrevious.IsEnabled = true;
                    }
                }
                else
                {
                    this.btnFindNext.IsEnabled = false;
                    this.btnHighlight.IsEnabled = false;
                    this.btnCount.IsEnabled = false;
                    if (this.btnFindPrevious.IsVisible)
                    {
                        this.btnFindPrevious.IsEnabled = false;
                    }
                    // Empty text collapses Previous entirely, so the next Find Next starts again
                    // in the single-button layout.
                    if ((this.cmbSearchFor.Text.Trim().Length == 0 && this.btnFindPrevious.IsVisible))
                    {
                        this.btnFindPrevious.Visibility = System.Windows.Visibility.Collapsed;
                        this.btnFindPrevious.IsEnabled = false;
                    }
                }
                // Restores the wide single-button layout whenever Previous is not shown.
                if (!this.btnFindPrevious.IsVisible)
                {
                    this.btnFindNext.Width = 138;
                    this.btnFindNext.Content = "Find Next";
                }
                // Cancel is locked only while a search runs.
                if ((IsOnSearch))
                {
                    this.btnCancel.IsEnabled = false;
                }
                else
                {
                    this.btnCancel.IsEnabled = true;
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
    }
}
