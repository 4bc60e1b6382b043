/*
 * Describes one database table chosen for copying and keeps a list of such tables in a JSON file
 * in a working folder. The static constructor reads the DbField attributes on the public
 * properties into the shared SELECT_FIELDS list, which IDbDefault.SelectFields exposes so that a
 * DbController can map result columns back onto properties. Load and Save read and write that list
 * as "Tables.json". Only six keys go into the JSON: tid, tsid, tn, isie, isfke and iscce. Every
 * other property is either JsonIgnore or not public, so schema names, selection state and import
 * flags do not survive a save and load. ToList needs the two-argument constructor, because it runs
 * the stored select script against the stored connection string.
 */
using MireRex.SSMSTools2019.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject("CopyTables")]
    public class CopyTables :IDisposable, IDbDefault
    {
        /// <summary>
        /// The column map is shared by every instance and is built once in the static constructor.
        /// Each entry is a DbFieldAttribute with PropertyName filled in. Seven properties carry
        /// DbField: TableID, IsSelected, TableSchema, TableName and the three Is...Existing flags.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;
        /// <summary>
        /// Load and Save both use this file name inside the folder they resolve, so the list file
        /// always has the same name.
        /// </summary>
        private const string _defaultFileName = "Tables.json";
        /// <summary>
        /// Walks the properties that GetProperties returns, which are the public ones, and copies
        /// every DbFieldAttribute found into SELECT_FIELDS. Inherited attributes are included
        /// because GetCustomAttributes is called with true. Properties with IgnoreDbField or no
        /// attribute add nothing to the list.
        /// </summary>
        static CopyTables()
        {
            try
            {
                List<System.Reflection.PropertyInfo> listOfProperties = null;
                if (SELECT_FIELDS == null)
                    SELECT_FIELDS = new List<DbFieldAttribute>();

                listOfProperties = new List<System.Reflection.PropertyInfo>();
                listOfProperties.AddRange(typeof(CopyTables).GetProperties());
                if (listOfProperties.Count > 0)
                {
                    foreach (System.Reflection.PropertyInfo oPropertyInfo in listOfProperties)
                    {
                        var dbFieldAttributes = oPropertyInfo.GetCustomAttributes(true);
                        if (dbFieldAttributes != null)
                        {
                            foreach (var dbFieldAttribute in dbFieldAttributes)
                            {
                                // The exact type is compared, so a subclass of DbFieldAttribute on
                                // a property would not be added to the column map.
                                if (dbFieldAttribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    CopyTables.SELECT_FIELDS.Add((DbFieldAttribute)dbFieldAttribute);
                                    // The entry that was just appended is the last one in the
                                    // list. Setting PropertyName on it links the column name, for
                                    // example TABLE_ID, to the property TableID.
                                    CopyTables.SELECT_FIELDS[CopyTables.SELECT_FIELDS.Count - 1].PropertyName = oPropertyInfo.Name;
                                }
                            }

                        }
                        GC.ReRegisterForFinalize(listOfProperties);
                    }
                }
                GC.ReRegisterForFinalize(listOfProperties);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Standard constructor 
        /// </summary>
        public CopyTables() { }

        /// <summary>
        /// Constructor with dynamic parameters
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <param name="SelectScript"></param>
        public CopyTables(string ConnectionString, string SelectScript)
        {
            // Only ToList reads these two values. An instance made with the parameterless
            // constructor, or one deserialized from JSON, keeps both as null.
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        /// <summary>
        /// Check whether the object has been disposed already
        /// </summary>
        [JsonIgnore, IgnoreDbField()]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        /// <summary>
        /// Because this is an explicit interface implementation, it is not public, so the static
        /// constructor's GetProperties call does not see it. The setter replaces the static list
        /// for all instances, not only for this one.
        /// </summary>
        [JsonIgnore, IgnoreDbField()]
        List<DbFieldAttribute> IDbDefault.SelectFields { get { return CopyTables.SELECT_FIELDS; } set { CopyTables.SELECT_FIELDS = value; } }



        /// <summary>
        /// TableID
        /// </summary>
        private long _tableID = -1;
        /// <summary>
        /// TableID stays -1 until a database row or the JSON file supplies a value. It is saved to
        /// JSON under the key "tid".
        /// </summary>
        [JsonProperty("tid")]
        [DbField("TABLE_ID", DataType = SqlDbType.Int, IsNullable = false)]
        public long TableID { get { return _tableID; } set { _tableID = value; } }

        /// <summary>
        /// isSelected
        /// </summary>
        private bool _isSelected = false;
        /// <summary>
        /// IsSelected is mapped from the database with DefaultValue true, but it is not written to
        /// JSON, so a loaded list has every entry back at false.
        /// </summary>
        [JsonIgnore()]
        [DbField("IS_SELECTED", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = true)]
        public bool IsSelected { get { return _isSelected; } set { _isSelected = value; } }


        /// <summary>
        /// TableSchemaID
        /// </summary>
        private long _tableSchemaID = -1;
        [JsonProperty("tsid")]
        [IgnoreDbField()]
        public long TableSchemaID { get { return _tableSchemaID; } set { _tableSchemaID = value; } }


        /// <summary>
        /// TableSchema
        /// </summary>
        private string _tableSchema = null;
        /// <summary>
        /// TableSchema comes only from the database. The JSON keeps TableSchemaID ("tsid") but not
        /// the schema name, so after Load this property is null.
        /// </summary>
        [JsonIgnore()]
        [DbField("TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string TableSchema { get { return _tableSchema; } set { _tableSchema = value; } }


        /// <summary>
        /// TableName
        /// </summary>
        private string _tableName = null;
        [JsonProperty("tn")]
        [DbField("TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string TableName { get { return _tableName; } set { _tableName = value; } }


        /// <summary>
        /// isIndexesExisting
        /// </summary>
        private bool _isIndexesExisting = false;
        /// <summary>
        /// This flag and the two flags below it are refreshed by ReCheckDependentFiles from files
        /// on disk. They are also stored in JSON as isie, isfke and iscce.
        /// </summary>
        [JsonProperty("isie")]
        [DbField("IS_INDEX_EXISTING", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsIndexesExisting { get { return _isIndexesExisting; } set { _isIndexesExisting = value; } }


        /// <summary>
        /// isForeingKeyExisting
        /// </summary>
        private bool _isForeingKeyExisting = false;
        [JsonProperty("isfke")]
        [DbField("IS_FOREINGKEY_EXISTING", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsForeingKeyExisting { get { return _isForeingKeyExisting; } set { _isForeingKeyExisting = value; } }


        /// <summary>
        /// isCheckConstraintsExisting
        /// </summary>
        private bool _isCheckConstraintsExisting = false;
        [JsonProperty("iscce")]
        [DbField("IS_CHECK_CONSTRAINTS_EXISTING", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsCheckConstraintsExisting { get { return _isCheckConstraintsExisting; } set { _isCheckConstraintsExisting = value; } }

        /// <summary>
        /// includeIndex
        /// </summary>
        private bool _includeIndex = false;
        [JsonIgnore()]
        [IgnoreDbField()]
        public bool IncludeIndex { get { return _includeIndex; } set { _includeIndex = value; } }


        /// <summary>
        /// includeForeignKeys
        /// </summary>
        private bool _includeForeignKeys = false;
        [JsonIgnore()]
        [IgnoreDbField()]
        public bool IncludeForeignKeys { get { return _includeForeignKeys; } set { _includeForeignKeys = value; } }


        /// <summary>
        /// includeCheckConstraints
        /// </summary>
        private bool _includeCheckConstraints = false;
        [JsonIgnore()]
        [IgnoreDbField()]
        public bool IncludeCheckConstraints { get { return _includeCheckConstraints; } set { _includeCheckConstraints = value; } }


        /// <summary>
        /// includeParentTables
        /// </summary>
        private bool _includeParentTables = false;
        [JsonIgnore()]
        [IgnoreDbField()]
        public bool IncludeParentTables { get { return _includeParentTables; } set { _includeParentTables = value; } }

        /// <summary>
        /// DropTableScript
        /// </summary>
        [JsonIgnore()]
        [IgnoreDbField()]
        public string DropTableScript
        {
            get
            {
                string output = null;
                try
                {
                    // A script is produced only when IsTableExisting is true; otherwise the result
                    // is null. Schema and name are joined with no separator. For example, schema
                    // "dbo" and table "Orders" give DROP TABLE [#MM_dboOrders];
                    if (this.IsTableExisting)
                        output = string.Format("DROP TABLE [{0}];", EscapeIdentifier("#MM_" + TableSchema + TableName));
                }
                catch (Exception exc)
                {
                    throw exc;
                }
                return output;
            }
            // Assigned values are discarded, because the result is always computed from the
            // current state.
            set { }
        }


        /// <summary>
        /// isDeleteRequired
        /// </summary>
        private bool _isDeleteRequired = false;
        [JsonIgnore()]
        [IgnoreDbField()]
        public bool IsDeleteRequired { get { return _isDeleteRequired; } set { _isDeleteRequired = value; } }


        /// <summary>
        /// isInsertRequired
        /// </summary>
        private bool _isInsertRequired = false;
        [JsonIgnore()]
        [IgnoreDbField()]
        public bool IsInsertRequired { get { return _isInsertRequired; } set { _isInsertRequired = value; } }


        /// <summary>
        /// isSchemaExisting
        /// </summary>
        private bool _isSchemaExisting = false;
        [JsonIgnore()]
        [IgnoreDbField()]
        public bool IsSchemaExisting { get { return _isSchemaExisting; } set { _isSchemaExisting = value; } }


        /// <summary>
        /// isTableExisting
        /// </summary>
        private bool _isTableExisting = false; 
        [JsonIgnore()]
        [IgnoreDbField()]
        public bool IsTableExisting { get { return _isTableExisting; } set { _isTableExisting = value; } }


        /// <summary>
        /// IsTableUsedToImport ;  true when any insert, update, delete or include option is set
        /// </summary>
        [JsonIgnore()]
        [IgnoreDbField()]
        public bool IsTableUsedToImport
        {
            get
            {
                bool output = false;

                // Any one of the six flags makes this true. IncludeParentTables is not among them,
                // so setting only that flag leaves the result false.
                if (_isInsertRequired == true || _isUpdateRequired == true || _isDeleteRequired == true || _includeForeignKeys == true
                                        || _includeIndex == true || _includeCheckConstraints == true)
                    output = true;


                return output;
            }
            set { }
        }


        /// <summary>
        /// isUpdateRequired
        /// </summary>
        private bool _isUpdateRequired = false;
        [JsonIgnore()]
        [IgnoreDbField()]
        public bool IsUpdateRequired { get { return _isUpdateRequired; } set { _isUpdateRequired = value; } }

        /// <summary>
        /// tableImportOrder
        /// </summary>
        private long _tableImportOrder = long.MaxValue;
        /// <summary>
        /// The default is long.MaxValue, so any order value that has been assigned compares lower
        /// than an entry that has none.
        /// </summary>
        [JsonIgnore()]
        [IgnoreDbField()]
        public long TableImportOrder { get { return _tableImportOrder; } set { _tableImportOrder = value; } }


        #region Public -------------------------------------------------------------------------------
        /// <summary>
        /// Load a list from a file; if no file exists, return an empty list
        /// </summary>
        /// <param name="DestinationPath"></param>
        /// <returns></returns>
        public static List<CopyTables> Load(string DestinationPath)
        {
            List<CopyTables> output = null;
            string json = null;

            try
            {
                // A null or empty path falls back to Constants.TemporaryPath, the same fallback
                // that Save uses.
                if (string.IsNullOrEmpty(DestinationPath))
                    DestinationPath = Constants.TemporaryPath;

                // When the folder does not exist, output stays null. An empty list is returned
                // only when the folder exists but has no Tables.json in it.
                if (Directory.Exists(DestinationPath))
                {
                    json = Path.Combine(DestinationPath, _defaultFileName);
                    if (File.Exists(json))
                    {
                        // The variable holds the file path first and the file text after this
                        // line. Only the six JSON keys are restored; everything else keeps its
                        // field default.
                        json = File.ReadAllText(json);
                        output = JsonConvert.DeserializeObject<List<CopyTables>>(json);
                    }
                    else
                        output = new List<CopyTables>();
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                if (!string.IsNullOrEmpty(json))
                    GC.ReRegisterForFinalize(json);
            }
            return output;
        }


        /// <summary>
        /// Save a list mto a file
        /// </summary>
        /// <param name="List"></param>
        /// <param name="DestinationPath"></param>
        public static void Save(List<CopyTables> List, string DestinationPath)
        {
            string pathName = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                    DestinationPath = Constants.TemporaryPath;

                // The folder is created when it is missing, so a Load from the same path
                // afterwards finds the file. Any existing Tables.json is overwritten.
                if (Directory.Exists(DestinationPath) == false)
                    Directory.CreateDirectory(DestinationPath);

                pathName = Path.Combine(DestinationPath, _defaultFileName);
                // A null list fails in ToJson, at its ToArray call.
                File.WriteAllText(pathName, CopyTables.ToJson(List));
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                if (!string.IsNullOrEmpty(pathName))
                    GC.ReRegisterForFinalize(pathName);
            }
        }

        /// <summary>
        /// Chech whether comparison works on 
        ///     - TableSchema 
        ///     - TableName 
        /// </summary>
        /// <param name="TableSchema">must be System.String </param>
        /// <param name="TableName">must be System.String</param>
        /// <returns>true when both parameters equal current instance table structure</returns>
        public bool CompareToDBInfo(object TableSchema, object TableName)
        {
            bool output = false;
            try
            {
                // The result is false when either argument is DBNull, null or an empty string.
                // This instance's TableSchema and TableName must be set, or the Trim calls below
                // throw.
                if (TableSchema != DBNull.Value && TableName != DBNull.Value)
                {
                    if (TableSchema != null && TableName != null)
                    {
                        if (TableSchema.ToString().Length > 0 && TableName.ToString().Length > 0)
                        {
                            // Both sides are trimmed and then compared case-sensitively. For
                            // example, " dbo " and "Orders" match schema "dbo" and table "Orders",
                            // but "DBO" does not match "dbo".
                            if (this.TableSchema.Trim() == (TableSchema.ToString().Trim())
                                &&
                                    this.TableName.Trim() == (TableName.ToString().Trim()))
                            {
                                output = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return output;
        }


        private bool _isDisposed = false;
        public void Dispose()
        {
            // The IsDisposed flag makes a second call do nothing.
            if (this.IsDisposed == false)
            {
                GC.ReRegisterForFinalize(_tableID);
                GC.ReRegisterForFinalize(_isSelected);
                GC.ReRegisterForFinalize(_tableSchemaID);
                if (_tableSchema != null)
                    GC.ReRegisterForFinalize(_tableSchema);
                if (_tableName != null)
                    GC.ReRegisterForFinalize(_tableName);
                GC.ReRegisterForFinalize(_isIndexesExisting);
                GC.ReRegisterForFinalize(_isForeingKeyExisting);
                GC.ReRegisterForFinalize(_isCheckConstraintsExisting);
                if (_selectScript != null)
                    GC.ReRegisterForFinalize(_selectScript);
                if (_connectionString != null)
                    GC.ReRegisterForFinalize(_connectionString);
                GC.ReRegisterForFinalize(_includeIndex);
                GC.ReRegisterForFinalize(_includeForeignKeys);
                GC.ReRegisterForFinalize(_includeCheckConstraints);
                GC.ReRegisterForFinalize(_includeParentTables);
                GC.ReRegisterForFinalize(_isInsertRequired);
                GC.ReRegisterForFinalize(_isUpdateRequired);
                GC.ReRegisterForFinalize(_isDeleteRequired);
                GC.ReRegisterForFinalize(_isTableExisting);
                GC.ReRegisterForFinalize(_isSchemaExisting);
                GC.ReRegisterForFinalize(_tableImportOrder);
                GC.ReRegisterForFinalize(this);

                this.IsDisposed = true;
            }
        }

        public static string GetSelectedTableInserScript(string TableSchema, string TableName)
        {
            string output = null;
            try
            {
                // Builds one row for the #tblSelectedTables temp table and doubles single quotes
                // to keep the literals intact. For example, schema "o'x" becomes 'o''x'. An empty
                // schema becomes 'dbo' and an empty name becomes ''.
                output = string.Format("INSERT INTO #tblSelectedTables (TABLE_SCHEMA, TABLE_NAME) VALUES ('{0}', '{1}');",
                    string.IsNullOrEmpty(TableSchema) == false ? TableSchema.Replace("'", "''") : "dbo",
                    string.IsNullOrEmpty(TableName) == false ? TableName.Replace("'", "''") : "");
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return output;
        }

        /// <summary>
        /// Return the script to get the QTY of rows in the table and its columns values
        /// </summary>
        /// <param name="ColumnList"></param>
        /// <returns></returns>
        public string GetSelectScript(string ColumnList)
        {
            string output = null;
            try
            {
                // Produces two result sets, first the row count as QTY and then the rows
                // themselves. Schema and name are bracket-escaped, but ColumnList is inserted
                // exactly as given, so the caller must pass column text that is already formatted.
                output = string.Format("SELECT COUNT(*) AS [QTY] FROM [{0}].[{1}]; SELECT {2} FROM [{0}].[{1}];", EscapeIdentifier(TableSchema), EscapeIdentifier(TableName), ColumnList);
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return output;
        }

        public void ReCheckDependentFiles(string DestinationPath)
        {
            try
            {
                // The flags are updated in this order: check constraints, foreign keys, indexes.
                // Exceptions are swallowed, so if one check throws, the flags updated before it
                // keep their new values and the later ones keep their old values.
                this.IsCheckConstraintsExisting = CopyCheckConstraints.IsCopyFileExisting(DestinationPath, this.TableSchema, this.TableName);
                this.IsForeingKeyExisting = CopyForeignKeys.IsCopyFileExisting(DestinationPath, this.TableSchema, this.TableName);
                this.IsIndexesExisting = CopyIndexes.IsCopyFileExisting(DestinationPath, this.TableSchema, this.TableName);
            }
            catch (Exception) { }

        } 

        /// <summary>
        /// data access feature
        /// </summary>
        /// <param name="SelectedTablesInsertScript"></param>
        /// <returns></returns>
        public List<CopyTables> ToList(string SelectedTablesInsertScript)
        {
            List<CopyTables> output = null;
            DbController dbController = null;
            try
            {
                dbController = new DbController(this._connectionString);
                // The stored select script is used as a format string, and its {0} placeholder
                // receives SelectedTablesInsertScript. Any other literal braces in that script
                // would need to be doubled, as string.Format requires.
                output = dbController.ToList<CopyTables>(string.Format(this._selectScript, SelectedTablesInsertScript));
                
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                // The controller is disposed whether the query succeeds or throws.
                if(dbController != null)
                    dbController.Dispose();                
            }
            return output;
        }


        #endregion Public -------------------------------------------------------------------------------


        #region Static  Private -------------------------------------------------------------------------------
        private static string ToJson(List<CopyTables> List)
            {
                string output = null;
                try
                {
                    // Converts the list to an array and serializes that with Newtonsoft, giving a
                    // JSON array of objects with the six keys.
                    output = CopyTables.ToJson(List.ToArray());
                }
                catch (Exception exc)
                {
                    throw exc;
                }
                return output;
            }

            private static string ToJson(CopyTables[] List)
            {
                string output = null;
                try
                {
                    output = JsonConvert.SerializeObject(List);
                }
                catch (Exception exc)
                {
                    throw exc;
                }
                return output;
            }

            private static string EscapeIdentifier(string Value)
            {
                // Closing brackets are doubled so the name stays inside its [ ] quoting. For
                // example, "a]b" becomes "a]]b". A null value passes through as null.
                return Value == null ? null : Value.Replace("]", "]]");
            }
        #endregion

        #region -------------------------------------------------------------------------------

            #region Private ------------------------------------------------------------------

            /// <summary>
            /// connectionString
            /// </summary>
            private string _connectionString = null;



            /// <summary>
            /// selectScript
            /// </summary>
            private string _selectScript = null;

            #endregion Private ------------------------------------------------------------------
        #endregion -------------------------------------------------------------------------------
    }
}
