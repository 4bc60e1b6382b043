/*
 * Code-behind for a WPF page whose data context is a frmPasteDataMVVM view-model. The page keeps
 * no state of its own and reaches the view-model through the MVVMData property. Three "Specified"
 * handlers disable the import and cancel buttons, have the view-model load the check constraints,
 * foreign keys or indexes of the table selected in dgTables, and then ask it to move to the
 * matching page. Six select-all handlers pass a header check box's state to the view-model and
 * redraw the grid, silently ignoring any error.
 */
#pragma warning disable CS0219

using MireRex.SSMSTools2019.SaveFiles.Data;

using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2019.UI
{
    public partial class pgPasteDataTables : Page
    {
        //---------------------------------------------------------------------------------------------------------
        //Constructor.
        public pgPasteDataTables()
        {
            InitializeComponent();
        }

        //---------------------------------------------------------------------------------------------------------
        //Used to set the DataContext from outside.
        public pgPasteDataTables(object DataContext)
            : this()
        {
            // The parameter shadows the DataContext property, so this.DataContext is needed to set
            // the page's property rather than reassign the argument.
            this.DataContext = DataContext;
        }

        //---------------------------------------------------------------------------------------------------------
        private frmPasteDataMVVM MVVMData
        {
            get
            {
                // A direct cast: a data context of any other type throws InvalidCastException. A
                // null one yields null, so the first member access in a handler throws
                // NullReferenceException.
                return (frmPasteDataMVVM)this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        //click event for the "Specified" button for the check constraints.
        private void OnSpecifiedCheckConstraintsClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MVVMData.IsImportButtonEnabled = false;
                MVVMData.IsCancelButtonEnabled = false;
                // SelectedItem must be a CopyTables row. With no selection, the cast of null
                // succeeds but reading TableSchemaID throws NullReferenceException, which the
                // catch passes on to the caller. The schema ID and table ID together pick the
                // table whose items are loaded.
                MVVMData.GetReferenciedCheckConstraints(((SaveFiles.Data.CopyTables)(this.dgTables.SelectedItem)).TableSchemaID,
                                                        ((SaveFiles.Data.CopyTables)(this.dgTables.SelectedItem)).TableID);
                MVVMData.MoveToCheckContraintPage();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        //click event for the "Specified" button for the foreign keys.
        private void OnSpecifiedForeignKeysClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MVVMData.IsImportButtonEnabled = false;
                MVVMData.IsCancelButtonEnabled = false;
                MVVMData.GetReferenciedForeignKeys(((SaveFiles.Data.CopyTables)(this.dgTables.SelectedItem)).TableSchemaID,
                                                   ((SaveFiles.Data.CopyTables)(this.dgTables.SelectedItem)).TableID);
                // Same order as the check constraint handler: the button flags, then the lookup by
                // schema ID and table ID, then the page move.
                MVVMData.MoveToForeignKeysPage();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        //click event for the "Specified" button for the indexes.
        private void OnSpecifiedIndexesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MVVMData.IsImportButtonEnabled = false;
                MVVMData.IsCancelButtonEnabled = false;
                MVVMData.GetReferenciedIndex(((SaveFiles.Data.CopyTables)(this.dgTables.SelectedItem)).TableSchemaID,
                                             ((SaveFiles.Data.CopyTables)(this.dgTables.SelectedItem)).TableID);
                MVVMData.MoveToIndexesPage();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        private void OnSelectAllIndexes(object sender, RoutedEventArgs e)
        {
            try
            {
                // DataGrid.CommitEdit with no arguments commits one level at a time: the first
                // call ends a pending cell edit and the second ends the row edit. Both are needed
                // so that a value still being edited reaches its bound item before the view-model
                // changes every row.
                this.dgTables.CommitEdit();
                this.dgTables.CommitEdit();

                //select/deselect all indexes.
                MVVMData.SelectAllIndexes(((CheckBox)sender).IsChecked.Value);

                // Items.Refresh rebuilds the grid's view from its items, so rows changed by the
                // view-model are drawn with their new values.
                this.dgTables.Items.Refresh();
            }
            catch (Exception)
            {
                // Any exception ends the handler quietly. That includes InvalidOperationException
                // from IsChecked.Value when the check box is in its indeterminate state (IsChecked
                // null), in which case no row is changed and the grid is not refreshed.
                return;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        private void OnSelectAllForeignKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same double commit as in OnSelectAllIndexes, for the same reason.
                this.dgTables.CommitEdit();
                this.dgTables.CommitEdit();

                //select/deselect all foreign keys.
                MVVMData.SelectAllForeignKeys(((CheckBox)sender).IsChecked.Value);

                this.dgTables.Items.Refresh();
            }
            catch (Exception)
            {
                return;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        private void OnSelectAllCheckConstraints(object sender, RoutedEventArgs e)
        {
            try
            {
                this.dgTables.CommitEdit();
                this.dgTables.CommitEdit();

                //select/deselect all check constraints.
                MVVMData.SelectAllCheckConstraints(((CheckBox)sender).IsChecked.Value);

                this.dgTables.Items.Refresh();
            }
            catch (Exception)
            {
                return;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        private void OnSelectAllInserts(object sender, RoutedEventArgs e)
        {
            try
            {
                this.dgTables.CommitEdit();
                this.dgTables.CommitEdit();

                //select/deselect all data to be inserted.
                MVVMData.SelectAllInserts(((CheckBox)sender).IsChecked.Value);

                this.dgTables.Items.Refresh();
            }
            catch (Exception)
            {
                return;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        private void OnSelectAllUpdates(object sender, RoutedEventArgs e)
        {
            try
            {
                this.dgTables.CommitEdit();
                this.dgTables.CommitEdit();

                //select/deselect all data to be updated.
                MVVMData.SelectAllUpdates(((CheckBox)sender).IsChecked.Value);

                this.dgTables.Items.Refresh();
            }
            catch (Exception)
            {
                return;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        private void OnSelectAllDeletes(object sender, RoutedEventArgs e)
        {
            try
            {
                this.dgTables.CommitEdit();
                this.dgTables.CommitEdit();

                //select/deselect all data to be deleted.
                MVVMData.SelectAllDeletes(((CheckBox)sender).IsChecked.Value);

                this.dgTables.Items.Refresh();
            }
            catch (Exception)
            {
                return;
            }
        }

    }
}
