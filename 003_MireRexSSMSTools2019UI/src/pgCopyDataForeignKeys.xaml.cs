/*
 * Shows the view model's current foreign-key list in a data grid, with a header checkbox that
 * selects or clears all of the keys through the view model. The Finish button returns the owner
 * form's frame to the tables page it was given. The view model and main page come in through the
 * constructor, and Owner must be assigned before Finish.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// Lógica de interacción para pgCopyDataForeignKeys.xaml
    /// </summary>
    public partial class pgCopyDataForeignKeys : Page
    {
        private frmCopyData _owner = null;
        private pgCopyDataTables _mainPage = null;

        public pgCopyDataForeignKeys()
        {
            InitializeComponent();

        }

        public pgCopyDataForeignKeys(object DataContext) : this()
        {
            this.DataContext = DataContext;
        }

        public pgCopyDataForeignKeys(object DataContext, pgCopyDataTables MainPage) : this(DataContext)
        {
            _mainPage = MainPage;
        }

        public frmCopyData Owner
        {
            get
            {
                return _owner;
            }

            set
            {
                _owner = value;
            }
        }

        /// <summary>
        /// Typed view of DataContext. A DataContext that is not the copy-data view model makes each
        /// use of this cast throw.
        /// </summary>
        private frmCopyDataMVVM MVVMData
        {
            get
            {
                return (frmCopyDataMVVM)this.DataContext;
            }

            set
            {
                this.DataContext = value;
            }
        }

        private void OnFinishClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is the same pgCopyDataTables object passed to the constructor, not a new
                // page.
                Owner.FormFrame.Content = _mainPage;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            try
            {
                // ItemsSource is set again on every Loaded event, so coming back to this page
                // shows whatever list the view model holds then.
                dgForeignKeys.ItemsSource = MVVMData.CurrentForeignKeysList;
                dgForeignKeys.Items.Refresh();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnSelectAllCurrentForeignKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                // Two calls commit first the cell edit and then the row edit, so any checkbox
                // still being edited is saved before the whole list is changed.
                dgForeignKeys.CommitEdit();
                dgForeignKeys.CommitEdit();

                // The nullable IsChecked is cast to bool. An indeterminate state throws, and the
                // empty catch swallows the error.
                MVVMData.SelectAllCurrentForeignKeys((bool)((CheckBox)sender).IsChecked);

                dgForeignKeys.Items.Refresh();
            }
            catch (Exception) { }
        }
    }
}
