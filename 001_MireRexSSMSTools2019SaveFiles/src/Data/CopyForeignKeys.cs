/*
 * Describes one foreign key of a table as read by a database query, and keeps the keys of each
 * table in a JSON file named after that table's schema and name. As in the other data types, the
 * static constructor collects the DbField attributes into a list shared by all instances. ToList
 * runs the stored select script after formatting it with the escaped schema and table names.
 * Read-only string properties turn the NOCHECK and cascade flags into display text and into SQL
 * fragments for building scripts. Load, Save and IsCopyFileExisting all locate the per-table file
 * from the same name pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Newtonsoft.Json;
using MireRex.SSMSTools2019.DataAccess;
using System.Reflection;
using System.Data;
using System.IO;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject("CopyForeignKeys")]
    public class CopyForeignKeys : IDisposable, IDbDefault
    {
        public static List<DbFieldAttribute> SELECT_FIELDS;

        /// <summary>
        /// {0} is the table schema and {1} is the table name, so dbo and Orders give
        /// dbo.Orders.CopyForeignKeys.json.
        /// </summary>
        const string _defaultFileName = "{0}.{1}.CopyForeignKeys.json";

        /// <summary>
        /// Collects nine DbField properties: ForeignKeyID, TableSchema, TableName,
        /// ReferentiedTableSchema, ReferentiedTableName, ForeignKeyName and the three flags. Each
        /// attribute is stamped with the name of the property it sits on.
        /// </summary>
        static CopyForeignKeys()
        {
            SELECT_FIELDS = null;
            List<PropertyInfo> pis = null;

            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }


                pis = new List<PropertyInfo>();
                pis.AddRange(typeof(CopyForeignKeys).GetProperties());
                if (pis.Count > 0)
                {
                    foreach (PropertyInfo pi in pis)
                    {
                        object[] oattribs = pi.GetCustomAttributes(true);
                        if (oattribs != null)
                        {
                            foreach (object oattrib in oattribs)
                            {
                                if (oattrib.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)oattrib);
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = pi.Name;
                                }
                            }
                        }
                        GC.ReRegisterForFinalize(pis);
                    }
                }

                GC.ReRegisterForFinalize(pis);
            }
            catch (Exception)
            {
                throw;
            }

        }

        private bool _isDisposed = false;
        private string _selectScript = null;
        private string _connectionString = null;

        /// <summary>
        /// IDs default to -1. All of them except ForeignKeyID are marked IgnoreDbField, so they
        /// travel only through JSON.
        /// </summary>
        private long _foreignKeyID = -1;
        private long _schemaID = -1;
        private string _tableSchema = null;
        private long _tableID = -1;
        private string _tableName = null;
        private long _referentiedSchemaID = -1;
        private string _referentiedTableSchema = null;
        private long _referentiedTableID = -1;
        private string _referentiedTableName = null;
        private string _foreignKeyName = null;
        private bool _isNoCheck = false;
        private bool _isDeleteCascade = false;
        private bool _isUpdateCascade = false;

        /// <summary>
        /// Starts true and is neither read from the database nor saved, so every loaded or queried
        /// key begins selected.
        /// </summary>
        private bool _isSelected = true;

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public CopyForeignKeys()
        {
        }

        /// <summary>
        /// Required for ToList. Json.NET and Load use the parameterless constructor, which leaves
        /// both values null.
        /// </summary>
        public CopyForeignKeys(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        #region Data Fields
        [JsonIgnore]
        [IgnoreDbField]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        /// <summary>
        /// This explicit IDbDefault member is backed by the static list, so setting it changes the
        /// fields for every CopyForeignKeys instance.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get { return SELECT_FIELDS; }
            set { SELECT_FIELDS = value; }
        }

        /// <summary>
        /// ForeignKeyID is the only ID filled from the query, from FOREIGN_KEY_ID, and it is also
        /// saved as fkid.
        /// </summary>
        [JsonProperty("fkid")]
        [DbField("FOREIGN_KEY_ID", DataType = SqlDbType.Int, IsNullable = false)]
        public long ForeignKeyID
        {
            get { return _foreignKeyID; }
            set { _foreignKeyID = value; }
        }

        [JsonProperty("sid")]
        [IgnoreDbField]
        public long SchemaID
        {
            get { return _schemaID; }
            set { _schemaID = value; }
        }

        /// <summary>
        /// TableSchema and TableName are not written to the file. The table is identified only by
        /// the file name, so loaded items have both values null.
        /// </summary>
        [JsonIgnore]
        [DbField("TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string TableSchema
        {
            get { return _tableSchema; }
            set { _tableSchema = value; }
        }

        [JsonProperty("tid")]
        [IgnoreDbField]
        public long TableID
        {
            get { return _tableID; }
            set { _tableID = value; }
        }

        [JsonIgnore]
        [DbField("TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        [JsonProperty("rsid")]
        [IgnoreDbField]
        public long ReferentiedSchemaID
        {
            get { return _referentiedSchemaID; }
            set { _referentiedSchemaID = value; }
        }
        
        /// <summary>
        /// Unlike the local table names, the referenced schema and table name are both read from
        /// the query and saved as rts and rtn. Loaded items can therefore still build
        /// CheckReferentiedTableScript.
        /// </summary>
        [JsonProperty("rts")]
        [DbField("REFERENTIED_TABLE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ReferentiedTableSchema 
        {
            get { return _referentiedTableSchema; }
            set { _referentiedTableSchema = value; }
        }

        [JsonProperty("rtid")]
        [IgnoreDbField]
        public long ReferentiedTableID 
        {
            get { return _referentiedTableID; }
            set { _referentiedTableID = value; }
        }
    
        [JsonProperty("rtn")]
        [DbField("REFERENTIED_TABLE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ReferentiedTableName 
        {
            get { return _referentiedTableName; }
            set { _referentiedTableName = value; }
        }

        [JsonProperty("fkn")]
        [DbField("FOREIGN_KEY_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ForeignKeyName 
        {
            get { return _foreignKeyName; }
            set { _foreignKeyName = value; }
        }

        /// <summary>
        /// JsonProperty lets Json.NET use the private setter, so isnc round-trips, while outside
        /// code cannot change the flag.
        /// </summary>
        [JsonProperty("isnc")]
        [DbField("IS_NO_CHECK", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsNoCheck 
        {
            get { return _isNoCheck; }
            private set { _isNoCheck = value; }
        }

        /// <summary>
        /// Display text: NO when IsNoCheck is set and YES otherwise. The setter discards any value.
        /// As a public property without JsonIgnore, it is written to the file but not restored on
        /// load.
        /// </summary>
        public string CheckNocheck 
        {
            get {
                if (IsNoCheck)
                {
                    return "NO";
                }
                else
                {
                    return "YES";
                }
            }
            set { }
        }

        [JsonProperty("isdc")]
        [DbField("IS_DELETE_CASCADE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsDeleteCascade
        {
            get { return _isDeleteCascade; }
            private set { _isDeleteCascade = value; }
        }
        
        /// <summary>
        /// Returns CASCADE or NO ACTION, which are words accepted by an ON DELETE clause. Like
        /// CheckNocheck, it is saved but not read back.
        /// </summary>
        public string OnDeleteAction 
        {
            get {
                if (IsDeleteCascade)
                {
                    return "CASCADE";
                }
                else
                {
                    return "NO ACTION";
                }
            }
            set { }
        }

        
        [JsonProperty("isuc")]
        [DbField("IS_UPDATE_CASCADE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsUpdateCascade
        {
            get { return _isUpdateCascade; }
            private set { _isUpdateCascade = value; }
        }

        /// <summary>
        /// Mirrors OnDeleteAction, but for IsUpdateCascade.
        /// </summary>
        public string OnUpdateAction 
        {
            get {
                if (IsUpdateCascade)
                {
                    return "CASCADE";
                }
                else
                {
                    return "NO ACTION";
                }
            }
            set { }
        }

        [JsonIgnore]
        [IgnoreDbField]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        #endregion

        #region Dynamic Scripting
        /// <summary>
        /// Builds one INSERT row for the temporary table #tblTablesToCheck, which the calling batch
        /// must already have created in the same session. Example: schema dbo and table Order'Lines
        /// give VALUES ('dbo', 'Order''Lines'). The trailing CRLF lets the lines of several keys be
        /// joined into one batch.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string CheckReferentiedTableScript 
        {
            get {
                string _retVal = null;

                try
                {
                    _retVal = String.Format("INSERT INTO #tblTablesToCheck (TABLE_SCHEMA, TABLE_NAME) VALUES ('{0}', '{1}');\r\n", EscapeSqlLiteral(ReferentiedTableSchema), EscapeSqlLiteral(ReferentiedTableName));
                }
                catch (Exception)
                {
                    throw;
                }

                return _retVal;
            }
            set { }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a T-SQL string literal, and turns
        /// null into an empty string. Example: a'b becomes a''b.
        /// </summary>
        private static string EscapeSqlLiteral(string Value)
        {
            return (Value ?? String.Empty).Replace("'", "''");
        }

        /// <summary>
        /// The fragment is padded with spaces so it can be placed directly between other script
        /// parts. When the flag is off it is empty, so nothing is added.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string NoCheckScript 
        {
            get {
                string _retVal = null;

                try
                {
                    if(IsNoCheck)
                    {
                        _retVal = " WITH NOCHECK ";
                    }
                    else
                    {
                        _retVal = "";
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                return _retVal;
            }
            set { }
        }

        /// <summary>
        /// Same pattern as NoCheckScript, but driven by IsDeleteCascade.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string DeleteCascadeScript 
        {
            get
            {
                string _retVal = null;
                try
                {
                    if (IsDeleteCascade)
                    {
                        _retVal = " ON DELETE CASCADE ";
                    }
                    else
                    {
                        _retVal = "";
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                return _retVal;
            }
            set { }
        }

        /// <summary>
        /// Same pattern as NoCheckScript, but driven by IsUpdateCascade.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string UpdateCascadeScript 
        {
            get
            {
                string _retVal = null;
                try
                {
                    if (IsUpdateCascade)
                    {
                        _retVal = " ON UPDATE CASCADE ";
                    }
                    else
                    {
                        _retVal = "";
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                return _retVal;
            }
            set { }
        }

        #endregion


        #region Interfaces
        /// <summary>
        /// Only the first call has any effect, because IsDisposed blocks the body after that.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                GC.ReRegisterForFinalize(_foreignKeyID);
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
                GC.ReRegisterForFinalize(_referentiedSchemaID);
                if (_referentiedTableSchema != null)
                {
                    GC.ReRegisterForFinalize(_referentiedTableSchema);
                }
                GC.ReRegisterForFinalize(_referentiedTableID);
                if (_referentiedTableName != null)
                {
                    GC.ReRegisterForFinalize(_referentiedTableName);
                }
                if (_foreignKeyName != null)
                {
                    GC.ReRegisterForFinalize(_foreignKeyName);
                }

                if (_selectScript != null)
                {
                    GC.ReRegisterForFinalize(_selectScript);
                }
                if (_connectionString != null)
                {
                    GC.ReRegisterForFinalize(_connectionString);
                }
                GC.ReRegisterForFinalize(_isNoCheck);
                GC.ReRegisterForFinalize(_isDeleteCascade);
                GC.ReRegisterForFinalize(_isUpdateCascade);
                GC.ReRegisterForFinalize(_isSelected);

                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Loads the stored foreign key list of a table
        /// </summary>
        /// <param name="DestinationPath"></param>
        /// <returns></returns>
        public static List<CopyForeignKeys> Load(string DestinationPath, string TableSchema, string TableName)
        {
            // Reads the file for one table. As with the other list types, a missing folder returns
            // null and a missing file returns an empty list.
            List<CopyForeignKeys> _list = null;
            string _filename = null;
            string _json = null;

            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }


                if (Directory.Exists(DestinationPath))
                {
                    _filename = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));

                    if (File.Exists(_filename))
                    {
                        _json = File.ReadAllText(_filename);
                        _list = JsonConvert.DeserializeObject<List<CopyForeignKeys>>(_json);
                    }
                    else
                    {
                        _list = new List<CopyForeignKeys>();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (!String.IsNullOrEmpty(_filename))
                {
                    GC.ReRegisterForFinalize(_filename);
                }
            }

            return _list;
        }

        /// <summary>
        /// Writes the list for one table and replaces that table's earlier file. Files for other
        /// tables in the same folder are left untouched.
        /// </summary>
        public static void Save(List<CopyForeignKeys> List, string DestinationPath, string TableSchema, string TableName)
        {
            string _filename = null;

            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }


                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                _filename = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));
                File.WriteAllText(_filename, ToJson(List));
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (!String.IsNullOrEmpty(_filename))
                {
                    GC.ReRegisterForFinalize(_filename);
                }
            }

        }


        /// <summary>
        /// _selectScript must be a format string with {0} for the schema and {1} for the table, and
        /// both values are escaped first. Example: a script ending in WHERE s.name = '{0}' AND
        /// t.name = '{1}', called with dbo and Orders, queries that one table. Any other literal
        /// brace in the script must be doubled, or String.Format throws FormatException.
        /// </summary>
        public List<CopyForeignKeys> ToList(string TableSchema, string TableName)
        {
            List<CopyForeignKeys> _retVal = null;

            DbController _controller = null;

            try
            {
                _controller = new DbController(_connectionString);

                _retVal = _controller.ToList<CopyForeignKeys>(String.Format(_selectScript, EscapeSqlLiteral(TableSchema), EscapeSqlLiteral(TableName)));
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (_controller != null)
                {
                    _controller.Dispose();
                }
            }

            return _retVal;
        }
        /// <summary>
        /// Unlike Load and Save, an empty path is not replaced by Constants.TemporaryPath, so it
        /// returns false. Any exception also returns false, so a true result only means the file
        /// was present at the moment of the check.
        /// </summary>
        internal static bool IsCopyFileExisting(string DestinationPath, string TableSchema, string TableName)
        { 
            bool _retVal = false;
            string _filename = null;

            try
            {
                if (Directory.Exists(DestinationPath))
                {
                    _filename = Path.Combine(DestinationPath, String.Format(_defaultFileName, TableSchema, TableName));

                    _retVal = File.Exists(_filename);
                }

            }
            catch (Exception)
            {
                _retVal = false;
            }
            finally
            {
                if (!String.IsNullOrEmpty(_filename))
                {
                    GC.ReRegisterForFinalize(_filename);
                }
            }

            return _retVal;
        }


        /// <summary>
        /// Exports the List to Json.
        /// </summary>
        /// <returns></returns>
        private static string ToJson(List<CopyForeignKeys> List)
        {
            string _retVal = null;

            try
            {
                // A null list throws here, before Save opens the file.
                _retVal = ToJson(List.ToArray());
            }
            catch (Exception)
            {
                throw;
            }

            return _retVal;
        }

        /// <summary>
        /// Exports the List to Json.
        /// </summary>
        /// <returns></returns>
        private static string ToJson(CopyForeignKeys[] List)
        {
            string _retVal = null;

            try
            {
                // Each item is written with its non-ignored properties, which include the display
                // strings CheckNocheck, OnDeleteAction and OnUpdateAction.
                _retVal = JsonConvert.SerializeObject(List);
            }
            catch (Exception)
            {
                throw;
            }

            return _retVal;
        }

        #endregion
    }
}
