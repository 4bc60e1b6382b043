/*
 * Finds the row and cell containers of a WPF DataGrid by index, then reads or changes what they
 * show: content, check state, colours, enabled state and tooltips. Each cell-level method goes
 * through GetCell, which calls GetRow and then looks for the row's cells presenter. Both lookups
 * scroll the grid when a container has not been generated yet, and then try again. GetVisualChild
 * then searches the cell's visual tree for the first CheckBox, Button or Label, and the getters
 * and setters act on that element. No state is kept between calls, and although the grid is passed
 * by ref, none of the methods reassigns it.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MireRex.SSMSTools2019.UI
{
   public class DataGridFunctions
    {      
        /// <summary>
        /// Returns the cell at position Index within an already found row, or null when the row is
        /// null or no presenter or cell container can be found. The presenter exists only once the
        /// row's template is applied, so if the first search misses, scrolling the row and column
        /// into view forces that work and the search is repeated.
        /// </summary>
        public static DataGridCell GetCell(ref DataGrid oGrid, ref DataGridRow oGridRow, int Index)
        {
            DataGridCell oDataGridCell = null;
            DataGridCellsPresenter oDataGridCellsPresenter = null;

            try
            {
                if (oGridRow != null)
                {
                    oDataGridCellsPresenter = GetVisualChild<DataGridCellsPresenter>(oGridRow);
                    if (oDataGridCellsPresenter == null)
                    {
                        // Index serves both as the column to scroll to and as the cell position,
                        // so an Index outside Columns throws here, and the exception reaches the
                        // caller.
                        oGrid.ScrollIntoView(oGridRow, oGrid.Columns[Index]);
                        oDataGridCellsPresenter = GetVisualChild<DataGridCellsPresenter>(oGridRow);
                    }

                    if (oDataGridCellsPresenter != null)
                        oDataGridCell = (DataGridCell)oDataGridCellsPresenter.ItemContainerGenerator.ContainerFromIndex(Index);
                }
             }
            catch (Exception Error)
            {
                throw Error;
            }

            return oDataGridCell;
        }

        /// <summary>
        /// Resolves the row with GetRow and then the cell with the row overload, returning null if
        /// either step produces no container.
        /// </summary>
        public static DataGridCell GetCell(ref DataGrid oGrid, int RowIndex, int ColumnIndex)
        {
            DataGridRow oGridRow = null;

            DataGridCell oDataGridCell = null;

            try
            {
                oGridRow = GetRow(ref oGrid, RowIndex);
                if (oGridRow != null)
                    oDataGridCell = GetCell(ref oGrid, ref oGridRow, ColumnIndex);
            }
            catch (Exception Error)
            {
                throw Error;
            }

            return oDataGridCell;
        }

        /// <summary>
        /// Returns the position of the first column whose header, upper-cased and trimmed, equals
        /// HeaderText treated the same way. It returns -1 when nothing matches, when there are no
        /// columns, or when any exception occurs, for example a null header or a null HeaderText.
        /// </summary>
        public static int GetCellIndex(ref DataGrid oGrid, string HeaderText)
        {
            int Index = 0;

            int oIndex = -1;

            try
            {
                // The loop stops at the first match, so duplicate headers resolve to the lowest
                // index: with headers "Id", "Name" and "Name" and a search for " name", the loop
                // sets oIndex to 1 at Index 1, and the condition then ends it.
                while (Index < oGrid.Columns.Count && oIndex == -1)
                {
                    if (oGrid.Columns[Index].Header.ToString().ToUpper().Trim() == HeaderText.ToUpper().Trim())
                        oIndex = Index;
                    Index++;
                }
            }
            catch (Exception)
            {
                oIndex = -1;            
            }
            finally
            {
                GC.ReRegisterForFinalize(Index);
            }

            return oIndex;
        }

        /// <summary>
        /// Returns the object held as the cell's Content, which is not necessarily the bound data
        /// value. When Content is null, it returns the first Button in the cell's visual tree, or
        /// null if there is none.
        /// </summary>
        public static object GetCellValue(ref DataGrid oGrid, int RowIndex, int ColumnIndex)
        {
            DataGridCell oDataGridCell = null;
            object oValue;

            oValue = null;
            try
            {
                oDataGridCell = GetCell(ref oGrid, RowIndex, ColumnIndex);

                oValue = oDataGridCell.GetValue(ContentControl.ContentProperty);

                if (oValue == null)
                    oValue = GetVisualChild<Button>(oDataGridCell);
            }
            catch (Exception Error)
            {
                throw Error;
            }

            return oValue;
        }

        /// <summary>
        /// Reads IsChecked from the first CheckBox inside the cell, and gives false when no cell
        /// container is found. A missing CheckBox or a null IsChecked makes this throw, and that
        /// exception reaches the caller.
        /// </summary>
        public static bool GetDataGridCheckBoxCellValue(ref DataGrid oGrid, int RowIndex, int ColumnIndex)
        {
            DataGridCell oDataGridCell = null;

            CheckBox oCheckBox;

            bool Selected = false;

            try
            {
                oDataGridCell = GetCell(ref oGrid, RowIndex, ColumnIndex);
                if (oDataGridCell != null)
                {
                    oCheckBox = GetVisualChild<CheckBox>(oDataGridCell);
                    Selected = oCheckBox.IsChecked.Value;
                }
            }
            catch (Exception Error)
            {
                throw Error;
            }

            return Selected;
        }
        
        /// <summary>
        /// ContainerFromIndex returns null for rows that have not been generated. UpdateLayout
        /// flushes pending layout, and scrolling to the item makes the grid generate its row before
        /// the second lookup. An Index outside Items throws. Scrolling also moves the visible
        /// position of the grid as a side effect.
        /// </summary>
        public static DataGridRow GetRow(ref DataGrid oGrid, int Index)
        {
            DataGridRow oGridRow = null;
            try
            {
                oGridRow = (DataGridRow)oGrid.ItemContainerGenerator.ContainerFromIndex(Index);
                if (oGridRow == null)
                {
                    oGrid.UpdateLayout();
                    oGrid.ScrollIntoView(oGrid.Items[Index]);
                    oGridRow = (DataGridRow)oGrid.ItemContainerGenerator.ContainerFromIndex(Index);
                }
            }
            catch (Exception Error)
            {
                throw Error;
            }

            return oGridRow;
        }

        /// <summary>
        /// Replaces whatever the column put in the cell's Content with the plain string.
        /// </summary>
        public static void SetCellText(ref DataGrid oGrid, int RowIndex, int ColumnIndex, string Value)
        {
            DataGridCell oDataGridCell = null;

            try
            {
                oDataGridCell = GetCell(ref oGrid, RowIndex, ColumnIndex);
                oDataGridCell.SetValue(ContentControl.ContentProperty, Value);
            }
            catch (Exception Error)
            {
                throw Error;
            }
        }

        /// <summary>
        /// When the cell holds a Label, the Label's own Foreground is set. Otherwise the brush is
        /// set on the cell itself.
        /// </summary>
        public static void SetCellForeground(ref DataGrid oGrid, int RowIndex, int ColumnIndex, System.Windows.Media.Color Value)
        {
            DataGridCell oDataGridCell = null;
            Label oLabel = null;

            try
            {
               oDataGridCell = GetCell(ref oGrid, RowIndex, ColumnIndex);

               oLabel = GetVisualChild<Label>(oDataGridCell);

               if (oLabel == null)
               {
                   oDataGridCell.SetValue(Control.ForegroundProperty, new SolidColorBrush(Value));
               }
               else 
               {
                  oLabel.Foreground = new SolidColorBrush(Value);
               }  
            }
            catch (Exception Error)
            {
                throw Error;
            }
        }

        /// <summary>
        /// Paints a vertical gradient, with ValueOne at the top edge and ValueTwo at the bottom. It
        /// is applied only to the first Label found inside the cell, not to the cell itself.
        /// </summary>
        public static void SetCellBackground(ref DataGrid oGrid, 
                                             int RowIndex, 
                                             int ColumnIndex, 
                                             System.Windows.Media.Color ValueOne, 
                                             System.Windows.Media.Color ValueTwo)
        {
            DataGridCell oDataGridCell = null;
            GradientStopCollection oGradientStopCollection = null;
            LinearGradientBrush oLinearGradientBrush = null;
            Label oLabel = null;

            try
            {
                oDataGridCell = GetCell(ref oGrid, RowIndex, ColumnIndex);

                oGradientStopCollection = new GradientStopCollection(2);
                oGradientStopCollection.Add(new GradientStop(ValueOne, 0));
                oGradientStopCollection.Add(new GradientStop(ValueTwo, 1));

                oLinearGradientBrush = new LinearGradientBrush();
                // StartPoint (0.5, 0) and EndPoint (0.5, 1) run from top centre to bottom centre
                // in relative coordinates, so the blend changes only with height.
                oLinearGradientBrush.StartPoint = new Point(0.5, 0);
                oLinearGradientBrush.EndPoint = new Point(0.5, 1);
                oLinearGradientBrush.GradientStops = oGradientStopCollection;

                oLabel = GetVisualChild<Label>(oDataGridCell);
                oLabel.Background = oLinearGradientBrush;
            }
            catch (Exception Error)
            {
                throw Error;
            }
        }

        /// <summary>
        /// Sets IsEnabled on the whole cell, which WPF carries down to every element inside it.
        /// Nothing changes when no cell container is found.
        /// </summary>
        public static void SetCellAvailability(ref DataGrid oGrid, int RowIndex, int ColumnIndex, bool IsEnabled)
        {
            DataGridCell oDataGridCell = null;

            try
            {
                oDataGridCell = GetCell(ref oGrid, RowIndex, ColumnIndex);

                if (oDataGridCell != null)
                    oDataGridCell.SetValue(UIElement.IsEnabledProperty, IsEnabled);
            }
            catch (Exception Error)
            {
                throw Error;
            }
        }

         /// <summary>
         /// Only the first Button found depth-first is changed. A missing cell or button leaves
         /// everything as it was.
         /// </summary>
         public static void SetCellButtonAvailability(ref DataGrid oGrid, int RowIndex, int ColumnIndex, bool IsEnabled)
        {
            DataGridCell oDataGridCell = null;
            
            Button oButton;

            try
            {
                oDataGridCell = GetCell(ref oGrid, RowIndex, ColumnIndex);

                if (oDataGridCell != null)
                {
                    oButton = GetVisualChild<Button>(oDataGridCell);
                    if (oButton != null)
                        oButton.IsEnabled = IsEnabled;
                } 
            }
            catch (Exception Error)
            {
                throw Error;
            }
        }

        /// <summary>
        /// Sets the check state on the first CheckBox inside the cell, if the cell container
        /// exists.
        /// </summary>
        public static void SetDataGridCheckBoxCellValue(ref DataGrid oGrid, int RowIndex, int ColumnIndex, bool IsChecked)
        {
            DataGridCell oDataGridCell = null;
            
            CheckBox oCheckBox;

            try
            {
                oDataGridCell = GetCell(ref oGrid, RowIndex, ColumnIndex);
                
                if (oDataGridCell != null)
                {
                    oCheckBox = GetVisualChild<CheckBox>(oDataGridCell);
                    oCheckBox.IsChecked = IsChecked;
                }
            }
            catch (Exception Error)
            {
                throw Error;
            }
        }

        /// <summary>
        /// Sets a new solid brush as the row's Background, and does nothing when no row container
        /// is produced.
        /// </summary>
        public static void SetRowBackground(ref DataGrid oGrid, int RowIndex, System.Windows.Media.Color Value)
        {
            DataGridRow GridRow = null;
            try
            {
                GridRow = GetRow(ref oGrid, RowIndex);
                if (GridRow != null)
                    GridRow.SetValue(Control.BackgroundProperty, new SolidColorBrush(Value));
            }
            catch (Exception Error)
            {
                throw Error;
            }
        }

        /// <summary>
        /// Sets the string as the row's tooltip, and does nothing when no row container is
        /// produced.
        /// </summary>
        public static void SetRowToolTip(ref DataGrid oGrid, int RowIndex, string ToolTip)
        {
            DataGridRow GridRow = null;
            try
            {
                GridRow = GetRow(ref oGrid, RowIndex);
                if (GridRow != null)
                    GridRow.SetValue(FrameworkElement.ToolTipProperty, ToolTip);
            }
            catch (Exception Error)
            {
                throw Error;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search: each child is tested against T, then searched
        /// recursively, before the next sibling is visited. It returns the first match, or null
        /// when none is found. For example, with cell, Border, ContentPresenter and CheckBox nested
        /// in turn, each level misses until the CheckBox, and the loops end as Child becomes
        /// non-null.
        /// </summary>
        private static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T Child;
            Child = default(T);
            int numVisuals = 0;
            int j = 0;
            Visual childVisual = null;


            // Elements whose template has not been applied report zero children, which is why the
            // callers make the grid generate containers before searching.
            numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            while ((j < numVisuals) && (Child == null))
            {
                childVisual = (Visual)VisualTreeHelper.GetChild(parent, j);
                Child = childVisual as T;
                if (Child == null)
                    Child = GetVisualChild<T>(childVisual);
                j++;
            }
            return Child;
        }

    }
}
