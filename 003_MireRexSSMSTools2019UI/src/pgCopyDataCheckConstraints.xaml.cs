/*
 * Fills a data grid with the view model's current check-constraint list when the page loads. A
 * header checkbox selects or clears all rows through the view model, and Finish puts the tables
 * page back into the owning form's frame. The creator passes the view model and the main page to
 * the constructor and sets Owner before Finish is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// Lógica de interacción para pgCopyDataCheckConstraints.xaml
    /// </summary>
    public partial class pgCopyDataCheckConstraints : Page
    {
        private frmCopyData _owner = null;
        private pgCopyDataTables _mainPage = null;

        public pgCopyDataCheckConstraints()
        {
            InitializeComponent();

        }

        public pgCopyDataCheckConstraints(object DataContext) : this()
        {
            this.DataContext = DataContext;
        }

        public pgCopyDataCheckConstraints(object DataContext, pgCopyDataTables MainPage) : this(DataContext)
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
        /// The DataContext is cast to the shared view model, so any other DataContext type makes
        /// the handlers throw.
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
                // Goes back by reusing the same tables page instance, which keeps that page's
                // state. A null Owner throws here.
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
                dgCheckConstraints.ItemsSource = MVVMData.CurrentCheckConstraintsList;
                dgCheckConstraints.Items.Refresh();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnSelectAllCurrentCheckConstraints(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first call ends the cell edit and the second ends the row edit, so a pending
                // checkbox change reaches its item before the select-all writes over the list.
                dgCheckConstraints.CommitEdit();
                dgCheckConstraints.CommitEdit();

                // A null IsChecked makes the cast throw, and the empty catch then skips both the
                // select-all and the refresh.
                MVVMData.SelectAllCurrentCheckConstraints((bool)((CheckBox)sender).IsChecked);

                dgCheckConstraints.Items.Refresh();
            }
            catch (Exception) { }
        }
    }
}
