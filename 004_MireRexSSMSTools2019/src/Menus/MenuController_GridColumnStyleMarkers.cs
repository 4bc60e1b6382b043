/*
 * Handles menu commands that paint or clear background colors in the results grid of the active
 * query window. Each apply handler first finds the grid result entry whose WindowName equals the
 * active document name. It reads the selected cells, reduces them to distinct column or row
 * indexes, and passes those indexes with one configured marker color to SetColumnsBackground or
 * SetRowsBackground. Remove handlers ignore the selection and ask the same entry to drop column
 * backgrounds of one marker color; the remove-all handler runs the ten removers in turn. Any
 * exception is caught and shown in an error message box instead of reaching the host command.
 */
using MireRex.SSMSTools2019.DataAccess.SqlServer.Results;
using Microsoft.VisualStudio.CommandBars;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MireRex.SSMSTools2019.Support;

namespace MireRex.SSMSTools2019.Menus
{
	public static partial class MenuController
	{
		// Apply, remove custom highlighting cells in results grid.
		#region Grid Style Markers
		private static void onApplyGridColumnStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
		{
			// The signature matches the CommandBarButton click delegate, so this method can be
			// attached to a menu button. Locals are declared before the try so they are in scope
			// throughout. The method returns normally on every path and never assigns cancel.
			int resultIndex = 0;
			int[] gridColumnIndex = null;
			List<GridResultSelectCell> gridResultCells = null;
			try
			{
				// The lookup uses exact string equality between WindowName and
				// ActiveDocumentFullName. A result of -1 means no entry is registered for the
				// active window, and the click then does nothing.
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					// A null selection leaves the grid unchanged, so the handler is harmless when
					// nothing is selected.
					gridResultCells = _gridResultController[resultIndex].GetSelectedCells();
					if (gridResultCells != null)
					{
						// Several cells in one column collapse to one index. For example, cells at
						// (row 0, column 2), (row 3, column 2) and (row 1, column 5) yield [2, 5],
						// so each column is handed over once however many of its cells are
						// selected.
						gridColumnIndex = gridResultCells.Select(item => item.ColumnIndex).Distinct().ToArray();
						// The color is read from the highlight configuration at click time, so a
						// changed setting takes effect on the next click. The indexed entry is the
						// one found above; the list is indexed again rather than the entry being
						// held in a local.
						if (gridColumnIndex != null) _gridResultController[resultIndex].SetColumnsBackground(gridColumnIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
					}
				}
			}
			catch (Exception exception)
			{
				// The error is reported and swallowed here. Failures in the lookup, in reading the
				// selection or in painting all end in this one message box with the exception
				// text.
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onApplyGridColumnStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
		{
			// Same steps as marker three, differing only in the configured color, so any change to
			// lookup or selection handling must be repeated in each apply handler.
			int resultIndex = 0;
			int[] gridColumnIndex = null;
			List<GridResultSelectCell> gridResultCells = null;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					gridResultCells = _gridResultController[resultIndex].GetSelectedCells();
					if (gridResultCells != null)
					{
						// Only column positions are kept; row positions of the selected cells play
						// no part in column marking.
						gridColumnIndex = gridResultCells.Select(item => item.ColumnIndex).Distinct().ToArray();
						if (gridColumnIndex != null) _gridResultController[resultIndex].SetColumnsBackground(gridColumnIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onApplyGridColumnStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker three, with the fifth marker color.
			int resultIndex = 0;
			int[] gridColumnIndex = null;
			List<GridResultSelectCell> gridResultCells = null;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					gridResultCells = _gridResultController[resultIndex].GetSelectedCells();
					if (gridResultCells != null)
					{
						// Distinct keeps one entry per column, so the background call receives no
						// repeated indexes.
						gridColumnIndex = gridResultCells.Select(item => item.ColumnIndex).Distinct().ToArray();
						if (gridColumnIndex != null) _gridResultController[resultIndex].SetColumnsBackground(gridColumnIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onApplyGridColumnStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker three, with the sixth marker color.
			int resultIndex = 0;
			int[] gridColumnIndex = null;
			List<GridResultSelectCell> gridResultCells = null;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					gridResultCells = _gridResultController[resultIndex].GetSelectedCells();
					if (gridResultCells != null)
					{
						gridColumnIndex = gridResultCells.Select(item => item.ColumnIndex).Distinct().ToArray();
						// Painting goes through the entry matched to the active window, so grids
						// in other query windows are untouched.
						if (gridColumnIndex != null) _gridResultController[resultIndex].SetColumnsBackground(gridColumnIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onApplyGridColumnStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker three, with the seventh marker color.
			int resultIndex = 0;
			int[] gridColumnIndex = null;
			List<GridResultSelectCell> gridResultCells = null;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					// The selection is read fresh on each click, so the marker follows whatever is
					// selected at that moment.
					gridResultCells = _gridResultController[resultIndex].GetSelectedCells();
					if (gridResultCells != null)
					{
						gridColumnIndex = gridResultCells.Select(item => item.ColumnIndex).Distinct().ToArray();
						if (gridColumnIndex != null) _gridResultController[resultIndex].SetColumnsBackground(gridColumnIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onApplyGridColumnStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker three, with the eighth marker color.
			int resultIndex = 0;
			int[] gridColumnIndex = null;
			List<GridResultSelectCell> gridResultCells = null;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					gridResultCells = _gridResultController[resultIndex].GetSelectedCells();
					if (gridResultCells != null)
					{
						gridColumnIndex = gridResultCells.Select(item => item.ColumnIndex).Distinct().ToArray();
						if (gridColumnIndex != null) _gridResultController[resultIndex].SetColumnsBackground(gridColumnIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onApplyGridColumnStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker three, with the ninth marker color.
			int resultIndex = 0;
			int[] gridColumnIndex = null;
			List<GridResultSelectCell> gridResultCells = null;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					gridResultCells = _gridResultController[resultIndex].GetSelectedCells();
					if (gridResultCells != null)
					{
						gridColumnIndex = gridResultCells.Select(item => item.ColumnIndex).Distinct().ToArray();
						if (gridColumnIndex != null) _gridResultController[resultIndex].SetColumnsBackground(gridColumnIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onApplyGridColumnStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker three, with the tenth marker color.
			int resultIndex = 0;
			int[] gridColumnIndex = null;
			List<GridResultSelectCell> gridResultCells = null;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					gridResultCells = _gridResultController[resultIndex].GetSelectedCells();
					if (gridResultCells != null)
					{
						gridColumnIndex = gridResultCells.Select(item => item.ColumnIndex).Distinct().ToArray();
						// Marker ten is the highest color property used by these handlers.
						if (gridColumnIndex != null) _gridResultController[resultIndex].SetColumnsBackground(gridColumnIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		/// <summary>
		/// Remove handlers take no selection. They pass one marker color to the matched grid entry,
		/// so clearing does not depend on which cells are selected now.
		/// </summary>
		private static void onRemoveGridColumnStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
		{
			int resultIndex = 0;
			try
			{
				// If no entry matches the active window, nothing is removed and no message is
				// shown.
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					// The same configuration property as the matching apply handler is used, so
					// apply and remove for a marker pair up through that color value.
					_gridResultController[resultIndex].RemoveColumnBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
				}
			}
			catch (Exception exception)
			{
				// A failure while clearing is shown and swallowed, just as in the apply handlers.
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onRemoveGridColumnStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker one, using the second marker color.
			int resultIndex = 0;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					_gridResultController[resultIndex].RemoveColumnBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onRemoveGridColumnStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker one, using the third marker color.
			int resultIndex = 0;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					_gridResultController[resultIndex].RemoveColumnBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onRemoveGridColumnStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker one, using the fourth marker color.
			int resultIndex = 0;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					_gridResultController[resultIndex].RemoveColumnBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onRemoveGridColumnStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker one, using the fifth marker color.
			int resultIndex = 0;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					_gridResultController[resultIndex].RemoveColumnBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onRemoveGridColumnStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker one, using the sixth marker color.
			int resultIndex = 0;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					_gridResultController[resultIndex].RemoveColumnBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onRemoveGridColumnStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker one, using the seventh marker color.
			int resultIndex = 0;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					_gridResultController[resultIndex].RemoveColumnBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onRemoveGridColumnStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker one, using the eighth marker color.
			int resultIndex = 0;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					_gridResultController[resultIndex].RemoveColumnBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onRemoveGridColumnStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker one, using the ninth marker color.
			int resultIndex = 0;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					_gridResultController[resultIndex].RemoveColumnBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onRemoveGridColumnStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as marker one, using the tenth marker color.
			int resultIndex = 0;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					_gridResultController[resultIndex].RemoveColumnBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		/// <summary>
		/// Clears every marker color by calling the ten single-color removers in order. Each
		/// remover repeats the window lookup, so with no matching window all ten calls do nothing.
		/// </summary>
		private static void onRemoveAllGridColumnStyleMarkers(CommandBarButton cntrl, ref bool cancel)
		{
			try
			{
				// Each remover has its own catch. An error while clearing one color shows its own
				// message box, and the following colors are still cleared, so one click can show
				// several boxes.
				onRemoveGridColumnStyleMarkerOne(cntrl, ref cancel);
				onRemoveGridColumnStyleMarkerTwo(cntrl, ref cancel);
				onRemoveGridColumnStyleMarkerThree(cntrl, ref cancel);
				onRemoveGridColumnStyleMarkerFour(cntrl, ref cancel);
				onRemoveGridColumnStyleMarkerFive(cntrl, ref cancel);
				onRemoveGridColumnStyleMarkerSix(cntrl, ref cancel);
				onRemoveGridColumnStyleMarkerSeven(cntrl, ref cancel);
				onRemoveGridColumnStyleMarkerEight(cntrl, ref cancel);
				onRemoveGridColumnStyleMarkerNine(cntrl, ref cancel);
				onRemoveGridColumnStyleMarkerTen(cntrl, ref cancel);
			}
			catch (Exception e)
			{
				// This outer catch only sees exceptions that escape the inner handlers' own catch
				// blocks.
				MessageBox.Show
				(
					e.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		/// <summary>
		/// This is the row version of the column apply handlers. RowIndex is a long, hence the
		/// long[] local, and the indexes go to SetRowsBackground with the first marker color.
		/// </summary>
		private static void onApplyGridRowStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
		{
			int resultIndex = 0;
			long[] gridRowIndex = null;
			List<GridResultSelectCell> gridResultCells = null;
			try
			{
				// The row handlers use the same active-window lookup; with no match the click does
				// nothing.
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					gridResultCells = _gridResultController[resultIndex].GetSelectedCells();
					if (gridResultCells != null)
					{
						// Rows are collapsed the same way as columns. Cells at (row 4, column 1),
						// (row 4, column 3) and (row 7, column 1) give [4, 7], so a row with
						// several selected cells is passed once.
						gridRowIndex = gridResultCells.Select(item => item.RowIndex).Distinct().ToArray();
						// The first marker color is shared with the column marker of the same
						// number, so rows and columns marked with marker one get the same
						// configured color.
						if (gridRowIndex != null) _gridResultController[resultIndex].SetRowsBackground(gridRowIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onApplyGridRowStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as row marker one, using the second marker color.
			int resultIndex = 0;
			long[] gridRowIndex = null;
			List<GridResultSelectCell> gridResultCells = null;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					gridResultCells = _gridResultController[resultIndex].GetSelectedCells();
					if (gridResultCells != null)
					{
						gridRowIndex = gridResultCells.Select(item => item.RowIndex).Distinct().ToArray();
						// Only row positions are kept; the selected cells' columns do not affect
						// which rows are marked.
						if (gridRowIndex != null) _gridResultController[resultIndex].SetRowsBackground(gridRowIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		private static void onApplyGridRowStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
		{
			// Same flow as row marker one, using the third marker color.
			int resultIndex = 0;
			long[] gridRowIndex = null;
			List<GridResultSelectCell> gridResultCells = null;
			try
			{
				resultIndex = _gridResultController.FindIndex(item => item.WindowName == ActiveDocumentFullName);
				if (resultIndex > -1)
				{
					gridResultCells = _gridResultController[resultIndex].GetSelectedCells();
					if (gridResultCells != null)
					{
						gridRowIndex = gridResultCells.Select(item => item.RowIndex).Distinct().ToArray();
						// As in every handler here, errors from SetRowsBackground end in the catch
						// below and are shown rather than rethrown.
						if (gridRowIndex != null) _gridResultController[resultIndex].SetRowsBackground(gridRowIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show
				(
					exception.Message,
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}
		#endregion
	}
}
