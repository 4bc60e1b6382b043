/*
 * Holds one row per primary key column (schema, table, key name, column name and ordinal position)
 * and moves lists of rows between a database query, a JSON file per table and a generated
 * create-key script. A static constructor collects the DbFieldAttribute of each public property
 * into the shared SELECT_FIELDS list and tags each with its property name. An instance built with
 * a connection string and select script fetches rows through ToList. The static Save and Load use
 * "{schema}.{table}.PrimaryKey.json", and GetCreatePrimaryKeyScript fills a caller's template from
 * the rows of one table. TableSchema, TableName and ColumnName are JsonIgnore, so rows returned by
 * Load carry them as null.
 */
using MireRex.SSMSTools2019.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject("CopyPrimaryKey")]
    public class CopyPrimaryKey : IDisposable, IDbDefault
    {
        /// <summary>
        /// Shared by every instance and replaceable through IDbDefault.SelectFields. Any change
        /// affects all instances.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        /// <summary>
        /// {0} takes the schema and {1} the table. For example, "dbo" and "Orders" give
        /// "dbo.Orders.PrimaryKey.json".
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.PrimaryKey.json";

        static CopyPrimaryKey()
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
                // Only public properties are returned, in no guaranteed order, so SELECT_FIELDS
                // has no fixed column order.
                properties.AddRange(typeof(CopyPrimaryKey).GetProperties());

                if (properties.Count > 0)
                {
                    foreach (PropertyInfo property in properties)
                    {
                        object[] customAttributes = property.GetCustomAttributes(true);

                        if (customAttributes != null)
                        {
                            foreach (var myAttribute in customAttributes)
                            {
                                // Exact type match. Five properties qualify: TableSchema,
                                // TableName, PrimaryKeyName, ColumnName and OrdinalPosition.
                                if (myAttribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)myAttribute);
                                    // Stores the property name on the collected attribute, e.g.
                                    // "PK_NAME" with PrimaryKeyName.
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
        /// Leaves the connection string and script null. JsonConvert uses this constructor for the
        /// rows built in Load.
        /// </summary>
        public CopyPrimaryKey()
        {

        }

        public CopyPrimaryKey(string ConnectionString,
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
        /// A composite format string. ToList fills {0} with the schema and {1} with the table.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        string _selectScript = null;

        [JsonIgnore]
        [IgnoreDbField]
        string _connectionString = null;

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

        /// <summary>
        /// Both saved to JSON and mapped to PK_NAME, so it survives a Save and Load round trip,
        /// unlike the table and column names.
        /// </summary>
        [JsonProperty("pkn")]
        [DbField("PK_NAME", DataType = System.Data.SqlDbType.VarChar, IsNullable = false)]
        public string PrimaryKeyName
        {
            get
            {
                return _primaryKeyName;
            }
            set
            {
                _primaryKeyName = value;
            }
        }
        [JsonIgnore]
        string _primaryKeyName = null;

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
        /// Mapped as a SQL int but held as long. It stays -1 until set. GetCreatePrimaryKeyScript
        /// does not read it.
        /// </summary>
        [JsonProperty("op")]
        [DbField("ORDINAL_POSITION", DataType = System.Data.SqlDbType.Int, IsNullable = false)]
        public long OrdinalPosition
        {
            get
            {
                return _ordinalPosition;
            }
            set
            {
                _ordinalPosition = value;
            }
        }
        [JsonIgnore]
        long _ordinalPosition = -1;

        /// <summary>
        /// The body runs once, guarded by IsDisposed. No field is cleared.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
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
                if (_primaryKeyName != null)
                {
                    GC.ReRegisterForFinalize(_primaryKeyName);
                }
                GC.ReRegisterForFinalize(_columnID);
                if (_columnName != null)
                {
                    GC.ReRegisterForFinalize(_columnName);
                }
                GC.ReRegisterForFinalize(_ordinalPosition);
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
        public static List<CopyPrimaryKey> Load(string DestinationPath,
                                                string TableSchema,
                                                string TableName)
        {
            List<CopyPrimaryKey> result = null;

            string jsonValue = null;

            try
            {
                // A null or empty path falls back to Constants.TemporaryPath.
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                // A missing folder returns null, while a missing file returns an empty list.
                if (Directory.Exists(DestinationPath))
                {
                    jsonValue = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));

                    if (File.Exists(jsonValue))
                    {
                        // jsonValue holds the path first and is then reused for the file text. The
                        // JSON literal null yields a null list.
                        jsonValue = File.ReadAllText(jsonValue);

                        result = JsonConvert.DeserializeObject<List<CopyPrimaryKey>>(jsonValue);
                    }
                    else
                    {
                        result = new List<CopyPrimaryKey>();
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
        /// Template placeholders: {0} schema, {1} table, {2} key name, {3} comma-separated
        /// bracketed column list. A null PrimaryKeyColumns throws.
        /// </summary>
        public static string GetCreatePrimaryKeyScript(List<CopyPrimaryKey> PrimaryKeyColumns,
                                                       string TableSchema,
                                                       string TableName,
                                                       string PrimaryKeyCreateScript)
        {
            string result = null;

            string keyName = null;

            StringBuilder columns = null;

            try
            {
                columns = new StringBuilder();

                // Compares with ordinal string equality and keeps list order; it does not sort by
                // OrdinalPosition. Rows from Load have null names, so they match only null
                // arguments.
                foreach (CopyPrimaryKey item in PrimaryKeyColumns.FindAll(
                    item => item.TableSchema == TableSchema
                         && item.TableName == TableName))
                {
                    // The key name comes from the first matching row only.
                    if (keyName == null)
                    {
                        keyName = item.PrimaryKeyName;
                    }

                    // Every appended part starts with "[", so the text is non-empty after the
                    // first column. Two rows, Id and Code, give "[Id],[Code]".
                    if (columns.ToString().Trim().Length > 0)
                    {
                        columns.Append(",");
                    }

                    // Names stand in brackets inside string literals, so "]" and "'" are doubled.
                    columns.AppendFormat("[{0}]", item.ColumnName?.Replace("]", "]]").Replace("'", "''"));
                }

                // With no matching rows, keyName stays null and the column list is empty, so {2}
                // and {3} become empty strings.
                result = string.Format(PrimaryKeyCreateScript,
                                       TableSchema?.Replace("]", "]]").Replace("'", "''"),
                                       TableName?.Replace("]", "]]").Replace("'", "''"),
                                       keyName?.Replace("]", "]]").Replace("'", "''"),
                                       columns.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (columns != null)
                {
                    GC.ReRegisterForFinalize(columns);
                }
                if (keyName != null)
                {
                    GC.ReRegisterForFinalize(keyName);
                }
            }

            return result;
        }
        /// <summary>
        /// Creates the folder when needed and overwrites any existing file. A null List throws in
        /// ToJson.
        /// </summary>
        public static void Save(List<CopyPrimaryKey> List,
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

        public List<CopyPrimaryKey> ToList(string TableSchema,
                                           string TableName)
        {
            List<CopyPrimaryKey> result = null;

            DbController controller = null;

            try
            {
                controller = new DbController(_connectionString);
                // Single quotes are doubled for SQL literals. Null arguments format as empty
                // strings.
                result = controller.ToList<CopyPrimaryKey>(string.Format(_selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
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
        private static string ToJson(List<CopyPrimaryKey> List)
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
        private static string ToJson(CopyPrimaryKey[] List)
        {
            string result = null;

            try
            {
                // Writes a JSON array with sid, tid, pkn, cid and op for each row.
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
