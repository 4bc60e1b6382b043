/*
 * Holds one index of a table, with its name, uniqueness and optional filter, and moves lists of
 * such rows between a database query and a per-table JSON file. An instance built with a
 * connection string and a select script runs ToList, which fills the script's schema and table
 * placeholders and asks DbController for the rows. Load and Save read and write the list under a
 * caller-given folder or Constants.TemporaryPath, and IsCopyFileExisting checks whether that file
 * is present. The static constructor gathers the DbField attributes once into SELECT_FIELDS,
 * shared by all instances through IDbDefault.SelectFields, while IsUniqueText and
 * FilterDefinitionScript derive text from the stored values.
 */
using MireRex.SSMSTools2019.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    /// <summary>
    /// Only JsonProperty members reach the file; TableSchema, TableName and IsSelected are
    /// JsonIgnore, so after Load the names are null and IsSelected is back at its default of true.
    /// </summary>
    [JsonObject("CopyIndexes")]
    public class CopyIndexes : IDisposable, IDbDefault
    {
        /// <summary>
        /// Schema dbo and table Orders give dbo.Orders.Indexes.json; Load, Save and
        /// IsCopyFileExisting all build the name from this format.
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.Indexes.json";

        /// <summary>
        /// Filled by the static constructor with the seven DbField attributes of this type and
        /// replaceable through IDbDefault.SelectFields, which changes it for every instance.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS;

        /// <summary>
        /// Reflection over the public properties keeps attributes whose exact type is
        /// DbFieldAttribute and stamps each with its property name, pairing a column name such as
        /// INDEX_NAME with IndexName.
        /// </summary>
        static CopyIndexes()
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
                _properties.AddRange(typeof(CopyIndexes).GetProperties());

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
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = _p.Name;
                                }
                            }
                        }

                        GC.ReRegisterForFinalize(_properties);
                    }
                }

                GC.ReRegisterForFinalize(_properties);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        private bool _isDisposed = false;
        private string _selectScript = null;
        private string _connectionString = null;
        private long _indexID = -1;
        /// <summary>
        /// New rows, whether built by the parameterless constructor or deserialized, start
        /// selected; the flag is neither saved nor read from the database.
        /// </summary>
        private bool _isSelected = true;
        private long _schemaID = -1;
        private string _tableSchema = null;
        private long _tableID = -1;
        private string _tableName = null;
        private string _indexName = null;
        private bool _isUnique = false;
        private bool _isFilterExisting = false;
        private string _filterDefinition = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public CopyIndexes() { }

        /// <summary>
        /// Constructor
        /// </summary>
        public CopyIndexes(string ConnectionString, string SelectScript)
        {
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

        [JsonIgnore, IgnoreDbField()]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get { return SELECT_FIELDS; }
            set { SELECT_FIELDS = value; }
        }

        /// <summary>
        /// IndexID is both read from INDEX_ID and saved as iid, unlike the schema and table IDs,
        /// which are IgnoreDbField and keep -1 after a database load.
        /// </summary>
        [JsonProperty("iid"), DbField("INDEX_ID", DataType = SqlDbType.Int, IsNullable = false)]
        public long IndexID
        {
            get { return this._indexID; }
            set { this._indexID = value; }
        }

        [JsonIgnore, IgnoreDbField]
        public bool IsSelected
        {
            get { return this._isSelected; }
            set { this._isSelected = value; }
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

        [JsonProperty("in"), DbField("INDEX_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string IndexName
        {
            get { return this._indexName; }
            set { this._indexName = value; }
        }

        [JsonProperty("iu"), DbField("IS_UNIQUE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsUnique
        {
            get { return this._isUnique; }
            set { this._isUnique = value; }
        }

        [JsonIgnore, IgnoreDbField]
        public string IsUniqueText
        {
            // True gives YES and false gives NO; the setter discards any value.
            get { return this._isUnique ? "YES" : "NO"; }
            set { }
        }

        [JsonProperty("isfe"), DbField("HAS_FILTER", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsFilterExisting
        {
            get { return this._isFilterExisting; }
            set { this._isFilterExisting = value; }
        }

        [JsonProperty("fd"), DbField("FILTER_DEFINITION", DataType = SqlDbType.VarChar, IsNullable = true, DefaultValue = "")]
        public string FilterDefinition
        {
            get { return this._filterDefinition; }
            set { this._filterDefinition = value; }
        }

        [JsonIgnore, IgnoreDbField]
        public string FilterDefinitionScript
        {
            get
            {
                string _sRet = null;
                if (!string.IsNullOrEmpty(this.FilterDefinition))
                {
                    // Turns each double quote into two single quotes, then doubles every single
                    // quote, including those just added: ([Code]='A') becomes ([Code]=''A''), and
                    // one double quote ends up as four single quotes. A null or empty filter
                    // yields an empty string, never null.
                    _sRet = this.FilterDefinition.Replace("\"", "''").Replace("'", "''");
                }
                else
                {
                    _sRet = "";
                }

                return _sRet;
            }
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
                GC.ReRegisterForFinalize(this._indexID);
                GC.ReRegisterForFinalize(this._isSelected);
                if (this._tableSchema != null)
                    GC.ReRegisterForFinalize(this._tableSchema);
                if (this._tableName != null)
                    GC.ReRegisterForFinalize(this._tableName);
                if (this._indexName != null)
                    GC.ReRegisterForFinalize(this._indexName);

                /* default */
                if (this._selectScript != null)
                    GC.ReRegisterForFinalize(this._selectScript);
                if (this._connectionString != null)
                    GC.ReRegisterForFinalize(this._connectionString);
                GC.ReRegisterForFinalize(this._isUnique);
                GC.ReRegisterForFinalize(this._isFilterExisting);
                if (this._filterDefinition != null)
                    GC.ReRegisterForFinalize(this._filterDefinition);

                /* dispose */
                GC.ReRegisterForFinalize(this);
                this.IsDisposed = true;
            }
        }

        /// <summary>
        /// A null or empty DestinationPath falls back to Constants.TemporaryPath; a missing folder
        /// returns null, while an existing folder without the file returns an empty list.
        /// </summary>
        public static List<CopyIndexes> Load(string DestinationPath, string TableSchema, string TableName)
        {
            List<CopyIndexes> _listRet = null;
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
                        // _fileName is reused for the JSON text read from disk, so the finally
                        // block sees the text, not the path.
                        _fileName = File.ReadAllText(_fileName);
                        _listRet = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CopyIndexes>>(_fileName);
                    }
                    else
                    {
                        _listRet = new List<CopyIndexes>();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if(!string.IsNullOrEmpty(_fileName))
                    GC.ReRegisterForFinalize(_fileName);
            }

            return _listRet;
        }

        /// <summary>
        /// Creates the folder if needed and overwrites the file for this schema and table; a null
        /// List throws inside ToJson before anything is written.
        /// </summary>
        public static void Save(List<CopyIndexes> List, string DestinationPath, string TableSchema, string TableName)
        {
            string _fileName = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                    DestinationPath = Constants.TemporaryPath;

                if (!Directory.Exists(DestinationPath))
                    Directory.CreateDirectory(DestinationPath);

                _fileName = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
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
        /// Needs the two-argument constructor; the select script is a format string with {0} for
        /// schema and {1} for table, both quote-doubled first, which only protects values the
        /// script places inside string literals. The controller is disposed whether the query
        /// succeeds or throws.
        /// </summary>
        public List<CopyIndexes> ToList(string TableSchema, string TableName)
        {
            List<CopyIndexes> _listRet = null;
            DbController _controller = null;

            try
            {
                ///
                /// Create database controller.
                /// Load all indexes for the selected table.
                ///
                _controller = new DbController(this._connectionString);
                _listRet = _controller.ToList<CopyIndexes>(string.Format(this._selectScript, EscapeSql(TableSchema), EscapeSql(TableName)));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (_controller != null)
                    _controller.Dispose();
            }

            return _listRet;
        }

        /// <summary>
        /// Unlike Load and Save, a null or empty path is not replaced by Constants.TemporaryPath,
        /// so Directory.Exists is false and the result is false; any exception during the check
        /// also yields false instead of propagating.
        /// </summary>
        internal static bool IsCopyFileExisting(string DestinationPath, string TableSchema, string TableName)
        {
            bool _bRet = false;
            string _fileName = null;

            try
            {
                if (Directory.Exists(DestinationPath))
                {
                    _fileName = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                    _bRet = File.Exists(_fileName);
                }
            }
            catch(Exception)
            {
                _bRet = false;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_fileName))
                    GC.ReRegisterForFinalize(_fileName);
            }
            return _bRet;
        }

        /// <summary>
        /// Doubles single quotes for use in T-SQL literals, so O'Hara becomes O''Hara; null passes
        /// through and string.Format prints it as empty.
        /// </summary>
        private static string EscapeSql(string Value)
        {
            return Value == null ? null : Value.Replace("'", "''");
        }

        /// <summary>
        /// Goes through the array overload, producing a JSON array with short keys such as iid, in
        /// and fd.
        /// </summary>
        private static string ToJson(List<CopyIndexes> List)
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

        private static string ToJson(CopyIndexes[] List)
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
