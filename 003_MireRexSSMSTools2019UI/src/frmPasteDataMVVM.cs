/*
 * Loads a packaged table copy into a SQL Server database through a wizard. LoadCopyFile checks the
 * .mmc or .mec path, decrypts a .mec into a sibling .mmc, unzips it into a timestamped temporary
 * folder, and loads the schema and table lists that the tables page binds to. The GetReferencied
 * methods load per-table indexes, foreign keys and check constraints for the detail pages.
 * ImportCopyFile loads the remaining lists, copies names onto records matched by ID, creates
 * assemblies, schemas and types, reads collations, orders the tables and runs ImportData on one
 * connection. Progress setters pump the message loop, because all work runs on the calling thread.
 */
#pragma warning disable 169, 414

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using MireRex.SSMSTools2019.DataAccess.Compression;
using MireRex.SSMSTools2019.DataAccess.Security;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.SaveFiles.Data;
using MireRex.SSMSTools2019.UI.Support;
using Constants = MireRex.SSMSTools2019.UI.Support.Constants;

// ReSharper disable RedundantNameQualifier
namespace MireRex.SSMSTools2019.UI
{
    public class frmPasteDataMVVM
    {

        #region Private Variables

        /// <summary>
        /// Set by Dispose at its end, so a second Dispose call finds it true and does nothing at
        /// all.
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// Each import step that needs its own session opens a new connection from this string.
        /// ImportData instead keeps a single connection open for all per-table work, because the
        /// #MM_ tables it builds belong to that session.
        /// </summary>
        private string _connectionString = null;
        /// <summary>
        /// Stored as a string.Format pattern. GetTableColumnsCollations fills {0} and {1} with the
        /// schema and table as literal text, and {2} and {3} with the two strings built from the
        /// table's character columns. It then reads four result sets from it.
        /// </summary>
        private string _collationDiscoveryScript = null;
        /// <summary>
        /// Not formatted in this class. It is handed whole to
        /// CopyPrimaryKey.GetCreatePrimaryKeyScript together with the primary key rows and the
        /// table's names.
        /// </summary>
        private string _primaryKeyCreateScript = null;
        private string _assemblyCreateScript = null;
        /// <summary>
        /// Format pattern for GetTableImportOrder. {0} takes the database collation, {1} takes
        /// INSERT statements into #tblTableToImport and {2} takes INSERT statements into
        /// #tblImpotReferences. Its result must carry TABLE_SCHEMA, TABLE_NAME and
        /// NR_TableImportOrder columns.
        /// </summary>
        private string _importOrderScript = null;
        /// <summary>
        /// Format pattern used by RemoveForeignKeysToNonExistentTables. {0} takes the collation and
        /// {1} the concatenated table checks. Every row it returns names a referenced schema and
        /// table, whose foreign keys are then dropped from the lists.
        /// </summary>
        private string _checkForeignKeyTableScript = null;
        /// <summary>
        /// Same shape as the table check, but {1} receives checks for referenced columns that are
        /// not in the copy. Returned rows still name a schema and a table.
        /// </summary>
        private string _checkForeignKeyColumnsScript = null;
        /// <summary>
        /// Format pattern with thirteen placeholders, filled in CreateForeingKeys, where each
        /// position is described.
        /// </summary>
        private string _createForeignKeyScript = null;
        /// <summary>
        /// Format pattern with nine placeholders, filled in CreateIndexes, where each position is
        /// described.
        /// </summary>
        private string _createIndexScript = null;
        /// <summary>
        /// Format pattern with four placeholders: the schema, table and constraint names, each
        /// escaped twice, and the stored definition script inserted unchanged.
        /// </summary>
        private string _createCheckConstraintScript = null;
        /// <summary>
        /// Created in the constructor, so the caller can show it before any file has been loaded.
        /// </summary>
        private OpenFileDialog _openFileDialog = null;
        /// <summary>
        /// Path chosen by the user. Only its ending decides whether a decryption stage runs.
        /// FileForDecompressing derives the archive path from it and from the temporary folder.
        /// </summary>
        private string _fileLocation = null;
        private string _encryptionPassword = null;
        /// <summary>
        /// Folder under Constants.TemporaryPath named after _currentTime. Every SaveFiles Load call
        /// in this class reads from it. For encrypted input the decrypted archive sits beside it,
        /// named as this path plus .mmc.
        /// </summary>
        private string _temporaryFilesPath = null;
        /// <summary>
        /// Stamp taken when LoadCopyFile starts. CreateTemporaryDirectory formats it into the
        /// folder name, so it must be set first.
        /// </summary>
        private DateTime _currentTime = DateTime.MinValue;

        /// <summary>
        /// Source of the frame that shows the pages and of the Import and Cancel button states that
        /// the properties below forward.
        /// </summary>
        private frmPasteData _owner = null;
        /// <summary>
        /// The page objects are made by the caller and only swapped into the owner's frame here.
        /// Each one must be assigned before LoadCopyFile or ImportCopyFile dereferences it.
        /// </summary>
        private pgPasteDataLoadingStatus _loadingStatusPage = null;
        private pgPasteDataTables _tablesPage = null;
        private pgPasteDataIndexes _indexesPage = null;
        private pgPasteDataForeignKeys _foreignKeysPage = null;
        private pgPasteDataCheckConstraints _checkConstraintsPage = null;
        private pgPasteDataImportingStatus _importingStatusPage = null;

        /// <summary>
        /// Lists filled from the unpacked files. The import steps read them and rewrite fields of
        /// their items in place. Dispose walks most of them and disposes each non-null item.
        /// </summary>
        private List<MireRex.SSMSTools2019.SaveFiles.Data.Schema> _schemaList = null;
        /// <summary>
        /// Every table in the copy. GetTableImportOrder replaces it with a copy sorted by
        /// TableImportOrder, and TableUsedToImport always filters it in its current order.
        /// </summary>
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTables> _tablesList = null;
        /// <summary>
        /// Grows as the indexes page asks for tables. LoadIndexesFile later cuts it down to the
        /// ticked indexes of tables whose IncludeIndex flag is set.
        /// </summary>
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes> _indexesList = null;
        /// <summary>
        /// Data types from the copy. GetDistinctValue and the create-table script look up column
        /// types in it by DataTypeID.
        /// </summary>
        private List<MireRex.SSMSTools2019.SaveFiles.Data.DataType> _typeList = null;
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyAssemblies> _assemblyList = null;
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyDataTypeAssembly> _dataTypeAssemblyList = null;
        /// <summary>
        /// Grows like the index list. LoadForeignKeysFile trims it, and
        /// RemoveForeignKeysToNonExistentTables removes keys whose referenced table the target
        /// lacks.
        /// </summary>
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys> _foreignKeysList = null;
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns> _tablesColumnsList = null;
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexesColumns> _indexesColumnsList = null;
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns> _foreignKeysColumnsList = null;
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyPrimaryKey> _primaryKeyList = null;
        /// <summary>
        /// Rebuilt by LoadDependentFunctions from the tables used to import.
        /// GetDependentFunctionsPresent sets IsFunctionExisting on each entry.
        /// </summary>
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTableFunctionDependencies> _tableFunctionDependenciesList = null;
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyFunctionCode> _functionCodeList = null;
        /// <summary>
        /// Grows as the check constraints page asks for tables. LoadCheckConstraints trims it
        /// before the import uses it.
        /// </summary>
        private List<MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints> _checkConstraintsList = null;
        /// <summary>
        /// Read from the target in GetTableColumnsCollations and formatted into the import-order
        /// and foreign key check scripts. Those scripts run after it is set. A null from the server
        /// becomes SQL_Latin1_General_CP1_CS_AS.
        /// </summary>
        private string _databaseCollation = null;

        /// <summary>
        /// Inclusive bounds into _indexesList for the table last passed to GetReferenciedIndex.
        /// Both are -1 when that table has no indexes, and then CurrentIndexesList returns an empty
        /// list.
        /// </summary>
        private int _indexInitialIndex = -1;
        private int _indexFinalIndex = -1;
        /// <summary>
        /// Inclusive bounds into _foreignKeysList for the last table passed to
        /// GetReferenciedForeignKeys. A -1 pair marks a table without foreign keys.
        /// </summary>
        private int _foreignKeysInitialIndex = -1;
        private int _foreignKeysFinalIndex = -1;
        /// <summary>
        /// Inclusive bounds into _checkConstraintsList for the last table passed to
        /// GetReferenciedCheckConstraints. They follow the same -1 rule.
        /// </summary>
        private int _checkConstraintsInitialIndex = -1;
        private int _checkConstraintsFinalIndex = -1;
        #endregion

        #region Constructors

        /// <summary>
        /// The Class Constructor
        /// </summary>
        public frmPasteDataMVVM(frmPasteData Owner,
            string ConnectionString,
            string CollationDiscoveryScript,
            string PrimaryKeyCreateScript,
            string AssemblyCreateScript,
            string ImportOrderScript,
            string CreateForeignKeyScript,
            string CreateIndexScript,
            string CheckForeignKeyTableScript,
            string CheckForeignKeyColumnsScript,
            string CreateCheckConstraintScript)
        {
            try
            {
                // The owner must stay set, because OwnerFrame and the two button properties read
                // it on every access.
                _owner = Owner;

                // The scripts are only stored here. None is parsed or checked until the step that
                // formats or runs it, so a broken template shows up as an error during import.
                _connectionString = ConnectionString;
                _collationDiscoveryScript = CollationDiscoveryScript;
                _primaryKeyCreateScript = PrimaryKeyCreateScript;
                _assemblyCreateScript = AssemblyCreateScript;
                _importOrderScript = ImportOrderScript;
                _createForeignKeyScript = CreateForeignKeyScript;
                _createIndexScript = CreateIndexScript;
                _checkForeignKeyTableScript = CheckForeignKeyTableScript;
                _checkForeignKeyColumnsScript = CheckForeignKeyColumnsScript;
                _createCheckConstraintScript = CreateCheckConstraintScript;

                // The file filter and start folder are fixed at construction. The caller may still
                // change them through the OpenFileDialog property.
                CreateOpenFileDialog();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the encryption password.
        /// </summary>
        public string EncryptionPassword
        {
            get
            {
                return _encryptionPassword;
            }
            set
            {
                _encryptionPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets the file location.
        /// </summary>
        public string FileLocation
        {
            get
            {
                return _fileLocation;
            }
            set
            {
                _fileLocation = value;
            }
        }

        /// <summary>
        /// Gets or sets the indexes list.
        /// </summary>
        public List<MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes> IndexesList
        {
            get
            {
                return _indexesList;
            }
            set
            {
                _indexesList = value;
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is disposed.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
            private set
            {
                _isDisposed = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the selected file is encrypted.
        /// </summary>
        public bool IsFileEncrypted
        {
            get
            {
                // Worked example of the suffix test below: data.mec counts as encrypted, while
                // data.MEC and data.mmc do not, because the comparison is case-sensitive. A null
                // or empty path counts as not encrypted.
                var isFileEncrypted = false;
                if (!string.IsNullOrEmpty(_fileLocation))
                {
                    if (_fileLocation.EndsWith(".mec"))
                    {
                        isFileEncrypted = true;
                    }
                }
                return isFileEncrypted;
            }
        }

        /// <summary>
        /// Gets or sets the open file dialog.
        /// </summary>
        public OpenFileDialog OpenFileDialog
        {
            get
            {
                return _openFileDialog;
            }
            set
            {
                _openFileDialog = value;
            }
        }

        /// <summary>
        /// Gets or sets the schema list.
        /// </summary>
        public List<MireRex.SSMSTools2019.SaveFiles.Data.Schema> SchemaList
        {
            get
            {
                return _schemaList;
            }
            set
            {
                _schemaList = value;
            }
        }

        /// <summary>
        /// Gets or sets the tables list.
        /// </summary>
        public List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTables> TablesList
        {
            get
            {
                return _tablesList;
            }
            set
            {
                _tablesList = value;
            }
        }

        /// <summary>
        /// Gets or sets current check constraints list.
        /// </summary>
        public List<MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints> CurrentCheckConstraintsList
        {
            get
            {
                // Returns a new list holding only the block of the table last passed to
                // GetReferenciedCheckConstraints. The items are the stored objects, so ticking
                // IsSelected on them changes _checkConstraintsList directly.
                List<MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints> ccccList = null;
                try
                {
                    if (_checkConstraintsList != null)
                    {
                        if (_checkConstraintsInitialIndex > -1 && _checkConstraintsFinalIndex > -1)
                        {
                            // The count is the final bound minus the initial bound plus one.
                            // Worked example: bounds 4 and 6 give GetRange(4, 3), which holds
                            // items 4, 5 and 6.
                            ccccList = _checkConstraintsList.GetRange(_checkConstraintsInitialIndex,
                                _checkConstraintsFinalIndex - _checkConstraintsInitialIndex + 1);
                        }
                        else
                        {
                            // A -1 bound means the table has no constraints, so the page gets an
                            // empty list and never null. A null master list is handled the same
                            // way.
                            ccccList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints>();
                        }
                    }
                    else
                    {
                        ccccList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints>();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return ccccList;
            }
            set
            {
                if (value != null)
                {
                    // Copies only IsSelected back, finding each item by CheckConstraintID. Every
                    // ID in value must exist in _checkConstraintsList. A null value changes
                    // nothing.
                    for (var ccIdn = 0; ccIdn < value.Count; ccIdn++)
                    {
                        _checkConstraintsList.Find(item => item.CheckConstraintID == value[ccIdn].CheckConstraintID)
                            .IsSelected = value[ccIdn].IsSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets current indexes list.
        /// </summary>
        public List<MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes> CurrentIndexesList
        {
            get
            {
                // Same slicing as the check constraint list, over _indexesList and the index
                // bounds.
                List<MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes> ciList = null;
                try
                {
                    if (_indexesList != null)
                    {
                        if (_indexInitialIndex > -1 && _indexFinalIndex > -1)
                        {
                            // Worked example: bounds 0 and 2 yield the three indexes at positions
                            // 0, 1 and 2. Bounds that no longer fit the list make GetRange throw,
                            // and the catch rethrows the error.
                            ciList = _indexesList.GetRange(_indexInitialIndex, _indexFinalIndex - _indexInitialIndex + 1);
                        }
                        else
                        {
                            ciList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes>();
                        }
                    }
                    else
                    {
                        ciList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes>();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return ciList;
            }
            set
            {
                if (value != null)
                {
                    for (var ciIdn = 0; ciIdn < value.Count; ciIdn++)
                    {
                        // Matches by IndexID alone. The first item in the whole list with that ID
                        // receives the tick, so IDs must not repeat across loaded tables.
                        _indexesList.Find(item => item.IndexID == value[ciIdn].IndexID).IsSelected = value[ciIdn].IsSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets current foreign keys list.
        /// </summary>
        public List<MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys> CurrentForeignKeysList
        {
            get
            {
                // Same slicing as above, over _foreignKeysList and the foreign key bounds.
                List<MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys> cfkList = null;
                try
                {
                    if (_foreignKeysList != null)
                    {
                        if (_foreignKeysInitialIndex > -1 && _foreignKeysFinalIndex > -1)
                        {
                            cfkList = _foreignKeysList.GetRange(_foreignKeysInitialIndex,
                                _foreignKeysFinalIndex - _foreignKeysInitialIndex + 1);
                        }
                        else
                        {
                            cfkList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys>();
                        }
                    }
                    else
                    {
                        cfkList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys>();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return cfkList;
            }
            set
            {
                if (value != null)
                {
                    for (var cfkIdn = 0; cfkIdn < value.Count; cfkIdn++)
                    {
                        // Matches by ForeignKeyID alone and copies only IsSelected onto the stored
                        // item.
                        _foreignKeysList.Find(item => item.ForeignKeyID == value[cfkIdn].ForeignKeyID)
                            .IsSelected = value[cfkIdn].IsSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the loading status page.
        /// </summary>
        internal pgPasteDataLoadingStatus LoadingStatusPage
        {
            get
            {
                return _loadingStatusPage;
            }
            set
            {
                _loadingStatusPage = value;
            }
        }

        /// <summary>
        /// Gets or sets the tables page.
        /// </summary>
        internal pgPasteDataTables TablesPage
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

        /// <summary>
        /// Gets or sets the indexes page.
        /// </summary>
        internal pgPasteDataIndexes IndexesPage
        {
            get
            {
                return _indexesPage;
            }
            set
            {
                _indexesPage = value;
            }
        }

        /// <summary>
        /// Gets or sets the foreign keys page.
        /// </summary>
        internal pgPasteDataForeignKeys ForeignKeysPage
        {
            get
            {
                return _foreignKeysPage;
            }
            set
            {
                _foreignKeysPage = value;
            }
        }

        /// <summary>
        /// Gets or sets the check constraints page.
        /// </summary>
        internal pgPasteDataCheckConstraints CheckConstraintsPage
        {
            get
            {
                return _checkConstraintsPage;
            }
            set
            {
                _checkConstraintsPage = value;
            }
        }

        /// <summary>
        /// Gets or sets the importing status page.
        /// </summary>
        internal pgPasteDataImportingStatus ImportingStatusPage
        {
            get
            {
                return _importingStatusPage;
            }
            set
            {
                _importingStatusPage = value;
            }
        }

        internal bool IsImportButtonEnabled
        {
            get
            {
                // The button state lives on the owner form. This property only forwards it, so the
                // owner must be set.
                return _owner.IsImportButtonEnabled;
            }
            set
            {
                _owner.IsImportButtonEnabled = value;
            }
        }

        internal bool IsCancelButtonEnabled
        {
            get
            {
                // Also forwarded to the owner form, with no state kept here.
                return _owner.IsCancelButtonEnabled;
            }
            set
            {
                _owner.IsCancelButtonEnabled = value;
            }
        }

        internal frmPasteData Owner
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

        public List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTables> TableUsedToImport
        {
            get
            {
                // FindAll builds a new list on each read. It holds the same CopyTables objects in
                // _tablesList order. Code that indexes this property in a loop rebuilds the list
                // on every access, but always reaches the shared objects.
                return _tablesList.FindAll(item => item.IsTableUsedToImport);
            }
            set
            {
                int tbIndex = -1;
                // Only stored tables flagged IsTableUsedToImport are updated. Each one takes ten
                // fields from the entry in value with the same TableSchemaID and TableID. Tables
                // missing from value keep their state, and value must not be null.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in _tablesList.FindAll(item => item.IsTableUsedToImport))
                {
                    tbIndex = value.FindIndex(item => item.TableSchemaID == ct.TableSchemaID && item.TableID == ct.TableID);

                    if (tbIndex > -1)
                    {
                        ct.IsSchemaExisting = value[tbIndex].IsSchemaExisting;
                        ct.IsTableExisting = value[tbIndex].IsTableExisting;
                        ct.IsSelected = value[tbIndex].IsSelected;
                        ct.TableSchema = value[tbIndex].TableSchema;
                        ct.TableName = value[tbIndex].TableName;
                        ct.IsIndexesExisting = value[tbIndex].IsIndexesExisting;
                        ct.IsForeingKeyExisting = value[tbIndex].IsForeingKeyExisting;
                        ct.IncludeIndex = value[tbIndex].IncludeIndex;
                        ct.IncludeForeignKeys = value[tbIndex].IncludeForeignKeys;
                        ct.IncludeParentTables = value[tbIndex].IncludeParentTables;
                    }
                }
            }
        }
        /// <summary>
        /// Gets the file for decompressing.
        /// </summary>
        private string FileForDecompressing
        {
            get
            {
                string fileToDecompress = null;
                // Plain input is unzipped where it lies. Encrypted input is first decrypted to the
                // temporary folder path plus .mmc, which is a file beside the folder, not inside
                // it. A folder Paste_X therefore gives Paste_X.mmc, and that file is unzipped
                // instead.
                if (!IsFileEncrypted)
                {
                    fileToDecompress = FileLocation;
                }
                else
                {
                    fileToDecompress = _temporaryFilesPath + ".mmc";
                }
                return fileToDecompress;
            }
        }

        /// <summary>
        /// Gets or sets the owner frame.
        /// </summary>
        private Frame OwnerFrame
        {
            get
            {
                // A page is shown by making it this frame's content. ImportCopyFile sets the
                // content to null to clear the wizard area after a successful import.
                return Owner.FormFrame;
            }
            set
            {
                Owner.FormFrame = value;
            }
        }

        /// <summary>
        /// Gets or sets the loading missing files maximum.
        /// </summary>
        private double LoadingMissingFilesMaximum
        {
            get
            {
                return _importingStatusPage.LoadingMissingFilesMaximum;
            }
            set
            {
                // Each progress setter in this region writes to the importing status page and then
                // pumps pending window messages, so the bar repaints while the import blocks the
                // UI thread. _importingStatusPage must be set before any of them runs.
                _importingStatusPage.LoadingMissingFilesMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the loading missing files value.
        /// </summary>
        private double LoadingMissingFilesValue
        {
            get
            {
                return _importingStatusPage.LoadingMissingFilesValue;
            }
            set
            {
                // LoadMissingFiles advances this bar once per load, eleven times in all.
                _importingStatusPage.LoadingMissingFilesValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the desimplifying files maximum.
        /// </summary>
        private double DesimplifyingFilesMaximum
        {
            get
            {
                return _importingStatusPage.DesimplifyingFilesMaximum;
            }
            set
            {
                // DesimplifyingFiles sets this maximum to 8, one step per pass that copies names
                // onto records matched by ID.
                _importingStatusPage.DesimplifyingFilesMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the desimplifying files value.
        /// </summary>
        private double DesimplifyingFilesValue
        {
            get
            {
                return _importingStatusPage.DesimplifyingFilesValue;
            }
            set 
            {
                _importingStatusPage.DesimplifyingFilesValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating assemblies maximum.
        /// </summary>
        private double CreatingAssembliesMaximum
        {
            get
            {
                return _importingStatusPage.CreatingAssembliesMaximum;
            }
            set
            {
                // CreateAssemblies resizes this bar to the number of assemblies, or leaves it at 1
                // when there are none.
                _importingStatusPage.CreatingAssembliesMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating assemblies value.
        /// </summary>
        private double CreatingAssembliesValue
        {
            get
            {
                return _importingStatusPage.CreatingAssembliesValue;
            }
            set
            {
                _importingStatusPage.CreatingAssembliesValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating schemas maximum.
        /// </summary>
        private double CreatingSchemasMaximum
        {
            get
            {
                return _importingStatusPage.CreatingSchemasMaximum;
            }
            set
            {
                // CreateSchemas resizes this bar to the number of schemas.
                _importingStatusPage.CreatingSchemasMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating schemas value.
        /// </summary>
        private double CreatingSchemasValue
        {
            get
            {
                return _importingStatusPage.CreatingSchemasValue;
            }
            set 
            {
                _importingStatusPage.CreatingSchemasValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating data types maximum.
        /// </summary>
        private double CreatingDataTypesMaximum
        {
            get
            {
                return _importingStatusPage.CreatingDataTypesMaximum;
            }
            set
            {
                // CreateDataTypes counts every type in the copy, including built-in ones that need
                // no script.
                _importingStatusPage.CreatingDataTypesMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating data types value.
        /// </summary>
        private double CreatingDataTypesValue
        {
            get
            {
                return _importingStatusPage.CreatingDataTypesValue;
            }
            set 
            {
                _importingStatusPage.CreatingDataTypesValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the retrieving collations maximum.
        /// </summary>
        private double RetrievingCollationsMaximum
        {
            get
            {
                return _importingStatusPage.RetrievingCollationsMaximum;
            }
            set
            {
                // Shared by two steps. GetTableColumnsCollations sizes the bar for the tables plus
                // the function dependencies, and GetDependentFunctionsPresent keeps advancing it.
                _importingStatusPage.RetrievingCollationsMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the retrieving collations value.
        /// </summary>
        private double RetrievingCollationsValue
        {
            get
            {
                return _importingStatusPage.RetrievingCollationsValue;
            }
            set 
            {
                _importingStatusPage.RetrievingCollationsValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the setting import order maximum.
        /// </summary>
        private double SettingImportOrderMaximum
        {
            get
            {
                return _importingStatusPage.SettingImportOrderMaximum;
            }
            set
            {
                // GetTableImportOrder sizes this bar to the number of tables used to import and
                // advances it once per returned row.
                _importingStatusPage.SettingImportOrderMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the setting import order value.
        /// </summary>
        private double SettingImportOrderValue
        {
            get
            {
                return _importingStatusPage.SettingImportOrderValue;
            }
            set 
            {
                _importingStatusPage.SettingImportOrderValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the refing foreign keys maximum.
        /// </summary>
        private double RefiningForeignKeysMaximum
        {
            get
            {
                return _importingStatusPage.RefiningForeignKeysMaximum;
            }
            set
            {
                // RemoveForeignKeysToNonExistentTables sets this maximum to 6 and steps through it
                // in pairs for the build, run and apply phases.
                _importingStatusPage.RefiningForeignKeysMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the refing foreign keys value.
        /// </summary>
        private double RefiningForeignKeysValue
        {
            get
            {
                return _importingStatusPage.RefiningForeignKeysValue;
            }
            set
            {
                _importingStatusPage.RefiningForeignKeysValue = value;
                DoEvents();
            }
        }
    
        /// <summary>
        /// Gets or sets the loading data files maximum.
        /// </summary>
        private double LoadingDataFilesMaximum
        {
            get
            {
                return _importingStatusPage.LoadingDataFilesMaximum;
            }
            set
            {
                // ImportData sets this maximum to 5, one step per value file. Each file loads
                // once, when the first table that needs row data is reached.
                _importingStatusPage.LoadingDataFilesMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the loading data files value.
        /// </summary>
        private double LoadingDataFilesValue
        {
            get
            {
                return _importingStatusPage.LoadingDataFilesValue;
            }
            set 
            {
                _importingStatusPage.LoadingDataFilesValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the importing tables maximum.
        /// </summary>
        private double ImportingTablesMaximum
        {
            get
            {
                return _importingStatusPage.ImportingTablesMaximum;
            }
            set
            {
                // Counts each table once, plus a second time when its delete pass runs.
                _importingStatusPage.ImportingTablesMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the importing tables value.
        /// </summary>
        private double ImportingTablesValue
        {
            get
            {
                return _importingStatusPage.ImportingTablesValue;
            }
            set
            {
                _importingStatusPage.ImportingTablesValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating dependent functions maximum.
        /// </summary>
        private double CreatingDependentFunctionsMaximum
        {
            get
            {
                return _importingStatusPage.CreatingDependentFunctionsMaximum;
            }
            set
            {
                // CreateDependentFunctions resets this bar for every table, sized to the
                // dependencies that the target does not have yet.
                _importingStatusPage.CreatingDependentFunctionsMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating dependent functions value.
        /// </summary>
        private double CreatingDependentFunctionsValue
        {
            get
            {
                return _importingStatusPage.CreatingDependentFunctionsValue;
            }
            set
            {
                _importingStatusPage.CreatingDependentFunctionsValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating temporary table maximum.
        /// </summary>
        private double CreatingTemporaryTableMaximum
        {
            get
            {
                return _importingStatusPage.CreatingTemporaryTableMaximum;
            }
            set
            {
                // ImportData resets this bar and the per-table bars below to 0 of 1 after each
                // table, so the next table starts empty.
                _importingStatusPage.CreatingTemporaryTableMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating temporary table value.
        /// </summary>
        private double CreatingTemporaryTableValue
        {
            get
            {
                return _importingStatusPage.CreatingTemporaryTableValue;
            }
            set
            {
                _importingStatusPage.CreatingTemporaryTableValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating primary key maximum.
        /// </summary>
        private double CreatingPrimaryKeyMaximum
        {
            get
            {
                return _importingStatusPage.CreatingPrimaryKeyMaximum;
            }
            set
            {
                _importingStatusPage.CreatingPrimaryKeyMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating primary key value.
        /// </summary>
        private double CreatingPrimaryKeyValue
        {
            get
            {
                return _importingStatusPage.CreatingPrimaryKeyValue;
            }
            set
            {
                _importingStatusPage.CreatingPrimaryKeyValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating foreing keys maximum.
        /// </summary>
        private double CreatingForeingKeysMaximum
        {
            get
            {
                return _importingStatusPage.CreatingForeingKeysMaximum;
            }
            set
            {
                // CreateForeingKeys sizes this bar to the ticked keys of the current table.
                _importingStatusPage.CreatingForeingKeysMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating foreing keys value.
        /// </summary>
        private double CreatingForeingKeysValue
        {
            get
            {
                return _importingStatusPage.CreatingForeingKeysValue;
            }
            set
            {
                _importingStatusPage.CreatingForeingKeysValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating check constraints maximum.
        /// </summary>
        private double CreatingCheckConstraintsMaximum
        {
            get
            {
                return _importingStatusPage.CreatingCheckConstraintsMaximum;
            }
            set 
            {
                _importingStatusPage.CreatingCheckConstraintsMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating check constraints value.
        /// </summary>
        private double CreatingCheckConstraintsValue
        {
            get
            {
                return _importingStatusPage.CreatingCheckConstraintsValue;
            }
            set 
            {
                _importingStatusPage.CreatingCheckConstraintsValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating indexes maximum.
        /// </summary>
        private double CreatingIndexesMaximum
        {
            get
            {
                return _importingStatusPage.CreatingIndexesMaximum;
            }
            set
            {
                // CreateIndexes sizes this bar to the ticked indexes of the current table.
                _importingStatusPage.CreatingIndexesMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the creating indexes value.
        /// </summary>
        private double CreatingIndexesValue
        {
            get
            {
                return _importingStatusPage.CreatingIndexesValue;
            }
            set
            {
                _importingStatusPage.CreatingIndexesValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the importing raw data maximum.
        /// </summary>
        private double ImportingRawDataMaximum
        {
            get
            {
                return _importingStatusPage.ImportingRawDataMaximum;
            }
            set
            {
                // InsertRawData sizes this bar to the number of stored rows of the current table.
                _importingStatusPage.ImportingRawDataMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the importing raw data value.
        /// </summary>
        private double ImportingRawDataValue
        {
            get
            {
                return _importingStatusPage.ImportingRawDataValue;
            }
            set
            {
                _importingStatusPage.ImportingRawDataValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the processing raw data maximum.
        /// </summary>
        private double ProcessingRawDataMaximum
        {
            get
            {
                return _importingStatusPage.ProcessingRawDataMaximum;
            }
            set
            {
                // ProcessRawData uses two steps: update, then insert.
                _importingStatusPage.ProcessingRawDataMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the processing raw data value.
        /// </summary>
        private double ProcessingRawDataValue
        {
            get
            {
                return _importingStatusPage.ProcessingRawDataValue;
            }
            set
            {
                _importingStatusPage.ProcessingRawDataValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the dropping temporary table maximum.
        /// </summary>
        private double DroppingTemporaryTableMaximum
        {
            get
            {
                return _importingStatusPage.DroppingTemporaryTableMaximum;
            }
            set
            {
                // Sized to the tables used to import and advanced once per table in both drop
                // loops.
                _importingStatusPage.DroppingTemporaryTableMaximum = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the dropping temporary table value.
        /// </summary>
        private double DroppingTemporaryTableValue
        {
            get
            {
                return _importingStatusPage.DroppingTemporaryTableValue;
            }
            set
            {
                _importingStatusPage.DroppingTemporaryTableValue = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the error messages.
        /// </summary>
        private string ErrorMessages
        {
            get
            {
                return _importingStatusPage.ErrorMessages;
            }
            set
            {
                // Some steps append to this text with += while others replace it with =, so its
                // final content depends on which step failed.
                _importingStatusPage.ErrorMessages = value;
                DoEvents();
            }
        }

        /// <summary>
        /// Gets or sets the import status of.
        /// </summary>
        public string ImportStatusOf
        {
            get
            {
                return _importingStatusPage.ImportStatusOf;
            }
            set
            {
                // ImportData sets this to the current table as [schema].[table] before that
                // table's work starts.
                _importingStatusPage.ImportStatusOf = value;
                DoEvents();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disposes the items of the lists loaded from the copy, then marks the instance
            // disposed. Later calls skip everything, and the lists themselves stay referenced.
            if (!IsDisposed)
            {
                #region Variables

                if (_connectionString != null)
                {
                    GC.ReRegisterForFinalize(_connectionString);
                }

                if (_collationDiscoveryScript != null)
                {
                    GC.ReRegisterForFinalize(_collationDiscoveryScript);
                }

                if (_primaryKeyCreateScript != null)
                {
                    GC.ReRegisterForFinalize(_primaryKeyCreateScript);
                }

                if (_assemblyCreateScript != null)
                {
                    GC.ReRegisterForFinalize(_assemblyCreateScript);
                }

                if (_importOrderScript != null)
                {
                    GC.ReRegisterForFinalize(_importOrderScript);
                }

                if (_createForeignKeyScript != null)
                {
                    GC.ReRegisterForFinalize(_createForeignKeyScript);
                }

                if (_createIndexScript != null)
                {
                    GC.ReRegisterForFinalize(_createIndexScript);
                }

                if (_createCheckConstraintScript != null)
                {
                    GC.ReRegisterForFinalize(_createCheckConstraintScript);
                }

                if (_checkForeignKeyTableScript != null)
                {
                    GC.ReRegisterForFinalize(_checkForeignKeyTableScript);
                }

                if (_checkForeignKeyColumnsScript != null)
                {
                    GC.ReRegisterForFinalize(_checkForeignKeyColumnsScript);
                }

                if (_fileLocation != null)
                {
                    GC.ReRegisterForFinalize(_fileLocation);
                }

                if (_encryptionPassword != null)
                {
                    GC.ReRegisterForFinalize(_encryptionPassword);
                }

                if (_temporaryFilesPath != null)
                {
                    GC.ReRegisterForFinalize(_temporaryFilesPath);
                }

                if (_databaseCollation != null)
                {
                    GC.ReRegisterForFinalize(_databaseCollation);
                }

                GC.ReRegisterForFinalize(_currentTime);

                // Each list may still be null if its load step never ran, and null entries inside
                // a list are skipped.
                if (_schemaList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.Schema sItem in _schemaList)
                    {
                        if (sItem != null)
                        {
                            sItem.Dispose();
                        }
                    }
                }

                if (_tablesList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ctItem in _tablesList)
                    {
                        if (ctItem != null)
                        {
                            ctItem.Dispose();
                        }
                    }
                }

                if (_indexesList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes aciItem in _indexesList)
                    {
                        if (aciItem != null)
                        {
                            aciItem.Dispose();
                        }
                    }
                }

                if (_typeList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.DataType dtItem in _typeList)
                    {
                        if (dtItem != null)
                        {
                            dtItem.Dispose();
                        }
                    }
                }

                if (_assemblyList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyAssemblies aItem in _assemblyList)
                    {
                        if (aItem != null)
                        {
                            aItem.Dispose();
                        }
                    }
                }

                if (_dataTypeAssemblyList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyDataTypeAssembly dtaItem in _dataTypeAssemblyList)
                    {
                        if (dtaItem != null)
                        {
                            dtaItem.Dispose();
                        }
                    }
                }

                if (_foreignKeysList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys cfkItem in _foreignKeysList)
                    {
                        if (cfkItem != null)
                        {
                            cfkItem.Dispose();
                        }
                    }
                }

                if (_tablesColumnsList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctcItem in _tablesColumnsList)
                    {
                        if (ctcItem != null)
                        {
                            ctcItem.Dispose();
                        }
                    }
                }

                if (_indexesColumnsList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexesColumns cicItem in _indexesColumnsList)
                    {
                        if (cicItem != null)
                        {
                            cicItem.Dispose();
                        }
                    }
                }

                if (_foreignKeysColumnsList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns cfkcItem in _foreignKeysColumnsList)
                    {
                        if (cfkcItem != null)
                        {
                            cfkcItem.Dispose();
                        }
                    }
                }

                if (_primaryKeyList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyPrimaryKey pkItem in _primaryKeyList)
                    {
                        if (pkItem != null)
                        {
                            pkItem.Dispose();
                        }
                    }
                }

                #endregion

                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Loads the copy file.
        /// </summary>
        public bool LoadCopyFile()
        {
            // Starts true so plain input passes the decryption stage unchanged. Each later stage
            // runs only while every earlier stage succeeded, and the first failure is what gets
            // returned.
            var isSuccessfull = true;
            try
            {
                DoEvents();
                // The stamp must be taken before CreateTemporaryDirectory, which formats it into
                // the folder name.
                _currentTime = DateTime.Now;

                // The folder is created before validation, so a rejected path still leaves an
                // empty folder behind.
                CreateTemporaryDirectory();

                // Returns the four loading bars to 0 of 100 and pending before the page appears,
                // so a repeated load does not show the previous run's results.
                ResetLoadingStatusPage();
                OwnerFrame.Content = _loadingStatusPage;
                DoEvents();

                // Throws for a missing or short path, or for a missing or short password on
                // encrypted input. The exception leaves this method while the loading page is
                // already on screen.
                ValidateLoadCopyFile();

                if (!IsFileEncrypted)
                {
                    // Plain input needs no decryption, so its bar is filled and labelled as
                    // avoided.
                    _loadingStatusPage.DecriptionProgressValue = _loadingStatusPage.DecriptionProgressMaximum;
                    _loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_AVOIDED;
                }
                else
                {
                    // A failed decryption only marks the bar as failed. Decompression and the
                    // loads are skipped because the flag is now false.
                    isSuccessfull = DecryptFile();
                    if (isSuccessfull)
                    {
                        _loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
                    }
                    else
                    {
                        _loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
                    }
                }

                if (isSuccessfull)
                {
                    // Unzips either the chosen file or the decrypted archive, as
                    // FileForDecompressing decides, into the temporary folder.
                    isSuccessfull = DecompressFile();
                    if (isSuccessfull)
                    {
                        _loadingStatusPage.DecompressionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
                    }
                    else
                    {
                        _loadingStatusPage.DecompressionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
                    }
                }

                if (isSuccessfull)
                {
                    // Schemas must load before tables, because LoadTableFile maps each table's
                    // schema ID to a name through _schemaList.
                    isSuccessfull = LoadSchemasFile();
                    if (isSuccessfull)
                    {
                        _loadingStatusPage.SchemasLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
                    }
                    else
                    {
                        _loadingStatusPage.SchemasLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
                    }
                }

                if (isSuccessfull)
                {
                    // Fills _tablesList, which the tables page binds to and every later step
                    // reads.
                    isSuccessfull = LoadTableFile();
                    if (isSuccessfull)
                    {
                        _loadingStatusPage.TableLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_COMPLETE;
                    }
                    else
                    {
                        _loadingStatusPage.TableLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_FAIL;
                    }
                }
                if (isSuccessfull)
                {
                    DoEvents();
                    // Keeps the completed loading page visible for two seconds before the tables
                    // page replaces it. The window does not repaint during this sleep.
                    System.Threading.Thread.Sleep(2000);
                    // The grid binds to the list object itself. List<T> raises no change
                    // notifications, so Refresh is needed to redraw it.
                    _tablesPage.dgTables.ItemsSource = TablesList;
                    _tablesPage.dgTables.Items.Refresh();
                    OwnerFrame.Content = _tablesPage;
                    DoEvents();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Imports the copy file.
        /// </summary>
        public bool ImportCopyFile()
        {
            // Only validation failures set recoverError. Those are rethrown to the caller, while
            // any other exception is appended to ErrorMessages on the status page and reported as
            // false.
            var isSuccessfull = true;
            var recoverError = false;
            SqlConnection connection = null;

            try
            {
                #region Validate

                // Three checks: a table list must be loaded, it must not be empty, and at least
                // one table must be flagged IsTableUsedToImport. The status page is shown only
                // after all three pass.
                if (_tablesList == null)
                {
                    isSuccessfull = false;
                    recoverError = true;
                    throw new Exception("No tables were loaded form the copy file");
                }
                if (_tablesList.Count == 0)
                {
                    isSuccessfull = false;
                    recoverError = true;
                    throw new Exception("No tables were loaded form the copy file");
                }
                if (!_tablesList.Exists(item => item.IsTableUsedToImport))
                {
                    isSuccessfull = false;
                    recoverError = true;
                    throw new Exception("No actions were selected in the tables to be imported");
                }

                #endregion

                // From here on the importing status page is visible and collects error text.
                OwnerFrame.Content = _importingStatusPage;

                // Every bar starts at 0 of 1, so an unused stage shows empty instead of a value
                // left from an earlier run. Each step sets its real maximum when it runs.
                LoadingMissingFilesValue = 0;
                LoadingMissingFilesMaximum = 1;

                DesimplifyingFilesValue = 0;
                DesimplifyingFilesMaximum = 1;

                CreatingAssembliesValue = 0;
                CreatingAssembliesMaximum = 1;

                CreatingSchemasValue = 0;
                CreatingSchemasMaximum = 1;

                CreatingDataTypesValue = 0;
                CreatingDataTypesMaximum = 1;

                RetrievingCollationsValue = 0;
                RetrievingCollationsMaximum = 1;

                SettingImportOrderValue = 0;
                SettingImportOrderMaximum = 1;

                RefiningForeignKeysValue = 0;
                RefiningForeignKeysMaximum = 1;

                LoadingDataFilesValue = 0;
                LoadingDataFilesMaximum = 1;

                ImportingTablesValue = 0;
                ImportingTablesMaximum = 1;

                CreatingTemporaryTableValue = 0;
                CreatingTemporaryTableMaximum = 1;

                CreatingPrimaryKeyValue = 0;
                CreatingPrimaryKeyMaximum = 1;

                CreatingForeingKeysValue = 0;
                CreatingForeingKeysMaximum = 1;

                CreatingIndexesValue = 0;
                CreatingIndexesMaximum = 1;

                ImportingRawDataValue = 0;
                ImportingRawDataMaximum = 1;

                ProcessingRawDataValue = 0;
                ProcessingRawDataMaximum = 1;

                DroppingTemporaryTableValue = 0;
                DroppingTemporaryTableMaximum = 1;

                // ImportData replaces this label with the current table's name as it works.
                ImportStatusOf = "Import Status Of ";

                DoEvents();

                // The steps form a chain. Each runs only if all before it returned true, and the
                // order carries data, for example: LoadMissingFiles fills the lists,
                // DesimplifyingFiles copies names onto them, and GetTableColumnsCollations sets
                // _databaseCollation before GetTableImportOrder formats it into its script.
                if (isSuccessfull)
                {
                    isSuccessfull = LoadMissingFiles();
                }

                if (isSuccessfull)
                {
                    isSuccessfull = DesimplifyingFiles();
                }

                if (isSuccessfull)
                {
                    // Assemblies are created before data types, and CreateDataTypes builds
                    // assembly type scripts from links that the rename passes filled.
                    isSuccessfull = CreateAssemblies();
                }

                if (isSuccessfull)
                {
                    isSuccessfull = CreateSchemas();
                }

                if (isSuccessfull)
                {
                    isSuccessfull = CreateDataTypes();
                }

                if (isSuccessfull)
                {
                    // Also sets IsTableExisting and IsSchemaExisting on each table. ImportData
                    // relies on these flags to choose between creating a table and merging into an
                    // existing one.
                    isSuccessfull = GetTableColumnsCollations();
                }

                if (isSuccessfull)
                {
                    // Continues the collation bar that GetTableColumnsCollations sized for tables
                    // plus function dependencies.
                    isSuccessfull = GetDependentFunctionsPresent();
                }

                if (isSuccessfull)
                {
                    // Sorts _tablesList, which fixes the order in which ImportData walks the
                    // tables.
                    isSuccessfull = GetTableImportOrder();
                }

                if (isSuccessfull)
                {
                    // Runs after the order is fixed but before ImportData, so foreign keys removed
                    // here are never created.
                    isSuccessfull = RemoveForeignKeysToNonExistentTables();
                }

                if (isSuccessfull)
                {
                    // Rethrows on failure. The catch below then appends the message, and the
                    // temporary files stay in place.
                    isSuccessfull = ImportData();
                }

                if (isSuccessfull)
                {
                    // After success the tables page is shown briefly, the temporary folder and
                    // decrypted archive are deleted, and the frame is cleared.
                    OwnerFrame.Content = _tablesPage;
                }
                if (isSuccessfull)
                {
                    DeleteTemporaryFiles();
                }

                if (isSuccessfull)
                {
                    OwnerFrame.Content = null;
                    DoEvents();
                }
            }
            catch (Exception ex)
            {
                isSuccessfull = false;
                // Validation errors go to the caller. Errors from the steps stay on the status
                // page, which remains visible.
                if (!recoverError)
                {
                    ErrorMessages += ex.Message;
                }
                else
                {
                    throw ex;
                }
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State != System.Data.ConnectionState.Closed && connection.State != System.Data.ConnectionState.Broken)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
                GC.ReRegisterForFinalize(recoverError);
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Gets the referencied check constraints.
        /// </summary>
        /// <param name="TableSchemaID">The table schema ID.</param>
        /// <param name="TableID">The table ID.</param>
        internal void GetReferenciedCheckConstraints(long TableSchemaID, long TableID)
        {
            int tableIndex = -1;
            try
            {
                // Created on first use, so the first table's block starts at index 0.
                if (_checkConstraintsList==null)
                {
                    _checkConstraintsList=new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints>();
                }
                // The table must be in _tablesList. If it is not, both bounds become -1 and the
                // current list is empty.
                tableIndex = _tablesList.FindIndex(
                    item => item.TableSchemaID == TableSchemaID && item.TableID == TableID);
                if (tableIndex > -1)
                {
                    // Each table's items are loaded at most once. A repeated request only locates
                    // them, so ticks set on the page survive switching between tables.
                    if (!_checkConstraintsList.Exists(item =>item.SchemaID==TableSchemaID && item.TableID==TableID))
                    {
                        // The length before appending is where the new block will start. With 7
                        // items already loaded, the new block starts at index 7.
                        _checkConstraintsInitialIndex = _checkConstraintsList.Count;
                        // Reads the per-table file from the unpacked folder, using the table's
                        // schema and table names.
                        _checkConstraintsList.AddRange(MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints.Load(_temporaryFilesPath,
                            _tablesList[tableIndex].TableSchema, _tablesList[tableIndex].TableName));
                        // Items are matched back by schema ID and table ID and given the table's
                        // current names. The create steps later filter on those names.
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints cc in
                            _checkConstraintsList.FindAll(
                                ccItem =>
                                    ccItem.SchemaID == TableSchemaID && ccItem.TableID == TableID))
                        {
                            cc.TableSchema = _tablesList[tableIndex].TableSchema;
                            cc.TableName = _tablesList[tableIndex].TableName;
                        }
                        // An empty load leaves the count unchanged, for example 7 before and 7
                        // after. The range is then reset to -1 so it never points at another
                        // table's items.
                        if (_checkConstraintsList.Count == _checkConstraintsInitialIndex)
                        {
                            _checkConstraintsInitialIndex = -1;
                            _checkConstraintsFinalIndex = -1;
                        }
                        else
                        {
                            // Otherwise the block runs to the new last item. Three items appended
                            // after 7 give bounds 7 and 9.
                            _checkConstraintsFinalIndex = _checkConstraintsList.Count - 1;
                        }
                    }
                    else
                    {
                        // One AddRange placed the table's items side by side. The first and last
                        // matches therefore bound a contiguous block.
                        _checkConstraintsInitialIndex =
                            _checkConstraintsList.FindIndex(
                                item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                        _checkConstraintsFinalIndex =
                            _checkConstraintsList.FindLastIndex(
                                item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                    }
                }
                else
                {
                    _checkConstraintsInitialIndex = -1;
                    _checkConstraintsFinalIndex = -1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                GC.ReRegisterForFinalize(tableIndex);
            }
        }

        /// <summary>
        /// Gets the referencied foreign keys.
        /// </summary>
        /// <param name="TableSchemaID">The table schema ID.</param>
        /// <param name="TableID">The table ID.</param>
        internal void GetReferenciedForeignKeys(long TableSchemaID, long TableID)
        {
            int tableIndex = -1;
            try
            {
                if (_foreignKeysList == null)
                {
                    _foreignKeysList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys>();
                }
                tableIndex = _tablesList.FindIndex(
                    item => item.TableSchemaID == TableSchemaID && item.TableID == TableID);
                if (tableIndex > -1)
                {
                    // Here the start is recorded before the existence test. When the table was
                    // loaded before, the else branch replaces it with the found position.
                    _foreignKeysInitialIndex = _foreignKeysList.Count;
                    if (!_foreignKeysList.Exists(item => item.SchemaID == TableSchemaID && item.TableID == TableID))
                    {
                        // Same per-table load and naming as for check constraints, applied to
                        // foreign keys.
                        _foreignKeysList.AddRange(MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys.Load(_temporaryFilesPath,
                            _tablesList[tableIndex].TableSchema, _tablesList[tableIndex].TableName));
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys fk in
                            _foreignKeysList.FindAll(
                                fkItem =>
                                    fkItem.SchemaID == TableSchemaID && fkItem.TableID == TableID))
                        {
                            fk.TableSchema = _tablesList[tableIndex].TableSchema;
                            fk.TableName = _tablesList[tableIndex].TableName;
                        }
                        // Zero keys loaded for this table resets both bounds to -1, and the
                        // foreign key page then shows an empty list.
                        if (_foreignKeysList.Count == _foreignKeysInitialIndex)
                        {
                            _foreignKeysInitialIndex = -1;
                            _foreignKeysFinalIndex = -1;
                        }
                        else
                        {
                            _foreignKeysFinalIndex = _foreignKeysList.Count - 1;
                        }
                    }
                    else
                    {
                        // Reuses the earlier block. The ticks that the user set on it remain in
                        // _foreignKeysList.
                        _foreignKeysInitialIndex =
                            _foreignKeysList.FindIndex(
                                item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                        _foreignKeysFinalIndex =
                            _foreignKeysList.FindLastIndex(
                                item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                    }
                }
                else
                {
                    _foreignKeysInitialIndex = -1;
                    _foreignKeysFinalIndex = -1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                GC.ReRegisterForFinalize(tableIndex);
            }
        }

        /// <summary>
        /// Gets the referencied index.
        /// </summary>
        /// <param name="TableSchemaID">The table schema ID.</param>
        /// <param name="TableID">The table ID.</param>
        internal void GetReferenciedIndex(long TableSchemaID, long TableID)
        {
            int tableIndex = -1;
            try
            {
                if (_indexesList == null)
                {
                    _indexesList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes>();
                }
                tableIndex = _tablesList.FindIndex(
                    item => item.TableSchemaID == TableSchemaID && item.TableID == TableID);
                if (tableIndex > -1)
                {
                    // Same once-per-table loading as the other two lists. The start is recorded
                    // only when new indexes are appended.
                    if (!_indexesList.Exists(item => item.SchemaID == TableSchemaID && item.TableID == TableID))
                    {
                        _indexInitialIndex = _indexesList.Count;
                        _indexesList.AddRange(MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes.Load(_temporaryFilesPath,
                            _tablesList[tableIndex].TableSchema, _tablesList[tableIndex].TableName));
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes ci in
                            _indexesList.FindAll(
                                ciItem => ciItem.SchemaID == TableSchemaID && ciItem.TableID == TableID))
                        {
                            ci.TableSchema = _tablesList[tableIndex].TableSchema;
                            ci.TableName = _tablesList[tableIndex].TableName;
                        }
                        // No indexes for this table gives bounds of -1, so CurrentIndexesList is
                        // empty.
                        if (_indexesList.Count == _indexInitialIndex)
                        {
                            _indexInitialIndex = -1;
                            _indexFinalIndex = -1;
                        }
                        else
                        {
                            _indexFinalIndex = _indexesList.Count - 1;
                        }
                    }
                    else
                    {
                        // The block loaded earlier is located again by its first and last matching
                        // positions.
                        _indexInitialIndex =
                            _indexesList.FindIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                        _indexFinalIndex =
                            _indexesList.FindLastIndex(item => item.SchemaID == TableSchemaID && item.TableID == TableID);
                    }
                }
                else
                {
                    _indexInitialIndex = -1;
                    _indexFinalIndex = -1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                GC.ReRegisterForFinalize(tableIndex);
            }
        }

        /// <summary>
        /// Moves to check contraint page.
        /// </summary>
        internal void MoveToCheckContraintPage()
        {
            try
            {
                // Swaps the frame content and pumps messages, so the page appears before control
                // returns to the caller.
                OwnerFrame.Content = _checkConstraintsPage;
                DoEvents();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Moves to foreign keys page.
        /// </summary>
        internal void MoveToForeignKeysPage()
        {
            try
            {
                OwnerFrame.Content = _foreignKeysPage;
                DoEvents();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Moves to indexes page.
        /// </summary>
        internal void MoveToIndexesPage()
        {
            try
            {
                OwnerFrame.Content = _indexesPage;
                DoEvents();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Moves to tables page.
        /// </summary>
        internal void MoveToTablesPage()
        {
            try
            {
                OwnerFrame.Content = _tablesPage;
                DoEvents();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Selects all check constraints.
        /// </summary>
        /// <param name="IsSelected">if set to <c>true</c> [is selected].</param>
        internal void SelectAllCheckConstraints(bool IsSelected)
        {
            try
            {
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        // Only tables that have check constraints get the flag. Other tables keep
                        // their value. Errors in this method are swallowed.
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ctItem in
                            _tablesList.FindAll(ctItem => ctItem.IsCheckConstraintsExisting))
                        {
                            ctItem.IncludeCheckConstraints = IsSelected;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects all foreign keys.
        /// </summary>
        /// <param name="IsSelected">if set to <c>true</c> [is selected].</param>
        internal void SelectAllForeignKeys(bool IsSelected)
        {
            try
            {
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        // The same rule applies to foreign keys: only tables flagged
                        // IsForeingKeyExisting change.
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ctItem in
                            _tablesList.FindAll(ctItem => ctItem.IsForeingKeyExisting))
                        {
                            ctItem.IncludeForeignKeys = IsSelected;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects all indexes.
        /// </summary>
        /// <param name="IsSelected">if set to <c>true</c> [is selected].</param>
        internal void SelectAllIndexes(bool IsSelected)
        {
            try
            {
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        // Only tables flagged IsIndexesExisting change their IncludeIndex value.
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ctItem in
                            _tablesList.FindAll(ctItem => ctItem.IsIndexesExisting))
                        {
                            ctItem.IncludeIndex = IsSelected;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects all inserts.
        /// </summary>
        /// <param name="IsSelected">if set to <c>true</c> [is selected].</param>
        internal void SelectAllInserts(bool IsSelected)
        {
            try
            {
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        // Unlike the include flags, the insert, update and delete flags apply to
                        // every table in the copy, whether or not it is used to import.
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ctItem in
                            _tablesList)
                        {
                            ctItem.IsInsertRequired = IsSelected;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects all updates.
        /// </summary>
        /// <param name="IsSelected">if set to <c>true</c> [is selected].</param>
        internal void SelectAllUpdates(bool IsSelected)
        {
            try
            {
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ctItem in
                            _tablesList)
                        {
                            ctItem.IsUpdateRequired = IsSelected;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects all deletes.
        /// </summary>
        /// <param name="IsSelected">if set to <c>true</c> [is selected].</param>
        internal void SelectAllDeletes(bool IsSelected)
        {
            try
            {
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ctItem in
                            _tablesList)
                        {
                            ctItem.IsDeleteRequired = IsSelected;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects all current check constraints.
        /// </summary>
        /// <param name="IsSelected">if set to <c>true</c> [is selected].</param>
        internal void SelectAllCurrentCheckConstraints(bool IsSelected)
        {
            try
            {
                // Each read of CurrentCheckConstraintsList builds a new slice, but the items are
                // the stored objects, so the ticks land in _checkConstraintsList. An empty current
                // table does nothing.
                if (CurrentCheckConstraintsList != null)
                {
                    if (CurrentCheckConstraintsList.Count > 0)
                    {
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints ccItem in
                            CurrentCheckConstraintsList)
                        {
                            ccItem.IsSelected = IsSelected;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects all current foreign keys.
        /// </summary>
        /// <param name="IsSelected">if set to <c>true</c> [is selected].</param>
        internal void SelectAllCurrentForeignKeys(bool IsSelected)
        {
            try
            {
                // Ticks or unticks only the block of the table currently shown, not every loaded
                // key.
                if (CurrentForeignKeysList != null)
                {
                    if (CurrentForeignKeysList.Count > 0)
                    {
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys fkItem in
                            CurrentForeignKeysList)
                        {
                            fkItem.IsSelected = IsSelected;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects all current indexes.
        /// </summary>
        /// <param name="IsSelected">if set to <c>true</c> [is selected].</param>
        internal void SelectAllCurrentIndexes(bool IsSelected)
        {
            try
            {
                // Same as above for the index block of the current table.
                if (CurrentIndexesList != null)
                {
                    if (CurrentIndexesList.Count > 0)
                    {
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes ciItem in
                            CurrentIndexesList)
                        {
                            ciItem.IsSelected = IsSelected;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Escapes a value that is placed inside a SQL string literal.
        /// </summary>
        /// <param name="Value">The value.</param>
        private static string EscapeSqlLiteral(string Value)
        {
            // Doubles each single quote so the value stays inside one quoted literal. O'Neil
            // becomes O''Neil. Null passes through as null.
            return Value == null ? null : Value.Replace("'", "''");
        }

        /// <summary>
        /// Escapes a name that is placed inside a bracket-delimited SQL identifier.
        /// </summary>
        /// <param name="Value">The value.</param>
        private static string EscapeSqlIdentifier(string Value)
        {
            // Doubles each closing bracket so the name stays inside [ ]. a]b becomes a]]b. When a
            // name goes into a bracketed identifier that itself sits in a literal, both escapes
            // apply: x]'y becomes x]]''y.
            return Value == null ? null : Value.Replace("]", "]]");
        }

        /// <summary>
        /// Creates the open file dialog.
        /// </summary>
        private void CreateOpenFileDialog()
        {
            try
            {
                _openFileDialog = new OpenFileDialog();
                // The first filter entry lists both extensions. The other two entries restrict the
                // view to plain .mmc or encrypted .mec files.
                _openFileDialog.Filter =
                    "All MireRex Copy File Types|*.mmc;*.mec|MireRex Copy File (*.mmc)|*.mmc|MireRex Encrypted Copy File (*.mec)|*.mec";
                _openFileDialog.Title = "Select the Location";
                // The dialog opens in the folder that Constants.DesktopPath names.
                _openFileDialog.InitialDirectory = Constants.DesktopPath;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates the assemblies.
        /// </summary>
        private bool CreateAssemblies()
        {
            bool isSuccessfull = false;
            SqlConnection connection = null;
            SqlCommand command = null;
            try
            {
                // Starts at 0 of 1, so a null or empty list still ends as a full bar and counts as
                // success.
                CreatingAssembliesMaximum = 1;
                CreatingAssembliesValue = 0;
                if (_assemblyList != null)
                {
                    if (_assemblyList.Count > 0)
                    {
                        // One connection serves all assemblies, and the bar advances one step per
                        // assembly.
                        CreatingAssembliesMaximum = _assemblyList.Count;
                        connection = new SqlConnection(_connectionString);
                        connection.Open();
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyAssemblies aItem in _assemblyList)
                        {
                            // The name and binary content travel as parameters, so the template
                            // refers to @assemblyName and @assemblyData rather than format
                            // placeholders.
                            command = new SqlCommand(_assemblyCreateScript, connection);
                            // A CommandTimeout of 0 removes the client time limit. Every command
                            // in this class sets it, so a long script waits for as long as it
                            // runs.
                            command.CommandTimeout = 0;
                            command.Parameters.AddWithValue("@assemblyName", aItem.AssemblyName);
                            command.Parameters.AddWithValue("@assemblyData", aItem.BinaryContent);
                            command.ExecuteNonQuery();
                            CreatingAssembliesValue = CreatingAssembliesValue + 1;
                        }
                        // Closed here on success. The finally block also closes the connection if
                        // an exception left it open.
                        connection.Close();
                        connection.Dispose();
                    }
                }
                CreatingAssembliesValue = CreatingAssembliesMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                // Errors reach ImportCopyFile's catch, which appends them to the status page.
                throw ex;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    if (connection.State != System.Data.ConnectionState.Closed && connection.State != System.Data.ConnectionState.Broken)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Creates the check constraint.
        /// </summary>
        /// <param name="Connection">The connection.</param>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        private bool CreateCheckConstraint(ref SqlConnection Connection, string TableSchema, string TableName)
        {
            bool isSuccessfull = false;
            string commandText = null;
            SqlCommand command = null;
            try
            {
                // The bar starts at 0 of 1 and is resized to the ticked constraints of this table.
                CreatingCheckConstraintsMaximum = 1;
                CreatingCheckConstraintsValue = 0;

                if (_checkConstraintsList != null)
                {
                    // Only ticked constraints whose stored table names match this table are
                    // created. Those names were copied on by GetReferenciedCheckConstraints and
                    // DesimplifyingTableID.
                    CreatingCheckConstraintsMaximum =
                        _checkConstraintsList.FindAll(
                            item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected).Count;
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints ccItem in
                        _checkConstraintsList.FindAll(
                            item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected))
                    {
                        // The names stand in bracketed identifiers inside string literals.
                        commandText = string.Format(_createCheckConstraintScript, EscapeSqlLiteral(EscapeSqlIdentifier(ccItem.TableSchema)),
                            EscapeSqlLiteral(EscapeSqlIdentifier(ccItem.TableName)),
                            EscapeSqlLiteral(EscapeSqlIdentifier(ccItem.CheckConstraintName)), ccItem.CheckConstraintDefinitionScript);
                        // Example of the text formatted just above: schema dbo, table Ord]ers and
                        // constraint CK_x fill {0} dbo, {1} Ord]]ers and {2} CK_x, and {3} gets
                        // the stored definition unchanged. The command runs on the connection that
                        // ImportData passes in.
                        command = new SqlCommand(commandText, Connection);
                        command.CommandTimeout = 0;
                        command.ExecuteNonQuery();
                        CreatingCheckConstraintsValue = CreatingCheckConstraintsValue + 1;
                    }
                }

                CreatingCheckConstraintsValue = CreatingCheckConstraintsMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (commandText != null)
                {
                    GC.ReRegisterForFinalize(commandText);
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Creates the data types.
        /// </summary>
        /// <returns></returns>
        private bool CreateDataTypes()
        {
            bool isSuccessfull = false;
            SqlConnection connection = null;
            SqlCommand command = null;
            try
            {
                // The bar is resized to the number of types, and every type advances it, even one
                // that needs no script.
                CreatingDataTypesMaximum = 1;
                CreatingDataTypesValue = 0;
                if (_typeList != null)
                {
                    if (_typeList.Count > 0)
                    {
                        CreatingDataTypesMaximum = _typeList.Count;
                        connection = new SqlConnection(_connectionString);
                        connection.Open();
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.DataType dtItem in _typeList)
                        {
                            // User-defined types that are not based on an assembly run their
                            // stored script.
                            if (dtItem.IsUserDefinedType && !dtItem.IsAssemblyType)
                            {
                                command = new SqlCommand(dtItem.CreateBasedDataTypeScript, connection);
                                command.CommandTimeout = 0;
                                command.ExecuteNonQuery();
                            }

                            // Assembly types not flagged IsMicrosoftAssemblyType get a script
                            // built from _dataTypeAssemblyList. That list carries the names that
                            // DesimplifyingAssemblyID and DesimplifyingDataTypeID copied onto it.
                            if (dtItem.IsAssemblyType && !dtItem.IsMicrosoftAssemblyType)
                            {
                                command = new SqlCommand(dtItem.GetCreateAssemblyTypeScript(_dataTypeAssemblyList), connection);
                                command.CommandTimeout = 0;
                                command.ExecuteNonQuery();
                            }
                            CreatingDataTypesValue = CreatingDataTypesValue + 1;
                        }
                        connection.Close();
                        connection.Dispose();
                    }
                }
                CreatingDataTypesValue = CreatingDataTypesMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    if (connection.State != System.Data.ConnectionState.Closed && connection.State != System.Data.ConnectionState.Broken)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Creates the dependent functions.
        /// </summary>
        /// <param name="Connection">The connection.</param>
        /// <param name="TableSchemaID">The table schema ID.</param>
        /// <param name="TableID">The table ID.</param>
        private bool CreateDependentFunctions(ref SqlConnection Connection, long TableSchemaID, long TableID)
        {
            bool isSuccessfull = false;
            SqlCommand command = null;
            try
            {
                // Counts this table's dependencies that GetDependentFunctionsPresent did not find
                // in the target. Both lists must already exist, which LoadDependentFunctions
                // ensures.
                CreatingDependentFunctionsMaximum =
                    _tableFunctionDependenciesList.FindAll(
                        item => item.TableSchemaID == TableSchemaID && item.TableID == TableID && !item.IsFunctionExisting).
                        Count;
                CreatingDependentFunctionsValue = 0;
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTableFunctionDependencies ctfd in
                            _tableFunctionDependenciesList.FindAll(
                                item =>
                                    item.TableSchemaID == TableSchemaID && item.TableID == TableID &&
                                    !item.IsFunctionExisting))
                {
                    // A dependency can carry several code pieces. Each runs as its own batch, in
                    // list order. The bar advances once per dependency, not once per piece.
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyFunctionCode fc in
                            _functionCodeList.FindAll(
                                fcItem =>
                                    fcItem.TableFunctionDependencyID ==
                                    ctfd.TableFunctionDependencyID))
                    {
                        // Runs on ImportData's connection, before the table that depends on the
                        // function is created.
                        command = new SqlCommand(fc.FunctionCode, Connection);
                        command.CommandTimeout = 0;
                        command.ExecuteNonQuery();
                    }

                    CreatingDependentFunctionsValue = CreatingDependentFunctionsValue + 1;
                }
                CreatingDependentFunctionsValue = CreatingDependentFunctionsMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Creates the foreing keys.
        /// </summary>
        /// <param name="Connection">The connection.</param>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        private bool CreateForeingKeys(ref SqlConnection Connection, string TableSchema, string TableName)
        {
            bool isSuccessfull = false;
            StringBuilder fkColumns = null;
            StringBuilder rfkColumns = null;
            StringBuilder fkColumnsBracket = null;
            StringBuilder rfkColumnsBracket = null;
            StringBuilder command = null;
            long columnCount = 0;
            SqlCommand sqlCommand = null;
            try
            {
                // The bar stays at 0 of 1 when either list is null, and it is still filled before
                // the method returns.
                CreatingForeingKeysMaximum = 1;
                CreatingForeingKeysValue = 0;
                if (_foreignKeysList != null)
                {
                    if (_foreignKeysColumnsList != null)
                    {
                        // The builders are created once and reused for every foreign key. Each is
                        // cleared at the start of the next key.
                        fkColumns = new StringBuilder();
                        rfkColumns = new StringBuilder();
                        fkColumnsBracket = new StringBuilder();
                        rfkColumnsBracket = new StringBuilder();
                        command = new StringBuilder();

                        CreatingForeingKeysMaximum =
                            _foreignKeysList.FindAll(
                                item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected).
                                Count;
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys cfk in
                            _foreignKeysList.FindAll(
                                item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected)
                            )
                        {
                            columnCount = 0;

                            fkColumns.Clear();
                            rfkColumns.Clear();
                            fkColumnsBracket.Clear();
                            rfkColumnsBracket.Clear();

                            // Columns are matched by the key's table names and ForeignKeyID and
                            // taken in list order, so the source and referenced lists stay paired
                            // position by position.
                            foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns cfkc in
                                _foreignKeysColumnsList.FindAll(
                                    cItem =>
                                        cItem.TableSchema == cfk.TableSchema && cItem.TableName == cfk.TableName &&
                                        cItem.ForeignKeyID == cfk.ForeignKeyID))
                            {
                                #region Strings

                                // A separator goes before every entry except the first.
                                if (fkColumns.ToString().Length > 0)
                                {
                                    fkColumns.Append(", ");
                                }
                                // Quoted form, used where the template expects SQL text values.
                                // Columns A and B give 'A', 'B'.
                                fkColumns.AppendFormat("'{0}'", EscapeSqlLiteral(cfkc.ColumnName));

                                if (rfkColumns.ToString().Length > 0)
                                {
                                    rfkColumns.Append(", ");
                                }
                                rfkColumns.AppendFormat("'{0}'", EscapeSqlLiteral(cfkc.ReferentiedColumnName));

                                if (fkColumnsBracket.ToString().Length > 0)
                                {
                                    fkColumnsBracket.Append(", ");
                                }
                                // Bracketed form, used as a column list. Columns A and B give [A],
                                // [B]. These are escaped again as literal text when formatted,
                                // because the template places them inside a literal.
                                fkColumnsBracket.AppendFormat("[{0}]", EscapeSqlIdentifier(cfkc.ColumnName));

                                if (rfkColumnsBracket.ToString().Length > 0)
                                {
                                    rfkColumnsBracket.Append(", ");
                                }
                                rfkColumnsBracket.AppendFormat("[{0}]", EscapeSqlIdentifier(cfkc.ReferentiedColumnName));

                                #endregion

                                // Counts the key's columns. Two columns give 2 for placeholder
                                // {9}.
                                columnCount += 1;
                            }
                            #region Remove Empty

                            // A key with no matched columns still fills the slot with two quotes
                            // instead of leaving it empty.
                            if (fkColumns.ToString().Trim().Length == 0)
                            {
                                fkColumns.Append("''");
                            }

                            if (rfkColumns.ToString().Trim().Length == 0)
                            {
                                // The same placeholder rule applies to the referenced list.
                                rfkColumns.Append("''");
                            }

                            #endregion

                            #region Execute SQL Command

                            command.Clear();
                            // The names and bracketed column lists stand inside string literals.
                            command.AppendFormat(_createForeignKeyScript, EscapeSqlLiteral(EscapeSqlIdentifier(cfk.TableSchema)),
                                EscapeSqlLiteral(EscapeSqlIdentifier(cfk.TableName)),
                                EscapeSqlLiteral(EscapeSqlIdentifier(cfk.ReferentiedTableSchema)),
                                EscapeSqlLiteral(EscapeSqlIdentifier(cfk.ReferentiedTableName)),
                                EscapeSqlLiteral(EscapeSqlIdentifier(cfk.ForeignKeyName)),
                                fkColumns.ToString(), rfkColumns.ToString(), EscapeSqlLiteral(fkColumnsBracket.ToString()),
                                EscapeSqlLiteral(rfkColumnsBracket.ToString()), columnCount, cfk.NoCheckScript, cfk.DeleteCascadeScript,
                                cfk.UpdateCascadeScript);

                            // The placeholders are filled in this order: {0} to {4} schema, table,
                            // referenced schema, referenced table and key name; {5} and {6} quoted
                            // columns; {7} and {8} bracketed columns; {9} the column count; {10}
                            // to {12} the stored NoCheckScript, DeleteCascadeScript and
                            // UpdateCascadeScript.
                            sqlCommand = new SqlCommand(command.ToString(), Connection);
                            sqlCommand.CommandTimeout = 0;
                            sqlCommand.ExecuteNonQuery();
                            CreatingForeingKeysValue = CreatingForeingKeysValue + 1;

                            #endregion
                        }
                    }
                }
                CreatingForeingKeysValue = CreatingForeingKeysMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fkColumns != null)
                {
                    GC.ReRegisterForFinalize(fkColumns);
                }
                if (rfkColumns != null)
                {
                    GC.ReRegisterForFinalize(rfkColumns);
                }
                if (fkColumnsBracket != null)
                {
                    GC.ReRegisterForFinalize(fkColumnsBracket);
                }
                if (rfkColumnsBracket != null)
                {
                    GC.ReRegisterForFinalize(rfkColumnsBracket);
                }
                if (command != null)
                {
                    GC.ReRegisterForFinalize(command);
                }
                GC.ReRegisterForFinalize(columnCount);
                if (sqlCommand != null)
                {
                    sqlCommand.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Creates the indexes.
        /// </summary>
        /// <param name="Connection">The connection.</param>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        /// <returns></returns>
        private bool CreateIndexes(ref SqlConnection Connection, string TableSchema, string TableName)
        {
            bool isSuccessfull = false;
            StringBuilder indexColumns = null;
            StringBuilder includedColumns = null;
            StringBuilder nonIncludedColumns = null;
            StringBuilder command = null;
            long columnCount = 0;
            SqlCommand sqlCommand = null;
            string whereClausure = null;

            try
            {
                // The bar stays at 0 of 1 when either list is null, and it is still filled at the
                // end.
                CreatingIndexesMaximum = 1;
                CreatingIndexesValue = 0;
                if (_indexesList != null)
                {
                    if (_indexesColumnsList != null)
                    {
                        indexColumns = new StringBuilder();
                        includedColumns = new StringBuilder();
                        nonIncludedColumns = new StringBuilder();
                        command = new StringBuilder();
                        columnCount = 0;
                        CreatingIndexesMaximum =
                            _indexesList.FindAll(
                                item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected).
                                Count;
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes ci in
                            _indexesList.FindAll(
                                item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsSelected)
                            )
                        {
                            columnCount = 0;
                            // A filtered index keeps its stored filter text. That text is placed
                            // after WHERE unchanged.
                            if (ci.IsFilterExisting)
                            {
                                whereClausure = ci.FilterDefinitionScript;
                            }
                            else
                            {
                                whereClausure = null;
                            }

                            // The builders are cleared per index, so one index's columns never
                            // leak into the next.
                            indexColumns.Clear();
                            includedColumns.Clear();
                            nonIncludedColumns.Clear();
                            foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexesColumns cic in
                                _indexesColumnsList.FindAll(
                                    cItem =>
                                        cItem.TableSchema == ci.TableSchema && cItem.TableName == ci.TableName &&
                                        cItem.IndexID == ci.IndexID))
                            {
                                #region Strings

                                if (indexColumns.ToString().Length > 0)
                                {
                                    indexColumns.Append(", ");
                                }
                                // Every column, whether key or included, goes into the quoted list
                                // and is counted.
                                indexColumns.AppendFormat("'{0}'", EscapeSqlLiteral(cic.ColumnName));

                                // Key columns feed the bracketed key list, and included columns
                                // feed the INCLUDE list.
                                if (!cic.IsIncludedColumn)
                                {
                                    if (nonIncludedColumns.ToString().Length > 0)
                                    {
                                        nonIncludedColumns.Append(", ");
                                    }
                                    nonIncludedColumns.AppendFormat("[{0}]", EscapeSqlIdentifier(cic.ColumnName));
                                }

                                if (cic.IsIncludedColumn)
                                {
                                    if (includedColumns.ToString().Length > 0)
                                    {
                                        includedColumns.Append(", ");
                                    }
                                    includedColumns.AppendFormat("[{0}]", EscapeSqlIdentifier(cic.ColumnName));
                                }

                                #endregion

                                columnCount += 1;
                            }
                            #region Remove Empty

                            // An index with no matched columns gets two quotes in place of an
                            // empty list.
                            if (indexColumns.ToString().Trim().Length == 0)
                            {
                                indexColumns.Append("''");
                            }

                            #endregion

                            #region Execute SQL Command

                            command.Clear();
                            // The names and bracketed column lists stand inside string literals.
                            command.AppendFormat(_createIndexScript, EscapeSqlLiteral(EscapeSqlIdentifier(ci.TableSchema)),
                                EscapeSqlLiteral(EscapeSqlIdentifier(ci.TableName)),
                                ci.IsUnique ? 1 : 0,
                                EscapeSqlLiteral(EscapeSqlIdentifier(ci.IndexName)), indexColumns.ToString(),
                                EscapeSqlLiteral(nonIncludedColumns.ToString()), columnCount,
                                includedColumns.ToString().Trim().Length > 0
                                    ? string.Format(" INCLUDE({0})", EscapeSqlLiteral(includedColumns.ToString()))
                                    : "",
                                !string.IsNullOrEmpty(whereClausure) ? string.Format(" WHERE {0}", whereClausure) : "");

                            // The placeholders are filled in this order: {0} schema, {1} table,
                            // {2} 1 or 0 for unique, {3} index name, {4} quoted columns, {5}
                            // bracketed key columns, {6} column count, {7} INCLUDE clause or empty
                            // text, {8} WHERE clause or empty text. Keys A, B with C included give
                            // {5} [A], [B], {6} 3 and {7} INCLUDE([C]).
                            sqlCommand = new SqlCommand(command.ToString(), Connection);
                            sqlCommand.CommandTimeout = 0;
                            sqlCommand.ExecuteNonQuery();
                            CreatingIndexesValue = CreatingIndexesValue + 1;

                            #endregion
                        }
                    }
                }
                CreatingIndexesValue = CreatingIndexesMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (indexColumns != null)
                {
                    GC.ReRegisterForFinalize(indexColumns);
                }
                if (nonIncludedColumns != null)
                {
                    GC.ReRegisterForFinalize(nonIncludedColumns);
                }
                if (command != null)
                {
                    GC.ReRegisterForFinalize(command);
                }
                GC.ReRegisterForFinalize(columnCount);
                if (sqlCommand != null)
                {
                    sqlCommand.Dispose();
                }
                if (includedColumns != null)
                {
                    GC.ReRegisterForFinalize(includedColumns);
                }

                if (whereClausure != null)
                {
                    GC.ReRegisterForFinalize(whereClausure);
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Creates the primary key.
        /// </summary>
        /// <param name="Connection">The connection.</param>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        /// <returns></returns>
        private bool CreatePrimaryKey(ref SqlConnection Connection, string TableSchema, string TableName)
        {
            bool isSuccessfull = false;
            SqlCommand command = null;
            try
            {
                CreatingPrimaryKeyMaximum = 1;
                CreatingPrimaryKeyValue = 0;
                // The script is built from _primaryKeyList for this table's names and the stored
                // template. The bar is a single step.
                command =
                    new SqlCommand(
                        MireRex.SSMSTools2019.SaveFiles.Data.CopyPrimaryKey.GetCreatePrimaryKeyScript(_primaryKeyList, TableSchema,
                            TableName, _primaryKeyCreateScript), Connection);
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                CreatingPrimaryKeyValue = CreatingPrimaryKeyMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Creates the temporary directory.
        /// </summary>
        private void CreateTemporaryDirectory()
        {
            try
            {
                // The folder name is Paste_ followed by the load time in year-month-day,
                // hour-minute-second and millisecond fields, so each load gets its own folder. An
                // existing folder is reused.
                _temporaryFilesPath = System.IO.Path.Combine(Constants.TemporaryPath,
                    string.Format("Paste_{0:yyyy-MM-dd_HH-mm-ss-fff}", _currentTime));
                if (!System.IO.Directory.Exists(_temporaryFilesPath))
                {
                    System.IO.Directory.CreateDirectory(_temporaryFilesPath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates the schemas.
        /// </summary>
        private bool CreateSchemas()
        {
            bool isSuccessfull = false;
            SqlConnection connection = null;
            SqlCommand command = null;
            try
            {
                CreatingSchemasMaximum = 1;
                CreatingSchemasValue = 0;
                if (_schemaList != null)
                {
                    if (_schemaList.Count > 0)
                    {
                        CreatingSchemasMaximum = _schemaList.Count;
                        connection = new SqlConnection(_connectionString);
                        connection.Open();
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.Schema sItem in _schemaList)
                        {
                            // Each schema's stored script runs as it is. All schemas are created
                            // before the types and tables that may use them.
                            command = new SqlCommand(sItem.CreateScript, connection);
                            command.CommandTimeout = 0;
                            command.ExecuteNonQuery();
                            CreatingSchemasValue = CreatingSchemasValue + 1;
                        }
                        connection.Close();
                        connection.Dispose();
                    }
                }
                CreatingSchemasValue = CreatingSchemasMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    if (connection.State != System.Data.ConnectionState.Closed && connection.State != System.Data.ConnectionState.Broken)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Creates the temporary table.
        /// </summary>
        /// <param name="Connection">The connection.</param>
        /// <param name="CreateTableScript">The create table script.</param>
        private bool CreateTemporaryTable(ref SqlConnection Connection, string CreateTableScript)
        {
            bool isSuccessfull = false;
            SqlCommand command = null;
            try
            {
                CreatingTemporaryTableMaximum = 1;
                CreatingTemporaryTableValue = 0;
                // The script comes from ImportData and depends on whether the target table exists.
                // This method only runs it and fills its single-step bar.
                command = new SqlCommand(CreateTableScript, Connection);
                command.CommandTimeout = 0;
                command.ExecuteNonQuery();
                CreatingTemporaryTableValue = CreatingTemporaryTableMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Decompresses the file.
        /// </summary>
        /// <returns></returns>
        private bool DecompressFile()
        {
            var isSuccessfull = false;
            ZipCompressor compressor = null;
            try
            {
                // Decompression is shown as one step, which jumps from empty to full.
                _loadingStatusPage.DecompressionProgressMaximum = 1;
                _loadingStatusPage.DecompressionProgressValue = 0;
                DoEvents();
                compressor = new ZipCompressor();
                // The third argument is passed through unchanged. Any error becomes false here
                // instead of an exception, so LoadCopyFile can mark the bar as failed.
                isSuccessfull = compressor.Decompress(FileForDecompressing, _temporaryFilesPath, true);
                _loadingStatusPage.DecompressionProgressValue = _loadingStatusPage.DecompressionProgressMaximum;
                DoEvents();
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            finally
            {
                if (compressor != null)
                {
                    compressor.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Deletes the temporary files.
        /// </summary>
        private void DeleteTemporaryFiles()
        {
            try
            {
                if (System.IO.Directory.Exists(_temporaryFilesPath))
                {
                    // Deletes the unpacked folder together with its files. For encrypted input,
                    // the decrypted archive beside it is deleted too. Errors are ignored, so files
                    // may remain.
                    System.IO.Directory.Delete(_temporaryFilesPath, true);
                }
                if (IsFileEncrypted)
                {
                    if (System.IO.File.Exists(FileForDecompressing))
                    {
                        System.IO.File.Delete(FileForDecompressing);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decrypts the file.
        /// </summary>
        /// <returns></returns>
        private bool DecryptFile()
        {
            var isSuccessfull = false;
            Encrypter encripter = null;
            try
            {
                _loadingStatusPage.DecriptionProgressMaximum = 1;
                _loadingStatusPage.DecriptionProgressValue = 0;
                DoEvents();
                encripter = new Encrypter();
                // Progress events resize and move the decryption bar by the number of bytes read.
                encripter.DecryptionStatus += OnDecryptionStatus;
                // Reads the chosen file and writes the plain archive to FileForDecompressing,
                // which DecompressFile then opens.
                encripter.DecryptFile(FileLocation, FileForDecompressing, EncryptionPassword);
                _loadingStatusPage.DecriptionProgressValue = _loadingStatusPage.DecriptionProgressMaximum;
                DoEvents();
                isSuccessfull = true;
            }
            catch (Exception)
            {
                // Any exception from the decrypter ends as false, which LoadCopyFile shows as a
                // failed bar.
                isSuccessfull = false;
            }
            finally
            {
                if (encripter != null)
                {
                    encripter.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Desimplifyings the files.
        /// </summary>
        private bool DesimplifyingFiles()
        {
            bool isSuccessfull = false;
            try
            {
                // Eight passes, one bar step each. The order matters because later passes copy
                // names that earlier passes set. DesimplifyingTableID copies ct.TableSchema, which
                // DesimplifyingSchemaID sets, and DesimplifyingDataTypeID copies
                // dt.DataTypeSchema, which the same first pass sets.
                DesimplifyingFilesMaximum = 8;
                DesimplifyingFilesValue = 0;
                isSuccessfull = DesimplifyingSchemaID();
                DesimplifyingFilesValue = DesimplifyingFilesValue + 1;

                if (isSuccessfull)
                {
                    isSuccessfull = DesimplifyingDataTypeID();
                    DesimplifyingFilesValue = DesimplifyingFilesValue + 1;
                }
                if (isSuccessfull)
                {
                    isSuccessfull = DesimplifyingAssemblyID();
                    DesimplifyingFilesValue = DesimplifyingFilesValue + 1;
                }
                if (isSuccessfull)
                {
                    isSuccessfull = DesimplifyingTableID();
                    DesimplifyingFilesValue = DesimplifyingFilesValue + 1;
                }
                if (isSuccessfull)
                {
                    isSuccessfull = DesimplifyingFunctionID();
                    DesimplifyingFilesValue = DesimplifyingFilesValue + 1;
                }
                if (isSuccessfull)
                {
                    isSuccessfull = DesimplifyingColumnID();
                    DesimplifyingFilesValue = DesimplifyingFilesValue + 1;
                }
                if (isSuccessfull)
                {
                    isSuccessfull = DesimplifyingIndexID();
                    DesimplifyingFilesValue = DesimplifyingFilesValue + 1;
                }
                if (isSuccessfull)
                {
                    isSuccessfull = DesimplifyingForeignKeysID();
                    DesimplifyingFilesValue = DesimplifyingFilesValue + 1;
                }
                if (isSuccessfull)
                {
                    DesimplifyingFilesValue = DesimplifyingFilesMaximum;
                }
            }
            catch (Exception ex)
            {
                isSuccessfull = false;
                // A pass that fails returns false without throwing. This catch covers only errors
                // raised here, and it appends them to the status text.
                ErrorMessages += ex.Message;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Desimplifyings the assembly ID.
        /// </summary>
        /// <returns></returns>
        private bool DesimplifyingAssemblyID()
        {
            bool isSuccessfull = false;
            try
            {
                // Copies each assembly's name onto the type-to-assembly links with the same
                // AssemblyID. CreateDataTypes hands those links to GetCreateAssemblyTypeScript.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyAssemblies aItem in _assemblyList)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyDataTypeAssembly dt in
                        _dataTypeAssemblyList.FindAll(item => item.AssemblyID == aItem.AssemblyID))
                    {
                        dt.AssemblyName = aItem.AssemblyName;
                    }
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Desimplifyings the column ID.
        /// </summary>
        /// <returns></returns>
        private bool DesimplifyingColumnID()
        {
            bool isSuccessfull = false;
            try
            {
                // For each table column, writes its name onto primary key rows, index column rows
                // and foreign key column rows that share its schema, table and column IDs. It also
                // writes the name onto foreign key column rows that reference it. Key, index and
                // merge text is later built from these names.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctc in _tablesColumnsList)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyPrimaryKey pk in
                        _primaryKeyList.FindAll(
                            item =>
                                item.SchemaID == ctc.SchemaID && item.TableID == ctc.TableID &&
                                item.ColumnID == ctc.ColumnID))
                    {
                        pk.ColumnName = ctc.ColumnName;
                    }
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexesColumns ci in
                        _indexesColumnsList.FindAll(
                            item =>
                                item.SchemaID == ctc.SchemaID && item.TableID == ctc.TableID &&
                                item.ColumnID == ctc.ColumnID))
                    {
                        ci.ColumnName = ctc.ColumnName;
                    }
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns cfk in
                        _foreignKeysColumnsList.FindAll(
                            item =>
                                item.SchemaID == ctc.SchemaID && item.TableID == ctc.TableID &&
                                item.ColumnID == ctc.ColumnID))
                    {
                        cfk.ColumnName = ctc.ColumnName;
                    }
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns cfk in
                        _foreignKeysColumnsList.FindAll(
                            item =>
                                item.ReferentiedSchemaID == ctc.SchemaID && item.ReferentiedTableID == ctc.TableID &&
                                item.ReferentiedColumnID == ctc.ColumnID))
                    {
                        cfk.ReferentiedColumnName = ctc.ColumnName;
                    }
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Desimplifyings the data type ID.
        /// </summary>
        /// <returns></returns>
        private bool DesimplifyingDataTypeID()
        {
            bool isSuccessfull = false;
            try
            {
                // Columns and type-to-assembly links are matched by type schema ID and type ID.
                // They receive the type's schema, name and copy kind.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.DataType dt in _typeList)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctc in
                        _tablesColumnsList.FindAll(
                            item =>
                                item.DataTypeSchemaID == dt.DataTypeSchemaID && item.DataTypeID == dt.DataTypeID))
                    {
                        ctc.DataTypeSchemaName = dt.DataTypeSchema;
                        ctc.DataTypeName = dt.DataTypeName;
                        ctc.CopyDataType = dt.CopyDataType;

                        // Both flags are only ever set, never cleared. A user-defined type not
                        // based on an assembly marks the column as user-defined. A user-defined
                        // assembly type not flagged IsMicrosoftAssemblyType marks it as a
                        // non-Microsoft assembly type.
                        if (dt.IsUserDefinedType && !dt.IsAssemblyType && !dt.IsMicrosoftAssemblyType)
                        {
                            ctc.IsColumnDataTypeUserDefined = true;
                        }
                        if (dt.IsUserDefinedType && dt.IsAssemblyType && !dt.IsMicrosoftAssemblyType)
                        {
                            ctc.IsColumnDataTypeAssemblyTypeNonMicrosoft = true;
                        }
                    }

                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyDataTypeAssembly dta in
                        _dataTypeAssemblyList.FindAll(
                            item =>
                                item.DataTypeSchemaID == dt.DataTypeSchemaID && item.DataTypeID == dt.DataTypeID))
                    {
                        dta.DataTypeSchemaName = dt.DataTypeSchema;
                        dta.DataTypeName = dt.DataTypeName;
                    }
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Desimplifyings the foreign keys ID.
        /// </summary>
        /// <returns></returns>
        private bool DesimplifyingForeignKeysID()
        {
            bool isSuccessfull = false;
            try
            {
                // Foreign key column rows receive their key's name, matched by schema, table and
                // ForeignKeyID.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys cfk in _foreignKeysList)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns cfkc in
                        _foreignKeysColumnsList.FindAll(
                            item =>
                                item.SchemaID == cfk.SchemaID && item.TableID == cfk.TableID &&
                                item.ForeignKeyID == cfk.ForeignKeyID))
                    {
                        cfkc.ForeignKeyName = cfk.ForeignKeyName;
                    }
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Desimplifyings the function ID.
        /// </summary>
        /// <returns></returns>
        private bool DesimplifyingFunctionID()
        {
            bool isSuccessfull = false;
            try
            {
                // Function code rows receive the function's name and schema from their dependency
                // row through TableFunctionDependencyID. The schema was set by the earlier schema
                // pass.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTableFunctionDependencies ctfd in
                    _tableFunctionDependenciesList)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyFunctionCode cfc in
                        _functionCodeList.FindAll(
                            item => item.TableFunctionDependencyID == ctfd.TableFunctionDependencyID))
                    {
                        cfc.FunctionName = ctfd.FunctionName;
                        cfc.FunctionSchema = ctfd.FunctionSchema;
                    }
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Desimplifyings the index ID.
        /// </summary>
        /// <returns></returns>
        private bool DesimplifyingIndexID()
        {
            bool isSuccessfull = false;
            try
            {
                // Index column rows receive their index's name, matched by schema, table and
                // IndexID.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes ci in _indexesList)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexesColumns cic in
                        _indexesColumnsList.FindAll(
                            item => item.SchemaID == ci.SchemaID && item.TableID == ci.TableID && item.IndexID == ci.IndexID))
                    {
                        cic.IndexName = ci.IndexName;
                    }
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Desimplifyings the schema ID.
        /// </summary>
        /// <returns></returns>
        private bool DesimplifyingSchemaID()
        {
            bool isSuccessfull = false;
            try
            {
                // For each schema, writes its name onto tables, column type schemas, data types,
                // and both the table side and the function side of function dependencies that
                // carry its ID.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.Schema s in _schemaList)
                {
                    foreach (
                        MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in _tablesList.FindAll(item => item.TableSchemaID == s.SchemaID))
                    {
                        ct.TableSchema = s.SchemaName;
                    }
                    foreach (
                        MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctc in
                            _tablesColumnsList.FindAll(item => item.DataTypeSchemaID == s.SchemaID))
                    {
                        ctc.DataTypeSchemaName = s.SchemaName;
                    }
                    foreach (
                        MireRex.SSMSTools2019.SaveFiles.Data.DataType dt in _typeList.FindAll(item => item.DataTypeSchemaID == s.SchemaID))
                    {
                        dt.DataTypeSchema = s.SchemaName;
                    }
                    foreach (
                        MireRex.SSMSTools2019.SaveFiles.Data.CopyTableFunctionDependencies ctfd in
                            _tableFunctionDependenciesList.FindAll(item => item.TableSchemaID == s.SchemaID))
                    {
                        ctfd.TableSchema = s.SchemaName;
                    }
                    foreach (
                        MireRex.SSMSTools2019.SaveFiles.Data.CopyTableFunctionDependencies ctfd in
                            _tableFunctionDependenciesList.FindAll(item => item.FunctionSchemaID == s.SchemaID))
                    {
                        ctfd.FunctionSchema = s.SchemaName;
                    }
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Desimplifyings the table ID.
        /// </summary>
        /// <returns></returns>
        private bool DesimplifyingTableID()
        {
            bool isSuccessfull = false;
            try
            {
                // Spreads each table's current schema and name onto every record keyed by its
                // schema and table ID, including the referenced side of foreign keys and their
                // columns. _checkConstraintsList must be non-null here, which LoadCheckConstraints
                // ensures.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in _tablesList)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes ci in
                        _indexesList.FindAll(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID))
                    {
                        ci.TableSchema = ct.TableSchema;
                        ci.TableName = ct.TableName;
                    }

                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys cfk in
                        _foreignKeysList.FindAll(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID))
                    {
                        cfk.TableSchema = ct.TableSchema;
                        cfk.TableName = ct.TableName;
                    }

                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys cfk in
                        _foreignKeysList.FindAll(
                            item => item.ReferentiedSchemaID == ct.TableSchemaID && item.ReferentiedTableID == ct.TableID))
                    {
                        cfk.ReferentiedTableSchema = ct.TableSchema;
                        cfk.ReferentiedTableName = ct.TableName;
                    }

                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints cc in
                        _checkConstraintsList.FindAll(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID))
                    {
                        cc.TableSchema = ct.TableSchema;
                        cc.TableName = ct.TableName;
                    }

                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyPrimaryKey pk in
                        _primaryKeyList.FindAll(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID))
                    {
                        pk.TableSchema = ct.TableSchema;
                        pk.TableName = ct.TableName;
                    }

                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns tc in
                        _tablesColumnsList.FindAll(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID))
                    {
                        tc.TableSchema = ct.TableSchema;
                        tc.TableName = ct.TableName;
                    }

                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexesColumns tc in
                        _indexesColumnsList.FindAll(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID))
                    {
                        tc.TableSchema = ct.TableSchema;
                        tc.TableName = ct.TableName;
                    }

                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns tc in
                        _foreignKeysColumnsList.FindAll(item => item.SchemaID == ct.TableSchemaID && item.TableID == ct.TableID))
                    {
                        tc.TableSchema = ct.TableSchema;
                        tc.TableName = ct.TableName;
                    }

                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns tc in
                        _foreignKeysColumnsList.FindAll(
                            item => item.ReferentiedSchemaID == ct.TableSchemaID && item.ReferentiedTableID == ct.TableID))
                    {
                        tc.ReferentiedTableSchema = ct.TableSchema;
                        tc.ReferentiedTableName = ct.TableName;
                    }
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Does the events.
        /// </summary>
        private void DoEvents()
        {
            try
            {
                // Processes pending Windows Forms messages, so progress and page changes paint
                // while work continues on this thread. Errors are ignored.
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Drops the temporary table.
        /// </summary>
        /// <param name="DropTableScript">The drop table script.</param>
        private bool DropTemporaryTable(ref SqlConnection Connection, string DropTableScript)
        {
            bool isSuccessfull = false;
            SqlCommand command = null;
            try
            {
                // An empty or null script means there is nothing to drop, and the call still
                // counts as success.
                if (!string.IsNullOrEmpty(DropTableScript))
                {
                    command = new SqlCommand(DropTableScript, Connection);
                    command.CommandTimeout = 0;
                    command.ExecuteNonQuery();
                }
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Gets the dependent functions present.
        /// </summary>
        private bool GetDependentFunctionsPresent()
        {
            bool isSuccessfull = false;
            SqlConnection connection = null;
            SqlCommand command = null;
            SqlDataReader reader = null;
            try
            {
                connection = new SqlConnection(_connectionString);
                connection.Open();

                // Each dependency carries its own check script. The first column of its rows is
                // read as a flag, with null counting as false. The last row read decides the
                // result.
                for (int i = 0; i < _tableFunctionDependenciesList.Count; i++)
                {
                    command = new SqlCommand(_tableFunctionDependenciesList[i].CheckFunctionExistingScript, connection);
                    command.CommandTimeout = 0;
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        _tableFunctionDependenciesList[i].IsFunctionExisting = (reader.GetValue(0) != System.DBNull.Value &&
                                                                      Convert.ToBoolean(reader.GetValue(0)));
                    }
                    reader.Close();
                    reader.Dispose();
                    command.Dispose();
                    // Advances the collation bar, which was sized to include these checks.
                    RetrievingCollationsValue = RetrievingCollationsValue + 1;
                }
                connection.Close();
                connection.Dispose();
                RetrievingCollationsValue = RetrievingCollationsMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                isSuccessfull = false;
                // Any error replaces the status text with its message and stops the import chain.
                ErrorMessages = ex.Message;
            }
            finally
            {
                if (reader != null)
                {
                    if (!reader.IsClosed)
                    {
                        reader.Close();
                    }
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    if (connection.State != System.Data.ConnectionState.Closed && connection.State != System.Data.ConnectionState.Broken)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Gets the distinct value.
        /// </summary>
        /// <param name="Command">The command.</param>
        /// <param name="ParameterName">Name of the parameter.</param>
        /// <param name="Value">The value.</param>
        /// <param name="DataTypeID">The data type ID.</param>
        private void GetDistinctValue(ref SqlCommand Command, string ParameterName, object[] Value, long DataTypeID)
        {
            int dTypeIndex = -1;
            try
            {
                // The column's type must be present in _typeList and is matched by DataTypeID
                // alone. If it is missing, the index is -1 and the lookup below throws.
                dTypeIndex = _typeList.FindIndex(item => item.DataTypeID == DataTypeID);
                // Declares the parameter's SQL type from the type's final name. REAL maps to Float
                // and TEXT to VarChar. Binary-like names and any unlisted name fall through to
                // VarBinary, for example UNIQUEIDENTIFIER and GEOGRAPHY.
                switch (_typeList[dTypeIndex].FinalDataTypeName)
                {
                    case "TEXT":
                    case "VARCHAR":
                    case "CHAR":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.VarChar);
                        break;
                    case "NTEXT":
                    case "NVARCHAR":
                    case "NCHAR":
                    case "SYSNAME":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.NVarChar);
                        break;
                    case "XML":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.Xml);
                        break;
                    case "DATE":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.Date);
                        break;
                    case "TIME":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.Time);
                        break;
                    case "DATETIME":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.DateTime);
                        break;
                    case "DATETIME2":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.DateTime2);
                        break;
                    case "DATETIMEOFFSET":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.DateTimeOffset);
                        break;
                    case "SMALLDATETIME":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.SmallDateTime);
                        break;
                    case "BIT":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.Bit);
                        break;
                    case "TINYINT":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.TinyInt);
                        break;
                    case "SMALLINT":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.SmallInt);
                        break;
                    case "INT":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.Int);
                        break;
                    case "FLOAT":
                    case "REAL":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.Float);
                        break;
                    case "MONEY":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.Money);
                        break;
                    case "NUMERIC":
                    case "DECIMAL":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.Decimal);
                        break;
                    case "SMALLMONEY":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.SmallMoney);
                        break;
                    case "BIGINT":
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.BigInt);
                        break;
                    case "IMAGE":
                    case "UNIQUEIDENTIFIER":
                    case "SQL_VARIANT":
                    case "HIERARCHYID":
                    case "VARBINARY":
                    case "GEOMETRY":
                    case "GEOGRAPHY":
                    case "BINARY":
                    default:
                        Command.Parameters.Add(ParameterName, System.Data.SqlDbType.VarBinary);
                        break;
                }

                // Value holds the stored value at position 0 and a one-character kind marker at
                // position 1. Only a non-null value is converted. DBNull is passed through as it
                // is.
                if (Value[0] != System.DBNull.Value)
                {
                    // Marker n: INT and BIGINT become long, SMALLINT int, FLOAT, REAL and
                    // SMALLMONEY double, and TINYINT byte. A stored 42 for a TINYINT column is
                    // sent as byte 42. A value outside the target type's range makes Convert
                    // throw.
                    if ((char)Value[1] == 'n')
                    {
                        switch (_typeList[dTypeIndex].FinalDataTypeName)
                        {
                            case "BIGINT":
                            case "INT":
                                Command.Parameters[Command.Parameters.Count - 1].Value = Convert.ToInt64(Value[0]);
                                break;
                            case "SMALLINT":
                                Command.Parameters[Command.Parameters.Count - 1].Value = Convert.ToInt32(Value[0]);
                                break;
                            case "FLOAT":
                            case "SMALLMONEY":
                            case "REAL":
                                Command.Parameters[Command.Parameters.Count - 1].Value = Convert.ToDouble(Value[0]);
                                break;
                            case "TINYINT":
                                Command.Parameters[Command.Parameters.Count - 1].Value = Convert.ToByte(Value[0]);
                                break;
                            case "MONEY":
                            case "DECIMAL":
                            case "NUMERIC":
                            default:
                                Command.Parameters[Command.Parameters.Count - 1].Value = Value[0];
                                break;
                        }
                    }
                    else if ((char)Value[1] == 'd')
                    {
                        // Marker d: TIME values are sent as text with hours, minutes, seconds and
                        // milliseconds. A stored value at 14:05:09.250 becomes 14:05:09.250. Other
                        // date types keep the stored object.
                        switch (_typeList[dTypeIndex].FinalDataTypeName)
                        {
                            case "TIME":
                                Command.Parameters[Command.Parameters.Count - 1].Value =
                                    string.Format("{0:HH:mm:ss.fff}", Convert.ToDateTime(Value[0]));
                                break;
                            default:
                                Command.Parameters[Command.Parameters.Count - 1].Value = Value[0];
                                break;
                        }
                    }
                    else
                    {
                        // Any other marker sends the stored value unchanged.
                        Command.Parameters[Command.Parameters.Count - 1].Value = Value[0];
                    }
                }
                else
                {
                    Command.Parameters[Command.Parameters.Count - 1].Value = Value[0];
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the table columns collations.
        /// </summary>
        private bool GetTableColumnsCollations()
        {
            bool isSuccessfull = false;
            string[] returnColumnNames = null;
            SqlConnection connection = null;
            SqlCommand command = null;
            SqlDataReader reader = null;
            int columnOrdinal = -1;

            try
            {
                // A single connection serves every table's discovery query in this step.
                connection = new SqlConnection(_connectionString);
                connection.Open();

                // Sized for the tables handled here plus the dependencies that
                // GetDependentFunctionsPresent checks next on the same bar. Three tables and two
                // dependencies give 5.
                RetrievingCollationsMaximum = TableUsedToImport.Count + _tableFunctionDependenciesList.Count;
                RetrievingCollationsValue = 0;
                for (int tbIdn = 0; tbIdn < TableUsedToImport.Count; tbIdn++)
                {
                    // Only columns with CopyDataType 's' take part. The helper turns them into two
                    // strings that fill {2} and {3} of the discovery script.
                    returnColumnNames =
                        MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns.GetCollationDiscoveryColumnScript(_tablesColumnsList.FindAll(
                            item =>
                                item.TableSchema == TableUsedToImport[tbIdn].TableSchema &&
                                item.TableName == TableUsedToImport[tbIdn].TableName && item.CopyDataType == 's'));

                    command = new SqlCommand(
                        string.Format(_collationDiscoveryScript, EscapeSqlLiteral(TableUsedToImport[tbIdn].TableSchema),
                            EscapeSqlLiteral(TableUsedToImport[tbIdn].TableName),
                            returnColumnNames[0], returnColumnNames[1]), connection);
                    command.CommandTimeout = 0;

                    // The script must return four result sets in this order: table exists, schema
                    // exists, database collation, and one row of per-column collations.
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // The flag lands on the shared CopyTables object, so later steps see it
                        // through both TableUsedToImport and _tablesList.
                        TableUsedToImport[tbIdn].IsTableExisting = (reader.GetValue(0) != System.DBNull.Value &&
                                                                    Convert.ToBoolean(reader.GetValue(0)));
                    }
                    reader.NextResult();
                    while (reader.Read())
                    {
                        TableUsedToImport[tbIdn].IsSchemaExisting = (reader.GetValue(0) != System.DBNull.Value &&
                                                                     Convert.ToBoolean(reader.GetValue(0)));
                    }
                    reader.NextResult();
                    while (reader.Read())
                    {
                        // Each table's run overwrites the database collation, so the value from
                        // the last table is the one later scripts use.
                        _databaseCollation = reader.GetValue(0) == System.DBNull.Value
                            ? "SQL_Latin1_General_CP1_CS_AS"
                            : reader.GetValue(0).ToString();
                    }
                    reader.NextResult();
                    while (reader.Read())
                    {
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctc in
                            _tablesColumnsList.FindAll(
                                item =>
                                    item.TableSchema == TableUsedToImport[tbIdn].TableSchema &&
                                    item.TableName == TableUsedToImport[tbIdn].TableName && item.CopyDataType == 's'))
                        {
                            try
                            {
                                // A column missing from the row makes GetOrdinal throw. That case
                                // and a null value both give the fallback collation, for this
                                // column only.
                                columnOrdinal = reader.GetOrdinal(ctc.ColumnName);
                                ctc.ColumnCollation = reader.GetValue(columnOrdinal) == System.DBNull.Value
                                    ? "SQL_Latin1_General_CP1_CS_AS"
                                    : reader.GetValue(columnOrdinal).ToString();
                            }
                            catch (Exception)
                            {
                                ctc.ColumnCollation = "SQL_Latin1_General_CP1_CS_AS";
                            }
                        }
                    }

                    reader.Close();
                    reader.Dispose();

                    command.Dispose();
                    columnOrdinal = -1;
                    RetrievingCollationsValue = RetrievingCollationsValue + 1;
                }
                connection.Close();
                connection.Dispose();
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                isSuccessfull = false;
                // Any error replaces the status text and stops the chain before the import order
                // is computed.
                ErrorMessages = ex.Message;
            }
            finally
            {
                if (reader != null)
                {
                    if (!reader.IsClosed)
                    {
                        reader.Close();
                    }
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    if (connection.State != System.Data.ConnectionState.Closed && connection.State != System.Data.ConnectionState.Broken)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
                if (returnColumnNames != null)
                {
                    GC.ReRegisterForFinalize(returnColumnNames);
                }
                GC.ReRegisterForFinalize(columnOrdinal);
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Gets the table import order.
        /// </summary>
        private bool GetTableImportOrder()
        {
            bool isSuccessfull = false;
            StringBuilder tablesData = null;
            StringBuilder referencesData = null;
            SqlConnection connection = null;
            SqlCommand command = null;
            SqlDataReader reader = null;
            // These default ordinals are only starting values. They are replaced from the reader's
            // column names before any row is read.
            int schemaOrdinal = 0;
            int tableOrdinal = 1;
            int importOrderOrdinal = 2;
            try
            {
                connection = new SqlConnection(_connectionString);
                connection.Open();

                tablesData = new StringBuilder();
                referencesData = new StringBuilder();

                SettingImportOrderMaximum = TableUsedToImport.Count;
                SettingImportOrderValue = 0;

                #region Build Strings Dependencies

                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ctItem in TableUsedToImport)
                {
                    // Each table becomes one INSERT into #tblTableToImport with order -1. dbo and
                    // Orders give VALUES('dbo', 'Orders', -1), with quotes in names doubled.
                    tablesData.AppendFormat(
                        "INSERT INTO #tblTableToImport (TABLE_SCHEMA, TABLE_NAME, NR_TableImportOrder) VALUES('{0}', '{1}', -1);",
                        EscapeSqlLiteral(ctItem.TableSchema), EscapeSqlLiteral(ctItem.TableName));

                    // Each foreign key of that table, matched by name, adds one row to
                    // #tblImpotReferences naming the table and the table it references.
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys cfk in
                        _foreignKeysList.FindAll(
                            item => item.TableSchema == ctItem.TableSchema && item.TableName == ctItem.TableName))
                    {
                        referencesData.AppendFormat(
                            "INSERT INTO #tblImpotReferences(TABLE_SCHEMA, TABLE_NAME, REFERENTIED_TABLE_SCHEMA, REFERENTIED_TABLE_NAME) VALUES('{0}', '{1}', '{2}', '{3}');",
                            EscapeSqlLiteral(cfk.TableSchema), EscapeSqlLiteral(cfk.TableName),
                            EscapeSqlLiteral(cfk.ReferentiedTableSchema), EscapeSqlLiteral(cfk.ReferentiedTableName));
                    }
                }

                #endregion

                // {0} takes the collation from GetTableColumnsCollations, {1} the table rows and
                // {2} the reference rows.
                command = new SqlCommand(string.Format(_importOrderScript, _databaseCollation, tablesData.ToString(), referencesData.ToString()),
                    connection);
                command.CommandTimeout = 0;
                reader = command.ExecuteReader();
                // A result without rows stops the import chain with false, although the list is
                // still sorted below.
                if (reader.HasRows)
                {
                    schemaOrdinal = reader.GetOrdinal("TABLE_SCHEMA");
                    tableOrdinal = reader.GetOrdinal("TABLE_NAME");
                    importOrderOrdinal = reader.GetOrdinal("NR_TableImportOrder");
                    while (reader.Read())
                    {
                        // Each returned row sets the order of the table that CompareToDBInfo
                        // matches. A null order becomes long.MaxValue, which places that table
                        // last.
                        TablesList.Find(
                            item =>
                                item.CompareToDBInfo(reader.GetValue(schemaOrdinal), reader.GetValue(tableOrdinal)))
                            .TableImportOrder = reader.GetValue(importOrderOrdinal) == System.DBNull.Value
                                ? long.MaxValue
                                : Convert.ToInt64(reader.GetValue(importOrderOrdinal).ToString());
                        SettingImportOrderValue = SettingImportOrderValue + 1;
                    }
                    isSuccessfull = true;
                }
                else
                {
                    isSuccessfull = false;
                }

                // OrderBy is stable, so tables with equal orders keep their previous relative
                // positions. The sorted copy replaces _tablesList, so TableUsedToImport and
                // ImportData follow the new order.
                TablesList =
                    TablesList.OrderBy(first => first.TableImportOrder).ToList();

                SettingImportOrderValue = SettingImportOrderMaximum;
            }
            catch (Exception ex)
            {
                isSuccessfull = false;
                ErrorMessages = ex.Message;
            }
            finally
            {
                if (reader != null)
                {
                    if (!reader.IsClosed)
                    {
                        reader.Close();
                    }
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    if (connection.State != System.Data.ConnectionState.Closed && connection.State != System.Data.ConnectionState.Broken)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
                if (tablesData != null)
                {
                    GC.ReRegisterForFinalize(tablesData);
                }
                if (referencesData != null)
                {
                    GC.ReRegisterForFinalize(referencesData);
                }
                GC.ReRegisterForFinalize(schemaOrdinal);
                GC.ReRegisterForFinalize(tableOrdinal);
                GC.ReRegisterForFinalize(importOrderOrdinal);
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Gets the database string value.
        /// </summary>
        /// <param name="Value">The value.</param>
        private string GetDatabaseStringValue(object Value)
        {
            string returnValue = null;
            try
            {
                // DBNull and null both become empty text. Any other value uses ToString.
                if (Value == DBNull.Value)
                {
                    returnValue = "";
                }
                else
                {
                    if (Value == null)
                    {
                        returnValue = "";
                    }
                    else
                    {
                        returnValue = Value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return returnValue;
        }

        /// <summary>
        /// Imports the data.
        /// </summary>
        private bool ImportData()
        {
            bool isSuccessfull = true;
            SqlConnection connection = null;
            int firstColumnIndex = -1;
            int lastColumnIndex = -1;
            CopyBinaryValues cbv = null;
            CopyBooleanValues cbolv = null;
            CopyDateTimeValues cdtv = null;
            CopyNumericValues cnv = null;
            CopyStringValues csv = null;
            try
            {
                // One connection serves every table. The #MM_ tables are local temporary tables
                // bound to a session, so they stay visible from creation through merge and drop.
                connection = new SqlConnection(_connectionString);
                connection.Open();

                LoadingDataFilesMaximum = 5;
                LoadingDataFilesValue = 0;

                // Every table counts once, and tables with a delete pass count twice. Three
                // tables, one of them with delete, give 4.
                ImportingTablesMaximum = TableUsedToImport.Count +
                                         TableUsedToImport.FindAll(tutiItem => tutiItem.IsDeleteRequired).Count;
                ImportingTablesValue = 0;

                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in TableUsedToImport)
                {
                    #region Import Raw Data and Functions

                    ImportStatusOf = string.Format("Import Status Of [{0}].[{1}]:", ct.TableSchema, ct.TableName);
                    // Creates the functions this table depends on that the target lacks, before
                    // the table that uses them.
                    isSuccessfull = CreateDependentFunctions(ref connection, ct.TableSchemaID, ct.TableID);

                    // Column rows are found by TableID only and must form one contiguous block.
                    // GetRange takes every row from the first match to the last, so matches at 10
                    // and 14 give rows 10 to 14. A table with no column rows leaves -1, and
                    // GetRange then throws.
                    firstColumnIndex = _tablesColumnsList.FindIndex(
                        item => item.TableID == ct.TableID);
                    lastColumnIndex = _tablesColumnsList.FindLastIndex(
                        item => item.TableID == ct.TableID);

                    // The create script is built from those columns, the target-existence flag and
                    // _typeList, and runs on the shared connection.
                    isSuccessfull = CreateTemporaryTable(ref connection, MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns.GetCreateTableScript(
                        _tablesColumnsList.GetRange(firstColumnIndex, lastColumnIndex - firstColumnIndex + 1), ct.IsTableExisting, _typeList));

                    if (isSuccessfull)
                    {
                        isSuccessfull = CreatePrimaryKey(ref connection, ct.TableSchema, ct.TableName);
                    }

                    if (isSuccessfull)
                    {
                        // Foreign keys, indexes and check constraints are created only when the
                        // table's include flag is set. Each runs only if the step before it
                        // succeeded.
                        if (ct.IncludeForeignKeys)
                        {
                            isSuccessfull = CreateForeingKeys(ref connection, ct.TableSchema, ct.TableName);
                        }
                    }

                    if (isSuccessfull)
                    {
                        if (ct.IncludeIndex)
                        {
                            isSuccessfull = CreateIndexes(ref connection, ct.TableSchema, ct.TableName);
                        }
                    }

                    if (isSuccessfull)
                    {
                        if (ct.IncludeCheckConstraints)
                        {
                            isSuccessfull = CreateCheckConstraint(ref connection, ct.TableSchema, ct.TableName);
                        }
                    }

                    if (isSuccessfull)
                    {
                        if (ct.IsInsertRequired || ct.IsUpdateRequired || ct.IsDeleteRequired)
                        {
                            // The five value files load once, the first time any table needs rows,
                            // and later tables share them. InsertRawData links them together
                            // before it reads values.
                            if (cbv == null)
                            {
                                cbv =
                                    MireRex.SSMSTools2019.SaveFiles.Data.CopyBinaryValues.Load(_temporaryFilesPath);
                                LoadingDataFilesValue = LoadingDataFilesValue + 1;
                            }
                            if (cbolv == null)
                            {
                                cbolv =
                                    MireRex.SSMSTools2019.SaveFiles.Data.CopyBooleanValues.Load(_temporaryFilesPath);
                                LoadingDataFilesValue = LoadingDataFilesValue + 1;
                            }
                            if (cdtv == null)
                            {
                                cdtv =
                                    MireRex.SSMSTools2019.SaveFiles.Data.CopyDateTimeValues.Load(_temporaryFilesPath);
                                LoadingDataFilesValue = LoadingDataFilesValue + 1;
                            }
                            if (cnv == null)
                            {
                                cnv =
                                    MireRex.SSMSTools2019.SaveFiles.Data.CopyNumericValues.Load(_temporaryFilesPath);
                                LoadingDataFilesValue = LoadingDataFilesValue + 1;
                            }
                            if (csv == null)
                            {
                                csv =
                                    MireRex.SSMSTools2019.SaveFiles.Data.CopyStringValues.Load(_temporaryFilesPath);
                                LoadingDataFilesValue = LoadingDataFilesValue + 1;
                            }
                        }

                        if (ct.IsInsertRequired || ct.IsUpdateRequired || ct.IsDeleteRequired)
                        {
                            // Rows go wherever the insert script, chosen by IsTableExisting,
                            // directs them.
                            isSuccessfull = InsertRawData(ref connection, ref cbv, ref cbolv, ref cdtv, ref cnv, ref csv,
                                ct.TableSchema, ct.TableName, ct.IsTableExisting,
                                _tablesColumnsList.GetRange(firstColumnIndex, lastColumnIndex - firstColumnIndex + 1));
                        }
                    }

                    #endregion

                    #region Process Raw Data

                    if (isSuccessfull)
                    {
                        // Merging from the #MM_ table applies only to an existing target, and only
                        // for insert or update. Deletes wait for the reverse pass below.
                        if (ct.IsTableExisting)
                        {
                            if (ct.IsInsertRequired || ct.IsUpdateRequired)
                            {
                                isSuccessfull = ProcessRawData(ref connection, ct.TableSchema, ct.TableName, ct.IsInsertRequired, ct.IsUpdateRequired,
                            ct.IsDeleteRequired, _tablesColumnsList.GetRange(firstColumnIndex, lastColumnIndex - firstColumnIndex + 1));
                            }
                        }
                    }

                    #endregion

                    #region Destroy

                    // The per-table bars return to 0 of 1, so the next table starts empty.
                    ImportingTablesValue = ImportingTablesValue + 1;

                    CreatingTemporaryTableValue = 0;
                    CreatingTemporaryTableMaximum = 1;

                    CreatingPrimaryKeyValue = 0;
                    CreatingPrimaryKeyMaximum = 1;

                    CreatingForeingKeysValue = 0;
                    CreatingForeingKeysMaximum = 1;

                    CreatingIndexesValue = 0;
                    CreatingIndexesMaximum = 1;

                    CreatingCheckConstraintsValue = 0;
                    CreatingCheckConstraintsMaximum = 1;

                    ImportingRawDataValue = 0;
                    ImportingRawDataMaximum = 1;

                    ProcessingRawDataValue = 0;
                    ProcessingRawDataMaximum = 1;

                    #endregion
                }

                #region Drop Temporary Tables

                DroppingTemporaryTableValue = 0;
                DroppingTemporaryTableMaximum = TableUsedToImport.Count;

                // If any table asks for deletes, _tablesList is reversed in place, so
                // TableUsedToImport walks the tables in the opposite of the import order for
                // deletes and drops. The second Reverse restores the order.
                if (TableUsedToImport.Exists(tutiItem => tutiItem.IsDeleteRequired))
                {
                    _tablesList.Reverse();

                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in TableUsedToImport)
                    {
                        #region Delete

                        firstColumnIndex = _tablesColumnsList.FindIndex(
                            item => item.TableID == ct.TableID);
                        lastColumnIndex = _tablesColumnsList.FindLastIndex(
                            item => item.TableID == ct.TableID);
                        // Deletes run only for existing targets that have the delete flag. Each
                        // advances the tables bar a second time, matching the maximum set above.
                        if (ct.IsDeleteRequired && ct.IsTableExisting)
                        {
                            isSuccessfull = ProcessRawDataDelete(ref connection, ct.TableSchema, ct.TableName,
                                _tablesColumnsList.GetRange(firstColumnIndex, lastColumnIndex - firstColumnIndex + 1));
                            ImportingTablesValue = ImportingTablesValue + 1;
                        }

                        #endregion

                        // A #MM_ table is dropped only for an existing target that had row work.
                        // Drops stop once any step has failed.
                        if ((ct.IsInsertRequired || ct.IsUpdateRequired || ct.IsDeleteRequired) && ct.IsTableExisting)
                        {
                            if (isSuccessfull)
                            {
                                isSuccessfull = DropTemporaryTable(ref connection, ct.DropTableScript);
                            }
                        }

                        DroppingTemporaryTableValue = DroppingTemporaryTableValue + 1;
                    }
                    _tablesList.Reverse();
                }
                else
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in TableUsedToImport)
                    {
                        if ((ct.IsInsertRequired || ct.IsUpdateRequired || ct.IsDeleteRequired) && ct.IsTableExisting)
                        {
                            if (isSuccessfull)
                            {
                                isSuccessfull = DropTemporaryTable(ref connection, ct.DropTableScript);
                            }
                        }

                        DroppingTemporaryTableValue = DroppingTemporaryTableValue + 1;
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                isSuccessfull = false;
                // The error goes on to ImportCopyFile. The finally block still disposes the value
                // files and closes the connection.
                throw ex;
            }
            finally
            {
                if (csv != null)
                {
                    csv.Dispose();
                }
                if (cnv != null)
                {
                    cnv.Dispose();
                }
                if (cdtv != null)
                {
                    cdtv.Dispose();
                }
                if (cbolv != null)
                {
                    cbolv.Dispose();
                }
                if (cbv != null)
                {
                    cbv.Dispose();
                }
                if (connection != null)
                {
                    if (connection.State != System.Data.ConnectionState.Closed && connection.State != System.Data.ConnectionState.Broken)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
                GC.ReRegisterForFinalize(lastColumnIndex);
                GC.ReRegisterForFinalize(firstColumnIndex);
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Inserts the raw data.
        /// </summary>
        /// <param name="Connection">The connection.</param>
        /// <param name="BinaryValues">The binary values.</param>
        /// <param name="BooleanValues">The boolean values.</param>
        /// <param name="DateTimeValues">The date time values.</param>
        /// <param name="NumericValues">The numeric values.</param>
        /// <param name="StringValues">The string values.</param>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        /// <param name="IsTableExisting">if set to <c>true</c> [is table existing].</param>
        /// <param name="ColumnsList">The columns list.</param>
        private bool InsertRawData(ref SqlConnection Connection, ref CopyBinaryValues BinaryValues,
            ref CopyBooleanValues BooleanValues, ref CopyDateTimeValues DateTimeValues, ref CopyNumericValues NumericValues,
            ref CopyStringValues StringValues, string TableSchema, string TableName, bool IsTableExisting,
            List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns> ColumnsList)
        {
            bool isSuccessfull = false;
            SqlCommand command = null;
            MireRex.SSMSTools2019.SaveFiles.Data.CopyTableValues ctv = null;
            try
            {
                // Loads this table's stored rows from the unpacked folder, using the table's
                // schema and name.
                ctv = MireRex.SSMSTools2019.SaveFiles.Data.CopyTableValues.Load(_temporaryFilesPath, TableSchema, TableName);

                // Links the five shared value lists into CopyTableValues before GetValue is
                // called.
                MireRex.SSMSTools2019.SaveFiles.Data.CopyTableValues.SetValueListReferences(ref BinaryValues, ref BooleanValues,
                    ref DateTimeValues, ref NumericValues, ref StringValues);

                // The bar counts rows. Each row is sent in its own round trip.
                ImportingRawDataMaximum = ctv.Lines.Count;
                ImportingRawDataValue = 0;
                for (int line = 0; line < ctv.Lines.Count; line++)
                {
                    // Builds a new command for each row from the column list and IsTableExisting,
                    // with parameters added below.
                    command = new SqlCommand(MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns.GetInsertTableScript(ColumnsList, IsTableExisting),
                        Connection);
                    command.CommandTimeout = 0;
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctc in ColumnsList)
                    {
                        // Computed columns get no parameter. Every other column gets a parameter
                        // named from @MM_ and its ordinal position, typed and filled by
                        // GetDistinctValue.
                        if (!ctc.IsComputed)
                        {
                            GetDistinctValue(ref command, string.Format("@MM_{0} ", ctc.OrdinalPosition),
                                ctv.GetValue(line, ctc.OrdinalPosition), ctc.DataTypeID);
                        }
                    }
                    command.ExecuteNonQuery();
                    ImportingRawDataValue = ImportingRawDataValue + 1;
                }

                ImportingRawDataValue = ImportingRawDataMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
                if (ctv != null)
                {
                    GC.ReRegisterForFinalize(ctv);
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the missing files.
        /// </summary>
        /// <returns></returns>
        private bool LoadMissingFiles()
        {
            bool isSuccessfull = false;
            try
            {
                // Eleven loads, one bar step each, stopping at the first failure. The column, key
                // and function lists must exist before DesimplifyingFiles walks them.
                LoadingMissingFilesMaximum = 11;
                LoadingMissingFilesValue = 0;

                isSuccessfull = LoadTypeFile();
                LoadingMissingFilesValue = LoadingMissingFilesValue + 1;

                if (isSuccessfull)
                {
                    isSuccessfull = LoadAssemblyFile();
                    LoadingMissingFilesValue = LoadingMissingFilesValue + 1;
                }

                if (isSuccessfull)
                {
                    isSuccessfull = LoadDataTypeAssemblyFile();
                    LoadingMissingFilesValue = LoadingMissingFilesValue + 1;
                }

                if (isSuccessfull)
                {
                    isSuccessfull = LoadIndexesFile();
                    LoadingMissingFilesValue = LoadingMissingFilesValue + 1;
                }

                if (isSuccessfull)
                {
                    isSuccessfull = LoadForeignKeysFile();
                    LoadingMissingFilesValue = LoadingMissingFilesValue + 1;
                }

                if (isSuccessfull)
                {
                    isSuccessfull = LoadTablesColumnsFile();
                    LoadingMissingFilesValue = LoadingMissingFilesValue + 1;
                }

                if (isSuccessfull)
                {
                    isSuccessfull = LoadIndexesColumnsFile();
                    LoadingMissingFilesValue = LoadingMissingFilesValue + 1;
                }

                if (isSuccessfull)
                {
                    isSuccessfull = LoadForeignKeysColumnsFile();
                    LoadingMissingFilesValue = LoadingMissingFilesValue + 1;
                }

                if (isSuccessfull)
                {
                    isSuccessfull = LoadPrimaryKeFile();
                    LoadingMissingFilesValue = LoadingMissingFilesValue + 1;
                }

                if (isSuccessfull)
                {
                    isSuccessfull = LoadDependentFunctions();
                    LoadingMissingFilesValue = LoadingMissingFilesValue + 1;
                }

                if (isSuccessfull)
                {
                    isSuccessfull = LoadCheckConstraints();
                    LoadingMissingFilesValue = LoadingMissingFilesValue + 1;
                }

                if (isSuccessfull)
                {
                    LoadingMissingFilesValue = LoadingMissingFilesMaximum;
                }
            }
            catch (Exception ex)
            {
                isSuccessfull = false;
                // LoadIndexesFile rethrows instead of returning false, so its errors arrive here
                // and are appended to the status text.
                ErrorMessages += ex.Message;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the assembly file.
        /// </summary>
        /// <returns></returns>
        private bool LoadAssemblyFile()
        {
            bool isSuccessfull = false;
            try
            {
                // Replaces any assembly list left by an earlier import.
                _assemblyList = MireRex.SSMSTools2019.SaveFiles.Data.CopyAssemblies.Load(_temporaryFilesPath);
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the check constraints.
        /// </summary>
        private bool LoadCheckConstraints()
        {
            bool isSuccessfull = false;
            try
            {
                // GetReferenciedCheckConstraints creates the list when needed and keeps what a
                // Specified page already loaded, with its ticks.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables tItem in
                    _tablesList.FindAll(item => item.IncludeCheckConstraints))
                {
                    GetReferenciedCheckConstraints(tItem.TableSchemaID, tItem.TableID);
                }

                if (_checkConstraintsList != null)
                {
                    // Drops unticked items, then the items of tables whose include flag is off,
                    // leaving only what CreateCheckConstraint should create. A table with three
                    // constraints, one unticked, keeps two.
                    _checkConstraintsList.RemoveAll(item => !item.IsSelected);

                }
                else
                {
                    _checkConstraintsList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyCheckConstraints>();
                }

                if (_checkConstraintsList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables cttItem in
                        _tablesList.FindAll(item => !item.IncludeCheckConstraints))
                    {
                        _checkConstraintsList.RemoveAll(ccItem => ccItem.TableSchema == cttItem.TableSchema && ccItem.TableName == cttItem.TableName);
                    }
                }

                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the data type assembly file.
        /// </summary>
        /// <returns></returns>
        private bool LoadDataTypeAssemblyFile()
        {
            bool isSuccessfull = false;
            try
            {
                _dataTypeAssemblyList = MireRex.SSMSTools2019.SaveFiles.Data.CopyDataTypeAssembly.Load(_temporaryFilesPath);
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the dependent functions.
        /// </summary>
        /// <returns></returns>
        private bool LoadDependentFunctions()
        {
            bool isSuccessfull = false;
            try
            {
                // Rebuilt on each import from the tables used to import only, so a repeated
                // ImportCopyFile does not duplicate entries.
                _tableFunctionDependenciesList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTableFunctionDependencies>();
                _functionCodeList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyFunctionCode>();
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in TableUsedToImport)
                {
                    _tableFunctionDependenciesList.AddRange(MireRex.SSMSTools2019.SaveFiles.Data.CopyTableFunctionDependencies.Load(_temporaryFilesPath,
                        ct.TableSchema, ct.TableName));
                    _functionCodeList.AddRange(MireRex.SSMSTools2019.SaveFiles.Data.CopyFunctionCode.Load(_temporaryFilesPath,
                        ct.TableSchema, ct.TableName));
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the foreign keys file.
        /// </summary>
        /// <returns></returns>
        private bool LoadForeignKeysFile()
        {
            bool isSuccessfull = false;
            try
            {
                // GetReferenciedForeignKeys creates the list when needed and keeps what a
                // Specified page already loaded, with its ticks.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables tItem in
                    _tablesList.FindAll(item => item.IncludeForeignKeys))
                {
                    GetReferenciedForeignKeys(tItem.TableSchemaID, tItem.TableID);
                }

                if (_foreignKeysList != null)
                {
                    // Same trimming as for check constraints: unticked keys go first, then the
                    // keys of tables with IncludeForeignKeys off.
                    _foreignKeysList.RemoveAll(item => !item.IsSelected);

                }
                else
                {
                    _foreignKeysList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys>();
                }

                if (_foreignKeysList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables cttItem in
                        _tablesList.FindAll(item => !item.IncludeForeignKeys))
                    {
                        _foreignKeysList.RemoveAll(fkItem => fkItem.TableSchema == cttItem.TableSchema && fkItem.TableName == cttItem.TableName);
                    }
                }

                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the foreign keys columns file.
        /// </summary>
        /// <returns></returns>
        private bool LoadForeignKeysColumnsFile()
        {
            bool isSuccessfull = false;
            try
            {
                // Loaded for every table in the copy, not only the tables being imported, and
                // rebuilt on each call.
                _foreignKeysColumnsList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns>();
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in _tablesList)
                {
                    _foreignKeysColumnsList.AddRange(MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns.Load(_temporaryFilesPath,
                        ct.TableSchema, ct.TableName));
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the indexes file.
        /// </summary>
        /// <returns></returns>
        private bool LoadIndexesFile()
        {
            bool isSuccessfull = false;
            try
            {
                // GetReferenciedIndex creates the list when needed and keeps what a
                // Specified page already loaded, with its ticks.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables tItem in
                    _tablesList.FindAll(item => item.IncludeIndex))
                {
                    GetReferenciedIndex(tItem.TableSchemaID, tItem.TableID);
                }

                if (_indexesList != null)
                {
                    // Unticked indexes are removed. Tables not flagged IncludeIndex then lose all
                    // their indexes.
                    _indexesList.RemoveAll(item => !item.IsSelected);

                }
                else
                {
                    _indexesList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes>();
                }

                if (_indexesList != null)
                {
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables cttItem in
                        _tablesList.FindAll(item => !item.IncludeIndex))
                    {
                        _indexesList.RemoveAll(iItem => iItem.TableSchema == cttItem.TableSchema && iItem.TableName == cttItem.TableName);
                    }
                }

                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                // Unlike the other loads, errors here are rethrown rather than turned into false.
                throw ex;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the indexes columns file.
        /// </summary>
        /// <returns></returns>
        private bool LoadIndexesColumnsFile()
        {
            bool isSuccessfull = false;
            try
            {
                // Loaded for every table in the copy, table by table, and rebuilt on each call.
                _indexesColumnsList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexesColumns>();
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in _tablesList)
                {
                    _indexesColumnsList.AddRange(MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexesColumns.Load(_temporaryFilesPath,
                        ct.TableSchema, ct.TableName));
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the primary ke file.
        /// </summary>
        /// <returns></returns>
        private bool LoadPrimaryKeFile()
        {
            bool isSuccessfull = false;
            try
            {
                // Primary key rows for every table in the copy. CreatePrimaryKey selects each
                // table's rows by name.
                _primaryKeyList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyPrimaryKey>();
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in _tablesList)
                {
                    _primaryKeyList.AddRange(MireRex.SSMSTools2019.SaveFiles.Data.CopyPrimaryKey.Load(_temporaryFilesPath, ct.TableSchema,
                        ct.TableName));
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the schemas file.
        /// </summary>
        private bool LoadSchemasFile()
        {
            bool isSuccessfull = false;
            try
            {
                _loadingStatusPage.SchemasLoadingProgressMaximum = 1;
                _loadingStatusPage.SchemasLoadingProgressValue = 0;
                DoEvents();
                // Schema loading is shown as one step, which jumps from empty to full.
                _schemaList = MireRex.SSMSTools2019.SaveFiles.Data.Schema.Load(_temporaryFilesPath);
                _loadingStatusPage.SchemasLoadingProgressValue = _loadingStatusPage.SchemasLoadingProgressMaximum;
                DoEvents();
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the table file.
        /// </summary>
        private bool LoadTableFile()
        {
            bool isSuccessfull = false;
            int schemaIndex = -1;

            try
            {
                _loadingStatusPage.TableLoadingProgressMaximum = 1;
                _loadingStatusPage.TableLoadingProgressValue = 0;
                DoEvents();
                _tablesList = MireRex.SSMSTools2019.SaveFiles.Data.CopyTables.Load(_temporaryFilesPath);
                // The bar counts one step for the file plus one per table. Four tables give a
                // maximum of 5, starting at 1.
                _loadingStatusPage.TableLoadingProgressMaximum = _tablesList.Count + 1;
                _loadingStatusPage.TableLoadingProgressValue = 1;
                DoEvents();
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in _tablesList)
                {
                    // A table whose schema ID has no match in _schemaList is given dbo.
                    schemaIndex = _schemaList.FindIndex(item => item.SchemaID == ct.TableSchemaID);
                    if (schemaIndex > -1)
                    {
                        ct.TableSchema = _schemaList[schemaIndex].SchemaName;
                    }
                    else
                    {
                        ct.TableSchema = "dbo";
                    }
                    ct.ReCheckDependentFiles(_temporaryFilesPath);
                    _loadingStatusPage.TableLoadingProgressValue = _loadingStatusPage.TableLoadingProgressValue + 1;
                    DoEvents();
                }
                _loadingStatusPage.TableLoadingProgressValue = _loadingStatusPage.TableLoadingProgressMaximum;
                DoEvents();
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the tables columns file.
        /// </summary>
        /// <returns></returns>
        private bool LoadTablesColumnsFile()
        {
            bool isSuccessfull = false;
            try
            {
                // Rows are appended table by table, so each table's columns form one contiguous
                // block. ImportData relies on this when it slices by first and last index.
                _tablesColumnsList = new List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns>();
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTables ct in _tablesList)
                {
                    _tablesColumnsList.AddRange(MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns.Load(_temporaryFilesPath,
                        ct.TableSchema, ct.TableName));
                }
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Loads the type file.
        /// </summary>
        /// <returns></returns>
        private bool LoadTypeFile()
        {
            bool isSuccessfull = false;
            try
            {
                // Replaces any type list left by an earlier import.
                _typeList = MireRex.SSMSTools2019.SaveFiles.Data.DataType.Load(_temporaryFilesPath);
                isSuccessfull = true;
            }
            catch (Exception)
            {
                isSuccessfull = false;
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Handles the <see cref="E:DecryptionStatus" /> event.
        /// </summary>
        /// <param name="CurrentBytesRed">The current bytes red.</param>
        /// <param name="TotalBytes">The total bytes.</param>
        private void OnDecryptionStatus(long CurrentBytesRed, long TotalBytes)
        {
            try
            {
                // The maximum is set before the value, so the value never exceeds the bar. 512 of
                // 2048 bytes shows a quarter full.
                _loadingStatusPage.DecriptionProgressMaximum = TotalBytes;
                _loadingStatusPage.DecriptionProgressValue = CurrentBytesRed;
                DoEvents();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Processes the raw data.
        /// </summary>
        /// <param name="Connection">The connection.</param>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        /// <param name="IsInsertRequired">if set to <c>true</c> [is insert required].</param>
        /// <param name="IsUpdateRequired">if set to <c>true</c> [is update required].</param>
        /// <param name="IsDeleteRequired">if set to <c>true</c> [is delete required].</param>
        /// <param name="ColumnsList">The columns list.</param>
        private bool ProcessRawData(ref SqlConnection Connection, string TableSchema, string TableName,
    bool IsInsertRequired, bool IsUpdateRequired, bool IsDeleteRequired,
            List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns> ColumnsList)
        {
            bool isSuccessfull = true;
            SqlCommand command = null;
            try
            {
                ProcessingRawDataMaximum = 2;
                ProcessingRawDataValue = 0;
                // Update runs before insert, so rows already present are refreshed first and only
                // missing rows are added afterwards. Each step runs only if its flag is set and
                // all before it succeeded.
                if (IsUpdateRequired && isSuccessfull)
                {
                    isSuccessfull = ProcessRawDataUpdate(ref Connection, TableSchema, TableName, ColumnsList);
                }
                ProcessingRawDataValue = ProcessingRawDataValue + 1;
                if (IsInsertRequired && isSuccessfull)
                {
                    isSuccessfull = ProcessRawDataInsert(ref Connection, TableSchema, TableName, ColumnsList);
                }
                ProcessingRawDataValue = ProcessingRawDataValue + 1;
                ProcessingRawDataValue = ProcessingRawDataMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                isSuccessfull = false;
                throw ex;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Processes the raw data delete.
        /// </summary>
        /// <param name="Connection">The connection.</param>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        /// <param name="ColumnsList">The columns list.</param>
        /// <returns></returns>
        private bool ProcessRawDataDelete(ref SqlConnection Connection, string TableSchema, string TableName,
            List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns> ColumnsList)
        {
            bool isSuccessfull = false;
            StringBuilder columnParameters = null;
            StringBuilder commandParameters = null;
            SqlCommand command = null;
            try
            {
                if (ColumnsList != null)
                {
                    if (ColumnsList.Count > 0)
                    {
                        columnParameters = new StringBuilder();
                        commandParameters = new StringBuilder();
                        // Rows match on key columns when any exist, otherwise on every column.
                        // Each comparison applies the column's collation text to both sides.
                        if (ColumnsList.Exists(item => item.IsKey))
                        {
                            foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctcItem in
                                ColumnsList.FindAll(item => item.IsKey))
                            {
                                if (columnParameters.ToString().Trim().Length > 0)
                                {
                                    columnParameters.Append(" \r\n\t\t\tAND ");
                                }
                                else
                                {
                                    columnParameters.Append("\t\t\t");
                                }
                                columnParameters.AppendFormat("[tempTB].[{0}] {1} = [MainTB].[{0}] {1}", EscapeSqlIdentifier(ctcItem.ColumnName), ctcItem.ColumnCollationScript);
                            }
                        }
                        else
                        {
                            foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctcItem in ColumnsList)
                            {
                                if (columnParameters.ToString().Trim().Length > 0)
                                {
                                    columnParameters.Append(" \r\n\t\t\tAND ");
                                }
                                columnParameters.AppendFormat("[tempTB].[{0}] {1} = [MainTB].[{0}] {1}", EscapeSqlIdentifier(ctcItem.ColumnName), ctcItem.ColumnCollationScript);
                            }
                        }

                        // Deletes target rows that have no matching row in the #MM_ table. Schema
                        // dbo and table Orders read from [#MM_dboOrders]. Placeholders {0} and {3}
                        // both hold the schema, and {1} and {4} the table.
                        commandParameters.AppendFormat(
                            "DELETE [MainTB] \r\nFROM [{3}].[{4}] [MainTB] \r\nWHERE \r\n\tNOT EXISTS(\r\n\t\tSELECT TOP 1 1\r\n\t\tFROM\r\n\t\t\t[#MM_{0}{1}] [tempTB]\r\n\t\tWHERE\r\n{2}\r\n\t);\r\n",
                            EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName), columnParameters.ToString(),
                            EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName));

                        command = new SqlCommand(commandParameters.ToString(), Connection);
                        command.CommandTimeout = 0;
                        command.ExecuteNonQuery();
                    }
                }
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (columnParameters != null)
                {
                    GC.ReRegisterForFinalize(columnParameters);
                }
                if (commandParameters != null)
                {
                    GC.ReRegisterForFinalize(commandParameters);
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Processes the raw data foreing data.
        /// </summary>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        private string ProcessRawDataForeingData(string TableSchema, string TableName, bool UseAND = true, bool UseWHERE = false)
        {
            StringBuilder columnParameters = null;
            StringBuilder commandParameters = null;
            string tableSchema = "";
            string tableName = "";
            long foreignKeyID = -1;
            try
            {
                columnParameters = new StringBuilder();
                commandParameters = new StringBuilder();
                // Walks this table's foreign key columns in list order. Consecutive columns of the
                // same key and referenced table are gathered into one EXISTS test against that
                // table. A change of key or referenced table closes the open test and starts the
                // next.
                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns cfkc in
                    _foreignKeysColumnsList.FindAll(
                        item => item.TableSchema == TableSchema && item.TableName == TableName))
                {
                    // True for the first column, or when the column belongs to the key and
                    // referenced table of the open test.
                    if (tableSchema == "" && tableName == "" && foreignKeyID == -1 ||
                        (tableSchema == cfkc.ReferentiedTableSchema && tableName == cfkc.ReferentiedTableName &&
                         foreignKeyID == cfkc.ForeignKeyID))
                    {
                        if (columnParameters.ToString().Trim().Length > 0)
                        {
                            columnParameters.Append(" \t\t\t\tAND ");
                        }
                        else
                        {
                            columnParameters.Append("\t\t\t\t");
                        }
                        // Each pair compares the referenced column with the #MM_ column under the
                        // source column's collation text. That column must be present in
                        // _tablesColumnsList, or Find returns null and the call throws.
                        columnParameters.AppendFormat(
                            "[ForeingTB].[{0}] {2} = [tempTB].[{1}] {2}\r\n",
                            EscapeSqlIdentifier(cfkc.ReferentiedColumnName), EscapeSqlIdentifier(cfkc.ColumnName), _tablesColumnsList.Find(
                                    tclItem =>
                                        tclItem.TableSchema == cfkc.TableSchema && tclItem.TableName == cfkc.TableName &&
                                        tclItem.ColumnName == cfkc.ColumnName).ColumnCollationScript);
                    }
                    else
                    {
                        // With UseAND every test is led by AND. With UseAND false and UseWHERE
                        // true, the first test is led by WHERE and later tests by AND. Two keys to
                        // P and Q give AND EXISTS(P) AND EXISTS(Q), or WHERE EXISTS(P) AND
                        // EXISTS(Q).
                        if (UseAND || commandParameters.Length > 0)
                        {
                            commandParameters.Append(" \r\n\t\tAND ");
                        }

                        if (UseWHERE && commandParameters.Length == 0)
                        {
                            commandParameters.Append(" \r\n\tWHERE \r\n\t\t");
                        }

                        commandParameters.AppendFormat(
                            "EXISTS(\r\n\t\t\tSELECT TOP 1 1\r\n\t\t\tFROM\r\n\t\t\t\t[{0}].[{1}] [ForeingTB]\r\n\t\t\tWHERE\r\n{2}\r\n\t\t)",
                            EscapeSqlIdentifier(tableSchema), EscapeSqlIdentifier(tableName), columnParameters.ToString());
                        columnParameters.Clear();
                        columnParameters.Append("\t\t\t\t");
                        columnParameters.AppendFormat(
                            "[ForeingTB].[{0}] {2} = [tempTB].[{1}] {2}\r\n",
                            EscapeSqlIdentifier(cfkc.ReferentiedColumnName), EscapeSqlIdentifier(cfkc.ColumnName), _tablesColumnsList.Find(
                                    tclItem =>
                                        tclItem.TableSchema == cfkc.TableSchema && tclItem.TableName == cfkc.TableName &&
                                        tclItem.ColumnName == cfkc.ColumnName).ColumnCollationScript);
                    }
                    tableSchema = cfkc.ReferentiedTableSchema;
                    tableName = cfkc.ReferentiedTableName;
                    foreignKeyID = cfkc.ForeignKeyID;
                }

                // Closes the last open test. A table without foreign key columns yields empty
                // text.
                if (tableSchema != "" && tableName != "" && foreignKeyID > -1)
                {
                    if (UseAND || commandParameters.Length > 0)
                    {
                        commandParameters.Append(" \r\n\t\tAND ");
                    }

                    if (UseWHERE && commandParameters.Length == 0)
                    {
                        commandParameters.Append(" \r\n\tWHERE \r\n\t\t");
                    }

                    commandParameters.AppendFormat("EXISTS(\r\n\t\t\tSELECT TOP 1 1\r\n\t\t\tFROM\r\n\t\t\t\t[{0}].[{1}] [ForeingTB]\r\n\t\t\tWHERE\r\n{2}\r\n\t\t)",
                        EscapeSqlIdentifier(tableSchema), EscapeSqlIdentifier(tableName), columnParameters.ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (columnParameters != null)
                {
                    GC.ReRegisterForFinalize(columnParameters);
                }
                if (tableSchema != null)
                {
                    GC.ReRegisterForFinalize(tableSchema);
                }
                if (tableName != null)
                {
                    GC.ReRegisterForFinalize(tableName);
                }
                GC.ReRegisterForFinalize(foreignKeyID);
            }
            return commandParameters.ToString();
        }

        /// <summary>
        /// Processes the raw data insert.
        /// </summary>
        /// <param name="Connection">The connection.</param>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        /// <param name="ColumnsList">The columns list.</param>
        private bool ProcessRawDataInsert(ref SqlConnection Connection, string TableSchema, string TableName,
            List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns> ColumnsList)
        {
            bool isSuccessfull = false;
            bool hasKeyColumns = false;
            bool hasIdentityColumn = false;
            StringBuilder columnListName = null;
            StringBuilder columnListTableName = null;
            StringBuilder columnListJoin = null;
            StringBuilder commandParameters = null;
            SqlCommand command = null;
            try
            {
                if (ColumnsList != null)
                {
                    if (ColumnsList.Count > 0)
                    {
                        columnListName = new StringBuilder();
                        columnListTableName = new StringBuilder();
                        columnListJoin = new StringBuilder();
                        commandParameters = new StringBuilder();
                        // With key columns, a row is new when its key values are absent from the
                        // target. Without key columns, a row counts as present only if every
                        // non-computed column matches.
                        hasKeyColumns = ColumnsList.Exists(item => item.IsKey);
                        hasIdentityColumn = ColumnsList.Exists(item => item.IsIdentity);
                        foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctc in ColumnsList)
                        {
                            // Computed columns are left out of the column list, the select list
                            // and the match.
                            if (!ctc.IsComputed)
                            {
                                if (columnListName.ToString().Trim().Length > 0)
                                {
                                    columnListName.Append(", ");
                                }
                                columnListName.AppendFormat("[{0}]", EscapeSqlIdentifier(ctc.ColumnName));

                                if (columnListTableName.ToString().Trim().Length > 0)
                                {
                                    columnListTableName.Append(", \r\n\t");
                                }
                                else
                                {
                                    columnListTableName.Append("\t");
                                }
                                columnListTableName.AppendFormat("[tempTB].[{0}]", EscapeSqlIdentifier(ctc.ColumnName));

                                if (hasKeyColumns)
                                {
                                    if (ctc.IsKey)
                                    {
                                        if (columnListJoin.ToString().Trim().Length > 0)
                                        {
                                            columnListJoin.Append(" \r\n\t\t\tAND ");
                                        }
                                        else
                                        {
                                            columnListTableName.Append("\t\t\t");
                                        }
                                        columnListJoin.AppendFormat("[MainTB].[{0}] {1} = [tempTB].[{0}] {1} ", EscapeSqlIdentifier(ctc.ColumnName), ctc.ColumnCollationScript);
                                    }
                                }
                                else
                                {
                                    if (columnListJoin.ToString().Trim().Length > 0)
                                    {
                                        columnListJoin.Append(" \r\n\t\t\tAND ");
                                    }
                                    else
                                    {
                                        columnListTableName.Append("\t\t\t");
                                    }
                                    columnListJoin.AppendFormat("[MainTB].[{0}] {1} = [tempTB].[{0}] {1} ", EscapeSqlIdentifier(ctc.ColumnName), ctc.ColumnCollationScript);
                                }
                            }
                        }

                        // An identity column needs IDENTITY_INSERT ON around the insert so that
                        // stored identity values are kept. It is switched OFF again in the same
                        // batch.
                        if (hasIdentityColumn)
                        {
                            commandParameters.AppendFormat(
                                " SET IDENTITY_INSERT [{0}].[{1}] {2};\r\n\r\n", EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName), "ON");
                        }

                        // Inserts the #MM_ rows that fail the NOT EXISTS match. {5} adds an EXISTS
                        // test per foreign key, so rows whose parent is missing are skipped. {6}
                        // adds a NOT EXISTS test per unique index, so rows that would collide with
                        // existing unique values are skipped.
                        commandParameters.AppendFormat(
                            "INSERT INTO [{7}].[{8}] ({2})\r\nSELECT\r\n{3}\r\nFROM\r\n\t[#MM_{0}{1}] [tempTB]\r\nWHERE\r\n\tNOT EXISTS(\r\n\t\tSELECT TOP 1 1\r\n\t\tFROM\r\n\t\t\t[{7}].[{8}] [MainTB] \r\n\t\tWHERE\r\n{4}\r\n\t){5}{6};\r\n",
                            EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName), columnListName.ToString(), columnListTableName.ToString(),
                            columnListJoin.ToString(), ProcessRawDataForeingData(TableSchema, TableName), ProcessRawDataInsertUniqueData(TableSchema, TableName),
                            EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName));


                        if (hasIdentityColumn)
                        {
                            commandParameters.Append("\r\n");
                            commandParameters.AppendFormat(
                                " SET IDENTITY_INSERT [{0}].[{1}] {2};\r\n\r\n", EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName), "OFF");
                        }

                        command = new SqlCommand(commandParameters.ToString(), Connection);
                        command.CommandTimeout = 0;
                        command.ExecuteNonQuery();
                    }
                }
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (columnListName != null)
                {
                    GC.ReRegisterForFinalize(columnListName);
                }
                if (columnListTableName != null)
                {
                    GC.ReRegisterForFinalize(columnListTableName);
                }
                if (columnListJoin != null)
                {
                    GC.ReRegisterForFinalize(columnListJoin);
                }
                if (commandParameters != null)
                {
                    GC.ReRegisterForFinalize(commandParameters);
                }
                GC.ReRegisterForFinalize(hasKeyColumns);
                GC.ReRegisterForFinalize(hasIdentityColumn);
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Processes the raw data insert unique data.
        /// </summary>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        private string ProcessRawDataInsertUniqueData(string TableSchema, string TableName)
        {
            StringBuilder columnParameters = null;
            StringBuilder commandParameters = null;
            try
            {
                columnParameters = new StringBuilder();
                commandParameters = new StringBuilder();
                // One NOT EXISTS test per unique index of the table. Each compares that index's
                // non-computed columns for equality under their collation. An index with no such
                // columns adds nothing.
                foreach (
                    MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes ci in
                        _indexesList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsUnique))
                {
                    // An index column is kept only if the table has a non-computed column with the
                    // same name.
                    foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexesColumns cic in
                        _indexesColumnsList.FindAll(
                            item =>
                                item.TableSchema == ci.TableSchema && item.TableName == ci.TableName &&
                                item.IndexID == ci.IndexID && _tablesColumnsList.Exists(ctcItem =>
                                    ctcItem.TableSchema == item.TableSchema && ctcItem.TableName == item.TableName &&
                                    ctcItem.ColumnName == item.ColumnName && ctcItem.IsComputed==false)))
                    {
                        if (columnParameters.ToString().Trim().Length > 0)
                        {
                            columnParameters.Append(" \t\t\t\tAND ");
                        }
                        else
                        {
                            columnParameters.Append("\t\t\t\t");
                        }
                        columnParameters.AppendFormat(
                            "[UniqueTB].[{0}] {1} = [tempTB].[{0}] {1} \r\n", EscapeSqlIdentifier(cic.ColumnName), _tablesColumnsList.Find(
                                    tclItem =>
                                        tclItem.TableSchema == cic.TableSchema && tclItem.TableName == cic.TableName &&
                                        tclItem.ColumnName == cic.ColumnName ).ColumnCollationScript);
                    }
                    if (columnParameters.ToString().Trim().Length > 0)
                    {
                        commandParameters.AppendFormat(
                            "\r\n\t\tAND NOT EXISTS(\r\n\t\t\tSELECT TOP 1 1\r\n\t\t\tFROM\r\n\t\t\t\t[{0}].[{1}] [UniqueTB]\r\n\t\t\tWHERE\r\n{2}\r\n\t\t)",
                            EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName), columnParameters.ToString());
                    }
                    columnParameters.Clear();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (columnParameters != null)
                {
                    GC.ReRegisterForFinalize(columnParameters);
                }
            }
            return commandParameters.ToString();
        }

        /// <summary>
        /// Processes the raw data update.
        /// </summary>
        /// <param name="Connection">The connection.</param>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        /// <param name="ColumnsList">The columns list.</param>
        private bool ProcessRawDataUpdate(ref SqlConnection Connection, string TableSchema, string TableName,
            List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns> ColumnsList)
        {
            bool isSuccessfull = false;
            StringBuilder keyComparation = null;
            StringBuilder columnUpdate = null;
            StringBuilder commandParameters = null;
            SqlCommand command = null;
            string foreignKeyParameters = null;
            string uniqueDataParameters = null;
            try
            {
                if (ColumnsList != null)
                {
                    if (ColumnsList.Count > 0)
                    {
                        // An update needs at least one non-key column to set. A table whose two
                        // columns are both keys skips the update.
                        if (ColumnsList.Count > ColumnsList.FindAll(item => item.IsKey).Count)
                        {
                            keyComparation = new StringBuilder();
                            columnUpdate = new StringBuilder();
                            commandParameters = new StringBuilder();
                            // Without key columns there is nothing to join on, so no update runs,
                            // although true is still returned.
                            if (ColumnsList.Exists(item => item.IsKey))
                            {
                                foreach (
                                    MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctc in
                                        ColumnsList.FindAll(item => item.IsKey))
                                {
                                    if (!ctc.IsComputed)
                                    {
                                        if (keyComparation.ToString().Trim().Length > 0)
                                        {
                                            keyComparation.Append(" \r\n\tAND ");
                                        }
                                        else
                                        {
                                            keyComparation.Append("\t");
                                        }
                                        // Joins target rows to #MM_ rows on every non-computed key
                                        // column.
                                        keyComparation.AppendFormat("[MainTB].[{0}] = [tempTB].[{0}] {1}",
                                            EscapeSqlIdentifier(ctc.ColumnName), ctc.ColumnCollationScript);
                                    }
                                }

                                foreach (
                                    MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctc in
                                        ColumnsList.FindAll(item => !item.IsKey))
                                {
                                    if (!ctc.IsComputed)
                                    {
                                        if (columnUpdate.ToString().Trim().Length > 0)
                                        {
                                            columnUpdate.Append(", \r\n\t");
                                        }
                                        else
                                        {
                                            columnUpdate.Append("\t");
                                        }
                                        columnUpdate.AppendFormat("[MainTB].[{0}] = [tempTB].[{0}] {1}",
                                            EscapeSqlIdentifier(ctc.ColumnName), ctc.ColumnCollationScript);
                                    }
                                }

                                // Foreign key tests start with WHERE here, because they follow the
                                // ON clause of the join.
                                foreignKeyParameters = ProcessRawDataForeingData(TableSchema, TableName, false, true);

                                // If foreign key text exists, the unique tests continue it with
                                // AND. Otherwise they open their own WHERE.
                                uniqueDataParameters = ProcessRawDataUpdateUniqueData(TableSchema, TableName, 
                                    !string.IsNullOrEmpty(foreignKeyParameters), string.IsNullOrEmpty(foreignKeyParameters),
                                    ColumnsList.FindAll(item => item.IsKey));

                                // {6} and {7} repeat the schema and table for the target. {3} is
                                // the ON condition. {4} and {5} are the WHERE tests.
                                commandParameters.AppendFormat(
                                    "UPDATE [MainTB] \r\nSET\r\n{2}\r\nFROM \r\n\t[{6}].[{7}] [MainTB] \r\nINNER JOIN\r\n\t[#MM_{0}{1}] [tempTB]\r\nON\r\n{3}{4}{5};\r\n",
                                    EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName), columnUpdate.ToString(), keyComparation.ToString(),
                                    foreignKeyParameters, uniqueDataParameters,
                                    EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName));

                                command = new SqlCommand(commandParameters.ToString(), Connection);
                                command.CommandTimeout = 0;
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (keyComparation != null)
                {
                    GC.ReRegisterForFinalize(keyComparation);
                }
                if (columnUpdate != null)
                {
                    GC.ReRegisterForFinalize(columnUpdate);
                }
                if (commandParameters != null)
                {
                    GC.ReRegisterForFinalize(commandParameters);
                }
                if (foreignKeyParameters != null)
                {
                    GC.ReRegisterForFinalize(foreignKeyParameters);
                }
                if (command != null)
                {
                    command.Dispose();
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Processes the raw data update unique data.
        /// </summary>
        /// <param name="TableSchema">The table schema.</param>
        /// <param name="TableName">Name of the table.</param>
        /// <param name="KeyColumnsList">The key columns list.</param>
        private string ProcessRawDataUpdateUniqueData(string TableSchema, string TableName, bool UseAND = true, bool UseWHERE=false,
            List<MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns> KeyColumnsList = null)
        {
            StringBuilder columnParameters = null;
            StringBuilder uniqueColumnParameters = null;
            StringBuilder commandParameters = null;
            try
            {
                commandParameters = new StringBuilder();
                if (KeyColumnsList != null)
                {
                    if (KeyColumnsList.Count > 0)
                    {
                        columnParameters = new StringBuilder();
                        uniqueColumnParameters = new StringBuilder();
                        foreach (
                            MireRex.SSMSTools2019.SaveFiles.Data.CopyTablesColumns ctc in
                                KeyColumnsList)
                        {
                            // Builds the test that a target row has a different key. Each
                            // non-computed key column is compared with <>, and the comparisons are
                            // joined by AND.
                            if (!ctc.IsComputed)
                            {
                                if (uniqueColumnParameters.ToString().Trim().Length > 0)
                                {
                                    uniqueColumnParameters.Append(" \t\t\t\tAND ");
                                }
                                else
                                {
                                    uniqueColumnParameters.Append(" \t\t\t\t");
                                }
                                uniqueColumnParameters.AppendFormat(
                                    "[UniqueTB].[{0}] {2} <> [tempTB].[{1}] {2}\r\n", EscapeSqlIdentifier(ctc.ColumnName), EscapeSqlIdentifier(ctc.ColumnName), ctc.ColumnCollationScript);
                            }
                        }
                        // Per unique index, requires that no target row exists with a different
                        // key but the same values in the index's columns. With a unique Email and
                        // key Id, a #MM_ row with Id 5 is not applied when the row with Id 7
                        // already has that Email.
                        if (uniqueColumnParameters.ToString().Trim().Length > 0)
                        {
                            foreach (
                                MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexes ci in
                                    _indexesList.FindAll(item => item.TableSchema == TableSchema && item.TableName == TableName && item.IsUnique))
                            {
                                foreach (MireRex.SSMSTools2019.SaveFiles.Data.CopyIndexesColumns cic in
                                    _indexesColumnsList.FindAll(
                                        item =>
                                            item.TableSchema == ci.TableSchema && item.TableName == ci.TableName &&
                                            item.IndexID == ci.IndexID && _tablesColumnsList.Exists(ctcItem =>
                                                ctcItem.TableSchema == item.TableSchema && ctcItem.TableName == item.TableName &&
                                                ctcItem.ColumnName == item.ColumnName && ctcItem.IsComputed == false)))
                                {
                                    columnParameters.AppendFormat(
                                        "\t\t\t\tAND [UniqueTB].[{0}] {1} = [tempTB].[{0}] {1} \r\n", EscapeSqlIdentifier(cic.ColumnName), _tablesColumnsList.Find(
                                    tclItem =>
                                        tclItem.TableSchema == cic.TableSchema && tclItem.TableName == cic.TableName &&
                                        tclItem.ColumnName == cic.ColumnName ).ColumnCollationScript);
                                }
                                if (columnParameters.ToString().Trim().Length > 0)
                                {
                                    if (UseAND || commandParameters.Length > 0)
                                    {
                                        commandParameters.Append(" \r\n\t\tAND ");
                                    }

                                    if (UseWHERE && commandParameters.Length == 0)
                                    {
                                        commandParameters.Append(" \r\n\tWHERE \r\n\t\t");
                                    }

                                    commandParameters.AppendFormat(
                                        "\r\n\t\tNOT EXISTS(\r\n\t\t\tSELECT TOP 1 1\r\n\t\t\tFROM\r\n\t\t\t\t[{0}].[{1}] [UniqueTB]\r\n\t\t\tWHERE\r\n{2}\r\n{3}\r\n\t\t)",
                                        EscapeSqlIdentifier(TableSchema), EscapeSqlIdentifier(TableName), uniqueColumnParameters.ToString(), columnParameters.ToString());
                                }
                                columnParameters.Clear();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (columnParameters != null)
                {
                    GC.ReRegisterForFinalize(columnParameters);
                }
                if (uniqueColumnParameters != null)
                {
                    GC.ReRegisterForFinalize(uniqueColumnParameters);
                }
            }
            return commandParameters.ToString();
        }
        /// <summary>
        /// Remove ForeignKeys To NonExistentTables.
        /// </summary>
        private bool RemoveForeignKeysToNonExistentTables()
        {
            bool isSuccessfull = false;
            SqlConnection connection = null;
            SqlCommand command = null;
            SqlDataReader reader = null;
            StringBuilder queryString = null;
            string currentSchema = null;
            string currentTable = null;
            bool hasForeignKeysColumns = false;
            int itemIndex = -1;
            try
            {
                // Six bar steps: build, run and apply the table checks, then the same three for
                // the column checks.
                RefiningForeignKeysMaximum = 6;
                RefiningForeignKeysValue = 0;
                if (_foreignKeysList != null)
                {
                    if (_foreignKeysList.Count > 0)
                    {
                        queryString = new StringBuilder();
                        if (_foreignKeysColumnsList != null)
                        {
                            if (_foreignKeysColumnsList.Count > 0)
                            {
                                hasForeignKeysColumns = true;
                            }
                        }
                        // Only foreign keys whose referenced table is not in the copy are checked
                        // against the target. Their check scripts are concatenated into one batch.
                        foreach (
                            MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeys cfk in
                                _foreignKeysList.FindAll(
                                    item =>
                                        !_tablesList.Exists(
                                            tItem =>
                                                tItem.TableSchema == item.ReferentiedTableSchema &&
                                                tItem.TableName == item.ReferentiedTableName)))
                        {
                            queryString.Append(cfk.CheckReferentiedTableScript);
                        }
                        RefiningForeignKeysValue = RefiningForeignKeysValue + 1;
                        connection = new SqlConnection(_connectionString);
                        connection.Open();
                        // {0} takes the collation and {1} the concatenated checks. Each returned
                        // row names a referenced schema and table.
                        command = new SqlCommand(
                            string.Format(_checkForeignKeyTableScript, _databaseCollation, queryString.ToString()),
                            connection);
                        command.CommandTimeout = 0;
                        reader = command.ExecuteReader();
                        RefiningForeignKeysValue = RefiningForeignKeysValue + 1;
                        while (reader.Read())
                        {
                            currentSchema = GetDatabaseStringValue(reader.GetValue(0));
                            currentTable = GetDatabaseStringValue(reader.GetValue(1));

                            // Removes the first foreign key that references that table. The loop
                            // below then removes every foreign key column row that references it,
                            // until none is left.
                            itemIndex =
                                _foreignKeysList.FindIndex(
                                    item => item.ReferentiedTableSchema == currentSchema && item.ReferentiedTableName == currentTable);
                            if (itemIndex > -1)
                            {
                                _foreignKeysList.RemoveAt(itemIndex);
                            }
                            if (hasForeignKeysColumns)
                            {
                                itemIndex = 0;
                                while (itemIndex > -1)
                                {
                                    itemIndex =
                                        _foreignKeysColumnsList.FindIndex(
                                            item =>
                                                item.ReferentiedTableSchema == currentSchema &&
                                                item.ReferentiedTableName == currentTable);
                                    if (itemIndex > -1)
                                    {
                                        _foreignKeysColumnsList.RemoveAt(itemIndex);
                                    }
                                }
                                itemIndex = -1;
                            }
                        }
                        RefiningForeignKeysValue = RefiningForeignKeysValue + 1;
                        reader.Close();
                        reader.Dispose();
                        // The column pass runs only when column rows were loaded. It checks
                        // referenced columns that are missing from the copy's column list.
                        if (hasForeignKeysColumns)
                        {
                            queryString.Clear();
                            foreach (
                                MireRex.SSMSTools2019.SaveFiles.Data.CopyForeignKeysColumns cfkc in
                                    _foreignKeysColumnsList.FindAll(
                                        item =>
                                            !_tablesColumnsList.Exists(
                                                tItem =>
                                                    tItem.TableSchema == item.ReferentiedTableSchema &&
                                                    tItem.TableName == item.ReferentiedTableName &&
                                                    tItem.ColumnName == item.ReferentiedColumnName)))
                            {
                                queryString.Append(cfkc.CheckReferentiedTableScript);
                            }
                            RefiningForeignKeysValue = RefiningForeignKeysValue + 1;
                            // Runs on the same open connection. {0} takes the collation and {1}
                            // the concatenated column checks.
                            command = new SqlCommand(
                                string.Format(_checkForeignKeyColumnsScript, _databaseCollation, queryString.ToString()), connection);
                            command.CommandTimeout = 0;
                            reader = command.ExecuteReader();
                            RefiningForeignKeysValue = RefiningForeignKeysValue + 1;
                            while (reader.Read())
                            {
                                // Returned rows again name a schema and table, and removal works
                                // by table, not by column.
                                currentSchema = GetDatabaseStringValue(reader.GetValue(0));
                                currentTable = GetDatabaseStringValue(reader.GetValue(1));

                                itemIndex =
                                    _foreignKeysList.FindIndex(
                                        item =>
                                            item.ReferentiedTableSchema == currentSchema &&
                                            item.ReferentiedTableName == currentTable);

                                if (itemIndex > -1)
                                {
                                    _foreignKeysList.RemoveAt(itemIndex);
                                }

                                itemIndex = 0;
                                while (itemIndex > -1)
                                {
                                    itemIndex =
                                        _foreignKeysColumnsList.FindIndex(
                                            item =>
                                                item.ReferentiedTableSchema == currentSchema &&
                                                item.ReferentiedTableName == currentTable);
                                    if (itemIndex > -1)
                                    {
                                        _foreignKeysColumnsList.RemoveAt(itemIndex);
                                    }
                                }

                                itemIndex = -1;
                            }
                            RefiningForeignKeysValue = RefiningForeignKeysValue + 1;
                            reader.Close();
                            reader.Dispose();
                        }
                    }
                }
                RefiningForeignKeysValue = RefiningForeignKeysMaximum;
                isSuccessfull = true;
            }
            catch (Exception ex)
            {
                isSuccessfull = false;
                // Any error replaces the status text and stops the chain before ImportData runs.
                ErrorMessages = ex.Message;
            }
            finally
            {
                if (reader != null)
                {
                    if (!reader.IsClosed)
                    {
                        reader.Close();
                    }
                    reader.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    if (connection.State != System.Data.ConnectionState.Closed && connection.State != System.Data.ConnectionState.Broken)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                }
                if (queryString != null)
                {
                    GC.ReRegisterForFinalize(queryString);
                }
                GC.ReRegisterForFinalize(itemIndex);
                GC.ReRegisterForFinalize(hasForeignKeysColumns);
                if (currentSchema != null)
                {
                    GC.ReRegisterForFinalize(currentSchema);
                }
                if (currentTable != null)
                {
                    GC.ReRegisterForFinalize(currentTable);
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Puts the decryption, decompression, schema and table bars at 0 of 100 and marks each as
        /// pending.
        /// </summary>
        private void ResetLoadingStatusPage()
        {
            try
            {
                _loadingStatusPage.DecriptionProgressValue = 0;
                _loadingStatusPage.DecriptionProgressMaximum = 100;
                _loadingStatusPage.DecriptionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;

                _loadingStatusPage.DecompressionProgressValue = 0;
                _loadingStatusPage.DecompressionProgressMaximum = 100;
                _loadingStatusPage.DecompressionStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;

                _loadingStatusPage.SchemasLoadingProgressValue = 0;
                _loadingStatusPage.SchemasLoadingProgressMaximum = 100;
                _loadingStatusPage.SchemasLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;

                _loadingStatusPage.TableLoadingProgressValue = 0;
                _loadingStatusPage.TableLoadingProgressMaximum = 100;
                _loadingStatusPage.TableLoadingStatusDescription = pgPasteDataLoadingStatus.PROGRESS_BAR_STATUS_PENDING;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Validates the load copy file.
        /// </summary>
        private void ValidateLoadCopyFile()
        {
            try
            {
                // Errors from these checks are rethrown to LoadCopyFile, which lets them reach its
                // caller.
                if (string.IsNullOrEmpty(FileLocation))
                {
                    throw new Exception("You must select the file location.");
                }
                // A trimmed path shorter than 8 characters is rejected. a.mmc, at 5 characters,
                // fails, while any path of 8 or more passes this check.
                if (FileLocation.Trim().Length < 8)
                {
                    throw new Exception("Invalid file location.");
                }
                if (IsFileEncrypted)
                {
                    if (string.IsNullOrEmpty(EncryptionPassword))
                    {
                        throw new Exception("If you are loading an encrypted the file, it must have a password.");
                    }
                    // Only encrypted input needs a password of at least 6 characters after
                    // trimming. abc12 fails and abc123 passes.
                    if (EncryptionPassword.Trim().Length < 6)
                    {
                        throw new Exception("The encryption password must have at least 6 digits.");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

    }
}
