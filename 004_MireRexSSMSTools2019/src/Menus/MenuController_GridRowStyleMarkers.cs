/*
 * Colours rows of the active query's results grid with one of ten marker colours and clears those
 * colours again, as handlers for menu buttons. Each handler looks up, in the shared static
 * _gridResultController collection, the grid whose WindowName equals ActiveDocumentFullName, and
 * then works only on that grid. Apply handlers turn the selected cells into a set of distinct long
 * row indexes and pass them, with a marker colour read from
 * Support.Constants.HIGHLIGHT_CONFIGURATION, to SetRowsBackground. Remove handlers pass the same
 * colour property to RemoveRowBackgraoundByColor, so a marker is cleared by its colour and not by
 * the rows it was put on. Every handler catches its own exceptions and shows them in a message
 * box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using MireRex.SSMSTools2019.DataAccess.SqlServer.Results;
using Microsoft.VisualStudio.CommandBars;

namespace MireRex.SSMSTools2019.Menus
{
    public static partial class MenuController
    {
        #region GridRowStyleMarkers
        /// <summary>
        /// Colours, with marker four's colour, every row that has at least one selected cell in the
        /// active document's grid. The cntrl and cancel parameters follow the CommandBarButton
        /// Click handler shape, and this handler neither reads nor sets them.
        /// </summary>
        private static void onApplyGridRowStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;
            long[] aRows = null;

            List <GridResultSelectCell> results = null;

            try
            {
                // ActiveDocumentFullName is read when the button is clicked, so the marker goes to
                // whichever document is active at that moment. The match is an exact name
                // comparison, and a negative index means no grid belongs to that document, so the
                // click then does nothing and shows no message.
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Get selected Results
                    results = _gridResultController[index_Grid].GetSelectedCells();
                    // A null selection list ends the handler quietly, without colouring anything
                    // and without a message.
                    if (results != null)
                    {
                        // Distinct Rows
                        aRows = results.Select(item => item.RowIndex).Distinct().ToArray();

                        // Set Background
                        if (aRows != null)
                        {
                            // aRows holds each selected row once. For example, selected cells at
                            // row 2 columns 0 and 3 plus row 5 column 1 give [2, 5], so a row gets
                            // one colour call however many of its cells are selected. An empty
                            // selection still reaches this call as a zero-length array.
                            _gridResultController[index_Grid].SetRowsBackground(aRows, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup, the selection read or the colouring is shown by
                // its message only and is not rethrown, so the button click always returns
                // normally to the host.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Follows the same steps as the marker four handler but uses StyleMarkerFiveColor. The
        /// apply handlers differ only in the colour property they read.
        /// </summary>
        private static void onApplyGridRowStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;
            long[] aRows = null;

            List<GridResultSelectCell> results = null;

            try
            {
                // The index found here is reused for both the selection read and the colouring
                // call, so both steps act on the same grid entry.
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Get selected Results
                    results = _gridResultController[index_Grid].GetSelectedCells();
                    if (results != null)
                    {
                        // Distinct Rows
                        aRows = results.Select(item => item.RowIndex).Distinct().ToArray();

                        // Set Background
                        if (aRows != null)
                        {
                            // The colour is read from HIGHLIGHT_CONFIGURATION on each click, so a
                            // changed configuration value takes effect on the next click.
                            _gridResultController[index_Grid].SetRowsBackground(aRows, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Applies marker six's colour to the distinct rows of the current selection, with the same
        /// lookup, null check and error handling as the other apply handlers.
        /// </summary>
        private static void onApplyGridRowStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;
            long[] aRows = null;

            List<GridResultSelectCell> results = null;

            try
            {
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Get selected Results
                    results = _gridResultController[index_Grid].GetSelectedCells();
                    if (results != null)
                    {
                        // Distinct Rows
                        aRows = results.Select(item => item.RowIndex).Distinct().ToArray();

                        // Set Background
                        if (aRows != null)
                        {
                            _gridResultController[index_Grid].SetRowsBackground(aRows, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Applies marker seven's colour to the rows holding selected cells in the grid of the
        /// active document.
        /// </summary>
        private static void onApplyGridRowStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;
            long[] aRows = null;

            List<GridResultSelectCell> results = null;

            try
            {
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Get selected Results
                    results = _gridResultController[index_Grid].GetSelectedCells();
                    // If there is a selection, the colouring call runs even when it holds no
                    // cells, with an empty row array.
                    if (results != null)
                    {
                        // Distinct Rows
                        aRows = results.Select(item => item.RowIndex).Distinct().ToArray();

                        // Set Background
                        if (aRows != null)
                        {
                            _gridResultController[index_Grid].SetRowsBackground(aRows, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Applies marker eight's colour to every row that has a selected cell. Only the selection
        /// is used, so rows outside it keep whatever colour they had.
        /// </summary>
        private static void onApplyGridRowStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;
            long[] aRows = null;

            List<GridResultSelectCell> results = null;

            try
            {
                // If no grid is registered for the active window, for example because that
                // document has no results grid, the lookup fails and nothing is coloured.
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Get selected Results
                    results = _gridResultController[index_Grid].GetSelectedCells();
                    if (results != null)
                    {
                        // Distinct Rows
                        aRows = results.Select(item => item.RowIndex).Distinct().ToArray();

                        // Set Background
                        if (aRows != null)
                        {
                            _gridResultController[index_Grid].SetRowsBackground(aRows, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Applies marker nine's colour, following the same path as the other apply handlers from
        /// window lookup to SetRowsBackground.
        /// </summary>
        private static void onApplyGridRowStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;
            long[] aRows = null;

            List<GridResultSelectCell> results = null;

            try
            {
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Get selected Results
                    results = _gridResultController[index_Grid].GetSelectedCells();
                    if (results != null)
                    {
                        // Distinct Rows
                        aRows = results.Select(item => item.RowIndex).Distinct().ToArray();

                        // Set Background
                        if (aRows != null)
                        {
                            _gridResultController[index_Grid].SetRowsBackground(aRows, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure appears to the user only as an error box carrying the exception
                // message.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Applies marker ten's colour to the distinct selected rows of the active document's grid.
        /// </summary>
        private static void onApplyGridRowStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;
            long[] aRows = null;

            List<GridResultSelectCell> results = null;

            try
            {
                // The predicate compares WindowName with the active document name on every item
                // until the first match, so only the first grid with that name is used.
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Get selected Results
                    results = _gridResultController[index_Grid].GetSelectedCells();
                    if (results != null)
                    {
                        // Distinct Rows
                        aRows = results.Select(item => item.RowIndex).Distinct().ToArray();

                        // Set Background
                        if (aRows != null)
                        {
                            _gridResultController[index_Grid].SetRowsBackground(aRows, Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears marker one's colour from the active document's grid. The selection is not read,
        /// so every row carrying that colour is cleared, selected or not.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;

            try
            {
                // Find Grid
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                // Removal goes by colour value. If two markers are configured with the same
                // colour, for example marker one and marker two both set to one shade, removing
                // either one clears the rows of both.
                if (index_Grid > -1)
                {
                    // Remove Background
                    _gridResultController[index_Grid].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported as in the apply handlers and are not rethrown, so
                // onRemoveAllGridRowStyleMarkers keeps going after a failure here.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears every row carrying marker two's colour in the grid of the active document.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;

            try
            {
                // Find Grid
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Remove Background
                    _gridResultController[index_Grid].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears every row carrying marker three's colour in the grid of the active document.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;

            try
            {
                // Find Grid
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Remove Background
                    _gridResultController[index_Grid].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears marker four's colour. It reads the same StyleMarkerFourColor property as the
        /// matching apply handler, so the two stay paired while that value is unchanged between the
        /// apply and the remove.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;

            try
            {
                // Find Grid
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Remove Background
                    _gridResultController[index_Grid].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears every row carrying marker five's colour.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;

            try
            {
                // Find Grid
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                // With no grid registered for the active window, the remove call is skipped and
                // nothing changes.
                if (index_Grid > -1)
                {
                    // Remove Background
                    _gridResultController[index_Grid].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears every row carrying marker six's colour in the active grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;

            try
            {
                // Find Grid
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Remove Background
                    _gridResultController[index_Grid].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears every row carrying marker seven's colour in the active grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;

            try
            {
                // Find Grid
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Remove Background
                    _gridResultController[index_Grid].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears every row carrying marker eight's colour in the active grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;

            try
            {
                // Find Grid
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Remove Background
                    _gridResultController[index_Grid].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears every row carrying marker nine's colour in the active grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;

            try
            {
                // Find Grid
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Remove Background
                    _gridResultController[index_Grid].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears every row carrying marker ten's colour in the active grid.
        /// </summary>
        private static void onRemoveGridRowStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            int index_Grid = 0;

            try
            {
                // Find Grid
                index_Grid = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
                if (index_Grid > -1)
                {
                    // Remove Background
                    _gridResultController[index_Grid].RemoveRowBackgraoundByColor(Support.Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears all ten markers from the active document's grid by calling the ten remove
        /// handlers in order from One to Ten. Each of those handlers repeats its own window lookup,
        /// so the grid is searched ten times per click.
        /// </summary>
        private static void onRemoveAllGridRowStyleMarkers(CommandBarButton cntrl, ref bool cancel)
        {

            try
            {
                // Remove Background
                onRemoveGridRowStyleMarkerOne(cntrl, ref cancel);
                // Each called handler catches its own exceptions, so a failure in one shows its
                // message box and the next handler still runs. A click can therefore show several
                // error boxes in a row. cancel is passed on by reference, but none of these
                // handlers assign it.
                onRemoveGridRowStyleMarkerTwo(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerThree(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerFour(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerFive(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerSix(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerSeven(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerEight(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerNine(cntrl, ref cancel);
                onRemoveGridRowStyleMarkerTen(cntrl, ref cancel);
            }
            catch (Exception ex)
            {
                // Reached only by exceptions that the called handlers do not already catch
                // themselves.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
