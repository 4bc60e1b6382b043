/*
 * Builds a copy file of chosen SQL Server tables. The constructor loads schemas, data types and
 * tables using scripts supplied by the caller, and a bound view then marks which tables, indexes,
 * foreign keys and check constraints to keep. GenerateCopyFile runs the remaining steps in a fixed
 * order: validate, strip unselected items, fetch the dependent lists, link records through numeric
 * IDs, write metadata and row data into a timestamped temporary folder, zip it, optionally encrypt
 * it, copy it to the chosen path and clean up. Each step reports to PercentageProgressBar controls
 * whose setters run on the UI thread and then pump the message queue.
 */
using MireRex.SSMSTools2019.DataAccess.Compression;
using MireRex.SSMSTools2019.DataAccess.Security;
using MireRex.SSMSTools2019.SaveFiles.Data;
using MireRex.SSMSTools2019.UI.Support;
using MireRex.WPF.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Forms = System.Windows.Forms;

namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// One instance serves one copy operation. Its temporary folder and archive names come from the
    /// timestamp taken in the constructor, so they stay the same for the instance's whole life.
    /// </summary>
    public class frmCopyDataMVVM
    {
        #region Variable

        /// <summary>
        /// Set by Dispose so that a second Dispose call does nothing.
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// Used for every query in the class: the list loaders in the constructor, the per-table
        /// lookups made while the user chooses, and one new connection per table in
        /// CreateDataFiles.
        /// </summary>
        private string _connectionString = null;
        private string _database = null;
        /// <summary>
        /// Together with _tableName, this names the table the copy was opened for. When either is
        /// set, LoadTablesList asks for that table to be preloaded, and CreateFinalFileNameExample
        /// can build the default file name from both.
        /// </summary>
        private string _tableSchema = null;
        private string _tableName = null;
        private string _schemaScript = null;
        private string _typeScript = null;
        private string _assemblyScript = null;
        private string _dataTypeAssemblyScript = null;
        /// <summary>
        /// Most scripts are handed to the data classes unchanged. The two exceptions are
        /// _indexesSelectScript and _checkConstraintsScript, which are used as string.Format
        /// patterns and filled with the schema as {0} and the table as {1}, each with its
        /// apostrophes doubled.
        /// </summary>
        private string _tablesSelectScript = null;
        private string _indexesSelectScript = null;
        private string _foreignKeysSelectScript = null;
        private string _tablesColumnsSelectScript = null;
        private string _indexesColumnsSelectScript = null;
        private string _foreignKeysColumnsSelectScript = null;
        private string _primaryKeySelectScript = null;
        private string _tableFunctionDependenciesScript = null;
        private string _checkConstraintsScript = null;
        /// <summary>
        /// The type, schema and table lists are loaded in the constructor. The other lists are
        /// filled during StripPreLoadedLists and GetMissingLists, and only once GenerateCopyFile
        /// runs.
        /// </summary>
        private List<DataType> _typeList = null;
        private List<CopyAssemblies> _assemblyList = null;
        private List<CopyDataTypeAssembly> _dataTypeAssemblyList = null;
        private List<Schema> _schemaList = null;
        /// <summary>
        /// The master table list that the view binds to. StripPreLoadedLists removes unselected
        /// entries from it, and SetParentTables replaces it with a re-sorted copy, so any reference
        /// held from before that call goes stale.
        /// </summary>
        private List<CopyTables> _tablesList = null;
        /// <summary>
        /// Filled table by table in GetReferenciedIndex. Each table's entries are added by one
        /// AddRange, so they sit next to each other, and a FindIndex/FindLastIndex pair gives their
        /// inclusive bounds.
        /// </summary>
        private List<CopyIndexes> _indexesList = null;
        private List<CopyForeignKeys> _foreignKeysList = null;
        private List<CopyTablesColumns> _tablesColumnsList = null;
        private List<CopyIndexesColumns> _indexesColumnsList = null;
        private List<CopyForeignKeysColumns> _foreignKeysColumnsList = null;
        private List<CopyPrimaryKey> _primaryKeyList = null;
        private List<CopyTableFunctionDependencies> _tableFunctionDependenciesList = null;
        /// <summary>
        /// Kept parallel to _tableFunctionDependenciesList: entry n holds the code for dependency
        /// n. SetTableFunctionDependenciesID relies on that pairing by position.
        /// </summary>
        private List<CopyFunctionCode> _functionCodeList = null;
        private List<CopyCheckConstraints> _checkConstraintsList = null;  
        /// <summary>
        /// The five value stores are created new in each CreateDataFiles call and passed by ref
        /// into the CopyTableValues of every table. They are saved once, after the last table.
        /// </summary>
        private CopyBinaryValues _binaryValues = null; 
        private CopyBooleanValues _booleanValues = null; 
        private CopyDateTimeValues _dateTimeValues = null; 
        private CopyNumericValues _numericValues = null; 
        private CopyStringValues _stringValues = null; 
        /// <summary>
        /// A value of -1 means there is no current table, or the current table returned no indexes.
        /// Otherwise these are the inclusive bounds in _indexesList that CurrentIndexesList
        /// returns.
        /// </summary>
        private int _indexInitialIndex = -1;
        private int _indexFinalIndex = -1;
        private string _finalFileLocation = null;
        /// <summary>
        /// The default level is 9. CreateZipFile converts it to an int with Convert.ToInt32, which
        /// rounds to the nearest even integer, so 6.5 becomes 6.
        /// </summary>
        private double _compressLevel = 9;
        private bool _useEncryption = false;
        private string _encryptionPassword = null;
        private string _temporaryFilesPath = null;
        /// <summary>
        /// Taken first in the constructor. The temporary folder, the zip and the encrypted file all
        /// format it to the millisecond, so their names always agree.
        /// </summary>
        private DateTime _currentTime = DateTime.MinValue;
        private Forms.SaveFileDialog _saveFileDialog = null;
        /// <summary>
        /// The same -1 convention as the index bounds, applied to _foreignKeysList.
        /// GetReferenciedForeignKeys is the only method that writes these.
        /// </summary>
        private int _foreignKeysInitialIndex = -1;
        private int _foreignKeysFinalIndex = -1;
        /// <summary>
        /// The same -1 convention again, applied to _checkConstraintsList and written by
        /// GetReferenciedCheckConstraints.
        /// </summary>
        private int _checkConstraintsInitialIndex = -1;
        private int _checkConstraintsFinalIndex = -1;
        /// <summary>
        /// The group box whose header names the table that CreateDataFiles is reading.
        /// </summary>
        private System.Windows.Controls.GroupBox _tableDataof = null;
        /// <summary>
        /// Each bar below is assigned by the view. Every Maximum and Value accessor dereferences
        /// its field, so a bar must be set before the step that reports to it, or that step fails
        /// with a null reference.
        /// </summary>
        private PercentageProgressBar _minimizingMetaData = null;
        private PercentageProgressBar _missingMetaDataTableColumns = null;
        private PercentageProgressBar _missingMetaDataIndexesColumns = null;
        private PercentageProgressBar _missingMetaDataForeignKeysColumns = null;
        private PercentageProgressBar _missingMetaDataPrimaryKeys = null;
        private PercentageProgressBar _missingMetaDataAssemblies = null;
        private PercentageProgressBar _missingMetaDataAssembliesData = null;
        private PercentageProgressBar _missingTableFunctionDependencies = null;
        private PercentageProgressBar _metaDataRefrencesSchemaID = null;
        private PercentageProgressBar _metaDataRefrencesDataTypeID = null;
        private PercentageProgressBar _metaDataRefrencesAssemblyID = null;
        private PercentageProgressBar _metaDataRefrencesTableID = null;
        private PercentageProgressBar _metaDataRefrencesColumnID = null;
        private PercentageProgressBar _metaDataRefrencesIndexID = null;
        private PercentageProgressBar _metaDataRefrencesForeignKeyID = null;
        private PercentageProgressBar _metaDataTableFunctionDependenciesID = null;
        private PercentageProgressBar _creatingMetaDataFilesDataType = null;
        private PercentageProgressBar _creatingMetaDataFilesAssembly = null;
        private PercentageProgressBar _creatingMetaDataFilesAssemblyXDataType = null;
        private PercentageProgressBar _creatingMetaDataFilesSchema = null;
        private PercentageProgressBar _creatingMetaDataFilesTable = null;
        private PercentageProgressBar _creatingMetaDataFilesTableColumns = null;
        private PercentageProgressBar _creatingMetaDataFilesIndex = null;
        private PercentageProgressBar _creatingMetaDataFilesForeignKey = null;
        private PercentageProgressBar _creatingMetaDataFilesIndexColumns = null;
        private PercentageProgressBar _creatingMetaDataFilesForeignKeyColumns = null;
        private PercentageProgressBar _creatingMetaDataFilesPrimaryKey = null;
        private PercentageProgressBar _creatingMetaDataFilesCheckConstraint = null;
        private PercentageProgressBar _creatingTableData = null;
        private PercentageProgressBar _creatingMetaDataTableFunctionDependencies = null;
        private PercentageProgressBar _fileCreationFile = null;
        private PercentageProgressBar _fileCreationEncryption = null;

        #endregion

        #region Construct

        /// <summary>
        /// Stores the connection data and scripts, fixes the timestamp and default paths, and runs
        /// the schema, type and table queries. A database failure therefore surfaces as an
        /// exception from the constructor itself.
        /// </summary>
        public frmCopyDataMVVM(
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
            try
            {
                // This must run first, because CreateTemporaryDirectory and the archive path
                // properties all format _currentTime.
                _currentTime = DateTime.Now;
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
                _checkConstraintsScript= CheckConstraintsScript;
               
                // The default file name has to exist before CreateSaveFileDialog runs, since the
                // dialog copies _finalFileLocation into its FileName.
                CreateFinalFileNameExample();
                // This only computes the folder path. The folder is created later, in
                // CreateMetaDataFiles.
                CreateTemporaryDirectory();
                CreateSaveFileDialog();
                // Runs the schema, type and table queries. The view can bind to SchemaList,
                // TypeList and TablesList only once this has returned.
                LoadLists();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Property

        /// <summary>
        /// The full index list for every table fetched so far, not just the current table's slice.
        /// </summary>
        public List<CopyIndexes> IndexesList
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
        /// Returns the check constraints of the table last passed to
        /// GetReferenciedCheckConstraints. When there is no current table, or the list is null, it
        /// returns a new empty list rather than null.
        /// </summary>
        public List<CopyCheckConstraints> CurrentCheckConstraintsList
        {
            get
            {
                List<CopyCheckConstraints> OutValue = null;

                try
                {
                    if (_checkConstraintsList != null)
                    {
                        if(_checkConstraintsInitialIndex > -1 && _checkConstraintsFinalIndex > -1)
                        {
                            // GetRange takes a start and a count, so the inclusive bounds become
                            // count = final - initial + 1. For example, bounds 3 and 5 give three
                            // items at positions 3, 4 and 5. GetRange copies only the references,
                            // so editing an item edits the master entry.
                            OutValue = _checkConstraintsList.GetRange(_checkConstraintsInitialIndex, _checkConstraintsFinalIndex - _checkConstraintsInitialIndex + 1);
                        }
                        else
                        {
                            OutValue = new List<CopyCheckConstraints>();
                        }
                    }
                    else
                    {
                        OutValue = new List<CopyCheckConstraints>();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return OutValue;
            }
            set
            {
                // Copies only IsSelected from the given items onto the master entries that have
                // the same CheckConstraintID. A null value is ignored, and no other property is
                // carried over.
                if (value != null)
                {
                    for (int cIdx = 0; cIdx < value.Count; cIdx++)
                    {
                        // Find is run once per incoming item over the whole master list. It
                        // assumes the ID exists there, which holds for items that came from the
                        // getter.
                        _checkConstraintsList.Find(item => item.CheckConstraintID == value[cIdx].CheckConstraintID).IsSelected = value[cIdx].IsSelected;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the index slice of the table last passed to GetReferenciedIndex, or a new empty
        /// list when there is none. It follows the same bounds rules as
        /// CurrentCheckConstraintsList.
        /// </summary>
        public List<CopyIndexes> CurrentIndexesList
        {
            get
            {
                List<CopyIndexes> OutValue = null;

                try
                {
                    if (_indexesList != null)
                    {
                        if(_indexInitialIndex > -1 && _indexFinalIndex > -1)
                        {
                            // The bounds are inclusive. For example, initial 0 and final 1 give
                            // the table's two indexes at positions 0 and 1.
                            OutValue = _indexesList.GetRange(_indexInitialIndex, _indexFinalIndex - _indexInitialIndex + 1);
                        }
                        else
                        {
                            OutValue = new List<CopyIndexes>();
                        }
                    }
                    else
                    {
                        OutValue = new List<CopyIndexes>();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                
                return OutValue;
            }
            set
            {
                // Writes selection flags back by IndexID, leaving every other field of the master
                // entries unchanged.
                if (value != null)
                {
                    for (int cIdx = 0; cIdx < value.Count; cIdx++)
                    {
                        _indexesList.Find(item => item.IndexID == value[cIdx].IndexID).IsSelected = value[cIdx].IsSelected;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the foreign key slice set by GetReferenciedForeignKeys. That method can leave
        /// bounds such as {4, 3} when a table has no foreign keys. Here that becomes GetRange(4,
        /// 0), which is a valid empty range when the list holds four entries.
        /// </summary>
        public List<CopyForeignKeys> CurrentForeignKeysList
        {
            get
            {
                List<CopyForeignKeys> OutValue = null;

                try
                {
                    if (_foreignKeysList != null)
                    {
                        if(_foreignKeysInitialIndex > -1 && _foreignKeysFinalIndex > -1)
                        {
                            OutValue = _foreignKeysList.GetRange(_foreignKeysInitialIndex, _foreignKeysFinalIndex - _foreignKeysInitialIndex + 1);
                        }
                        else
                        {
                            OutValue = new List<CopyForeignKeys>();
                        }
                    }
                    else
                    {
                        OutValue = new List<CopyForeignKeys>();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                
                return OutValue;
            }
            set
            {
                // Writes selection flags back by ForeignKeyID onto the entries in
                // _foreignKeysList.
                if (value != null)
                {
                    for (int cIdx = 0; cIdx < value.Count; cIdx++)
                    {
                        _foreignKeysList.Find(item => item.ForeignKeyID == value[cIdx].ForeignKeyID).IsSelected = value[cIdx].IsSelected;
                    }
                }
            }
        }
        /// <summary>
        /// Assigned by LoadSchemaList. SetSchemaID later reads it to give tables, types and
        /// function records their schema IDs.
        /// </summary>
        public List<Schema> SchemaList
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
        /// The view binds to this list. GenerateCopyFile uses whatever list is held here when it
        /// starts, after the view has set the selection flags.
        /// </summary>
        public List<CopyTables> TablesList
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
        /// Loaded by LoadTypeList. SetDataTypeID copies each type's IDs and CopyDataType onto
        /// matching columns.
        /// </summary>
        public List<DataType> TypeList
        {
            get 
            { 
                return _typeList;
            }
            set 
            {
                _typeList = value;
            }
        }
        /// <summary>
        /// The setter is private, so only Dispose can mark the instance as disposed.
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
        /// The setter pumps the message queue, so a view showing the path can repaint at once.
        /// </summary>
        public string FinalFileLocation
        {
            get
            {
                return _finalFileLocation;
            }
            set
            {
                _finalFileLocation = value;
                DoEvents();
            }
        }
        public double CompressLevel
        {
            get 
            { 
                return _compressLevel;
            }
            set 
            { 
                _compressLevel = value;
            }
        }
        /// <summary>
        /// The setter replaces the last four characters of the trimmed path with the matching
        /// extension. For example, "C:\out\db.mmc" becomes "C:\out\db.mec". FinalFileLocation must
        /// therefore be non-null and hold at least four characters before this is set.
        /// </summary>
        public bool UseEncryption
        {
            get 
            { 
                return _useEncryption;
            }
            set 
            {
                _useEncryption = value;
                if (value)
                {
                    FinalFileLocation = FinalFileLocation.Trim().Substring(0, FinalFileLocation.Trim().Length - 4) + ".mec";
                }
                else
                {
                    FinalFileLocation = FinalFileLocation.Trim().Substring(0, FinalFileLocation.Trim().Length - 4) + ".mmc";
                }
            }
        }
        /// <summary>
        /// ValidateGeneration requires this to be at least six characters after trimming, but only
        /// when UseEncryption is true.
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
        /// Created in the constructor. Filter index 1 is the plain .mmc type and index 2 is the
        /// encrypted .mec type.
        /// </summary>
        public Forms.SaveFileDialog SaveFileDialog
        {
            get 
            { 
                return _saveFileDialog;
            }
            set 
            { 
                _saveFileDialog = value;
            }
        }
        public System.Windows.Controls.GroupBox TableDataOf
        {
            get
            {
                return _tableDataof;
            }
            set
            {
                _tableDataof = value;
            }
        }
        /// <summary>
        /// Reads and writes the group box header. The getter calls ToString on Header, so the
        /// header must already hold a value.
        /// </summary>
        public string TableDataOfValue
        {
            get
            {
                return _tableDataof.Header.ToString();
            }
            set
            {
                _tableDataof.Header = value;
                DoEvents();
            }
        }
        /// <summary>
        /// Reports StripPreLoadedLists. That method sets the maximum to 4 and advances one step
        /// each after tables, indexes, foreign keys and check constraints.
        /// </summary>
        public PercentageProgressBar MinimizingMetaData
        {
            get
            {
                return _minimizingMetaData;
            }
            set
            {
                _minimizingMetaData = value;
            }
        }
        /// <summary>
        /// Dispatcher.Invoke runs synchronously on the bar's own thread, so the new maximum is in
        /// place before DoEvents pumps the queue. This pattern is repeated by every Maximum and
        /// Value setter below.
        /// </summary>
        public double MinimizingMetaDataMaximum
        {
            get
            {
                return _minimizingMetaData.Maximum;
            }
            set
            {
                _minimizingMetaData.Dispatcher.Invoke(
                    new Action(
                        () =>
                        { 
                            _minimizingMetaData.Maximum = value; 
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// The getter reads the bar directly, without the dispatcher, so it assumes it is called on
        /// the bar's thread, as GenerateCopyFile's callers do.
        /// </summary>
        public double MinimizingMetaDataValue
        {
            get
            {
                return _minimizingMetaData.Value;
            }
            set
            {
                _minimizingMetaData.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _minimizingMetaData.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports GetTableColumnList: the maximum is the number of kept tables, and the bar
        /// advances by one per table.
        /// </summary>
        public PercentageProgressBar MissingMetaDataTableColumns
        {
            get
            {
                return _missingMetaDataTableColumns;
            }
            set
            {
                _missingMetaDataTableColumns = value;
            }
        }
        /// <summary>
        /// Unlike most bar accessors, both getters of this bar also call DoEvents before reading.
        /// Reading progress therefore gives the UI a chance to repaint too.
        /// </summary>
        public double MissingMetaDataTableColumnsMaximum
        {
            get
            {
                DoEvents();
                return _missingMetaDataTableColumns.Maximum;
            }
            set
            {
                _missingMetaDataTableColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataTableColumns.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MissingMetaDataTableColumnsValue
        {
            get 
            {
                DoEvents();
                return _missingMetaDataTableColumns.Value;
            }
            set 
            {
                _missingMetaDataTableColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataTableColumns.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports GetIndexesColumnList: the maximum is the count of kept indexes, and the bar
        /// advances by one per index queried.
        /// </summary>
        public PercentageProgressBar MissingMetaDataIndexesColumns
        {
            get
            {
                return _missingMetaDataIndexesColumns;
            }
            set
            {
                _missingMetaDataIndexesColumns = value;
            }
        }
        public double MissingMetaDataIndexesColumnsMaximum
        {
            get 
            {
                return _missingMetaDataIndexesColumns.Maximum;
            }
            set 
            {
                _missingMetaDataIndexesColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataIndexesColumns.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MissingMetaDataIndexesColumnsValue
        {
            get 
            {
                return _missingMetaDataIndexesColumns.Value;
            }
            set 
            {
                _missingMetaDataIndexesColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataIndexesColumns.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports GetForeignKeysColumnList: the maximum is the count of kept foreign keys, and the
        /// bar advances by one per key.
        /// </summary>
        public PercentageProgressBar MissingMetaDataForeignKeysColumns
        {
            get
            {
                return _missingMetaDataForeignKeysColumns;
            }
            set
            {
                _missingMetaDataForeignKeysColumns = value;
            }
        }
        public double MissingMetaDataForeignKeysColumnsMaximum
        {
            get
            {
                return _missingMetaDataForeignKeysColumns.Maximum;
            }
            set
            {
                _missingMetaDataForeignKeysColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataForeignKeysColumns.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MissingMetaDataForeignKeysColumnsValue
        {
            get 
            {
                return _missingMetaDataForeignKeysColumns.Value;
            }
            set 
            {
                _missingMetaDataForeignKeysColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataForeignKeysColumns.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports GetPrimaryKeyList: the maximum is the number of tables, and the bar advances by
        /// one per table.
        /// </summary>
        public PercentageProgressBar MissingMetaDataPrimaryKeys
        {
            get
            {
                return _missingMetaDataPrimaryKeys;
            }
            set
            {
                _missingMetaDataPrimaryKeys = value;
            }
        }
        public double MissingMetaDataPrimaryKeysMaximum
        {
            get 
            {
                return _missingMetaDataPrimaryKeys.Maximum;
            }
            set 
            {
                _missingMetaDataPrimaryKeys.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataPrimaryKeys.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MissingMetaDataPrimaryKeysValue
        {
            get 
            {
                return _missingMetaDataPrimaryKeys.Value;
            }
            set 
            {
                _missingMetaDataPrimaryKeys.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataPrimaryKeys.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports GetAssembliesList as a single step from 0 to 1 around one query.
        /// </summary>
        public PercentageProgressBar MissingMetaDataAssemblies
        {
            get
            {
                return _missingMetaDataAssemblies;
            }
            set
            {
                _missingMetaDataAssemblies = value;
            }
        }
        public double MissingMetaDataAssembliesMaximum
        {
            get 
            {
                return _missingMetaDataAssemblies.Maximum;
            }
            set 
            {
                _missingMetaDataAssemblies.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataAssemblies.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MissingMetaDataAssembliesValue
        {
            get 
            {
                return _missingMetaDataAssemblies.Value;
            }
            set 
            {
                _missingMetaDataAssemblies.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataAssemblies.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports GetDataTypeAssemblyList as a single step from 0 to 1.
        /// </summary>
        public PercentageProgressBar MissingMetaDataAssembliesData
        {
            get
            {
                return _missingMetaDataAssembliesData;
            }
            set
            {
                _missingMetaDataAssembliesData = value;
            }
        }
        public double MissingMetaDataAssembliesDataMaximum
        {
            get
            {
                return _missingMetaDataAssembliesData.Maximum;
            }
            set
            {
                _missingMetaDataAssembliesData.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataAssembliesData.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MissingMetaDataAssembliesDataValue
        {
            get 
            {
                return _missingMetaDataAssembliesData.Value;
            }
            set 
            {
                _missingMetaDataAssembliesData.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingMetaDataAssembliesData.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports GetTableFunctionDependenciesList. The maximum starts at the table count and is
        /// raised while tables are read. The value then rises by one per table and again by one per
        /// function code fetched.
        /// </summary>
        public PercentageProgressBar MissingTableFunctionDependencies
        {
            get
            {
                return _missingTableFunctionDependencies;
            }
            set
            {
                _missingTableFunctionDependencies = value;
            }
        }
        public double MissingTableFunctionDependenciesMaximum
        {
            get 
            {
                return _missingTableFunctionDependencies.Maximum;
            }
            set 
            {
                _missingTableFunctionDependencies.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingTableFunctionDependencies.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MissingTableFunctionDependenciesValue
        {
            get 
            {
                return _missingTableFunctionDependencies.Value;
            }
            set 
            {
                _missingTableFunctionDependencies.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _missingTableFunctionDependencies.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports SetSchemaID, advancing once per schema.
        /// </summary>
        public PercentageProgressBar MetaDataRefrencesSchemaID
        {
            get
            {
                return _metaDataRefrencesSchemaID;
            }
            set
            {
                _metaDataRefrencesSchemaID = value;
            }
        }
        public double MetaDataRefrencesSchemaIDMaximum
        {
            get 
            {
                return _metaDataRefrencesSchemaID.Maximum;
            }
            set 
            {
                _metaDataRefrencesSchemaID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesSchemaID.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MetaDataRefrencesSchemaIDValue
        {
            get 
            {
                return _metaDataRefrencesSchemaID.Value;
            }
            set 
            {
                _metaDataRefrencesSchemaID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesSchemaID.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports SetDataTypeID, advancing once per data type.
        /// </summary>
        public PercentageProgressBar MetaDataRefrencesDataTypeID
        {
            get
            {
                return _metaDataRefrencesDataTypeID;
            }
            set
            {
                _metaDataRefrencesDataTypeID = value;
            }
        }
        public double MetaDataRefrencesDataTypeIDMaximum
        {
            get 
            {
                return _metaDataRefrencesDataTypeID.Maximum;
            }
            set 
            {
                _metaDataRefrencesDataTypeID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesDataTypeID.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MetaDataRefrencesDataTypeIDValue
        {
            get 
            {
                return _metaDataRefrencesDataTypeID.Value;
            }
            set 
            {
                _metaDataRefrencesDataTypeID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesDataTypeID.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports SetAssemblyID, advancing once per assembly.
        /// </summary>
        public PercentageProgressBar MetaDataRefrencesAssemblyID
        {
            get
            {
                return _metaDataRefrencesAssemblyID;
            }
            set
            {
                _metaDataRefrencesAssemblyID = value;
            }
        }
        public double MetaDataRefrencesAssemblyIDMaximum
        {
            get 
            {
                return _metaDataRefrencesAssemblyID.Maximum;
            }
            set 
            {
                _metaDataRefrencesAssemblyID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesAssemblyID.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MetaDataRefrencesAssemblyIDValue
        {
            get 
            {
                return _metaDataRefrencesAssemblyID.Value;
            }
            set 
            {
                _metaDataRefrencesAssemblyID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesAssemblyID.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports SetTableID, advancing once per kept table.
        /// </summary>
        public PercentageProgressBar MetaDataRefrencesTableID
        {
            get
            {
                return _metaDataRefrencesTableID;
            }
            set
            {
                _metaDataRefrencesTableID = value;
            }
        }
        public double MetaDataRefrencesTableIDMaximum
        {
            get 
            {
                return _metaDataRefrencesTableID.Maximum;
            }
            set 
            {
                _metaDataRefrencesTableID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesTableID.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MetaDataRefrencesTableIDValue
        {
            get 
            {
                return _metaDataRefrencesTableID.Value;
            }
            set 
            {
                _metaDataRefrencesTableID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesTableID.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports SetColumnID, advancing once per column in _tablesColumnsList.
        /// </summary>
        public PercentageProgressBar MetaDataRefrencesColumnID
        {
            get
            {
                return _metaDataRefrencesColumnID;
            }
            set
            {
                _metaDataRefrencesColumnID = value;
            }
        }
        public double MetaDataRefrencesColumnIDMaximum
        {
            get 
            {
                return _metaDataRefrencesColumnID.Maximum;
            }
            set 
            {
                _metaDataRefrencesColumnID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesColumnID.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MetaDataRefrencesColumnIDValue
        {
            get 
            {
                return _metaDataRefrencesColumnID.Value;
            }
            set 
            {
                _metaDataRefrencesColumnID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesColumnID.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports SetIndexID, advancing once per kept index.
        /// </summary>
        public PercentageProgressBar MetaDataRefrencesIndexID
        {
            get
            {
                return _metaDataRefrencesIndexID;
            }
            set
            {
                _metaDataRefrencesIndexID = value;
            }
        }
        public double MetaDataRefrencesIndexIDMaximum
        {
            get 
            {
                return _metaDataRefrencesIndexID.Maximum;
            }
            set 
            {
                _metaDataRefrencesIndexID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesIndexID.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MetaDataRefrencesIndexIDValue
        {
            get 
            {
                return _metaDataRefrencesIndexID.Value;
            }
            set 
            {
                _metaDataRefrencesIndexID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesIndexID.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports SetForeignKeysID, advancing once per kept foreign key.
        /// </summary>
        public PercentageProgressBar MetaDataRefrencesForeignKeyID
        {
            get
            {
                return _metaDataRefrencesForeignKeyID;
            }
            set
            {
                _metaDataRefrencesForeignKeyID = value;
            }
        }
        public double MetaDataRefrencesForeignKeyIDMaximum
        {
            get 
            {
                return _metaDataRefrencesForeignKeyID.Maximum;
            }
            set 
            {
                _metaDataRefrencesForeignKeyID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesForeignKeyID.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MetaDataRefrencesForeignKeyIDValue
        {
            get 
            {
                return _metaDataRefrencesForeignKeyID.Value;
            }
            set 
            {
                _metaDataRefrencesForeignKeyID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataRefrencesForeignKeyID.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports SetTableFunctionDependenciesID, advancing once per dependency.
        /// </summary>
        public PercentageProgressBar MetaDataTableFunctionDependenciesID
        {
            get
            {
                return _metaDataTableFunctionDependenciesID;
            }
            set
            {
                _metaDataTableFunctionDependenciesID = value;
            }
        }
        public double MetaDataTableFunctionDependenciesIDMaximum
        {
            get 
            {
                return _metaDataTableFunctionDependenciesID.Maximum;
            }
            set 
            {
                _metaDataTableFunctionDependenciesID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataTableFunctionDependenciesID.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double MetaDataTableFunctionDependenciesIDValue
        {
            get 
            {
                return _metaDataTableFunctionDependenciesID.Value;
            }
            set 
            {
                _metaDataTableFunctionDependenciesID.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _metaDataTableFunctionDependenciesID.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// The first of five single-step bars in CreateMetaDataFiles. Each is set from 0 to 1
        /// around one Save call for a whole list; this one covers data types.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesDataType
        {
            get
            {
                return _creatingMetaDataFilesDataType;
            }
            set
            {
                _creatingMetaDataFilesDataType = value;
            }
        }
        public double CreatingMetaDataFilesDataTypeMaximum
        {
            get 
            {
                return _creatingMetaDataFilesDataType.Maximum;
            }
            set 
            {
                _creatingMetaDataFilesDataType.Dispatcher.Invoke(
                    new Action(
                        () =>
                        { 
                            _creatingMetaDataFilesDataType.Maximum = value; 
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesDataTypeValue
        {
            get 
            {
                return _creatingMetaDataFilesDataType.Value;
            }
            set 
            { 
                _creatingMetaDataFilesDataType.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesDataType.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// A single step from 0 to 1 around CopyAssemblies.Save.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesAssembly
        {
            get
            {
                return _creatingMetaDataFilesAssembly;
            }
            set
            {
                _creatingMetaDataFilesAssembly = value;
            }
        }
        public double CreatingMetaDataFilesAssemblyMaximum
        {
            get 
            {
                return _creatingMetaDataFilesAssembly.Maximum;
            }
            set 
            {
                _creatingMetaDataFilesAssembly.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesAssembly.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesAssemblyValue
        {
            get 
            {
                return _creatingMetaDataFilesAssembly.Value;
            }
            set 
            {
                _creatingMetaDataFilesAssembly.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesAssembly.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// A single step from 0 to 1 around CopyDataTypeAssembly.Save.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesAssemblyXDataType
        {
            get
            {
                return _creatingMetaDataFilesAssemblyXDataType;
            }
            set
            {
                _creatingMetaDataFilesAssemblyXDataType = value;
            }
        }
        public double CreatingMetaDataFilesAssemblyXDataTypeMaximum
        {
            get 
            {
                return _creatingMetaDataFilesAssemblyXDataType.Maximum;
            }
            set 
            {
                _creatingMetaDataFilesAssemblyXDataType.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesAssemblyXDataType.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesAssemblyXDataTypeValue
        {
            get 
            {
                return _creatingMetaDataFilesAssemblyXDataType.Value;
            }
            set 
            {
                _creatingMetaDataFilesAssemblyXDataType.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesAssemblyXDataType.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// A single step from 0 to 1 around Schema.Save.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesSchema
        {
            get
            {
                return _creatingMetaDataFilesSchema;
            }
            set
            {
                _creatingMetaDataFilesSchema = value;
            }
        }
        public double CreatingMetaDataFilesSchemaMaximum
        {
            get 
            {
                return _creatingMetaDataFilesSchema.Maximum;
            }
            set 
            {
                _creatingMetaDataFilesSchema.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesSchema.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesSchemaValue
        {
            get 
            {
                return _creatingMetaDataFilesSchema.Value;
            }
            set 
            {
                _creatingMetaDataFilesSchema.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesSchema.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// A single step from 0 to 1 around CopyTables.Save.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesTable
        {
            get
            {
                return _creatingMetaDataFilesTable;
            }
            set
            {
                _creatingMetaDataFilesTable = value;
            }
        }
        public double CreatingMetaDataFilesTableMaximum
        {
            get 
            {
                return _creatingMetaDataFilesTable.Maximum;
            }
            set 
            {
                _creatingMetaDataFilesTable.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesTable.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesTableValue
        {
            get 
            {
                return _creatingMetaDataFilesTable.Value;
            }
            set 
            {
                _creatingMetaDataFilesTable.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesTable.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// The first of the per-table bars in CreateMetaDataFiles. Its maximum is the table count,
        /// and the later per-table bars copy that maximum by reading this one back.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesTableColumns
        {
            get
            {
                return _creatingMetaDataFilesTableColumns;
            }
            set
            {
                _creatingMetaDataFilesTableColumns = value;
            }
        }
        public double CreatingMetaDataFilesTableColumnsMaximum
        {
            get 
            {
                return _creatingMetaDataFilesTableColumns.Maximum;
            }
            set 
            {
                _creatingMetaDataFilesTableColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesTableColumns.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesTableColumnsValue
        {
            get 
            {
                return _creatingMetaDataFilesTableColumns.Value;
            }
            set 
            {
                _creatingMetaDataFilesTableColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesTableColumns.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Advances once per table in CreateMetaDataFiles, whether or not that table has any
        /// indexes saved.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesIndex
        {
            get
            {
                return _creatingMetaDataFilesIndex;
            }
            set
            {
                _creatingMetaDataFilesIndex = value;
            }
        }
        public double CreatingMetaDataFilesIndexMaximum
        {
            get 
            {
                return _creatingMetaDataFilesIndex.Maximum;
            }
            set 
            {
                _creatingMetaDataFilesIndex.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesIndex.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesIndexValue
        {
            get 
            {
                return _creatingMetaDataFilesIndex.Value;
            }
            set 
            {
                _creatingMetaDataFilesIndex.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesIndex.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Advances once per table, whether or not the table has foreign keys.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesForeignKey
        {
            get
            {
                return _creatingMetaDataFilesForeignKey;
            }
            set
            {
                _creatingMetaDataFilesForeignKey = value;
            }
        }
        public double CreatingMetaDataFilesForeignKeyMaximum
        {
            get 
            {
                return _creatingMetaDataFilesForeignKey.Maximum;
            }
            set 
            {
                _creatingMetaDataFilesForeignKey.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesForeignKey.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesForeignKeyValue
        {
            get 
            {
                return _creatingMetaDataFilesForeignKey.Value;
            }
            set 
            {
                _creatingMetaDataFilesForeignKey.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesForeignKey.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Advances once per table as its index columns are saved.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesIndexColumns
        {
            get
            {
                return _creatingMetaDataFilesIndexColumns;
            }
            set
            {
                _creatingMetaDataFilesIndexColumns = value;
            }
        }
        public double CreatingMetaDataFilesIndexColumnsMaximum
        {
            get 
            {
                return _creatingMetaDataFilesIndexColumns.Maximum;
            }
            set 
            {
                _creatingMetaDataFilesIndexColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesIndexColumns.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesIndexColumnsValue
        {
            get 
            {
                return _creatingMetaDataFilesIndexColumns.Value;
            }
            set 
            {
                _creatingMetaDataFilesIndexColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesIndexColumns.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Advances once per table as its foreign key columns are saved.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesForeignKeyColumns
        {
            get
            {
                return _creatingMetaDataFilesForeignKeyColumns;
            }
            set
            {
                _creatingMetaDataFilesForeignKeyColumns = value;
            }
        }
        public double CreatingMetaDataFilesForeignKeyColumnsMaximum
        {
            get 
            {
                return _creatingMetaDataFilesForeignKeyColumns.Maximum;
            }
            set 
            {
                _creatingMetaDataFilesForeignKeyColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesForeignKeyColumns.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesForeignKeyColumnsValue
        {
            get 
            {
                return _creatingMetaDataFilesForeignKeyColumns.Value;
            }
            set 
            {
                _creatingMetaDataFilesForeignKeyColumns.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesForeignKeyColumns.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// CreateMetaDataFiles sets this maximum and value twice in a row, with the same numbers,
        /// and then advances it once per table.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesPrimaryKey
        {
            get
            {
                return _creatingMetaDataFilesPrimaryKey;
            }
            set
            {
                _creatingMetaDataFilesPrimaryKey = value;
            }
        }
        public double CreatingMetaDataFilesPrimaryKeyMaximum
        {
            get 
            {
                return _creatingMetaDataFilesPrimaryKey.Maximum;
            }
            set 
            {
                _creatingMetaDataFilesPrimaryKey.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesPrimaryKey.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesPrimaryKeyValue
        {
            get 
            {
                return _creatingMetaDataFilesPrimaryKey.Value;
            }
            set 
            {
                _creatingMetaDataFilesPrimaryKey.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesPrimaryKey.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Advances once per table, after that table's function dependencies and function code are
        /// written.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataTableFunctionDependencies
        {
            get
            {
                return _creatingMetaDataTableFunctionDependencies;
            }
            set
            {
                _creatingMetaDataTableFunctionDependencies = value;
            }
        }
        public double CreatingMetaDataTableFunctionDependenciesMaximum
        {
            get 
            {
                return _creatingMetaDataTableFunctionDependencies.Maximum;
            }
            set 
            {
                _creatingMetaDataTableFunctionDependencies.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataTableFunctionDependencies.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataTableFunctionDependenciesValue
        {
            get
            {
                return _creatingMetaDataTableFunctionDependencies.Value;
            }
            set
            {
                _creatingMetaDataTableFunctionDependencies.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataTableFunctionDependencies.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Advances once per table as its check constraints are saved.
        /// </summary>
        public PercentageProgressBar CreatingMetaDataFilesCheckConstraint
        {
            get
            {
                return _creatingMetaDataFilesCheckConstraint;
            }
            set
            {
                _creatingMetaDataFilesCheckConstraint = value;
            }
        }
        public double CreatingMetaDataFilesCheckConstraintMaximum
        {
            get
            {
                return _creatingMetaDataFilesCheckConstraint.Maximum;
            }
            set
            {
                _creatingMetaDataFilesCheckConstraint.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesCheckConstraint.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingMetaDataFilesCheckConstraintValue
        {
            get
            {
                return _creatingMetaDataFilesCheckConstraint.Value;
            }
            set
            {
                _creatingMetaDataFilesCheckConstraint.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingMetaDataFilesCheckConstraint.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Reports CreateDataFiles. The maximum is reset for each table to the row count that
        /// table's query returns first, and the value counts rows read.
        /// </summary>
        public PercentageProgressBar CreatingTableData
        {
            get
            {
                return _creatingTableData;
            }
            set
            {
                _creatingTableData = value;
            }
        }
        public double CreatingTableDataMaximum
        {
            get 
            {
                return _creatingTableData.Maximum;
            }
            set 
            {
                _creatingTableData.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingTableData.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double CreatingTableDataValue
        {
            get 
            {
                return _creatingTableData.Value;
            }
            set 
            {
                _creatingTableData.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _creatingTableData.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Moved by CreateZipFile and by OnCompressionStatus, which swap in the compressor's file
        /// counts. GenerateCopyFile fills it once the zip succeeds.
        /// </summary>
        public PercentageProgressBar FileCreationFile
        {
            get
            {
                return _fileCreationFile;
            }
            set
            {
                _fileCreationFile = value;
            }
        }
        public double FileCreationFileMaximum
        {
            get 
            {
                return _fileCreationFile.Maximum;
            }
            set 
            {
                _fileCreationFile.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _fileCreationFile.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double FileCreationFileValue
        {
            get 
            {
                return _fileCreationFile.Value;
            }
            set 
            {
                _fileCreationFile.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _fileCreationFile.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// Moved by CreateEncryptedFile and by OnEncryptionStatus, which report bytes read against
        /// total bytes.
        /// </summary>
        public PercentageProgressBar FileCreationEncryption
        {
            get
            {
                return _fileCreationEncryption;
            }
            set
            {
                _fileCreationEncryption = value;
            }
        }
        public double FileCreationEncryptionMaximum
        {
            get 
            {
                return _fileCreationEncryption.Maximum;
            }
            set 
            {
                _fileCreationEncryption.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _fileCreationEncryption.Maximum = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        public double FileCreationEncryptionValue
        {
            get 
            {
                return _fileCreationEncryption.Value;
            }
            set 
            {
                _fileCreationEncryption.Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            _fileCreationEncryption.Value = value;
                        }
                    )
                );
                DoEvents();
            }
        }
        /// <summary>
        /// The zip is written next to the temporary folder, not inside it, so the folder being
        /// compressed never contains its own archive.
        /// </summary>
        private string CompressedZipFile
        {
            get
            {
                return Path.Combine(Constants.TemporaryPath, $@"Copy_{_currentTime:yyyy-MM-dd_HH-mm-ss-fff}.mmc");
            }
        }
        /// <summary>
        /// Without encryption this is the same path as CompressedZipFile, so GenerateCopyFile
        /// copies the zip itself. With encryption it is the sibling .mec file that the encrypter
        /// writes. The answer depends on UseEncryption at the moment it is read.
        /// </summary>
        private string OriginFinalFile
        {
            get
            {
                string OutValue = null;

                if (!UseEncryption)
                {
                    OutValue = Path.Combine(Constants.TemporaryPath, $@"Copy_{_currentTime:yyyy-MM-dd_HH-mm-ss-fff}.mmc");
                }
                else
                {
                    OutValue = Path.Combine(Constants.TemporaryPath, $@"Copy_{_currentTime:yyyy-MM-dd_HH-mm-ss-fff}.mec");
                }

                return OutValue;
            }
        }

        #endregion

        #region Events Methods

        /// <summary>
        /// Disposes the entries of the loaded lists and the value stores, then marks the instance
        /// disposed, so a repeat call does nothing. The value stores exist only if CreateDataFiles
        /// has run.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                if (_connectionString != null) { GC.ReRegisterForFinalize(_connectionString); }
                if (_tableSchema != null) { GC.ReRegisterForFinalize(_tableSchema); }
                if (_tableName != null) { GC.ReRegisterForFinalize(_tableName); }
                if (_schemaScript != null) { GC.ReRegisterForFinalize(_schemaScript); }
                if (_typeScript != null) { GC.ReRegisterForFinalize(_typeScript); }
                if (_assemblyScript != null) { GC.ReRegisterForFinalize(_assemblyScript); }
                if (_dataTypeAssemblyScript != null) { GC.ReRegisterForFinalize(_dataTypeAssemblyScript); }
                if (_tablesSelectScript != null) { GC.ReRegisterForFinalize(_tablesSelectScript); }
                if (_indexesSelectScript != null) { GC.ReRegisterForFinalize(_indexesSelectScript); }
                if (_foreignKeysSelectScript != null) { GC.ReRegisterForFinalize(_foreignKeysSelectScript); }
                if (_tablesColumnsSelectScript != null) { GC.ReRegisterForFinalize(_tablesColumnsSelectScript); }
                if (_indexesColumnsSelectScript != null) { GC.ReRegisterForFinalize(_indexesColumnsSelectScript); }
                if (_foreignKeysColumnsSelectScript != null) { GC.ReRegisterForFinalize(_foreignKeysColumnsSelectScript); }
                if (_primaryKeySelectScript != null) { GC.ReRegisterForFinalize(_primaryKeySelectScript); }
                if (_tableFunctionDependenciesScript != null) { GC.ReRegisterForFinalize(_tableFunctionDependenciesScript); }

                #region _typeList

                // Null entries are skipped, so a partly filled list can still be disposed.
                if (_typeList != null)
                {
                    for (int cIdx = 0; cIdx < _typeList.Count; cIdx++)
                    {
                        if (_typeList[cIdx] != null) { _typeList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _assemblyList

                if (_assemblyList != null)
                {
                    for (int cIdx = 0; cIdx < _assemblyList.Count; cIdx++)
                    {
                        if (_assemblyList[cIdx] != null) { _assemblyList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _dataTypeAssemblyList

                if (_dataTypeAssemblyList != null)
                {
                    for (int cIdx = 0; cIdx < _dataTypeAssemblyList.Count; cIdx++)
                    {
                        if (_dataTypeAssemblyList[cIdx] != null) { _dataTypeAssemblyList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _schemaList

                if (_schemaList != null)
                {
                    for (int cIdx = 0; cIdx < _schemaList.Count; cIdx++)
                    {
                        if (_schemaList[cIdx] != null) { _schemaList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _tablesList

                if (_tablesList != null)
                {
                    for (int cIdx = 0; cIdx < _tablesList.Count; cIdx++)
                    {
                        if (_tablesList[cIdx] != null) { _tablesList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _indexesList

                if (_indexesList != null)
                {
                    for (int cIdx = 0; cIdx < _indexesList.Count; cIdx++)
                    {
                        if (_indexesList[cIdx] != null) { _indexesList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _foreignKeysList

                if (_foreignKeysList != null)
                {
                    for (int cIdx = 0; cIdx < _foreignKeysList.Count; cIdx++)
                    {
                        if (_foreignKeysList[cIdx] != null) { _foreignKeysList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _tablesColumnsList

                if (_tablesColumnsList != null)
                {
                    for (int cIdx = 0; cIdx < _tablesColumnsList.Count; cIdx++)
                    {
                        if (_tablesColumnsList[cIdx] != null) { _tablesColumnsList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _indexesColumnsList

                if (_indexesColumnsList != null)
                {
                    for (int cIdx = 0; cIdx < _indexesColumnsList.Count; cIdx++)
                    {
                        if (_indexesColumnsList[cIdx] != null) { _indexesColumnsList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _foreignKeysColumnsList

                if (_foreignKeysColumnsList != null)
                {
                    for (int cIdx = 0; cIdx < _foreignKeysColumnsList.Count; cIdx++)
                    {
                        if (_foreignKeysColumnsList[cIdx] != null) { _foreignKeysColumnsList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _primaryKeyList

                if (_primaryKeyList != null)
                {
                    for (int cIdx = 0; cIdx < _primaryKeyList.Count; cIdx++)
                    {
                        if (_primaryKeyList[cIdx] != null) { _primaryKeyList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _tableFunctionDependenciesList

                if (_tableFunctionDependenciesList != null)
                {
                    for (int cIdx = 0; cIdx < _tableFunctionDependenciesList.Count; cIdx++)
                    {
                        if (_tableFunctionDependenciesList[cIdx] != null) { _tableFunctionDependenciesList[cIdx].Dispose(); }
                    }
                }

                #endregion

                #region _functionCodeList

                if (_functionCodeList != null)
                {
                    for (int cIdx = 0; cIdx < _functionCodeList.Count; cIdx++)
                    {
                        if (_functionCodeList[cIdx] != null) { _functionCodeList[cIdx].Dispose(); }
                    }
                }

                #endregion

                // These stores are created by CreateDataFiles. They stay null when no copy file
                // was generated, and then they are skipped here.
                if (_binaryValues != null) { _binaryValues.Dispose(); }
                if (_booleanValues != null) { _booleanValues.Dispose(); }
                if (_dateTimeValues != null) { _dateTimeValues.Dispose(); }
                if (_numericValues != null) { _numericValues.Dispose(); }
                if (_stringValues != null) { _stringValues.Dispose(); }
                GC.ReRegisterForFinalize(_indexInitialIndex);
                GC.ReRegisterForFinalize(_indexFinalIndex);
                if (_finalFileLocation != null) { GC.ReRegisterForFinalize(_finalFileLocation); }
                GC.ReRegisterForFinalize(_compressLevel);
                GC.ReRegisterForFinalize(_useEncryption);
                if (_encryptionPassword != null) { GC.ReRegisterForFinalize(_encryptionPassword); }
                if (_temporaryFilesPath != null) { GC.ReRegisterForFinalize(_temporaryFilesPath); }
                GC.ReRegisterForFinalize(_foreignKeysInitialIndex);
                GC.ReRegisterForFinalize(_foreignKeysFinalIndex);
                GC.ReRegisterForFinalize(_checkConstraintsInitialIndex);
                GC.ReRegisterForFinalize(_checkConstraintsFinalIndex);
                GC.ReRegisterForFinalize(_currentTime);
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Makes the given table the current one for CurrentCheckConstraintsList. It fetches the
        /// table's check constraints the first time and reuses the cached entries afterwards.
        /// </summary>
        internal void GetReferenciedCheckConstraints(string TableSchema, string TableName)
        {
            CopyCheckConstraints copyCheckConstraints = null;

            try
            {
                if (_checkConstraintsList == null)
                {
                    _checkConstraintsList = new List<CopyCheckConstraints>();
                }
                // Only a table with no entries in the list is queried. A table whose query
                // returned nothing has no entries, so it is queried again on the next call.
                if (!_checkConstraintsList.Exists(item => item.TableSchema == TableSchema && item.TableName == TableName))
                {
                    // Apostrophes are doubled so names that contain quotes stay inside the string
                    // literals of the formatted script. A null name stays null, and string.Format
                    // renders it as empty.
                    copyCheckConstraints = new CopyCheckConstraints(_connectionString, string.Format(_checkConstraintsScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
                    // The start is the count before appending. With 5 entries already present, a
                    // table returning 3 constraints gives bounds 5 to 7.
                    _checkConstraintsInitialIndex = _checkConstraintsList.Count;
                    _checkConstraintsList.AddRange(copyCheckConstraints.ToList(TableSchema, TableName));
                    // Nothing was appended, so both bounds go to -1 and the Current getter returns
                    // an empty list instead of a zero-length range.
                    if (_checkConstraintsList.Count == _checkConstraintsInitialIndex)
                    {
                        _checkConstraintsInitialIndex = -1;
                        _checkConstraintsFinalIndex = -1;
                    }
                    else
                    {
                        _checkConstraintsFinalIndex = _checkConstraintsList.Count - 1;
                    }
                }
                else
                {
                    // The cached entries of one table are adjacent, because they came from a
                    // single AddRange and RemoveAll keeps relative order. The first and last
                    // matches therefore bound them.
                    _checkConstraintsInitialIndex = _checkConstraintsList.FindIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                    _checkConstraintsFinalIndex = _checkConstraintsList.FindLastIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if(copyCheckConstraints != null)
                {
                    copyCheckConstraints.Dispose();
                }
            }
        }
        /// <summary>
        /// Makes the table current for CurrentForeignKeysList and returns its inclusive bounds as
        /// {first, last}. SetParentTables loops over those bounds.
        /// </summary>
        internal int[] GetReferenciedForeignKeys(string TableSchema, string TableName)
        {
            CopyForeignKeys copyForeignKeys = null;
            int[] OutValue = null;

            try
            {
                OutValue = new int[2];

                if (_foreignKeysList == null)
                {
                    _foreignKeysList = new List<CopyForeignKeys>();
                }
                // The start is the count before any append. If the query adds nothing, last
                // becomes first - 1: with 4 entries the result is {4, 3}, and on an empty list it
                // is {0, -1}. Either way, a loop from first to last runs zero times.
                OutValue[0] = _foreignKeysList.Count;
                if (!_foreignKeysList.Exists(item => item.TableSchema == TableSchema && item.TableName == TableName))
                {
                    // This script is not formatted with the table name. Instead, ToList receives
                    // the schema and table.
                    copyForeignKeys = new CopyForeignKeys(_connectionString, _foreignKeysSelectScript);
                    _foreignKeysList.AddRange(copyForeignKeys.ToList(TableSchema, TableName));
                    OutValue[1] = _foreignKeysList.Count - 1;
                }
                else
                {
                    OutValue[0] = _foreignKeysList.FindIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                    OutValue[1] = _foreignKeysList.FindLastIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                }
                _foreignKeysInitialIndex = OutValue[0];
                _foreignKeysFinalIndex = OutValue[1];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (copyForeignKeys != null)
                {
                    copyForeignKeys.Dispose();
                }
            }

            return OutValue;
        }
        /// <summary>
        /// Makes the table current for CurrentIndexesList. It uses the same caching and -1 rules as
        /// GetReferenciedCheckConstraints, applied to the index script and _indexesList.
        /// </summary>
        internal void GetReferenciedIndex(string TableSchema, string TableName)
        {
            CopyIndexes copyIndexes = null;

            try
            {
                if (_indexesList == null)
                {
                    _indexesList = new List<CopyIndexes>();
                }
                if (!_indexesList.Exists(item => item.TableSchema == TableSchema && item.TableName == TableName))
                {
                    // The format pattern gets the escaped schema as {0} and the escaped table as
                    // {1}.
                    copyIndexes = new CopyIndexes(_connectionString, string.Format(_indexesSelectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
                    _indexInitialIndex = _indexesList.Count;
                    _indexesList.AddRange(copyIndexes.ToList(TableSchema, TableName));
                    // An empty result leaves no current range, so the view shows no indexes for
                    // this table.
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
                    _indexInitialIndex = _indexesList.FindIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                    _indexFinalIndex = _indexesList.FindLastIndex(item => item.TableSchema == TableSchema && item.TableName == TableName);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (copyIndexes != null)
                {
                    copyIndexes.Dispose();
                }
            }
        }
        /// <summary>
        /// Runs the whole generation on the calling thread. Progress appears only because every bar
        /// setter pumps the message queue.
        /// </summary>
        internal void GenerateCopyFile()
        {
            try
            {
                // Checks the path and password before any query runs or any file is written.
                ValidateGeneration();
                // Stripping must come first, because every later step loops over the kept tables
                // and fetches details only for the indexes and foreign keys that survive.
                StripPreLoadedLists();
                GetMissingLists();
                // IDs must be set before any file is written. CreateMetaDataFiles slices lists by
                // SchemaID and TableID, and CreateDataFiles reads the CopyDataType that
                // SetDataTypeID places on each column.
                SetIDs();
                CreateMetaDataFiles();
                CreateDataFiles();
                // When compression reports false, nothing is copied and the temporary folder and
                // zip are left in place.
                if (CreateZipFile())
                {
                    FileCreationFileValue = FileCreationFileMaximum;
                    if (UseEncryption)
                    {
                        CreateEncryptedFile();
                    }
                    // Overwrites any existing file at the destination.
                    File.Copy(OriginFinalFile, FinalFileLocation, true);

                    // Runs only after the copy succeeds. If an exception is thrown earlier, the
                    // temporary files stay on disk.
                    DeleteTemporaryFiles();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// Applies to selected tables that have check constraints. Tables without constraints are
        /// left unchanged, and any exception is swallowed.
        /// </summary>
        internal void SelectAllCheckConstraints(bool IsSelected)
        {
            try
            {
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        foreach (CopyTables copyTables in _tablesList.FindAll(ctItem => ctItem.IsCheckConstraintsExisting && ctItem.IsSelected))
                        {
                            copyTables.IncludeCheckConstraints = IsSelected;
                        }//ctItem => ctItem.IsCheckConstraintsExisting && ctItem.IsSelected
                    }//_tablesList.Count > 0
                }//_tablesList != null
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Sets IncludeForeignKeys only on selected tables whose IsForeingKeyExisting is true.
        /// Errors are ignored.
        /// </summary>
        internal void SelectAllForeignKeys(bool IsSelected)
        {
            try
            {
                if(_tablesList != null)
                {
                    if(_tablesList.Count > 0)
                    {
                        foreach(CopyTables copyTables in _tablesList.FindAll(ctItem => ctItem.IsForeingKeyExisting && ctItem.IsSelected))
                        {
                            copyTables.IncludeForeignKeys = IsSelected;
                        }//ctItem => ctItem.IsForeingKeyExisting && ctItem.IsSelected
                    }//_tablesList.Count > 0
                }//_tablesList != null
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Sets IncludeIndex only on selected tables that report existing indexes. Errors are
        /// ignored.
        /// </summary>
        internal void SelectAllIndexes(bool IsSelected)
        {
            try
            {
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        foreach (CopyTables copyTables in _tablesList.FindAll(ctItem => ctItem.IsIndexesExisting && ctItem.IsSelected))
                        {
                            copyTables.IncludeIndex = IsSelected;
                        }//ctItem => ctItem.IsIndexesExisting && ctItem.IsSelected
                    }//_tablesList.Count > 0
                }//_tablesList != null
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Selects or clears every table.
        /// </summary>
        internal void SelectAllTables(bool IsSelected)
        {
            try
            {
                if (_tablesList != null)
                {
                    if (_tablesList.Count > 0)
                    {
                        foreach (CopyTables copyTables in _tablesList)
                        {
                            copyTables.IsSelected = IsSelected;
                            // Clearing a table also clears its three Include flags, so a table
                            // selected again later starts with none of its indexes, foreign keys
                            // or check constraints included.
                            if(!IsSelected)
                            {
                                copyTables.IncludeIndex = false;
                                copyTables.IncludeForeignKeys = false;
                                copyTables.IncludeCheckConstraints = false;
                            }
                        }
                    }//_tablesList.Count > 0
                }//_tablesList != null
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Every read of CurrentCheckConstraintsList builds a fresh slice, but its items are the
        /// master entries, so setting IsSelected here changes _checkConstraintsList. With no
        /// current table the slice is empty and nothing changes.
        /// </summary>
        internal void SelectAllCurrentCheckConstraints(bool IsSelected)
        {
            try
            {
                if (CurrentCheckConstraintsList != null)
                {
                    if (CurrentCheckConstraintsList.Count > 0)
                    {
                        foreach (CopyCheckConstraints copyCheckConstraints in CurrentCheckConstraintsList)
                        {
                            copyCheckConstraints.IsSelected = IsSelected;
                        }
                    }//CurrentCheckConstraintsList.Count > 0
                }//CurrentCheckConstraintsList != null
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Toggles the foreign keys of the current table through the shared items of a fresh
        /// CurrentForeignKeysList slice.
        /// </summary>
        internal void SelectAllCurrentForeignKeys(bool IsSelected)
        {
            try
            {
                if (CurrentForeignKeysList != null)
                {
                    if (CurrentForeignKeysList.Count > 0)
                    {
                        foreach (CopyForeignKeys copyForeignKeys in CurrentForeignKeysList)
                        {
                            copyForeignKeys.IsSelected = IsSelected;
                        }
                    }//CurrentForeignKeysList.Count > 0
                }//CurrentForeignKeysList != null
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Toggles the indexes of the current table through the shared items of a fresh
        /// CurrentIndexesList slice.
        /// </summary>
        internal void SelectAllCurrentIndexes(bool IsSelected)
        {
            try
            {
                if (CurrentIndexesList != null)
                {
                    if (CurrentIndexesList.Count > 0)
                    {
                        foreach (CopyIndexes copyIndexes in CurrentIndexesList)
                        {
                            copyIndexes.IsSelected = IsSelected;
                        }
                    }//CurrentIndexesList.Count > 0
                }//CurrentIndexesList != null
            }
            catch (Exception)
            {

            }
        }

        #endregion
        /// <summary>
        /// Selects every table that the given table's foreign keys reference, so the copy includes
        /// their targets. It also turns on IncludeForeignKeys for the given table and moves
        /// selected tables to the top.
        /// </summary>
        internal void SetParentTables(string TableSchema, string TableName)
        {
            int[] fkBounds = null;

            try
            {
                fkBounds = GetReferenciedForeignKeys(TableSchema, TableName);
                // The bounds are inclusive. When the table has no foreign keys, they arrive as {n,
                // n - 1} and the loop body never runs.
                for (int cIdx = fkBounds[0]; cIdx <= fkBounds[1]; cIdx++)
                {
                    // Each referenced table is found by schema and name in _tablesList. The code
                    // expects every referenced table to be present in that list.
                    _tablesList.Find(item => item.TableSchema == _foreignKeysList[cIdx].ReferentiedTableSchema && item.TableName == _foreignKeysList[cIdx].ReferentiedTableName).IsSelected = true;
                }
                _tablesList.Find(item => item.TableSchema == TableSchema && item.TableName == TableName).IncludeForeignKeys = true;
                // OrderBy is stable: selected tables come first, then the rest, each group ordered
                // by schema and then name. For example, [b.X unselected, a.Y selected, a.Z
                // unselected] becomes [a.Y, a.Z, b.X]. The result is a new list assigned to
                // _tablesList.
                _tablesList = _tablesList.OrderBy(first => first.IsSelected ? 0 : 1).ThenBy(second => second.TableSchema).ThenBy(third => third.TableName).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fkBounds != null) { GC.ReRegisterForFinalize(fkBounds); }
            }
        }
        #region Private Methods

        /// <summary>
        /// For each kept table, reads its rows over a new connection, stores each value by column
        /// position and type, and saves one table file. It then saves the five shared value stores.
        /// </summary>
        private void CreateDataFiles()
        {
            int TableColumn_Minimum = -1;
            int TableColumn_Maximum = -1;
            int ColumnLocation = 0;
            int[] OrdinalArray = null;
            CopyTableValues copyTableValuesOf = null;
            SqlConnection copyConnection = null;
            SqlCommand copyCommand = null;
            SqlDataReader copyReader = null;

            try
            {
                // The stores are created new on each call and shared by every table through ref,
                // which is why they are saved once after the loop.
                _binaryValues = new CopyBinaryValues();
                _booleanValues = new CopyBooleanValues();
                _dateTimeValues = new CopyDateTimeValues();
                _numericValues = new CopyNumericValues();
                _stringValues = new CopyStringValues();

                foreach (CopyTables copyTables in _tablesList)
                {
                    TableColumn_Minimum = -1;
                    TableColumn_Maximum = -1;
                    ColumnLocation = 0;
                    OrdinalArray = null;

                    // Updates the group box header and pumps messages, so the user sees which
                    // table is being read.
                    TableDataOfValue = $@"Table Data of [{copyTables.TableSchema}].[{copyTables.TableName}]:";

                    copyTableValuesOf = new CopyTableValues(copyTables.TableSchema, copyTables.TableName, ref _binaryValues, ref _booleanValues, ref _dateTimeValues, ref _numericValues, ref _stringValues);
                    // The table's columns are adjacent in _tablesColumnsList and are matched by
                    // the SchemaID and TableID set in SetTableID. The pair gives their inclusive
                    // bounds.
                    TableColumn_Minimum = _tablesColumnsList.FindIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    TableColumn_Maximum = _tablesColumnsList.FindLastIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);

                    copyConnection = new SqlConnection(_connectionString);
                    copyConnection.Open();
                    // The select script is built from the table's own column slice. The reader
                    // below expects two result sets: first one row holding the row count, then the
                    // rows themselves.
                    copyCommand = new SqlCommand(copyTables.GetSelectScript(CopyTablesColumns.GetColumnList(_tablesColumnsList.GetRange(TableColumn_Minimum, TableColumn_Maximum - TableColumn_Minimum + 1))), copyConnection);
                    // A timeout of 0 lets the command run without a time limit, so large tables
                    // are not cut off.
                    copyCommand.CommandTimeout = 0;
                    copyReader = copyCommand.ExecuteReader();
                    if (copyReader.HasRows)
                    {
                        // The first column of the count row becomes the bar's maximum, and the row
                        // counter restarts at 0 for this table.
                        while (copyReader.Read())
                        {
                            CreatingTableDataMaximum = Convert.ToDouble(copyReader.GetValue(0).ToString());
                            CreatingTableDataValue = 0;
                        }
                        // Moves to the result set that holds the table's rows.
                        copyReader.NextResult();
                        if (copyReader.HasRows)
                        {
                            // Maps each column in the slice to its ordinal in the reader, found by
                            // name. Values are therefore read correctly even if the result orders
                            // columns differently.
                            OrdinalArray = new int[TableColumn_Maximum - TableColumn_Minimum + 1];
                            foreach (CopyTablesColumns item in _tablesColumnsList.GetRange(TableColumn_Minimum, TableColumn_Maximum - TableColumn_Minimum + 1))
                            {
                                try
                                {
                                    OrdinalArray[ColumnLocation] = copyReader.GetOrdinal(item.ColumnName);
                                    ColumnLocation += 1;
                                }
                                catch (Exception)
                                {
                                    
                                }
                            }
                            while (copyReader.Read())
                            {
                                // Each reader row starts a new row in the table's value set before
                                // its columns are stored.
                                copyTableValuesOf.AddNewRow();
                                ColumnLocation = 0;
                                foreach (CopyTablesColumns copyTablesColumns in _tablesColumnsList.GetRange(TableColumn_Minimum, TableColumn_Maximum - TableColumn_Minimum + 1))
                                {
                                    // Computed columns are not stored, but ColumnLocation still
                                    // advances, so the next column reads the right ordinal.
                                    if(!copyTablesColumns.IsComputed)
                                    {
                                        // Values are keyed by the column's OrdinalPosition and
                                        // routed by the CopyDataType that SetDataTypeID assigned.
                                        copyTableValuesOf.SetValue(copyTablesColumns.OrdinalPosition, copyTablesColumns.CopyDataType, copyReader.GetValue(OrdinalArray[ColumnLocation]));
                                    }
                                    ColumnLocation += 1;
                                }
                                CreatingTableDataValue += 1;
                            }
                        }
                    }
                    // The reader, command and connection are closed before the next table, so only
                    // one connection is open at a time.
                    copyReader.Close();
                    copyReader.Dispose();
                    copyCommand.Dispose();
                    copyConnection.Close();
                    copyConnection.Dispose();
                    // Writes this table's file into the temporary folder. The shared stores are
                    // only appended to at this point.
                    copyTableValuesOf.Save(_temporaryFilesPath);
                }
                // Fills the bar, so it ends full even when the last table returned no rows.
                CreatingTableDataValue = CreatingTableDataMaximum;
                // The stores now hold the values of every table, so each can be written once.
                _binaryValues.Save(_temporaryFilesPath);
                _booleanValues.Save(_temporaryFilesPath);
                _dateTimeValues.Save(_temporaryFilesPath);
                _numericValues.Save(_temporaryFilesPath);
                _stringValues.Save(_temporaryFilesPath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (copyTableValuesOf != null) { copyTableValuesOf.Dispose(); }
                // The reader, command and connection are checked here again because an exception
                // in the loop can leave them open.
                if (copyReader != null)
                {
                    if (!copyReader.IsClosed) { copyReader.Close(); }
                    copyReader.Dispose();
                }
                if (copyCommand != null) { copyCommand.Dispose(); }
                if (copyConnection != null)
                {
                    if (copyConnection.State != ConnectionState.Closed && copyConnection.State != ConnectionState.Broken) { copyConnection.Close(); }
                    copyConnection.Dispose();
                }
                GC.ReRegisterForFinalize(TableColumn_Minimum);
                GC.ReRegisterForFinalize(TableColumn_Maximum);
                GC.ReRegisterForFinalize(ColumnLocation);
                if (OrdinalArray != null) { GC.ReRegisterForFinalize(OrdinalArray); }
            }
        }
        /// <summary>
        /// Writes the metadata into the temporary folder. First it saves five whole lists once
        /// each, then loops over the tables and saves each table's slice of the per-table lists.
        /// </summary>
        private void CreateMetaDataFiles()
        {
            int TableColumn_Minimum = -1;
            int TableColumn_Maximum = -1;
            List<CopyFunctionCode> copyFunctionCode = null;

            try
            {
                // The temporary folder is created here, at its first use. The constructor only
                // computed its path.
                if (!Directory.Exists(_temporaryFilesPath))
                {
                    Directory.CreateDirectory(_temporaryFilesPath);
                }

                #region DataType Save

                // A single save step: the bar moves from 0 to 1 around one call.
                CreatingMetaDataFilesDataTypeMaximum = 1;
                CreatingMetaDataFilesDataTypeValue = 0;
                DataType.Save(_typeList, _temporaryFilesPath);
                CreatingMetaDataFilesDataTypeValue = 1;

                #endregion

                #region Assemblies Save

                CreatingMetaDataFilesAssemblyMaximum = 1;
                CreatingMetaDataFilesAssemblyValue = 0;
                CopyAssemblies.Save(_assemblyList, _temporaryFilesPath);
                CreatingMetaDataFilesAssemblyValue = 1;

                #endregion

                #region DataTypeAssembly Data Save

                CreatingMetaDataFilesAssemblyXDataTypeMaximum = 1;
                CreatingMetaDataFilesAssemblyXDataTypeValue = 0;
                CopyDataTypeAssembly.Save(_dataTypeAssemblyList, _temporaryFilesPath);
                CreatingMetaDataFilesAssemblyXDataTypeValue = 1;

                #endregion

                #region Schema Data Save

                CreatingMetaDataFilesSchemaMaximum = 1;
                CreatingMetaDataFilesSchemaValue = 0;
                Schema.Save(_schemaList, _temporaryFilesPath);
                CreatingMetaDataFilesSchemaValue = 1;

                #endregion

                #region Tables Data Save

                CreatingMetaDataFilesTableMaximum = 1;
                CreatingMetaDataFilesTableValue = 0;
                CopyTables.Save(_tablesList, _temporaryFilesPath);
                CreatingMetaDataFilesTableValue = 1;

                #endregion

                #region TablesColumns Data Save

                // Each per-table bar uses the table count as its maximum and advances once per
                // table, whether or not that table has entries.
                CreatingMetaDataFilesTableColumnsMaximum = _tablesList.Count;
                CreatingMetaDataFilesTableColumnsValue = 0;
                #endregion

                #region Indexes Data Save

                // Reading CreatingMetaDataFilesTableColumnsMaximum returns the table count just
                // set, so all the per-table bars share one maximum.
                CreatingMetaDataFilesIndexMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                CreatingMetaDataFilesIndexValue = 0;
                #endregion

                #region Foreign Keys Data Save

                CreatingMetaDataFilesForeignKeyMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                CreatingMetaDataFilesForeignKeyValue = 0;
                #endregion

                #region Indexes Columns Data Save

                CreatingMetaDataFilesIndexColumnsMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                CreatingMetaDataFilesIndexColumnsValue = 0;
                #endregion

                #region Foreign Keys Columns Data Save

                CreatingMetaDataFilesForeignKeyColumnsMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                CreatingMetaDataFilesForeignKeyColumnsValue = 0;
                #endregion

                #region Primary Key Save

                CreatingMetaDataFilesPrimaryKeyMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                CreatingMetaDataFilesPrimaryKeyValue = 0;
                #endregion

                #region Primary Key Save

                CreatingMetaDataFilesPrimaryKeyMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                CreatingMetaDataFilesPrimaryKeyValue = 0;
                #endregion

                #region Table Functions Depencies Data Save

                CreatingMetaDataTableFunctionDependenciesMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                CreatingMetaDataTableFunctionDependenciesValue = 0;
                #endregion

                #region Check Constraints Data Save

                CreatingMetaDataFilesCheckConstraintMaximum = CreatingMetaDataFilesTableColumnsMaximum;
                CreatingMetaDataFilesCheckConstraintValue = 0;
                #endregion

                #region Foreach Tables
                // Every list below is sliced the same way: the first and last entries matching the
                // table's SchemaID and TableID bound a run of adjacent entries, and that run is
                // saved under the table's schema and name.
                foreach (CopyTables copyTables in _tablesList)
                {
                    TableColumn_Minimum = -1;
                    TableColumn_Maximum = -1;

                    #region TablesColumns Data Save

                    TableColumn_Minimum = TableColumn_Maximum = -1;
                    // Both -1 when the table has no columns in the list. In that case no columns
                    // file is written for the table.
                    TableColumn_Minimum = _tablesColumnsList.FindIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    TableColumn_Maximum = _tablesColumnsList.FindLastIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    if (TableColumn_Minimum > -1 && TableColumn_Maximum > -1)
                    {
                        CopyTablesColumns.Save(_tablesColumnsList.GetRange(TableColumn_Minimum, TableColumn_Maximum - TableColumn_Minimum + 1), _temporaryFilesPath, copyTables.TableSchema, copyTables.TableName);
                    }
                    CreatingMetaDataFilesTableColumnsValue += 1;
                    #endregion

                    #region Indexes Data Save

                    TableColumn_Minimum = TableColumn_Maximum = -1;
                    // Indexes are matched by the IDs that SetTableID copied from the table.
                    TableColumn_Minimum = _indexesList.FindIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    TableColumn_Maximum = _indexesList.FindLastIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    if (TableColumn_Minimum > -1 && TableColumn_Maximum > -1)
                    {
                        CopyIndexes.Save(_indexesList.GetRange(TableColumn_Minimum, TableColumn_Maximum - TableColumn_Minimum + 1), _temporaryFilesPath, copyTables.TableSchema, copyTables.TableName);
                    }
                    CreatingMetaDataFilesIndexValue += 1;
                    #endregion

                    #region Foreign Keys Data Save

                    TableColumn_Minimum = TableColumn_Maximum = -1;
                    // Foreign keys are matched on the owning table's IDs, not on those of the
                    // referenced table.
                    TableColumn_Minimum = _foreignKeysList.FindIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    TableColumn_Maximum = _foreignKeysList.FindLastIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    if (TableColumn_Minimum > -1 && TableColumn_Maximum > -1)
                    {
                        CopyForeignKeys.Save(_foreignKeysList.GetRange(TableColumn_Minimum, TableColumn_Maximum - TableColumn_Minimum + 1), _temporaryFilesPath, copyTables.TableSchema, copyTables.TableName);
                    }
                    CreatingMetaDataFilesForeignKeyValue += 1;
                    #endregion

                    #region Indexes Columns Data Save

                    TableColumn_Minimum = TableColumn_Maximum = -1;
                    // Index columns carry the IDs set in SetTableID, so they slice the same way as
                    // their parent indexes.
                    TableColumn_Minimum = _indexesColumnsList.FindIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    TableColumn_Maximum = _indexesColumnsList.FindLastIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    if (TableColumn_Minimum > -1 && TableColumn_Maximum > -1)
                    {
                        CopyIndexesColumns.Save(_indexesColumnsList.GetRange(TableColumn_Minimum, TableColumn_Maximum - TableColumn_Minimum + 1), _temporaryFilesPath, copyTables.TableSchema, copyTables.TableName);
                    }
                    CreatingMetaDataFilesIndexColumnsValue += 1;

                    #endregion


                    #region Foreign Keys Columns Data Save

                    TableColumn_Minimum = TableColumn_Maximum = -1;
                    // Foreign key columns are sliced by their own table's IDs.
                    TableColumn_Minimum = _foreignKeysColumnsList.FindIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    TableColumn_Maximum = _foreignKeysColumnsList.FindLastIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    if (TableColumn_Minimum > -1 && TableColumn_Maximum > -1)
                    {
                        CopyForeignKeysColumns.Save(_foreignKeysColumnsList.GetRange(TableColumn_Minimum, TableColumn_Maximum - TableColumn_Minimum + 1), _temporaryFilesPath, copyTables.TableSchema, copyTables.TableName);
                    }
                    CreatingMetaDataFilesForeignKeyColumnsValue += 1;
                    #endregion

                    #region Primary Key Data Save

                    TableColumn_Minimum = TableColumn_Maximum = -1;
                    // Primary key entries are sliced by the IDs copied in SetTableID.
                    TableColumn_Minimum = _primaryKeyList.FindIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    TableColumn_Maximum = _primaryKeyList.FindLastIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    if (TableColumn_Minimum > -1 && TableColumn_Maximum > -1)
                    {
                        CopyPrimaryKey.Save(_primaryKeyList.GetRange(TableColumn_Minimum, TableColumn_Maximum - TableColumn_Minimum + 1), _temporaryFilesPath, copyTables.TableSchema, copyTables.TableName);
                    }
                    CreatingMetaDataFilesPrimaryKeyValue += 1;
                    #endregion

                    #region Table Functions Dependencies and Function Code Data Save

                    TableColumn_Minimum = TableColumn_Maximum = -1;
                    // Dependencies store their table IDs as TableSchemaID and TableID, unlike the
                    // other lists, which use SchemaID.
                    TableColumn_Minimum = _tableFunctionDependenciesList.FindIndex(item => item.TableSchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    TableColumn_Maximum = _tableFunctionDependenciesList.FindLastIndex(item => item.TableSchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    if (TableColumn_Minimum > -1 && TableColumn_Maximum > -1)
                    {
                        CopyTableFunctionDependencies.Save(_tableFunctionDependenciesList.GetRange(TableColumn_Minimum, TableColumn_Maximum - TableColumn_Minimum + 1), _temporaryFilesPath, copyTables.TableSchema, copyTables.TableName);

                        //Function Code Library

                        if (copyFunctionCode == null)
                        {
                            // One list is reused across tables and cleared for each table that has
                            // dependencies.
                            copyFunctionCode = new List<CopyFunctionCode>();
                        }
                        else
                        {
                            copyFunctionCode.Clear();
                        }

                        foreach(CopyTableFunctionDependencies copyTableFunctionDependencies in _tableFunctionDependenciesList.FindAll(item => item.TableSchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID))
                        {
                            // Collects the code entry for each of this table's dependencies,
                            // matched by the TableFunctionDependencyID that
                            // SetTableFunctionDependenciesID copied onto it.
                            copyFunctionCode.Add(_functionCodeList.Find(fcItem => fcItem.TableFunctionDependencyID == copyTableFunctionDependencies.TableFunctionDependencyID));
                        }

                        if (TableColumn_Minimum > -1 && TableColumn_Maximum > -1)
                        {
                            CopyFunctionCode.Save(copyFunctionCode, _temporaryFilesPath, copyTables.TableSchema, copyTables.TableName);
                        }
                    }
                    CreatingMetaDataTableFunctionDependenciesValue += 1;
                    #endregion

                    #region Check Constraints Data Save

                    TableColumn_Minimum = TableColumn_Maximum = -1;
                    // Check constraints are matched by the IDs copied in SetTableID.
                    TableColumn_Minimum = _checkConstraintsList.FindIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    TableColumn_Maximum = _checkConstraintsList.FindLastIndex(item => item.SchemaID == copyTables.TableSchemaID && item.TableID == copyTables.TableID);
                    if (TableColumn_Minimum > -1 && TableColumn_Maximum > -1)
                    {
                        CopyCheckConstraints.Save(_checkConstraintsList.GetRange(TableColumn_Minimum, TableColumn_Maximum - TableColumn_Minimum + 1), _temporaryFilesPath, copyTables.TableSchema, copyTables.TableName);
                    }
                    CreatingMetaDataFilesCheckConstraintValue += 1;
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                GC.ReRegisterForFinalize(TableColumn_Minimum);
                GC.ReRegisterForFinalize(TableColumn_Maximum);
                if (copyFunctionCode != null) { GC.ReRegisterForFinalize(copyFunctionCode); }
            }
        }
        /// <summary>
        /// Builds the save dialog that the view shows. The dialog opens on the desktop with the
        /// default file name already filled in.
        /// </summary>
        private void CreateSaveFileDialog()
        {
            try
            {
                _saveFileDialog = new Forms.SaveFileDialog();
                // Two file types are offered: plain copy files (.mmc) and encrypted copy files
                // (.mec).
                _saveFileDialog.Filter = "MireRex Copy File (*.mmc)|*.mmc|MireRex Encrypted Copy File (*.mec)|*.mec";
                _saveFileDialog.Title = "Select the Location";
                _saveFileDialog.InitialDirectory = Constants.DesktopPath;
                _saveFileDialog.FileName = _finalFileLocation;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Picks the default output path on the desktop. The database name wins; otherwise schema
        /// and table are used when both are present; otherwise a fixed name. With no database,
        /// schema "dbo" and table "Orders" give "dbo_Orders.mmc".
        /// </summary>
        private void CreateFinalFileNameExample()
        {
            try
            {
                if (!string.IsNullOrEmpty(_database))
                {
                    _finalFileLocation = Path.Combine(Constants.DesktopPath, $@"{_database}.mmc");
                }
                else
                {
                    if (!string.IsNullOrEmpty(_tableSchema) && !string.IsNullOrEmpty(_tableName))
                    {
                        _finalFileLocation = Path.Combine(Constants.DesktopPath, $@"{_tableSchema}_{_tableName}.mmc");
                    }
                    else
                    {
                        _finalFileLocation = Path.Combine(Constants.DesktopPath, $@"Copy_File.mmc");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Only computes the folder path, named from the constructor's timestamp. Nothing is
        /// created on disk here.
        /// </summary>
        private void CreateTemporaryDirectory()
        {
            try
            {
                _temporaryFilesPath = Path.Combine(Constants.TemporaryPath, $@"Copy_{_currentTime:yyyy-MM-dd_HH-mm-ss-fff}");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Compresses the temporary folder into CompressedZipFile and returns the compressor's
        /// result. GenerateCopyFile stops before copying when that result is false.
        /// </summary>
        private bool CreateZipFile()
        {
            bool OutValue = false;
            ZipCompressor zipCompressor = null;

            try
            {
                #region File Creation

                FileCreationFileMaximum = 1;
                FileCreationFileValue = 0;

                zipCompressor = new ZipCompressor();
                // While compressing, the handler takes over the bar with the compressor's current
                // file and file count.
                zipCompressor.CompressionStatus += OnCompressionStatus;
                OutValue = zipCompressor.Compress(_temporaryFilesPath, CompressedZipFile, Convert.ToInt32(CompressLevel), true, true);

                // Sets the bar full once Compress returns, whatever counts the handler last
                // reported.
                FileCreationFileValue = 1;
                FileCreationFileMaximum = 1;


                #endregion

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (zipCompressor != null) { zipCompressor.Dispose(); }
            }

            return OutValue;
        }
        /// <summary>
        /// Encrypts the zip into the .mec path given by OriginFinalFile, using EncryptionPassword.
        /// It is called only when UseEncryption is true.
        /// </summary>
        private void CreateEncryptedFile()
        {
            Encrypter encrypter = null;

            try
            {
                FileCreationEncryptionMaximum = 1;
                FileCreationEncryptionValue = 0;

                encrypter = new Encrypter();
                // While encrypting, the handler moves the bar by bytes read against total bytes.
                encrypter.EncryptionStatus += OnEncryptionStatus;
                encrypter.EncryptFile(CompressedZipFile, OriginFinalFile, EncryptionPassword);

                FileCreationEncryptionValue = 1;
                FileCreationEncryptionMaximum = 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (encrypter != null) { encrypter.Dispose(); }
            }
        }
        /// <summary>
        /// Removes the temporary folder, the zip and, for encrypted runs, the .mec intermediate.
        /// Any failure is ignored.
        /// </summary>
        private void DeleteTemporaryFiles()
        {
            try
            {
                if (Directory.Exists(_temporaryFilesPath))
                {
                    Directory.Delete(_temporaryFilesPath, true);
                }
                if(File.Exists(CompressedZipFile))
                {
                    File.Delete(CompressedZipFile);
                }
                // Without encryption, OriginFinalFile is the zip path just deleted above, so the
                // second delete is needed only when encrypting.
                if(UseEncryption)
                {
                    if(File.Exists(OriginFinalFile))
                    {
                        File.Delete(OriginFinalFile);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Processes pending Windows messages so the view can repaint during the long synchronous
        /// work. Any exception is swallowed.
        /// </summary>
        private void DoEvents()
        {
            try
            {
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Fetches the details that depend on the stripped selection. Column, primary key and
        /// dependency queries run per kept table, index and foreign key column queries run per kept
        /// index or key, and the assembly lists are loaded whole.
        /// </summary>
        private void GetMissingLists()
        {
            try
            {
                GetTableColumnList();
                GetTableFunctionDependenciesList();
                GetIndexesColumnList();
                GetForeignKeysColumnList();
                GetPrimaryKeyList();
                GetAssembliesList();
                GetDataTypeAssemblyList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// The assemblies come from one query, not one query per table.
        /// </summary>
        private void GetAssembliesList()
        {
            CopyAssemblies copyAssemblies = null;

            try
            {
                MissingMetaDataAssembliesMaximum = 1;
                MissingMetaDataAssembliesValue = 0;
                copyAssemblies = new CopyAssemblies(_connectionString, _assemblyScript);
                _assemblyList = copyAssemblies.ToList();
                MissingMetaDataAssembliesValue = 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (copyAssemblies != null) { copyAssemblies.Dispose(); }
            }
        }
        /// <summary>
        /// The links between data types and assemblies come from one query.
        /// </summary>
        private void GetDataTypeAssemblyList()
        {
            CopyDataTypeAssembly copyDataTypeAssembly = null;

            try
            {
                MissingMetaDataAssembliesDataMaximum = 1;
                MissingMetaDataAssembliesDataValue = 0;
                copyDataTypeAssembly = new CopyDataTypeAssembly(_connectionString, _dataTypeAssemblyScript);
                _dataTypeAssemblyList = copyDataTypeAssembly.ToList();
                MissingMetaDataAssembliesDataValue = 1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (copyDataTypeAssembly != null) { copyDataTypeAssembly.Dispose(); }
            }
        }
        /// <summary>
        /// Queries the columns of each foreign key by schema, table and key name, appending them in
        /// foreign key order.
        /// </summary>
        private void GetForeignKeysColumnList()
        {
            CopyForeignKeysColumns copyForeignKeysColumns = null;

            try
            {
                MissingMetaDataForeignKeysColumnsMaximum = _foreignKeysList.Count;
                MissingMetaDataForeignKeysColumnsValue = 0;
                copyForeignKeysColumns = new CopyForeignKeysColumns(_connectionString, _foreignKeysColumnsSelectScript);
                _foreignKeysColumnsList = new List<CopyForeignKeysColumns>();
                foreach (CopyForeignKeys copyForeignKeys in _foreignKeysList)
                {
                    _foreignKeysColumnsList.AddRange(copyForeignKeysColumns.ToList(copyForeignKeys.TableSchema, copyForeignKeys.TableName, copyForeignKeys.ForeignKeyName));
                    MissingMetaDataForeignKeysColumnsValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (copyForeignKeysColumns != null) { copyForeignKeysColumns.Dispose(); }
            }
        }
        /// <summary>
        /// Queries the columns of each kept index by schema, table and index name.
        /// </summary>
        private void GetIndexesColumnList()
        {
            CopyIndexesColumns copyIndexesColumns = null;

            try
            {
                MissingMetaDataIndexesColumnsMaximum = _indexesList.Count;
                MissingMetaDataIndexesColumnsValue = 0;
                copyIndexesColumns = new CopyIndexesColumns(_connectionString, _indexesColumnsSelectScript);
                _indexesColumnsList = new List<CopyIndexesColumns>();
                foreach (CopyIndexes copyIndexes in _indexesList)
                {
                    _indexesColumnsList.AddRange(copyIndexesColumns.ToList(copyIndexes.TableSchema, copyIndexes.TableName, copyIndexes.IndexName));
                    MissingMetaDataIndexesColumnsValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (copyIndexesColumns != null) { copyIndexesColumns.Dispose(); }
            }
        }
        /// <summary>
        /// Queries the primary key columns of each kept table.
        /// </summary>
        private void GetPrimaryKeyList()
        {
            CopyPrimaryKey copyPrimaryKey = null;

            try
            {
                MissingMetaDataPrimaryKeysMaximum = _tablesList.Count;
                MissingMetaDataPrimaryKeysValue = 0;
                copyPrimaryKey = new CopyPrimaryKey(_connectionString, _primaryKeySelectScript);
                _primaryKeyList = new List<CopyPrimaryKey>();
                foreach (CopyTables copyTables in _tablesList)
                {
                    _primaryKeyList.AddRange(copyPrimaryKey.ToList(copyTables.TableSchema, copyTables.TableName));
                    MissingMetaDataPrimaryKeysValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (copyPrimaryKey != null) { copyPrimaryKey.Dispose(); }
            }
        }
        /// <summary>
        /// Queries each kept table's columns in table order, so each table's columns are adjacent
        /// in _tablesColumnsList.
        /// </summary>
        private void GetTableColumnList()
        {
            CopyTablesColumns copyTablesColumns = null;

            try
            {
                MissingMetaDataTableColumnsMaximum = _tablesList.Count;
                MissingMetaDataTableColumnsValue = 0;
                copyTablesColumns = new CopyTablesColumns(_connectionString, _tablesColumnsSelectScript);
                _tablesColumnsList = new List<CopyTablesColumns>();
                foreach (CopyTables copyTables in _tablesList)
                {
                    _tablesColumnsList.AddRange(copyTablesColumns.ToList(copyTables.TableSchema, copyTables.TableName));
                    MissingMetaDataTableColumnsValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (copyTablesColumns != null) { copyTablesColumns.Dispose(); }
            }
        }
        /// <summary>
        /// Collects each table's function dependencies, then fetches one code entry per dependency
        /// in the same order. That keeps the two lists parallel for SetTableFunctionDependenciesID.
        /// </summary>
        private void GetTableFunctionDependenciesList()
        {
            CopyTableFunctionDependencies copyTableFunctionDependencies = null;
            CopyFunctionCode copyFunctionCode = null;
            int MaxValue = 0;

            try
            {
                MissingTableFunctionDependenciesMaximum = _tablesList.Count;
                MissingTableFunctionDependenciesValue = 0;
                copyTableFunctionDependencies = new CopyTableFunctionDependencies(_connectionString, _tableFunctionDependenciesScript);
                _tableFunctionDependenciesList = new List<CopyTableFunctionDependencies>();
                foreach (CopyTables copyTables in _tablesList)
                {
                    _tableFunctionDependenciesList.AddRange(copyTableFunctionDependencies.ToList(copyTables.TableSchema, copyTables.TableName));
                    // MaxValue follows the list length, so the maximum grows by one for each table
                    // whose query added any rows. With 3 tables where only the second adds 2
                    // dependencies, the maximum ends at 4.
                    if (MaxValue != _tableFunctionDependenciesList.Count)
                    {
                        MaxValue = _tableFunctionDependenciesList.Count;
                        MissingTableFunctionDependenciesMaximum += 1;
                    }
                    MissingTableFunctionDependenciesValue += 1;
                }


                //Function Code Library
                _functionCodeList = new List<CopyFunctionCode>();
                copyFunctionCode = new CopyFunctionCode(_connectionString);
                // Fetches code once per dependency, so a function referenced by two tables is
                // fetched and stored twice.
                foreach (CopyTableFunctionDependencies copyTableFunctionDependency in _tableFunctionDependenciesList)
                {
                    _functionCodeList.Add(copyFunctionCode.GetFunctionCode(copyTableFunctionDependency.FunctionSchema, copyTableFunctionDependency.FunctionName));
                    MissingTableFunctionDependenciesValue += 1;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (copyTableFunctionDependencies != null) { copyTableFunctionDependencies.Dispose(); }
                if (copyFunctionCode != null) { copyFunctionCode.Dispose(); }
            }
        }

        /// <summary>
        /// Loads schemas, then types, then tables. Each list comes from its own query.
        /// </summary>
        private void LoadLists()
        {
            try 
            {
                LoadSchemaList();
                LoadTypeList();
                LoadTablesList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The schema list comes from one query using the schema script.
        /// </summary>
        private void LoadSchemaList()
        {
            Schema schema = null;

            try
            {
                schema = new Schema(_connectionString, _schemaScript);
                SchemaList = schema.ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (schema != null) { schema.Dispose(); }
            }
        }

        /// <summary>
        /// Loads every table. When a schema or a table name was given, it also passes a script
        /// built from them, which lets the data class preload that table.
        /// </summary>
        private void LoadTablesList()
        {
            CopyTables copyTables = null;
            string PreLoadedTableScript = null;

            try
            {
                copyTables = new CopyTables(_connectionString, _tablesSelectScript);
                // Either value alone is enough to build the preload script. Otherwise an empty
                // script is passed.
                if (!string.IsNullOrEmpty(_tableSchema) || !string.IsNullOrEmpty(_tableName))
                {
                    PreLoadedTableScript = CopyTables.GetSelectedTableInserScript(_tableSchema, _tableName);
                }
                else
                {
                    PreLoadedTableScript = "";
                }
                _tablesList = copyTables.ToList(PreLoadedTableScript);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (copyTables != null) { copyTables.Dispose(); }
                if (PreLoadedTableScript != null) { GC.ReRegisterForFinalize(PreLoadedTableScript); }
            }
        }

        /// <summary>
        /// The type list comes from one query using the type script.
        /// </summary>
        private void LoadTypeList()
        {
            DataType dataType = null;

            try
            {
                dataType = new DataType(_connectionString, _typeScript);
                _typeList = dataType.ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dataType != null) { dataType.Dispose(); }
            }
        }
        /// <summary>
        /// Replaces the bar's maximum with the file count on each report, then sets the current
        /// file. Any failure is ignored, so a failed progress update does not stop compression.
        /// </summary>
        private void OnCompressionStatus(int CurrentFile, int FileQuantity)
        {
            try
            {
                FileCreationFileMaximum = FileQuantity;
                FileCreationFileValue = CurrentFile;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Uses byte totals as the maximum and bytes read so far as the value. Errors are
        /// swallowed.
        /// </summary>
        private void OnEncryptionStatus(long CurrentBytesRed, long TotalBytes)
        {
            try
            {
                FileCreationEncryptionMaximum = TotalBytes;
                FileCreationEncryptionValue = CurrentBytesRed;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// The order matters. Schema IDs come first because SetTableID and SetDataTypeID copy them.
        /// Tables must precede columns, indexes and foreign keys, whose matching uses the table IDs
        /// SetTableID assigns.
        /// </summary>
        private void SetIDs()
        {
            try
            {
                SetSchemaID();
                SetDataTypeID();
                SetAssemblyID();
                SetTableID();
                SetColumnID();
                SetTableFunctionDependenciesID();
                SetIndexID();
                SetForeignKeysID();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Gives each data-type/assembly link the ID of the assembly with the same name. Links with
        /// no matching assembly keep whatever ID they had.
        /// </summary>
        private void SetAssemblyID()
        {
            try
            {
                MetaDataRefrencesAssemblyIDMaximum = _assemblyList.Count;
                MetaDataRefrencesAssemblyIDValue = 0;
                foreach (CopyAssemblies copyAssemblies in _assemblyList)
                {
                    foreach (CopyDataTypeAssembly copyDataTypeAssemblyItem in _dataTypeAssemblyList.FindAll(item => item.AssemblyName == copyAssemblies.AssemblyName))
                    {
                        copyDataTypeAssemblyItem.AssemblyID = copyAssemblies.AssemblyID;
                    }
                    MetaDataRefrencesAssemblyIDValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// For each column, copies its ColumnID onto every primary key, index column and foreign
        /// key column that names it within the same table. It also copies the ID onto foreign key
        /// columns that reference it.
        /// </summary>
        private void SetColumnID()
        {
            try
            {
                MetaDataRefrencesColumnIDMaximum = _tablesColumnsList.Count;
                MetaDataRefrencesColumnIDValue = 0;
                foreach (CopyTablesColumns copyTablesColumns in _tablesColumnsList)
                {
                    foreach (CopyPrimaryKey copyPrimaryKey in _primaryKeyList.FindAll(item => item.SchemaID == copyTablesColumns.SchemaID && item.TableID == copyTablesColumns.TableID && item.ColumnName == copyTablesColumns.ColumnName))
                    {
                        copyPrimaryKey.ColumnID = copyTablesColumns.ColumnID;
                    }
                    foreach (CopyIndexesColumns copyIndexesColumns in _indexesColumnsList.FindAll(item => item.SchemaID == copyTablesColumns.SchemaID && item.TableID == copyTablesColumns.TableID && item.ColumnName == copyTablesColumns.ColumnName))
                    {
                        copyIndexesColumns.ColumnID = copyTablesColumns.ColumnID;
                    }
                    foreach (CopyForeignKeysColumns copyForeignKeysColumns in _foreignKeysColumnsList.FindAll(item => item.SchemaID == copyTablesColumns.SchemaID && item.TableID == copyTablesColumns.TableID && item.ColumnName == copyTablesColumns.ColumnName))
                    {
                        copyForeignKeysColumns.ColumnID = copyTablesColumns.ColumnID;
                    }
                    // This matches the referenced side, using the ReferentiedSchemaID and
                    // ReferentiedTableID that SetTableID set on foreign key columns.
                    foreach (CopyForeignKeysColumns copyForeignKeysReferentiedColumns in _foreignKeysColumnsList.FindAll(item => item.ReferentiedSchemaID == copyTablesColumns.SchemaID && item.ReferentiedTableID == copyTablesColumns.TableID && item.ReferentiedColumnName == copyTablesColumns.ColumnName))
                    {
                        copyForeignKeysReferentiedColumns.ReferentiedColumnID = copyTablesColumns.ColumnID;
                    }
                    MetaDataRefrencesColumnIDValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Matches columns and type/assembly links to types by type name and schema name, then
        /// copies the type's IDs. Columns also receive the CopyDataType that CreateDataFiles uses
        /// to store values.
        /// </summary>
        private void SetDataTypeID()
        {
            try
            {
                MetaDataRefrencesDataTypeIDMaximum = _typeList.Count;
                MetaDataRefrencesDataTypeIDValue = 0;
                foreach (DataType dataType in _typeList)
                {
                    foreach (CopyTablesColumns copyTablesColumns in _tablesColumnsList.FindAll(item => item.DataTypeName == dataType.DataTypeName && item.DataTypeSchemaName == dataType.DataTypeSchema))
                    {
                        copyTablesColumns.DataTypeSchemaID = dataType.DataTypeSchemaID;
                        copyTablesColumns.DataTypeID = dataType.DataTypeID;
                        copyTablesColumns.CopyDataType = dataType.CopyDataType;
                    }
                    foreach (CopyDataTypeAssembly copyDataTypeAssembly in _dataTypeAssemblyList.FindAll(item => item.DataTypeName == dataType.DataTypeName && item.DataTypeSchemaName == dataType.DataTypeSchema))
                    {
                        copyDataTypeAssembly.DataTypeSchemaID = dataType.DataTypeSchemaID;
                        copyDataTypeAssembly.DataTypeID = dataType.DataTypeID;
                    }
                    MetaDataRefrencesDataTypeIDValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gives foreign key columns their key's ID, matching on owning table IDs, referenced table
        /// IDs and key name. Those IDs must already be set by SetTableID.
        /// </summary>
        private void SetForeignKeysID()
        {
            try
            {
                MetaDataRefrencesForeignKeyIDMaximum = _foreignKeysList.Count;
                MetaDataRefrencesForeignKeyIDValue = 0;
                foreach (CopyForeignKeys copyForeignKeys in _foreignKeysList)
                {
                    foreach (CopyForeignKeysColumns copyForeignKeysItem in _foreignKeysColumnsList.FindAll(item => item.SchemaID == copyForeignKeys.SchemaID && item.TableID == copyForeignKeys.TableID && item.ReferentiedSchemaID == copyForeignKeys.ReferentiedSchemaID && item.ReferentiedTableID == copyForeignKeys.ReferentiedTableID && item.ForeignKeyName == copyForeignKeys.ForeignKeyName))
                    {
                        copyForeignKeysItem.ForeignKeyID = copyForeignKeys.ForeignKeyID;
                    }
                    MetaDataRefrencesForeignKeyIDValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gives index columns their index's ID, matching on table IDs and index name.
        /// </summary>
        private void SetIndexID()
        {
            try
            {
                MetaDataRefrencesIndexIDMaximum = _indexesList.Count;
                MetaDataRefrencesIndexIDValue = 0;
                foreach (CopyIndexes copyIndexes in _indexesList)
                {
                    //If a Index exists, the parent table already exists
                    foreach (CopyIndexesColumns copyIndexesColumnsItem in _indexesColumnsList.FindAll(item => item.SchemaID == copyIndexes.SchemaID && item.TableID == copyIndexes.TableID && item.IndexName == copyIndexes.IndexName))
                    {
                        copyIndexesColumnsItem.IndexID = copyIndexes.IndexID;
                    }
                    MetaDataRefrencesIndexIDValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Matches by schema name and copies the schema's ID onto tables, data types, dependencies
        /// (for both the table and the function schema) and function code.
        /// </summary>
        private void SetSchemaID()
        {
            try
            {
                MetaDataRefrencesSchemaIDMaximum = _schemaList.Count;
                MetaDataRefrencesSchemaIDValue = 0;
                foreach (Schema schema in _schemaList)
                {
                    foreach (CopyTables copyTables in _tablesList.FindAll(item => item.TableSchema == schema.SchemaName))
                    {
                        copyTables.TableSchemaID = schema.SchemaID;
                    }
                    foreach (DataType dataType in _typeList.FindAll(item => item.DataTypeSchema == schema.SchemaName))
                    {
                        dataType.DataTypeSchemaID = schema.SchemaID;
                    }
                    foreach (CopyTableFunctionDependencies copyTableFunctionDependencies in _tableFunctionDependenciesList.FindAll(item => item.TableSchema == schema.SchemaName))
                    {
                        copyTableFunctionDependencies.TableSchemaID = schema.SchemaID;
                    }
                    foreach (CopyTableFunctionDependencies copyTableFunctionDependencies in _tableFunctionDependenciesList.FindAll(item => item.FunctionSchema == schema.SchemaName))
                    {
                        copyTableFunctionDependencies.FunctionSchemaID = schema.SchemaID;
                    }
                    foreach (CopyFunctionCode copyFunctionCode in _functionCodeList.FindAll(item => item.FunctionSchema == schema.SchemaName))
                    {
                        copyFunctionCode.FunctionSchemaID = schema.SchemaID;
                    }
                    
                    
                    
                    MetaDataRefrencesSchemaIDValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// For each kept table, copies its schema and table IDs onto every record that names it by
        /// schema and table. For foreign keys and their columns, it also sets the referenced-side
        /// IDs where the table is the target.
        /// </summary>
        private void SetTableID()
        {
            try
            {
                MetaDataRefrencesTableIDMaximum = _tablesList.Count;
                MetaDataRefrencesTableIDValue = 0;
                foreach (CopyTables copyTables in _tablesList)
                {
                    foreach (CopyIndexes copyIndexes in _indexesList.FindAll(item => item.TableSchema == copyTables.TableSchema && item.TableName == copyTables.TableName))
                    {
                        copyIndexes.SchemaID = copyTables.TableSchemaID;
                        copyIndexes.TableID = copyTables.TableID;
                    }
                    foreach (CopyForeignKeys copyForeignKeys in _foreignKeysList.FindAll(item => item.TableSchema == copyTables.TableSchema && item.TableName == copyTables.TableName))
                    {
                        copyForeignKeys.SchemaID = copyTables.TableSchemaID;
                        copyForeignKeys.TableID = copyTables.TableID;
                    }
                    foreach (CopyForeignKeys copyForeignKeys in _foreignKeysList.FindAll(item => item.ReferentiedTableSchema == copyTables.TableSchema && item.ReferentiedTableName == copyTables.TableName))
                    {
                        copyForeignKeys.ReferentiedSchemaID = copyTables.TableSchemaID;
                        copyForeignKeys.ReferentiedTableID = copyTables.TableID;
                    }
                    foreach (CopyCheckConstraints checkConstraints in _checkConstraintsList.FindAll(item => item.TableSchema == copyTables.TableSchema && item.TableName == copyTables.TableName))
                    {
                        checkConstraints.SchemaID = copyTables.TableSchemaID;
                        checkConstraints.TableID = copyTables.TableID;
                    }
                    foreach (CopyPrimaryKey copyPrimaryKeyItem in _primaryKeyList.FindAll(item => item.TableSchema == copyTables.TableSchema && item.TableName == copyTables.TableName))
                    {
                        copyPrimaryKeyItem.SchemaID = copyTables.TableSchemaID;
                        copyPrimaryKeyItem.TableID = copyTables.TableID;
                    }

                    #region Column Regions
                    foreach (CopyTablesColumns copyTablesColumns in _tablesColumnsList.FindAll(item => item.TableSchema == copyTables.TableSchema && item.TableName == copyTables.TableName))
                    {
                        copyTablesColumns.SchemaID = copyTables.TableSchemaID;
                        copyTablesColumns.TableID = copyTables.TableID;
                    }
                    foreach (CopyIndexesColumns copyIndexesColumns in _indexesColumnsList.FindAll(item => item.TableSchema == copyTables.TableSchema && item.TableName == copyTables.TableName))
                    {
                        copyIndexesColumns.SchemaID = copyTables.TableSchemaID;
                        copyIndexesColumns.TableID = copyTables.TableID;
                    }
                    foreach (CopyForeignKeysColumns copyForeignKeysColumns in _foreignKeysColumnsList.FindAll(item => item.TableSchema == copyTables.TableSchema && item.TableName == copyTables.TableName))
                    {
                        copyForeignKeysColumns.SchemaID = copyTables.TableSchemaID;
                        copyForeignKeysColumns.TableID = copyTables.TableID;
                    }
                    foreach (CopyForeignKeysColumns copyForeignKeysColumns in _foreignKeysColumnsList.FindAll(item => item.ReferentiedTableSchema == copyTables.TableSchema && item.ReferentiedTableName == copyTables.TableName))
                    {
                        copyForeignKeysColumns.ReferentiedSchemaID = copyTables.TableSchemaID;
                        copyForeignKeysColumns.ReferentiedTableID = copyTables.TableID;
                    }



                    #endregion

                    #region Functions Regions
                    foreach (CopyTableFunctionDependencies copyTableFunctionDependencies in _tableFunctionDependenciesList.FindAll(item => item.TableSchema == copyTables.TableSchema && item.TableName == copyTables.TableName))
                    {
                        copyTableFunctionDependencies.TableSchemaID = copyTables.TableSchemaID;
                        copyTableFunctionDependencies.TableID = copyTables.TableID;
                    }
                    foreach (CopyCheckConstraints checkConstraints in _checkConstraintsList.FindAll(item => item.TableSchema == copyTables.TableSchema && item.TableName == copyTables.TableName))
                    {
                        checkConstraints.SchemaID = copyTables.TableSchemaID;
                        checkConstraints.TableID = copyTables.TableID;
                    }



                    #endregion

                    MetaDataRefrencesTableIDValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// _functionCodeList holds one code entry per dependency, in the same order, so each entry
        /// takes the ID of the dependency at its own position, even when several dependencies
        /// refer to the same function.
        /// </summary>
        private void SetTableFunctionDependenciesID()
        {
            int position = 0;
            try
            {
                MetaDataTableFunctionDependenciesIDMaximum = _tableFunctionDependenciesList.Count;
                MetaDataTableFunctionDependenciesIDValue = 0;
                foreach (CopyTableFunctionDependencies copyTableFunctionDependencies in _tableFunctionDependenciesList)
                {
                    // Both lists are built by GetTableFunctionDependenciesList, which appends one
                    // code entry per dependency, so position always matches a dependency.
                    _functionCodeList[position].TableFunctionDependencyID = copyTableFunctionDependencies.TableFunctionDependencyID;
                    position += 1;
                    MetaDataTableFunctionDependenciesIDValue += 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Drops unselected tables, then fetches and trims indexes, foreign keys and check
        /// constraints so that only the selected items of included tables remain.
        /// </summary>
        private void StripPreLoadedLists()
        {
            try
            {
                if (_tablesList != null)
                {
                    MinimizingMetaDataMaximum = 4;
                    MinimizingMetaDataValue = 0;
                    // Later steps see only the kept tables, so nothing is fetched for a table the
                    // user cleared.
                    _tablesList.RemoveAll(item => item.IsSelected == false);
                    MinimizingMetaDataValue += 1;

                    #region _indexesList.RemoveAll

                    foreach (CopyTables copyTables in _tablesList.FindAll(item => item.IncludeIndex))
                    {
                        // Fetches indexes only for tables that include them, reusing any already
                        // cached while the user was choosing.
                        GetReferenciedIndex(copyTables.TableSchema, copyTables.TableName);
                    }
                    if (_indexesList != null)
                    {
                        // Removes indexes the user unticked, across all tables fetched so far.
                        _indexesList.RemoveAll(item => item.IsSelected == false);
                    }
                    else
                    {
                        _indexesList = new List<CopyIndexes>();
                    }
                    if (_indexesList != null)
                    {
                        // Indexes cached for a table that no longer includes them are removed, so
                        // earlier browsing leaves nothing behind.
                        foreach (CopyTables copyTables in _tablesList.FindAll(item => item.IncludeIndex == false))
                        {
                            _indexesList.RemoveAll(iItem => iItem.TableSchema == copyTables.TableSchema && iItem.TableName == copyTables.TableName);
                        }
                    }
                    MinimizingMetaDataValue += 1;
                    #endregion

                    #region _foreignKeysList.RemoveAll

                    // Ensures every table that includes foreign keys has them fetched before
                    // trimming.
                    foreach (CopyTables copyTables in _tablesList.FindAll(item => item.IncludeForeignKeys))
                    {
                        GetReferenciedForeignKeys(copyTables.TableSchema, copyTables.TableName);
                    }

                    if (_foreignKeysList != null)
                    {
                        _foreignKeysList.RemoveAll(item => item.IsSelected == false);
                    }
                    else
                    {
                        _foreignKeysList = new List<CopyForeignKeys>();
                    }
                    if (_foreignKeysList != null)
                    {
                        // Drops the foreign keys of tables that do not include them, even if they
                        // were fetched earlier.
                        foreach (CopyTables copyTables in _tablesList.FindAll(item => item.IncludeForeignKeys == false))
                        {
                            _foreignKeysList.RemoveAll(fkItem => fkItem.TableSchema == copyTables.TableSchema && fkItem.TableName == copyTables.TableName);
                        }
                    }
                    MinimizingMetaDataValue += 1;
                    #endregion

                    #region _checkConstraintsList.RemoveAll

                    // Fetches check constraints for each table that includes them.
                    foreach (CopyTables copyTables in _tablesList.FindAll(item => item.IncludeCheckConstraints))
                    {
                        GetReferenciedCheckConstraints(copyTables.TableSchema, copyTables.TableName);
                    }
                    if (_checkConstraintsList != null)
                    {
                        _checkConstraintsList.RemoveAll(item => item.IsSelected == false);
                    }
                    else
                    {
                        _checkConstraintsList = new List<CopyCheckConstraints>();
                    }
                    if (_checkConstraintsList != null)
                    {
                        // Drops cached constraints of tables that do not include them.
                        foreach (CopyTables copyTables in _tablesList.FindAll(item => item.IncludeCheckConstraints == false))
                        {
                            _checkConstraintsList.RemoveAll(ccItem => ccItem.TableSchema == copyTables.TableSchema && ccItem.TableName == copyTables.TableName);
                        }
                    }
                    MinimizingMetaDataValue += 1;
                    #endregion
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Rejects an empty path or one shorter than 8 characters after trimming: "a.mmc" has 5
        /// characters and fails. When encrypting, it also rejects a password shorter than 6
        /// characters after trimming, so "  abc  " fails.
        /// </summary>
        private void ValidateGeneration()
        {
            try
            {
                if(string.IsNullOrEmpty(FinalFileLocation))
                {
                    throw new Exception("You must select a file location to save the Copy File.");
                }
                if (FinalFileLocation.Trim().Length < 8)
                {
                    throw new Exception("Invalid file location to save the Copy File.");
                }
                if (UseEncryption)
                {
                    if(string.IsNullOrEmpty(EncryptionPassword))
                    {
                        throw new Exception("If you are going to encrypt the file, it must have a password.");
                    }
                    if(EncryptionPassword.Trim().Length < 6)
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
