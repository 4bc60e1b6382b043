/*
 * Holds rows that link a table to the functions it depends on, loaded from SQL Server and cached
 * in a JSON file for each table. The static constructor uses reflection to collect the DbField
 * column mappings into SELECT_FIELDS, which is shared by every instance and exposed through
 * IDbDefault. ToList formats the caller's select script with a schema and table name and hands it
 * to DbController, which returns the rows as instances. CheckFunctionExistingScript builds a query
 * that tests whether the named scalar function exists. Save and Load write and read
 * "{schema}.{table}.CopyTableFunctionDependencies.json".
 */
using MireRex.SSMSTools2019.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject("CopyTableFunctionDependencies")]
    public class CopyTableFunctionDependencies : IDisposable, IDbDefault
    {
        #region Static
        /// <summary>
        /// A single list shared by all instances. It is filled once by the static constructor and
        /// can be replaced through IDbDefault.SelectFields, which changes it for every instance at
        /// once.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;
        private const string _defaultFileName = "{0}.{1}.CopyTableFunctionDependencies.json";
        /// <summary>
        /// Counts sys.objects rows of type 'FN' (scalar functions) whose schema name equals {0} and
        /// whose object name equals {1}. It returns one row with a single BIT column,
        /// bIsFunctionExisting, set to 1 or 0. Other object types, table-valued functions among
        /// them, give 0.
        /// </summary>
        private const string _checkFunctionExistingScript = @"DECLARE @bIsFunctionExisting AS BIT;

IF(
	(
		SELECT COUNT(*) 
		FROM 
			sys.objects [O] 
		WHERE 
			[O].[type] = 'FN'
			AND SCHEMA_NAME([O].[schema_id]) = '{0}'
			AND OBJECT_NAME(O.[object_id]) = '{1}'
	) > 0
)
	BEGIN
		SET @bIsFunctionExisting = 1;
	END
ELSE
	BEGIN
		SET @bIsFunctionExisting = 0;
	END

SELECT @bIsFunctionExisting AS [bIsFunctionExisting];";

        /// <summary>
        /// Walks the class's public properties. Every attribute whose exact type is
        /// DbFieldAttribute is added to SELECT_FIELDS and tagged with the name of the property it
        /// came from.
        /// </summary>
        static CopyTableFunctionDependencies()
        {
            SELECT_FIELDS = null;

            List<System.Reflection.PropertyInfo> ClassProperties = null;

            try
            {
                if (null == SELECT_FIELDS)
                { SELECT_FIELDS = new List<DbFieldAttribute>(); }

                ClassProperties = new List<System.Reflection.PropertyInfo>();
                ClassProperties.AddRange(typeof(CopyTableFunctionDependencies).GetProperties());

                if (0 < ClassProperties.Count)
                {
                    foreach (System.Reflection.PropertyInfo PropertyInfo_Class in ClassProperties)
                    {
                        if (null != PropertyInfo_Class.GetCustomAttributes(true))
                        {
                            foreach (Attribute CustomAttribute in PropertyInfo_Class.GetCustomAttributes(true))
                            {
                                // The check is an exact type match, so IgnoreDbField attributes
                                // and any subclass of DbFieldAttribute are skipped. On this class
                                // five properties qualify: TableFunctionDependencyID, TableSchema,
                                // TableName, FunctionSchema and FunctionName.
                                if (CustomAttribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    CopyTableFunctionDependencies.SELECT_FIELDS.Add(CustomAttribute as DbFieldAttribute);
                                    // Writes the property name onto the entry that was just added,
                                    // which pairs each column name with its property.
                                    CopyTableFunctionDependencies.SELECT_FIELDS[CopyTableFunctionDependencies.SELECT_FIELDS.Count - 1].PropertyName = PropertyInfo_Class.Name;
                                }
                            }
                        }

                        GC.ReRegisterForFinalize(ClassProperties);
                    }
                }

                GC.ReRegisterForFinalize(ClassProperties);
            }
            catch (Exception ex)
            { throw ex; }
        }
        #endregion

        #region Attributes

        private bool _isDisposed = false;
        /// <summary>
        /// A format string supplied by the caller, with {0} for the table schema and {1} for the
        /// table name. ToList fills it in.
        /// </summary>
        private string _selectScript = null;
        private string _connectionString = null;

        /// <summary>
        /// The IDs default to -1 until they are assigned from the database or from JSON.
        /// </summary>
        private long _tableFunctionDependencyID = -1;
        private long _tableSchemaID = -1;
        private string _tableSchema = null;
        private long _tableID = -1;
        private string _tableName = null;
        private long _functionSchemaID = -1;
        private string _functionSchema = null;
        private string _functionName = null;
        private bool _isFunctionExisting = false;

        #endregion

        #region Constructors

        public CopyTableFunctionDependencies() { }

        public CopyTableFunctionDependencies(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }
        #endregion

        #region Properties

        [JsonIgnore]
        [IgnoreDbField()]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        #region IDbDefault

        /// <summary>
        /// The explicit interface property reads and writes the shared static list, not
        /// per-instance state.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField()]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get { return SELECT_FIELDS; }
            set { SELECT_FIELDS = value; }
        }
        #endregion

        /// <summary>
        /// JSON and database mappings differ. TableSchemaID, TableID and FunctionSchemaID are only
        /// in JSON; TableSchema, TableName and FunctionSchema are only database columns.
        /// TableFunctionDependencyID and FunctionName are in both.
        /// </summary>
        [JsonProperty("tfdid")]
        [DbField("TABLE_FUNCTION_DEPENDENCY_ID", IsNullable = false, DataType = System.Data.SqlDbType.Int)]
        public long TableFunctionDependencyID
        {
            get { return _tableFunctionDependencyID; }
            set { _tableFunctionDependencyID = value; }
        }

        [JsonProperty("tsid")]
        [IgnoreDbField()]
        public long TableSchemaID
        {
            get { return _tableSchemaID; }
            set { _tableSchemaID = value; }
        }

        [JsonIgnore]
        [DbField("TABLE_SCHEMA", IsNullable = false, DataType = System.Data.SqlDbType.VarChar)]
        public string TableSchema
        {
            get { return _tableSchema; }
            set { _tableSchema = value; }
        }

        [JsonProperty("tid")]
        [IgnoreDbField()]
        public long TableID
        {
            get { return _tableID; }
            set { _tableID = value; }
        }

        [JsonIgnore]
        [DbField("TABLE_NAME", IsNullable = false, DataType = System.Data.SqlDbType.VarChar)]
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        [JsonProperty("fsid")]
        [IgnoreDbField()]
        public long FunctionSchemaID
        {
            get { return _functionSchemaID; }
            set { _functionSchemaID = value; }
        }

        [JsonIgnore]
        [DbField("FUNCTION_SCHEMA", IsNullable = false, DataType = System.Data.SqlDbType.VarChar)]
        public string FunctionSchema
        {
            get { return _functionSchema; }
            set { _functionSchema = value; }
        }

        [JsonProperty("fn")]
        [DbField("FUNCTION_NAME", IsNullable = false, DataType = System.Data.SqlDbType.VarChar)]
        public string FunctionName
        {
            get { return _functionName; }
            set { _functionName = value; }
        }

        [JsonIgnore]
        [IgnoreDbField()]
        public string CheckFunctionExistingScript
        {
            // Built fresh on each read from the current names, with single quotes doubled, so
            // "O'Brien" becomes "O''Brien". A null name is formatted as empty text, so the query
            // then looks for an empty name.
            get { return string.Format(_checkFunctionExistingScript, FunctionSchema?.Replace("'", "''"), FunctionName?.Replace("'", "''")); }
            // The setter discards any assigned value, so the script always reflects FunctionSchema
            // and FunctionName.
            set { }
        }

        /// <summary>
        /// Not a database column and not written to JSON. Nothing in this class sets it, so it
        /// stays false until a caller stores the result of the existence check.
        /// </summary>
        [JsonIgnore]
        public bool IsFunctionExisting
        {
            get { return _isFunctionExisting; }
            set { _isFunctionExisting = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs once. IsDisposed is set last, so repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (false == this.IsDisposed)
            {
                GC.ReRegisterForFinalize(_tableFunctionDependencyID);
                GC.ReRegisterForFinalize(_tableSchemaID);
                if (_tableSchema != null) { GC.ReRegisterForFinalize(_tableSchema); }
                GC.ReRegisterForFinalize(_tableID);
                if (_tableName != null) { GC.ReRegisterForFinalize(_tableName); }
                GC.ReRegisterForFinalize(_functionSchemaID);
                if (_functionSchema != null) { GC.ReRegisterForFinalize(_functionSchema); }
                if (null != FunctionName) { GC.ReRegisterForFinalize(FunctionName); }
                if (_selectScript != null) { GC.ReRegisterForFinalize(_selectScript); }
                if (null != _connectionString) { GC.ReRegisterForFinalize(_connectionString); }
                GC.ReRegisterForFinalize(_isFunctionExisting);

                GC.ReRegisterForFinalize(this);

                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns null when the directory is missing and an empty list when the file is missing.
        /// Loaded entries have null TableSchema, TableName and FunctionSchema because those
        /// properties are not in JSON.
        /// </summary>
        public static List<CopyTableFunctionDependencies> Load(string DestinationPath, string TableSchema, string TableName)
        {
            List<CopyTableFunctionDependencies> list = null;

            string Json = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }

                if (Directory.Exists(DestinationPath))
                {
                    // Json first holds the file path and is then replaced by the file's contents.
                    Json = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                    if (File.Exists(Json))
                    {
                        Json = File.ReadAllText(Json);
                        list = JsonConvert.DeserializeObject<List<CopyTableFunctionDependencies>>(Json);
                    }
                    else
                    { list = new List<CopyTableFunctionDependencies>(); }
                }
            }
            catch (Exception ex)
            { throw ex; }
            finally
            {
                if (false == string.IsNullOrEmpty(Json))
                { GC.ReRegisterForFinalize(Json); }
            }

            return list;
        }

        /// <summary>
        /// Uses the default path when none is given and creates a missing directory. The file is
        /// then replaced completely by the serialized list.
        /// </summary>
        public static void Save(List<CopyTableFunctionDependencies> List, string DestinationPath, string TableSchema, string TableName)
        {
            string FilePath = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }

                if (false == Directory.Exists(DestinationPath)) { Directory.CreateDirectory(DestinationPath); }

                FilePath = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));

                File.WriteAllText(FilePath, ToJson(List));
            }
            catch (Exception ex)
            { throw ex; }
            finally
            {
                if (false == string.IsNullOrEmpty(FilePath))
                { GC.ReRegisterForFinalize(FilePath); }
            }
        }

        /// <summary>
        /// Needs an instance made with the two-argument constructor, because it uses both the
        /// connection string and the select script. The DbController is disposed in finally whether
        /// or not the query succeeds.
        /// </summary>
        public List<CopyTableFunctionDependencies> ToList(string TableSchema, string TableName)
        {
            List<CopyTableFunctionDependencies> list = null;

            DbController dbController = null;

            try
            {
                dbController = new DbController(this._connectionString);
                // Single quotes in the names are doubled before they are inserted into the SQL text.
                list = dbController.ToList<CopyTableFunctionDependencies>(string.Format(_selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
            }
            catch (Exception ex)
            { throw ex; }
            finally
            {
                if (null != dbController)
                { dbController.Dispose(); }
            }

            return list;
        }

        /// <summary>
        /// A null List throws when ToArray is called, before serialization.
        /// </summary>
        private static string ToJson(List<CopyTableFunctionDependencies> List)
        {
            string Json = null;

            try
            {
                Json = ToJson(List.ToArray());
            }
            catch (Exception ex)
            { throw ex; }
            return Json;
        }

        private static string ToJson(CopyTableFunctionDependencies[] List)
        {
            string Json = null;

            try
            {
                // Produces a JSON array whose objects carry only the keys tfdid, tsid, tid, fsid
                // and fn.
                Json = JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            { throw ex; }
            return Json;
        }

        #endregion
    }
}
