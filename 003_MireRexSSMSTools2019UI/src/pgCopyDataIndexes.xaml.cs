/*
 * Fills a data grid with the view model's current index list on load and lets a header checkbox
 * select or clear every index through the view model. Finish places the main tables page back into
 * the owning form's frame. The page needs its DataContext, its main page and its Owner before
 * these handlers run.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// Lógica de interacción para pgCopyDataIndexes.xaml
    /// </summary>
    public partial class pgCopyDataIndexes : Page
    {
        private frmCopyData _owner = null;
        private pgCopyDataTables _mainPage = null;

        public pgCopyDataIndexes()
        {
            InitializeComponent();

        }

        public pgCopyDataIndexes(object DataContext) : this()
        {
            this.DataContext = DataContext;
        }

        public pgCopyDataIndexes(object DataContext, pgCopyDataTables MainPage) : this(DataContext)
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
        /// Casts DataContext to the copy-data view model. It throws if another type was passed to
        /// the constructor.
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
                // Swaps the owner's frame content back to the stored tables page, and fails with a
                // null Owner.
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
                // Rebound on each load, so the grid reflects the view model's list at that moment.
                dgIndexes.ItemsSource = MVVMData.CurrentIndexesList;
                dgIndexes.Items.Refresh();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnSelectAllCurrentIndexes(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ends the cell edit and then the row edit, so an unfinished checkbox edit lands
                // in its item before the select-all.
                dgIndexes.CommitEdit();
                dgIndexes.CommitEdit();

                // If IsChecked is null the cast throws, and the catch leaves the list and the grid
                // unchanged.
                MVVMData.SelectAllCurrentIndexes((bool)((CheckBox)sender).IsChecked);

                dgIndexes.Items.Refresh();
            }
            catch (Exception) { }
        }
    }
}
