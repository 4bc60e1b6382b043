/*
 * Holds one column of a table together with the referenced schema, table and column it pairs with
 * under a foreign key name, and moves lists of such rows between a database query and a per-table
 * JSON file. An instance built with a connection string and a select script runs ToList, which
 * fills the script's placeholders and asks DbController for the rows. Load and Save read and write
 * the list under a caller-given folder or Constants.TemporaryPath. The static constructor gathers
 * the DbField attributes once into SELECT_FIELDS, which every instance exposes through
 * IDbDefault.SelectFields, and CheckReferentiedTableScript turns a row's target into an INSERT for
 * a temporary table.
 */
using MireRex.SSMSTools2019.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    /// <summary>
    /// Only members with JsonProperty reach the file, so TableSchema, TableName and ColumnName are
    /// absent from saved JSON and come back null after Load; the schema and table are carried by
    /// the file name instead.
    /// </summary>
    [JsonObject("CopyForeignKeysColumns")]
    public class CopyForeignKeysColumns : IDisposable, IDbDefault
    {
        /// <summary>
        /// {0} is the table schema and {1} the table name, so schema dbo and table Orders give
        /// dbo.Orders.CopyForeignKeysColumns.json.
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.CopyForeignKeysColumns.json";

        /// <summary>
        /// Shared by all instances and replaceable through IDbDefault.SelectFields, so a set there
        /// changes the list every instance returns; the static constructor fills it with one entry
        /// for each of the seven DbField-marked properties.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS;

        /// <summary>
        /// Runs once before the type is first used; it walks the public properties by reflection
        /// and keeps only attributes whose exact runtime type is DbFieldAttribute, so a subclass of
        /// it would be skipped and IgnoreDbField properties add nothing.
        /// </summary>
        static CopyForeignKeysColumns()
        {
            List<PropertyInfo> _properties = null;

            try
            {
                /// To make sure, that the static properties were not set.
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                _properties = new List<PropertyInfo>();
                _properties.AddRange(typeof(CopyForeignKeysColumns).GetProperties());

                if (_properties.Count > 0)
                {
                    foreach (PropertyInfo _p in _properties)
                    {
                        object[] _attributeList = _p.GetCustomAttributes(true);

                        if (_attributeList != null)
                        {
                            foreach (object _att in _attributeList)
                            {
                                if (_att.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)_att);
                                    // The attribute instance records which property it sits on,
                                    // pairing its column name such as FOREIGN_KEY_NAME with
                                    // ForeignKeyName.
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = _p.Name;
                                }
                            }
                        }

                        GC.ReRegisterForFinalize(_properties);
                    }
                }

                GC.ReRegisterForFinalize(_properties);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool _isDisposed = false;
        private string _selectScript = null;
        private string _connectionString = null;

        /// <summary>
        /// Every ID starts at -1; the ID properties carry IgnoreDbField, so a database load leaves
        /// them at -1 unless assigned otherwise, while JSON can restore a saved value.
        /// </summary>
        private long _schemaID = -1;
        private string _tableSchema = null;
        private long _tableID = -1;
        private string _tableName = null;
        private long _columnID = -1;
        private string _columnName = null;

        private long _referentiedSchemaID = -1;
        private string _referentiedTableSchema = null;
        private long _referentiedTableID = -1;
        private string _referentiedTableName = null;
        private long _referentiedColumnID = -1;
        private string _referentiedColumnName = null;

        private long _foreignKeyID = -1;
        private string _foreignKeyName = null;
        private long _ordinalPosition = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public CopyForeignKeysColumns() { }

        /// <summary>
        /// Constructor
        /// </summary>
        public CopyForeignKeysColumns(string ConnectionString, string SelectScript)
        {
            // Both values are used only by ToList; the parameterless constructor, which
            // Newtonsoft.Json uses when deserializing, leaves them null.
            this._connectionString = ConnectionString;
            this._selectScript = SelectScript;
        }

        #region Properties

        /// <summary>
        /// Defines if this instance is disposed.
        /// </summary>
        [JsonIgnore, IgnoreDbField()]
        public bool IsDisposed
        {
            get { return this._isDisposed; }
            private set { this._isDisposed = value; }
        }

        /// <summary>
        /// Explicit interface member, reachable only through an IDbDefault reference; get and set
        /// go straight to the static list.
        /// </summary>
        [JsonIgnore, IgnoreDbField()]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get { return SELECT_FIELDS; }
            set { SELECT_FIELDS = value; }
        }

        [JsonProperty("sid"), IgnoreDbField]
        public long SchemaID
        {
            get { return this._schemaID; }
            set { this._schemaID = value; }
        }

        [JsonIgnore, DbField("TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string TableSchema
        {
            get { return this._tableSchema; }
            set { this._tableSchema = value; }
        }

        [JsonProperty("tid"), IgnoreDbField]
        public long TableID
        {
            get { return this._tableID; }
            set { this._tableID = value; }
        }

        [JsonIgnore, DbField("TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string TableName
        {
            get { return this._tableName; }
            set { this._tableName = value; }
        }

        [JsonProperty("cid"), IgnoreDbField]
        public long ColumnID
        {
            get { return this._columnID; }
            set { this._columnID = value; }
        }

        [JsonIgnore, DbField("COLUMN_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ColumnName
        {
            get { return this._columnName; }
            set { this._columnName = value; }
        }

        [JsonProperty("rsid"), IgnoreDbField]
        public long ReferentiedSchemaID
        {
            get { return this._referentiedSchemaID; }
            set { this._referentiedSchemaID = value; }
        }

        /// <summary>
        /// Unlike the table-side names, the referenced schema, table and column names are both
        /// DbField-mapped and saved to JSON, so a loaded row still knows what it points at.
        /// </summary>
        [JsonProperty("rts"), DbField("REFERENTIED_TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ReferentiedTableSchema
        {
            get { return this._referentiedTableSchema; }
            set { this._referentiedTableSchema = value; }
        }

        [JsonProperty("rtid"), IgnoreDbField]
        public long ReferentiedTableID
        {
            get { return this._referentiedTableID; }
            set { this._referentiedTableID = value; }
        }

        [JsonProperty("rtn"), DbField("REFERENTIED_TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ReferentiedTableName
        {
            get { return this._referentiedTableName; }
            set { this._referentiedTableName = value; }
        }

        [JsonProperty("rcid"), IgnoreDbField]
        public long ReferentiedColumnID
        {
            get { return this._referentiedColumnID; }
            set { this._referentiedColumnID = value; }
        }

        [JsonProperty("rcn"), DbField("REFERENTIED_COLUMN_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ReferentiedColumnName
        {
            get { return this._referentiedColumnName; }
            set { this._referentiedColumnName = value; }
        }

        [JsonProperty("fkid"), IgnoreDbField]
        public long ForeignKeyID
        {
            get { return this._foreignKeyID; }
            set { this._foreignKeyID = value; }
        }

        [JsonProperty("fkn"), DbField("FOREIGN_KEY_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ForeignKeyName
        {
            get { return this._foreignKeyName; }
            set { this._foreignKeyName = value; }
        }

        [JsonIgnore, IgnoreDbField]
        public string CheckReferentiedTableScript
        {
            get
            {
                string _sRet = null;
                try
                {
                    // Produces one INSERT line ending in CRLF, so several rows can be joined into
                    // one batch; single quotes are doubled, so schema dbo, table O'Hara and column
                    // ID give VALUES('dbo', 'O''Hara', 'ID'), and a null value is written as an
                    // empty string between quotes.
                    _sRet = string.Format("INSERT INTO #tblColumnToCheck (TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME) VALUES('{0}', '{1}', '{2}');\r\n", EscapeSql(this.ReferentiedTableSchema), EscapeSql(this.ReferentiedTableName), EscapeSql(this.ReferentiedColumnName));

                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return _sRet;
            }
            // The setter discards any value.
            set
            {
            }
        }

        #endregion

        /// <summary>
        /// IsDisposed is checked first and set last, so only the first call does the work.
        /// </summary>
        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                GC.ReRegisterForFinalize(this._schemaID);
                if (this._tableSchema != null)
                    GC.ReRegisterForFinalize(this._tableSchema);
                GC.ReRegisterForFinalize(this._tableID);
                if (this._tableName != null)
                    GC.ReRegisterForFinalize(this._tableName);
                GC.ReRegisterForFinalize(this._columnID);
                if (this._columnName != null)
                    GC.ReRegisterForFinalize(this._columnName);

                GC.ReRegisterForFinalize(this._referentiedSchemaID);
                if (this._referentiedTableSchema != null)
                    GC.ReRegisterForFinalize(this._referentiedTableSchema);
                GC.ReRegisterForFinalize(this._referentiedTableID);
                if (this._referentiedTableName != null)
                    GC.ReRegisterForFinalize(this._referentiedTableName);
                GC.ReRegisterForFinalize(this._referentiedColumnID);
                if (this._referentiedColumnName != null)
                    GC.ReRegisterForFinalize(this._referentiedColumnName);

                GC.ReRegisterForFinalize(this._foreignKeyID);
                if (this._foreignKeyName != null)
                    GC.ReRegisterForFinalize(this._foreignKeyName);

                /* default */
                if (this._selectScript != null)
                    GC.ReRegisterForFinalize(this._selectScript);
                if (this._connectionString != null)
                    GC.ReRegisterForFinalize(this._connectionString);

                /* dispose */
                GC.ReRegisterForFinalize(this);
                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// A null or empty DestinationPath falls back to Constants.TemporaryPath; a missing folder
        /// returns null, while an existing folder without the file returns an empty list.
        /// </summary>
        public static List<CopyForeignKeysColumns> Load(string DestinationPath, string TableSchema, string TableName)
        {
            List<CopyForeignKeysColumns> _listRet = null;
            string _fileName = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                    DestinationPath = Constants.TemporaryPath;

                if (Directory.Exists(DestinationPath))
                {
                    _fileName = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));

                    if (File.Exists(_fileName))
                    {
                        // From here _fileName holds the file's JSON text, not its path, and the
                        // finally block receives that text.
                        _fileName = File.ReadAllText(_fileName);
                        _listRet = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CopyForeignKeysColumns>>(_fileName);
                    }
                    else
                    {
                        _listRet = new List<CopyForeignKeysColumns>();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_fileName))
                    GC.ReRegisterForFinalize(_fileName);
            }

            return _listRet;
        }

        /// <summary>
        /// Creates the folder when needed and overwrites any existing file for the same schema and
        /// table.
        /// </summary>
        public static void Save(List<CopyForeignKeysColumns> List, string DestinationPath, string TableSchema, string TableName)
        {
            string _fileName = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                    DestinationPath = Constants.TemporaryPath;

                if (!Directory.Exists(DestinationPath))
                    Directory.CreateDirectory(DestinationPath);

                _fileName = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                // ToJson runs before WriteAllText, so a null List throws there and no file is
                // written.
                File.WriteAllText(_fileName, ToJson(List));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_fileName))
                    GC.ReRegisterForFinalize(_fileName);
            }
        }

        /// <summary>
        /// Needs the two-argument constructor: the select script is a composite format string whose
        /// {0}, {1} and {2} receive schema, table and foreign key name after quote doubling, and
        /// the doubling only protects values the script places inside quoted literals. With the
        /// parameterless constructor the script is null and string.Format throws.
        /// </summary>
        public List<CopyForeignKeysColumns> ToList(string TableSchema, string TableName, string ForeignKeyName)
        {
            List<CopyForeignKeysColumns> _listRet = null;
            DbController _controller = null;

            try
            {
                ///
                /// Create database controller.
                /// Load all foreign keys for the selected table.
                ///
                _controller = new DbController(this._connectionString);
                _listRet = _controller.ToList<CopyForeignKeysColumns>(string.Format(this._selectScript, EscapeSql(TableSchema), EscapeSql(TableName), EscapeSql(ForeignKeyName)));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The controller is disposed whether the query succeeds or throws.
                if (_controller != null)
                    _controller.Dispose();
            }

            return _listRet;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL string literal, turning
        /// O'Hara into O''Hara; null stays null, which string.Format renders as empty text.
        /// </summary>
        private static string EscapeSql(string Value)
        {
            return Value == null ? null : Value.Replace("'", "''");
        }

        /// <summary>
        /// Converts to an array and hands it to the array overload, so the file holds a JSON array
        /// of objects.
        /// </summary>
        private static string ToJson(List<CopyForeignKeysColumns> List)
        {
            string _jsonString = null;

            try
            {
                _jsonString = ToJson(List.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return _jsonString;
        }

        /// <summary>
        /// Default Newtonsoft settings apply, with keys taken from the JsonProperty names, such as
        /// fkn for ForeignKeyName.
        /// </summary>
        private static string ToJson(CopyForeignKeysColumns[] List)
        {
            string _jsonString = null;

            try
            {
                _jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return _jsonString;
        }
    }
}
