/*
 * A modal window that pastes data from a copy file into a database. The constructor stores the
 * connection data and the SQL scripts and builds a frmPasteDataMVVM as DataContext, passing it the
 * window itself. It then creates the six pages, hands them to the view model and sets the title.
 * The user picks a file, Load reads it through the view model and enables Import on success, and
 * Import runs the paste. The window exposes its frame and the enabled state of Import and Cancel
 * through public properties, and every close disposes the view model.
 */
using Microsoft.VisualStudio.Shell;
using MireRex.SSMSTools2019.UI.Support;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2019.UI
{
	/// <summary>
	/// Interaction logic for frmPasteData.xaml
	/// </summary>
	public partial class frmPasteData : Window
	{
		Package _package = null;
		/// <summary>
		/// The pages are kept in fields for the window's lifetime once handed to the view model.
		/// </summary>
		pgPasteDataLoadingStatus _loadingStatusPage = null;
		pgPasteDataTables _tablesPage = null;
		pgPasteDataIndexes _indexesPage = null;
		pgPasteDataForeignKeys _foreignKeysPage = null;
		pgPasteDataCheckConstraints _checkConstraintsPage = null;
		pgPasteDataImportingStatus _importingStatusPage = null;

		string _connectionString = null;
		string _serverName = null;
		string _databaseName = null;
		string _collationDiscoveryScript = null;
		string _createPrimaryKeyScript = null;
		string _createAssemblyScript = null;
		string _tableOrderDiscoveryScript = null;
		string _createForeignKeyScript = null;
		string _createIndexScript = null;
		string _checkForeignKeyTablesScript = null;
		string _checkForeignKeyColumnsScript = null;
		string _createCheckConstraintScript = null;

		public frmPasteData
		(
			System.Drawing.Icon Icon,

			string ConnectionString,
			string ServerName,
			string DatabaseName,
			string CollationDiscoveryScript,
			string CreatePrimaryKeyScript,
			string CreateAssemblyScript,
			string TableOrderDiscoveryScript,
			string CreateForeignKeyScript,
			string CreateIndexScript,
			string CheckForeignKeyTablesScript,
			string CheckForeignKeyColumnsScript,
			string CreateCheckConstraintScript
		)
		{
			InitializeComponent();

			// The icon is set here and again by StartWindow, so the window has one even if shown
			// another way.
			this.Icon = IconConverter.ConvertToImageSorce(Icon);

			_connectionString = ConnectionString;
			_serverName = ServerName;
			_databaseName = DatabaseName;
			_collationDiscoveryScript = CollationDiscoveryScript;
			_createPrimaryKeyScript = CreatePrimaryKeyScript;
			_createAssemblyScript = CreateAssemblyScript;
			_tableOrderDiscoveryScript = TableOrderDiscoveryScript;
			_createForeignKeyScript = CreateForeignKeyScript;
			_createIndexScript = CreateIndexScript;
			_checkForeignKeyTablesScript = CheckForeignKeyTablesScript;
			_checkForeignKeyColumnsScript = CheckForeignKeyColumnsScript;
			_createCheckConstraintScript = CreateCheckConstraintScript;

			// The view model is built before any page, because the pages receive this DataContext.
			this.DataContext = new frmPasteDataMVVM(this, _connectionString, _collationDiscoveryScript, _createPrimaryKeyScript, _createAssemblyScript, _tableOrderDiscoveryScript, _createForeignKeyScript, _createIndexScript, _checkForeignKeyTablesScript, _checkForeignKeyColumnsScript, _createCheckConstraintScript);

			// The view model only reads the pages, so each one is handed to it here.
			_loadingStatusPage = new pgPasteDataLoadingStatus();
			MVVMData.LoadingStatusPage = _loadingStatusPage;

			// The pages that show data get the view model as DataContext; the two status pages are
			// created without it.
			_tablesPage = new pgPasteDataTables(this.DataContext);
			MVVMData.TablesPage = _tablesPage;

			_indexesPage = new pgPasteDataIndexes(this.DataContext);
			MVVMData.IndexesPage = _indexesPage;

			_foreignKeysPage = new pgPasteDataForeignKeys(this.DataContext);
			MVVMData.ForeignKeysPage = _foreignKeysPage;

			_checkConstraintsPage = new pgPasteDataCheckConstraints(this.DataContext);
			MVVMData.CheckConstraintsPage = _checkConstraintsPage;

			_importingStatusPage = new pgPasteDataImportingStatus();
			MVVMData.ImportingStatusPage = _importingStatusPage;

			// The title names the target database only when both server and database are non-empty;
			// otherwise it falls back to the database, then to a bare "Paste Data".
			if (!String.IsNullOrEmpty(_serverName) && !String.IsNullOrEmpty(_databaseName))
			{
				// Server "SRV1" and database "Sales" give "Paste Data: [SRV1].[Sales]"; with no
				// server the title is "Paste Data: [Sales]".
				this.Title = $"Paste Data: [{_serverName}].[{_databaseName}]";
			}
			else
			{
				if (!String.IsNullOrEmpty(_databaseName))
				{
					this.Title = $"Paste Data: [{_databaseName}]";
				}
				else
				{
					this.Title = $"Paste Data";
				}
			}
		}

		#region Public Properties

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

		/// <summary>
		/// Exposes btnImport's enabled state to code holding the window, such as the view model it
		/// was given.
		/// </summary>
		public bool IsImportButtonEnabled
		{
			get
			{
				return this.btnImport.IsEnabled;
			}
			set
			{
				this.btnImport.IsEnabled = value;
			}
		}

		public bool IsCancelButtonEnabled
		{
			get
			{
				return this.btnCancel.IsEnabled;
			}
			set
			{
				this.btnCancel.IsEnabled = value;
			}
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Casts DataContext on each read, so anything other than a frmPasteDataMVVM there throws
		/// InvalidCastException.
		/// </summary>
		private frmPasteDataMVVM MVVMData
		{
			get
			{
				return (frmPasteDataMVVM)this.DataContext;
			}
			set
			{
				this.DataContext = value;
			}
		}

		#endregion

		#region Public Methods

		public void StartWindow(Package Package, System.Drawing.Icon Icon)
		{
			_package = Package;
			this.Icon = IconConverter.ConvertToImageSorce(Icon);

			ShowDialog();
		}

		#endregion

		#region Private Methods

		private void OnFileLocationClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// The view model owns the file dialog and its settings; Cancel leaves the text
				// unchanged, and a chosen file sets the text, which raises
				// OnFileLocationTextChanged.
				if (MVVMData.OpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					txtFileLocation.Text = MVVMData.OpenFileDialog.FileName;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// The password is asked only for an encrypted (.mec) file.
		/// </summary>
		private void OnFileLocationTextChanged(object sender, TextChangedEventArgs e)
		{
			// Runs on every change of the text, typed or chosen, so the view model and the
			// password box always follow the current path.
			MVVMData.FileLocation = txtFileLocation.Text;
			psbEncriptionPassword.IsEnabled = MVVMData.IsFileEncrypted;
		}

		/// <summary>
		/// A file that fails to load (a wrong password included) is shown as "Fail" on the loading
		/// page and keeps Import disabled; validation messages are shown without closing the window.
		/// </summary>
		private void OnLoadClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Import is disabled first, so a failed reload never leaves the previously loaded
				// file importable.
				IsImportButtonEnabled = false;
				// The password is read at each Load, so a corrected password takes effect on the
				// next click.
				MVVMData.EncryptionPassword = psbEncriptionPassword.Password;
				if (MVVMData.LoadCopyFile())
				{
					IsImportButtonEnabled = true;
				}
				else
				{
					MessageBox.Show(this, "The copy file could not be loaded. Check the file and, if it is encrypted, the password.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// A failed import stays on the importing page, which lists the errors.
		/// </summary>
		private void OnImportClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// On success the message is shown before the window closes, and OnClosing then
				// disposes the view model.
				if (MVVMData.ImportCopyFile())
				{
					MessageBox.Show(this, "Paste Data Finished.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
					this.Close();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void OnClosing(object sender, CancelEventArgs e)
		{
			try
			{
				// Runs on every close path: Cancel, the title bar, and the close after a finished
				// import.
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
