/*
 * A modal dialog that generates create, read, update and delete scripts for one table. The
 * constructor stores the shared CRUD settings, the header, the connection string and the SQL
 * scripts, and StartWindow shows the window. OnLoad runs those scripts to fill the column grid,
 * the schema list and a map of parameter replacement types, and disables Generate on any failure
 * or when no columns come back. Generate copies the radio choices into the shared
 * CRUDConfiguration, then hands the loaded columns and map to CRUDScriptBuilder. The builder
 * writes into a new folder, and the window raises FileGenerated and closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using Microsoft.VisualStudio.Shell;

using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.SaveFiles.Data;
using MireRex.SSMSTools2019.UI.Data;
using MireRex.SSMSTools2019.UI.Support;
using Icon = System.Drawing.Icon;
using IconConverter = MireRex.SSMSTools2019.UI.Support.IconConverter;

namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// Interaction logic for frmCRUDCreation.xaml: shows the table's columns and writes its create,
    /// read, update and delete scripts (CRUDScriptBuilder) into files, raising FileGenerated with
    /// their paths.
    /// </summary>
    public partial class frmCRUDCreation : Window
    {
        /// <summary>
        /// Receives the array returned by CRUDScriptBuilder.WriteFiles, one full path per written
        /// file.
        /// </summary>
        public delegate void FileGeneratedEvent(string[] FileList);

        /// <summary>
        /// Raised once per Generate with the full paths of the files written.
        /// </summary>
        public event FileGeneratedEvent FileGenerated;

        #region Class Variables
        /// <summary>
        /// Shared with the caller by reference, so btnGenerate_Click's writes to
        /// IsCreationDifferentFiles and PreferredReadType reach the caller's object.
        /// </summary>
        private CRUDConfiguration _crudConfiguration = null;
        private DefaultHeader _defaultHeader = null;
        private string _connectionString = null;
        private string _schema = null;
        private string _table = null;
        /// <summary>
        /// This and the next two fields are the SQL texts run in OnLoad by CRUDColumns, Schema and
        /// DataType.
        /// </summary>
        private string _crudColumnsScript = null;
        private string _schemasScript = null;
        private string _typesScript = null;
        /// <summary>
        /// Filled once in OnLoad and bound to dgColumns; the same list is passed to the builder,
        /// and a count of zero disables Generate.
        /// </summary>
        private List<CRUDColumns> _columns = null;
        /// <summary>
        /// Keyed by the upper-cased type name with the replacement type as value; it holds only
        /// types that are not usable as parameters and have a non-empty replacement.
        /// </summary>
        private Dictionary<string, string> _parameterReplacementTypes = null;

        private Package _package = null;
        #endregion Class Variables

        /// <summary>
        /// The settings are kept by reference: the file mode and read type chosen here reach the
        /// caller's objects (they are not saved to disk).
        /// </summary>
        public frmCRUDCreation(ref CRUDConfiguration Configuration, ref DefaultHeader Header, string ConnectionString, string Schema,
                               string Table, string CRUDColumnsScript, string SchemasScript, string TypesScript) : base()
        {
            this.InitializeComponent();

            this._crudConfiguration = Configuration;
            this._defaultHeader     = Header;
            this._connectionString  = ConnectionString;
            this._schema            = Schema;
            this._table             = Table;
            this._crudColumnsScript = CRUDColumnsScript;
            this._schemasScript     = SchemasScript;
            this._typesScript       = TypesScript;
        }

        /// <summary>
        /// ShowDialog blocks until the window closes; FileGenerated must be hooked before.
        /// </summary>
        public void StartWindow(Package Package, Icon Icon)
        {
            this._package = Package;
            // The System.Drawing icon is converted to a WPF image source before ShowDialog, which
            // blocks.
            this.Icon     = IconConverter.ConvertToImageSorce(Icon);
            this.ShowDialog();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            List<string> schemas = null;

            try
            {
                // For schema "dbo" and table "Orders" the box shows "[dbo].[Orders]".
                this.txtTableName.Text = String.Format("[{0}].[{1}]", _schema, _table);

                // The two file-mode radios are set as opposites, so exactly one of them starts
                // checked.
                this.rdoDifferentFiles.IsChecked = _crudConfiguration.IsCreationDifferentFiles;
                this.rdoSameFile.IsChecked       = !_crudConfiguration.IsCreationDifferentFiles;

                // A read-type radio is checked only when ToObjectType returns View, Function or
                // Procedure.
                CRUDObjectType readType = CRUDScriptBuilder.ToObjectType(_crudConfiguration.PreferredReadType);
                this.rdoView.IsChecked      = readType == CRUDObjectType.View;
                this.rdoFunction.IsChecked  = readType == CRUDObjectType.Function;
                this.rdoProcedure.IsChecked = readType == CRUDObjectType.Procedure;

                // Columns load first; if this or any later query throws, the catch disables
                // Generate and leaves the controls filled so far.
                _columns = new CRUDColumns(_connectionString, _crudColumnsScript).ToList(_schema, _table);
                this.dgColumns.ItemsSource = _columns;

                // Schemas flagged IsMicrosoftSchema are dropped; the table's own schema is put
                // first if missing, so the SelectedItem set below always matches a list item.
                schemas = new Schema(_connectionString, _schemasScript).ToList().Where(s => !s.IsMicrosoftSchema).Select(s => s.SchemaName).ToList();
                if (!schemas.Contains(_schema))
                {
                    schemas.Insert(0, _schema);
                }
                this.cboSchema.ItemsSource  = schemas;
                this.cboSchema.SelectedItem = _schema;

                // Types that cannot be a parameter are declared with their replacement type.
                _parameterReplacementTypes = new Dictionary<string, string>();
                // Keys are upper-cased with the invariant culture, so a type named "MyType" is
                // stored as "MYTYPE"; if two rows upper-case to the same key, the later row's
                // value wins.
                foreach (DataType type in new DataType(_connectionString, _typesScript).ToList())
                {
                    if (!type.IsUsableAsParameter && !String.IsNullOrEmpty(type.ParameterReplacementType))
                    {
                        _parameterReplacementTypes[type.DataTypeName.ToUpperInvariant()] = type.ParameterReplacementType;
                    }
                }

                // The window stays open with Generate disabled, leaving Cancel as the only way
                // out.
                if (_columns.Count == 0)
                {
                    this.btnGenerate.IsEnabled = false;
                    MessageBox.Show(String.Format("The table [{0}].[{1}] has no columns or does not exist.", _schema, _table), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                this.btnGenerate.IsEnabled = false;
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            CRUDScriptBuilder builder = null;
            string[] files = null;

            try
            {
                // IsChecked is a nullable bool, so comparing with true treats null as false and
                // selects the same-file mode.
                _crudConfiguration.IsCreationDifferentFiles = this.rdoDifferentFiles.IsChecked == true;
                // Function is tested first, then Procedure; View is the fallback, including when
                // no read radio is checked.
                if (this.rdoFunction.IsChecked == true)
                {
                    _crudConfiguration.PreferredReadType = CRUDConfiguration.PREFERRED_READ_TYPE_FUNCTION;
                }
                else if (this.rdoProcedure.IsChecked == true)
                {
                    _crudConfiguration.PreferredReadType = CRUDConfiguration.PREFERRED_READ_TYPE_PROCEDURE;
                }
                else
                {
                    _crudConfiguration.PreferredReadType = CRUDConfiguration.PREFERRED_READ_TYPE_VIEW;
                }

                // Uses _columns and _parameterReplacementTypes from OnLoad; Generate is only
                // enabled if OnLoad completed without an error.
                builder = new CRUDScriptBuilder(_crudConfiguration, _defaultHeader, _schema, _table, _columns, _parameterReplacementTypes);
                // If no schema is selected, the objects are created in the table's own schema.
                builder.ObjectSchema = (this.cboSchema.SelectedItem as string) ?? _schema;

                // One work folder per run, beside the copy/paste work folders.
                files = builder.WriteFiles(Path.Combine(Constants.TemporaryPath, String.Format("CRUD_{0:yyyy-MM-dd_HH-mm-ss-fff}", DateTime.Now)));

                // The folder name carries the time to the millisecond (a run at 14:05:09.123 ends
                // in "_14-05-09-123"), and the event fires only after WriteFiles returns. The
                // window closes after the handlers have run.
                FileGenerated?.Invoke(files);
                this.Close();
            }
            catch (Exception ex)
            {
                // The dialog stays open, but the settings copied into _crudConfiguration above
                // keep their new values.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing here never raises FileGenerated.
            this.Close();
        }
    }
}
