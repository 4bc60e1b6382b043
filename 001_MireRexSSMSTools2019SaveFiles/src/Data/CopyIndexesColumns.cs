/*
 * Holds one row describing a column of a table index (schema, table, index and column names plus
 * the descending and included-column flags) and moves lists of these rows between a database query
 * and a JSON file per table. A static constructor scans the public properties once, collects every
 * DbFieldAttribute into the shared SELECT_FIELDS list and tags each with its property name;
 * IDbDefault.SelectFields exposes that list. An instance built with a connection string and a
 * select script fetches rows through ToList. The static Save writes a list to
 * "{schema}.{table}.IndexesColumns.json" and Load reads it back. The four name properties are
 * JsonIgnore, so a saved file keeps only the numeric ids and the two flags.
 */
using MireRex.SSMSTools2019.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject("CopyIndexesColumns")]
    public class CopyIndexesColumns : IDisposable, IDbDefault
    {
        /// <summary>
        /// One list shared by every instance. It is public and also writable through
        /// IDbDefault.SelectFields, so replacing it changes the field set for all instances at
        /// once.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        /// <summary>
        /// {0} takes the schema and {1} the table. For example, schema "dbo" and table "Orders"
        /// give "dbo.Orders.IndexesColumns.json".
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.IndexesColumns.json";

        /// <summary>
        /// Runs once, before the first use of the type, so SELECT_FIELDS is filled before any
        /// instance or static method touches it.
        /// </summary>
        static CopyIndexesColumns()
        {
            List<PropertyInfo> properties = null;

            try
            {
                // The field initializer leaves the list null, so it is created here before the
                // scan appends to it.
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                properties = new List<PropertyInfo>();
                // GetProperties returns only public properties, so the explicit
                // IDbDefault.SelectFields is not scanned. It does not promise any order, so the
                // order of SELECT_FIELDS is not a fixed column order.
                properties.AddRange(typeof(CopyIndexesColumns).GetProperties());

                if (properties.Count > 0)
                {
                    foreach (PropertyInfo property in properties)
                    {
                        object[] customAttributes = property.GetCustomAttributes(true);

                        if (customAttributes != null)
                        {
                            foreach (var myAttribute in customAttributes)
                            {
                                // Matches the exact type only, so an attribute derived from
                                // DbFieldAttribute would not be collected. Here six properties
                                // qualify: TableSchema, TableName, IndexName, ColumnName,
                                // IsDescending and IsIncludedColumn.
                                if (myAttribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)myAttribute);
                                    // Pairs the column name with its property, e.g. "INDEX_NAME"
                                    // with IndexName, on the attribute object now held in the
                                    // shared list.
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = property.Name;
                                }
                            }
                        }

                        GC.ReRegisterForFinalize(properties);
                    }
                }

                GC.ReRegisterForFinalize(properties);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Leaves the connection string and script null, so ToList cannot reach a database from an
        /// instance made this way. JsonConvert uses this constructor for the rows it builds in
        /// Load.
        /// </summary>
        public CopyIndexesColumns()
        {

        }

        /// <summary>
        /// Builds the query object whose ToList uses these two values. The data properties keep
        /// their defaults.
        /// </summary>
        public CopyIndexesColumns(string ConnectionString,
                                  string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        [JsonIgnore]
        [IgnoreDbField]
        public bool IsDisposed { get; private set; } = false;

        [JsonIgnore]
        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields { get => SELECT_FIELDS; set => SELECT_FIELDS = value; }

        /// <summary>
        /// A composite format string. ToList fills {0} with the schema, {1} with the table and {2}
        /// with the index name.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        string _selectScript = null;

        [JsonIgnore]
        [IgnoreDbField]
        string _connectionString = null;

        /// <summary>
        /// Saved as "iid". It has no DbField attribute, so only JSON or a caller sets it, and it
        /// stays -1 otherwise.
        /// </summary>
        [JsonProperty("iid")]
        [IgnoreDbField]
        public long IndexID
        {
            get
            {
                return _indexID;
            }
            set
            {
                _indexID = value;
            }
        }
        [JsonIgnore]
        [IgnoreDbField]
        long _indexID = -1;

        [JsonProperty("sid")]
        [IgnoreDbField]
        public long SchemaID
        {
            get
            {
                return _schemaID;
            }
            set
            {
                _schemaID = value;
            }
        }
        [JsonIgnore]
        [IgnoreDbField]
        long _schemaID = -1;

        /// <summary>
        /// Not written to JSON, so a row returned by Load has a null TableSchema.
        /// </summary>
        [JsonIgnore]
        [DbField("TABLE_SCHEMA", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string TableSchema
        {
            get
            {
                return _tableSchema;
            }
            set
            {
                _tableSchema = value;
            }
        }
        [JsonIgnore]
        string _tableSchema = null;

        [JsonProperty("tid")]
        [IgnoreDbField]
        public long TableID
        {
            get
            {
                return _tableID;
            }
            set
            {
                _tableID = value;
            }
        }
        [JsonIgnore]
        [IgnoreDbField]
        long _tableID = -1;

        [JsonIgnore]
        [DbField("TABLE_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                _tableName = value;
            }
        }
        [JsonIgnore]
        string _tableName = null;

        [JsonIgnore]
        [DbField("INDEX_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string IndexName
        {
            get
            {
                return _indexName;
            }
            set
            {
                _indexName = value;
            }
        }
        [JsonIgnore]
        string _indexName = null;

        [JsonProperty("cid")]
        [IgnoreDbField]
        public long ColumnID
        {
            get
            {
                return _columnID;
            }
            set
            {
                _columnID = value;
            }
        }
        [JsonIgnore]
        [IgnoreDbField]
        long _columnID = -1;

        [JsonIgnore]
        [DbField("COLUMN_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string ColumnName
        {
            get
            {
                return _columnName;
            }
            set
            {
                _columnName = value;
            }
        }
        [JsonIgnore]
        string _columnName = null;

        /// <summary>
        /// Saved as "isdsc". Declared nullable with a default of false for the database mapping,
        /// but the property itself is a plain bool.
        /// </summary>
        [JsonProperty("isdsc")]
        [DbField("IS_DESCENDING", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsDescending
        {
            get
            {
                return _isDescending;
            }
            set
            {
                _isDescending = value;
            }
        }
        [JsonIgnore]
        bool _isDescending = false;

        [JsonProperty("isic")]
        [DbField("IS_INCLUDED_COLUMN", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsIncludedColumn
        {
            get
            {
                return _isIncludedColumn;
            }
            set
            {
                _isIncludedColumn = value;
            }
        }
        [JsonIgnore]
        bool _isIncludedColumn = false;

        /// <summary>
        /// The body runs once; a second call sees IsDisposed and returns. No field is cleared, so
        /// values stay readable after disposal.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                GC.ReRegisterForFinalize(_indexID);
                GC.ReRegisterForFinalize(_schemaID);
                if (_tableSchema != null)
                {
                    GC.ReRegisterForFinalize(_tableSchema);
                }
                GC.ReRegisterForFinalize(_tableID);
                if (_tableName != null)
                {
                    GC.ReRegisterForFinalize(_tableName);
                }
                if (_indexName != null)
                {
                    GC.ReRegisterForFinalize(_indexName);
                }
                GC.ReRegisterForFinalize(_columnID);
                if (_columnName != null)
                {
                    GC.ReRegisterForFinalize(_columnName);
                }
                GC.ReRegisterForFinalize(_isDescending);
                GC.ReRegisterForFinalize(_isIncludedColumn);
                if (_selectScript != null)
                {
                    GC.ReRegisterForFinalize(_selectScript);
                }
                if (_connectionString != null)
                {
                    GC.ReRegisterForFinalize(_connectionString);
                }
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        /// <summary>
        /// A null or empty path falls back to Constants.TemporaryPath.
        /// </summary>
        public static List<CopyIndexesColumns> Load(string DestinationPath,
                                                    string TableSchema,
                                                    string TableName)
        {
            List<CopyIndexesColumns> result = null;

            string jsonValue = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                // A missing folder leaves result null, while a missing file in an existing folder
                // gives an empty list. Callers must handle both.
                if (Directory.Exists(DestinationPath))
                {
                    jsonValue = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));

                    if (File.Exists(jsonValue))
                    {
                        // jsonValue first holds the file path and is then reused for the file
                        // text.
                        jsonValue = File.ReadAllText(jsonValue);

                        // A file whose content is the JSON literal null yields a null list.
                        result = JsonConvert.DeserializeObject<List<CopyIndexesColumns>>(jsonValue);
                    }
                    else
                    {
                        result = new List<CopyIndexesColumns>();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(jsonValue))
                {
                    GC.ReRegisterForFinalize(jsonValue);
                }
            }

            return result;
        }
        /// <summary>
        /// Creates the folder when needed and overwrites any existing file of the same name. A null
        /// List fails in ToJson when it calls ToArray.
        /// </summary>
        public static void Save(List<CopyIndexesColumns> List,
                                string DestinationPath,
                                string TableSchema,
                                string TableName)
        {
            string fileName = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                fileName = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));

                File.WriteAllText(fileName, ToJson(List));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    GC.ReRegisterForFinalize(fileName);
                }
            }
        }

        public List<CopyIndexesColumns> ToList(string TableSchema,
                                               string TableName,
                                               string IndexName)
        {
            List<CopyIndexesColumns> result = null;

            DbController controller = null;

            try
            {
                controller = new DbController(_connectionString);
                // Single quotes are doubled so each value fits inside a quoted SQL literal in the
                // script, e.g. O'Brien becomes O''Brien. A null argument formats as an empty
                // string.
                result = controller.ToList<CopyIndexesColumns>(string.Format(_selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''"), IndexName?.Replace("'", "''")));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The controller is disposed even when the query throws.
                if (controller != null)
                {
                    controller.Dispose();
                }
            }

            return result;
        }
        /// <summary>
        /// Converts to an array and passes it to the overload below. The JSON output is an array of
        /// row objects either way.
        /// </summary>
        private static string ToJson(List<CopyIndexesColumns> List)
        {
            string result = null;

            try
            {
                result = ToJson(List.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }
        private static string ToJson(CopyIndexesColumns[] List)
        {
            string result = null;

            try
            {
                // Only members marked JsonProperty are written: iid, sid, tid, cid, isdsc and
                // isic.
                result = JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }
    }
}
