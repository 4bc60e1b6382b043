/*
 * A modal, read-only window describing one table: header labels, columns, primary key, foreign
 * keys, check constraints, indexes with their columns, and triggers. StartWindow opens one
 * SqlConnection, runs each caller-supplied script through TIReader.Run with the schema and table,
 * and fills the controls before showing the window. Index columns are grouped by index name once,
 * so choosing an index only looks up the matching list. If any query fails, an error is shown and
 * the window is never opened.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell;

using MireRex.SSMSTools2019.UI.TableInformationModel;
using Icon = System.Drawing.Icon;
using IconConverter = MireRex.SSMSTools2019.UI.Support.IconConverter;

namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// Interaction logic for frmTableInformation.xaml
    /// </summary>
    public partial class frmTableInformation : Window
    {
        #region Class Variables
        private Package _package = null;
        /// <summary>
        /// Keyed by index name; null until StartWindow's queries succeed.
        /// </summary>
        private Dictionary<string, List<TIIndexesColumns>> _indexesColumns = null;
        #endregion Class Variables

        public frmTableInformation() : base()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs each script for the schema and table on one connection, fills the lists and
        /// blocks until the window closes. An error is shown and the window is not opened.
        /// </summary>
        public void StartWindow(Package Package, Icon Icon, string ConnectionString, string Schema, string Table,
                                string MainTableInformation, string TableInformationColumns,
                                string TableInformationPrimaryKey, string TableInformationForeignKeys,
                                string TableInformationCheckConstraints, string TableInformationIndexes,
                                string TableInformationIndexesColumns, string TableInformationTriggers)
        {
            _package = Package;
            this.Icon = IconConverter.ConvertToImageSorce(Icon);
            try
            {
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    connection.Open();
                    // Each returned row overwrites the labels, so the last row wins; with no rows
                    // the labels and title stay as designed.
                    foreach (TIMainTable main in TIReader.Run<TIMainTable>(connection, MainTableInformation, Schema, Table))
                    {
                        this.Title = "Table Information - [" + main.SchemaName + "].[" + main.TableName + "]";
                        lblSchemaName.Content = main.SchemaName;
                        lblTableName.Content = main.TableName;
                        lblCreateDate.Content = main.CreateDate.ToString();
                        lblModifyDate.Content = main.ModifyDate.ToString();
                        // "N0" shows a count such as 1234567 with group separators and no
                        // decimals, for example "1,234,567" in an English culture.
                        lblRowCount.Content = main.RowCount.ToString("N0");
                    }
                    // The scripts run in this order on the same open connection; a failure in any
                    // of them skips the rest and the window.
                    dgColumns.ItemsSource = TIReader.Run<TIColumns>(connection, TableInformationColumns, Schema, Table);
                    dgPrimaryKey.ItemsSource = TIReader.Run<TIPrimaryKey>(connection, TableInformationPrimaryKey, Schema, Table);
                    dgForeignKeys.ItemsSource = TIReader.Run<TIForeignKeys>(connection, TableInformationForeignKeys, Schema, Table);
                    dgCheckConstraints.ItemsSource = TIReader.Run<TICheckConstraints>(connection, TableInformationCheckConstraints, Schema, Table);
                    dgIndexes.ItemsSource = TIReader.Run<TIIndexes>(connection, TableInformationIndexes, Schema, Table);
                    // Grouping happens here, while the connection is open, so
                    // OnIndexSelectionChanged never queries the database.
                    _indexesColumns = TIReader.GroupByIndex(TIReader.Run<TIIndexesColumns>(connection, TableInformationIndexesColumns, Schema, Table));
                    dgTriggers.ItemsSource = TIReader.Run<TITriggers>(connection, TableInformationTriggers, Schema, Table);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.ShowDialog();
        }

        /// <summary>
        /// Shows the columns of the selected index.
        /// </summary>
        private void OnIndexSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<TIIndexesColumns> columns = null;
            TIIndexes index = dgIndexes.SelectedItem as TIIndexes;

            // A null IndexName is looked up as "" because a Dictionary key cannot be null; a miss
            // leaves columns null.
            if (index != null && _indexesColumns != null)
                _indexesColumns.TryGetValue(index.IndexName ?? "", out columns);
            // A null source clears the grid when no index is selected or no group matches.
            dgIndexesColumns.ItemsSource = columns;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
