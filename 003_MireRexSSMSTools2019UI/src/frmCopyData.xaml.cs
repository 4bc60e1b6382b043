/*
 * A modal window that copies data for a database or a single table. The constructor stores a
 * connection string, a database, a table schema and name, and a set of SQL script texts, then
 * passes them all to a frmCopyDataMVVM view model that becomes the DataContext. Tables, indexes,
 * foreign keys, check constraints and status pages share that view model. The tables page holds
 * references to the other four, and the indexes, foreign keys and check constraints pages each
 * hold the tables page back. StartWindow shows the dialog, OnLoad puts the tables page in the
 * frame, and OnClosing disposes the shared view model.
 */
using Microsoft.VisualStudio.Shell;
using MireRex.SSMSTools2019.UI.Support;
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2019.UI
{
	/// <summary>
	/// Interaction logic for frmCopyData.xaml
	/// </summary>
	public partial class frmCopyData : Window
	{
		/// <summary>
		/// Set only by StartWindow, just before the dialog is shown.
		/// </summary>
		Package _package = null;
		pgCopyDataTables _tablesPage = null;
		pgCopyDataIndexes _indexesPage = null;
		pgCopyDataForeignKeys _foreignKeysPage = null;
		pgCopyDataCheckConstraints _checkConstraintsPage = null;
		pgCopyDataStatus _statusPage = null;

        /// <summary>
        /// The constructor copies these values unchanged and forwards them in the same order to
        /// frmCopyDataMVVM. The database, schema and table name also decide the window title.
        /// </summary>
        string _connectionString = null;
        string _database = null;
        string _tableSchema = null;
		string _tableName = null;
		string _schemaScript = null;
        string _typeScript = null;
        string _assemblyScript = null;
        string _dataTypeAssemblyScript = null;
		string _tablesSelectScript = null;
        string _indexesSelectScript = null;
        string _foreignKeysSelectScript = null;
        string _tablesColumnsSelectScript = null;
        string _indexesColumnsSelectScript = null;
        string _foreignKeysColumnsSelectScript = null;
        string _primaryKeySelectScript = null;
		string _tableFunctionDependenciesScript = null;
		string _checkConstraintsScript = null;

        public frmCopyData
        (
			System.Drawing.Icon Icon,
			
			string ConnectionString, 
			string Database, 
			string TableSchema,
			string TableName,
			string SchemaScript, 
			string TypeScript, 
			string AssemblyScript, 
			string DataTypeAssemblyScript, 
			string TablesSelectScript, 
			string IndexesSelectScript, 
			string ForeignKeysSelectScript, 
			string TablesColumnsSelectScript, 
			string IndexesColumnsSelectScript, 
			string ForeignKeysColumnsSelectScript, 
			string PrimaryKeySelectScript, 
			string TableFunctionDependenciesScript,
			string CheckConstraintsScript
        )
        {
            InitializeComponent();

			this.Icon = IconConverter.ConvertToImageSorce(Icon);

            _connectionString = ConnectionString;
            _database = Database;
            _tableSchema = TableSchema;
            _tableName = TableName;
            _schemaScript = SchemaScript;
            _typeScript = TypeScript;
            _assemblyScript = AssemblyScript;
            _dataTypeAssemblyScript = DataTypeAssemblyScript;
            _tablesSelectScript = TablesSelectScript;
            _indexesSelectScript = IndexesSelectScript;
            _foreignKeysSelectScript = ForeignKeysSelectScript;
            _tablesColumnsSelectScript = TablesColumnsSelectScript;
            _indexesColumnsSelectScript = IndexesColumnsSelectScript;
            _foreignKeysColumnsSelectScript = ForeignKeysColumnsSelectScript;
            _primaryKeySelectScript = PrimaryKeySelectScript;
			_tableFunctionDependenciesScript = TableFunctionDependenciesScript;
			_checkConstraintsScript = CheckConstraintsScript;
            
			// The view model has to exist before any page is created, because each page
			// constructor below is handed this.DataContext.
			this.DataContext = new frmCopyDataMVVM(_connectionString, _database, _tableSchema, _tableName, _schemaScript, _typeScript, _assemblyScript, _dataTypeAssemblyScript, _tablesSelectScript, _indexesSelectScript, _foreignKeysSelectScript, _tablesColumnsSelectScript, _indexesColumnsSelectScript, _foreignKeysColumnsSelectScript, _primaryKeySelectScript, _tableFunctionDependenciesScript, _checkConstraintsScript);

			_tablesPage = new pgCopyDataTables(this.DataContext);
			_tablesPage.Owner = this;

			// The indexes, foreign keys and check constraints pages are built with the tables
			// page, and the tables page is then given each of them. This makes a two-way link per
			// page.
			_indexesPage = new pgCopyDataIndexes(this.DataContext, _tablesPage);
			_indexesPage.Owner = this;
			_tablesPage.IndexesPage = _indexesPage;

			_foreignKeysPage = new pgCopyDataForeignKeys(this.DataContext, _tablesPage);
			_foreignKeysPage.Owner = this;
			_tablesPage.ForeignKeysPage = _foreignKeysPage;
			
			_checkConstraintsPage = new pgCopyDataCheckConstraints(this.DataContext, _tablesPage);
			_checkConstraintsPage.Owner = this;
			_tablesPage.CheckConstraintsPage = _checkConstraintsPage;

			// Only the tables page receives the status page, and unlike the other pages it is
			// given no Owner.
			_statusPage = new pgCopyDataStatus(this.DataContext);
			_tablesPage.StatusPage = _statusPage;

			// The title needs both schema and table. For example, schema "dbo" and table "Orders"
			// give "Copy Data: [dbo].[Orders]". A table name with an empty schema falls through to
			// the database title, or to plain "Copy Data" if there is no database either.
			if (!String.IsNullOrEmpty(_tableSchema) && !String.IsNullOrEmpty(_tableName))
			{
				this.Title = $"Copy Data: [{_tableSchema}].[{_tableName}]";
			}
			else
			{
				if (!String.IsNullOrEmpty(_database))
				{
					this.Title = $"Copy Data: [{_database}]";
				}
				else
				{
					this.Title = $"Copy Data";
				}
			}
        }

        #region Public Properties

		/// <summary>
		/// Exposes the frame whose Content OnLoad sets to the tables page.
		/// </summary>
		public Frame FormFrame
		{
			get
			{
				return this.frmMain;
			}
			set
			{
				this.frmMain = value;
			}
		}

		public pgCopyDataTables TablesPage
		{
			get
			{
				return _tablesPage;
			}
			set
			{
				_tablesPage = value;
			}
		}

        #endregion

        #region Private Properties

		/// <summary>
		/// This cast throws InvalidCastException if DataContext has been replaced by anything other
		/// than a frmCopyDataMVVM.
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

		#endregion

		#region Public Methods

		/// <summary>
		/// Replaces the icon set in the constructor. ShowDialog blocks the caller until the window
		/// closes.
		/// </summary>
		public void StartWindow(Package Package, System.Drawing.Icon Icon)
		{

			_package = Package;
			this.Icon = IconConverter.ConvertToImageSorce(Icon);

			ShowDialog();
		}

		#endregion

		#region Private Methods

		private void OnLoad(object sender, RoutedEventArgs e)
		{
			try
			{
				// The tables page is placed in the frame before the warning appears, so it is
				// visible behind the message box, which is owned by this window.
				this.frmMain.Content = _tablesPage;

                MessageBox.Show(this, "This is a tool for Develop Environment ONLY, it should NEVER be used as a backup.\r\nNEVER USE THIS AS A BACKUP TOOL!!!!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
			catch (Exception ex)
			{
				throw ex;
			}
		}

		private void OnClosing(object sender, CancelEventArgs e)
		{
            try
            {
				// The view model shared by every page is disposed here. Nothing in this handler
				// sets e.Cancel, so the close always proceeds unless Dispose throws.
				this.MVVMData.Dispose();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

		#endregion
	}
}
