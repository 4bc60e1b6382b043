/*
 * Holds one check constraint of a table (its ID, schema, table, name and definition), which can be
 * read from a database and kept in a JSON file per table. The static constructor collects the
 * DbField attributes of the public properties into SELECT_FIELDS, and the instance exposes them
 * through IDbDefault for DbController. An instance built with a connection string and a select
 * script acts as a query object: ToList fills the script's {0} and {1} with the schema and table
 * name and returns the resulting records. Load, Save and IsCopyFileExisting all build the file
 * name from the same format, so the schema and table must be passed the same way each time to find
 * a saved file.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using MireRex.SSMSTools2019.DataAccess;
using System.Reflection;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject("CopyCheckConstraints")]
    public class CopyCheckConstraints : IDisposable, IDbDefault
    {
        /// <summary>
        /// Runs once for the type before its first use. It collects each DbFieldAttribute on a
        /// public property and stamps it with the property's name. Properties marked only with
        /// IgnoreDbField are passed over, and the explicit SelectFields is not public, so the list
        /// gets five entries: CHECK_CONSTRAINT_ID, TABLE_SCHEMA, TABLE_NAME, CHECK_CONSTRAINT_NAME
        /// and CHECK_CONSTRAINT_DEFINITION. Their order follows GetProperties, which does not
        /// promise declaration order.
        /// </summary>
        static CopyCheckConstraints()
        {
            SELECT_FIELDS = new List<DbFieldAttribute>();
            List<PropertyInfo> pis = new List<PropertyInfo>();
            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                pis = new List<PropertyInfo>();
                pis.AddRange(typeof(CopyCheckConstraints).GetProperties());
                if (pis.Count > 0)
                {
                    foreach (PropertyInfo pi in pis)
                    {
                        var attrs = pi.GetCustomAttributes(true);
                        if (attrs != null)
                        {
                            foreach (var attr in attrs)
                            {
                                // The match is on the exact type, so an attribute derived from
                                // DbFieldAttribute would not be collected.
                                if (attr.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)attr);
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = pi.Name;
                                }
                            }
                        }
                        GC.ReRegisterForFinalize(pis);
                    }
                }

                GC.ReRegisterForFinalize(pis);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// Shared by all instances. The field initializer runs before the static constructor body,
        /// so the list built there remains. Assigning through IDbDefault.SelectFields replaces it
        /// for every instance.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        #region Variables
        /// <summary>
        /// {0} is the schema and {1} the table. For schema dbo and table Orders the file is
        /// dbo.Orders.CopyCheckConstraints.json, so each table gets its own file in the folder.
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.CopyCheckConstraints.json";

        private bool _isDisposed = false;

        /// <summary>
        /// Used as a composite format string by ToList; it is set only by the two-argument
        /// constructor.
        /// </summary>
        private string _selectScript = null;

        private string _connectionString = null;

        private long _checkConstraintID = -1;

        private long _schemaID = -1;

        private string _tableSchema = null;

        private long _tableID = -1;

        private string _tableName = null;

        private string _checkConstraintName = null;

        private string _checkConstraintDefinition = null;

        /// <summary>
        /// Defaults to true, so records made by either constructor start selected. The value is
        /// neither written to JSON nor mapped from a column.
        /// </summary>
        private bool _isSelected = true;
        #endregion

        public CopyCheckConstraints()
        {

        }

        /// <summary>
        /// Used as a query object: the connection string and the script are kept only for ToList.
        /// </summary>
        public CopyCheckConstraints(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        [JsonIgnore, IgnoreDbField]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        #region Database - Fields

        [JsonIgnore, IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get { return SELECT_FIELDS; }
            set { SELECT_FIELDS = value; }
        }
       
        /// <summary>
        /// The JSON key ccid and the column CHECK_CONSTRAINT_ID carry the same value, so the select
        /// script must return a column with exactly this name.
        /// </summary>
        [JsonProperty("ccid"), DbField("CHECK_CONSTRAINT_ID", IsNullable = false, DataType = System.Data.SqlDbType.Int)]
        public long CheckConstraintID
        {
            get { return _checkConstraintID; }
            set { _checkConstraintID = value; }
        }

        /// <summary>
        /// SchemaID and TableID are saved to JSON but ignored by the database mapping, so on
        /// queried records they stay at -1 unless assigned.
        /// </summary>
        [JsonProperty("sid"), IgnoreDbField]
        public long SchemaID
        {
            get { return _schemaID; }
            set { _schemaID = value; }
        }

        /// <summary>
        /// TableSchema and TableName come from the query but are not written to JSON. In a saved
        /// file they are carried only by the file name, so records returned by Load have both null.
        /// </summary>
        [JsonIgnore, DbField("TABLE_SCHEMA", IsNullable = false, DataType = System.Data.SqlDbType.VarChar)]
        public string TableSchema
        {
            get { return _tableSchema; }
            set { _tableSchema = value; }
        }

        [JsonProperty("tid"), IgnoreDbField]
        public long TableID
        {
            get { return _tableID; }
            set { _tableID = value; }
        }

        [JsonIgnore, DbField("TABLE_NAME", IsNullable = false, DataType = System.Data.SqlDbType.VarChar)]
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        [JsonProperty("ccn"), DbField("CHECK_CONSTRAINT_NAME", IsNullable = false, DataType = System.Data.SqlDbType.VarChar)]
        public string CheckConstraintName
        {
            get { return _checkConstraintName; }
            set { _checkConstraintName = value; }
        }

        [JsonProperty("ccd"), DbField("CHECK_CONSTRAINT_DEFINITION", IsNullable = false, DataType = System.Data.SqlDbType.VarChar)]
        public string CheckConstraintDefinition
        {
            get { return _checkConstraintDefinition; }
            set { _checkConstraintDefinition = value; }
        }
        #endregion

        [JsonIgnore, IgnoreDbField]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        /// <summary>
        /// Doubles quote characters in the way T-SQL escapes a quote inside a single-quoted
        /// literal. Each double quote first becomes two single quotes, then every single quote,
        /// including those just made, is doubled. Example: 'a' becomes ''a'', and "a" becomes
        /// ''''a''''. A null or empty definition gives an empty string. The setter discards its
        /// value, and the property is neither saved nor mapped.
        /// </summary>
        [JsonIgnore, IgnoreDbField]
        public string CheckConstraintDefinitionScript
        {
            get
            {
                string m_CheckConstraintDefinitionScript = null;
                if (!string.IsNullOrEmpty(CheckConstraintDefinition))
                {
                    m_CheckConstraintDefinitionScript = CheckConstraintDefinition.Replace("\"", "''").Replace("'", "''");
                }
                else
                {
                    m_CheckConstraintDefinitionScript = "";
                }
                return m_CheckConstraintDefinitionScript;
            }
            set
            {

            }
        }

        /// <summary>
        /// Guarded by _isDisposed, so a second call does nothing; the field values stay readable
        /// after disposal.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
            {
                GC.ReRegisterForFinalize(_checkConstraintID);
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
                if (_checkConstraintName != null)
                {
                    GC.ReRegisterForFinalize(_checkConstraintName);
                }
                if (_selectScript != null)
                {
                    GC.ReRegisterForFinalize(_selectScript);
                }
                if (_connectionString != null)
                {
                    GC.ReRegisterForFinalize(_connectionString);
                }
                if (_checkConstraintDefinition != null)
                {
                    GC.ReRegisterForFinalize(_checkConstraintDefinition);
                }
                GC.ReRegisterForFinalize(_isSelected);
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns the records in the file named by the schema and table, or an empty list when the
        /// folder exists but that file does not. When the folder is missing the method returns
        /// null. TableSchema and TableName only pick the file; they are not set on the returned
        /// records.
        /// </summary>
        public static List<CopyCheckConstraints> Load(string DestinationPath, string TableSchema, string TableName)
        {
            List<CopyCheckConstraints> m_List = null;
            string m_FullPathFile = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }
                if (Directory.Exists(DestinationPath))
                {
                    m_FullPathFile = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                    if (File.Exists(m_FullPathFile))
                    {
                        // From here on m_FullPathFile holds the file's text rather than its path.
                        m_FullPathFile = File.ReadAllText(m_FullPathFile);
                        m_List = JsonConvert.DeserializeObject<List<CopyCheckConstraints>>(m_FullPathFile);
                    }
                    else
                    {
                        m_List = new List<CopyCheckConstraints>();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if(!string.IsNullOrEmpty(m_FullPathFile))
                {
                    GC.ReRegisterForFinalize(m_FullPathFile);
                }
            }
            return m_List;
        }

        /// <summary>
        /// Creates the folder when needed and overwrites the file for this schema and table with
        /// the whole list. Only the arguments name the file, because the items' own TableSchema and
        /// TableName are not written. A null list makes ToJson throw before anything is written.
        /// </summary>
        public static void Save(List<CopyCheckConstraints> List, string DestinationPath, string TableSchema, string TableName)
        {
            string m_FullPathFile = null;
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

                m_FullPathFile = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                File.WriteAllText(m_FullPathFile, ToJson(List));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(m_FullPathFile))
                {
                    GC.ReRegisterForFinalize(m_FullPathFile);
                }
            }
        }

        /// <summary>
        /// {0} in _selectScript receives the schema and {1} the table name. Any other literal brace
        /// in the script must be doubled, or string.Format throws FormatException. The DbController
        /// is disposed in finally even when the query fails.
        /// </summary>
        public List<CopyCheckConstraints> ToList(string TableSchema, string TableName)
        {
            List<CopyCheckConstraints> m_CheckConstraints = null;
            DbController db = null;
            try
            {
                db = new DbController(_connectionString);
                m_CheckConstraints = db.ToList<CopyCheckConstraints>(string.Format(_selectScript, TableSchema, TableName));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (db != null)
                {
                    db.Dispose();
                }
            }
            return m_CheckConstraints;
        }

        /// <summary>
        /// Unlike Load and Save, a null or empty DestinationPath does not fall back to
        /// Constants.TemporaryPath: Directory.Exists returns false for it, so the result is false.
        /// Any exception while checking is also reported as false rather than thrown.
        /// </summary>
        internal static bool IsCopyFileExisting(string DestinationPath, string TableSchema, string TableName)
        {
            bool m_Result = false;
            string m_FullPathFile = null;
            try
            {
                if (Directory.Exists(DestinationPath))
                {
                    m_FullPathFile = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                    m_Result = File.Exists(m_FullPathFile);
                }
            }
            catch(Exception)
            {
                m_Result = false;
            }
            finally
            {
                if (!string.IsNullOrEmpty(m_FullPathFile))
                {
                    GC.ReRegisterForFinalize(m_FullPathFile);
                }
            }
            return m_Result;
        }

        #region Private Methods

        /// <summary>
        /// Converts the list to an array and hands it to the array overload. A null list throws
        /// here, which makes Save fail before it writes.
        /// </summary>
        private static string ToJson(List<CopyCheckConstraints> List)
        {
            string m_Json = null;
            try
            {
                m_Json = ToJson(List.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return m_Json;
        }

        /// <summary>
        /// Serializes the array as a JSON array of objects keyed ccid, sid, tid, ccn and ccd, with
        /// the members marked JsonIgnore left out.
        /// </summary>
        private static string ToJson(CopyCheckConstraints[] List)
        {
            string m_Json = null;
            try
            {
                m_Json = JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return m_Json;
        }
        #endregion
    }
}
