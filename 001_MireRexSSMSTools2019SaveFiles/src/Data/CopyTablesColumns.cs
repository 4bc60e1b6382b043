/*
 * Turns SQL Server column metadata for one table into the SQL text needed to copy that table, and
 * keeps that metadata in a JSON file between runs. ToList runs a caller-supplied SELECT template
 * to fill the items, and Save and Load write and read them as "{schema}.{table}.Columns.json"
 * under a folder. The static script builders take a list of items from a single table and produce
 * a SELECT column list, a CREATE TABLE for the real table or a #MM_ temporary copy, a
 * parameterised INSERT and a collation discovery query. All builders quote names and literals
 * through EscapeIdentifier and EscapeLiteral. The static SELECT_FIELDS list is built once by
 * reflection and shared by every instance.
 */
using MireRex.SSMSTools2019.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject("CopyTablesColumns")]
    public class CopyTablesColumns : IDisposable, IDbDefault
    {
        /// <summary>
        /// Holds one DbFieldAttribute for each property mapped to a result column, each stamped
        /// with its property name. The static constructor fills it once, and the
        /// IDbDefault.SelectFields setter replaces it for every instance at once.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;
        /// <summary>
        /// File name pattern with {0} as the schema and {1} as the table; dbo and Orders give
        /// "dbo.Orders.Columns.json".
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.Columns.json";

        /// <summary>
        /// Runs once per AppDomain, before the first use of the type, so SELECT_FIELDS is filled
        /// before any instance or static builder can read it.
        /// </summary>
        static CopyTablesColumns()
        {
            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                var props = new List<PropertyInfo>();
                props.AddRange(typeof(CopyTablesColumns).GetProperties());
                if (props.Count > 0)
                {
                    foreach (var prop in props)
                    {
                        var attrs = prop.GetCustomAttributes(true);
                        if (attrs != null)
                        {
                            foreach (var attr in attrs)
                            {
                                // The exact type comparison means only DbFieldAttribute itself is
                                // collected; an attribute of a derived type on a property would be
                                // passed over.
                                if (attr.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)attr);
                                    // Tags the attribute that was just added with the property it
                                    // came from, so a column name such as COLUMN_ID can be linked
                                    // back to ColumnID.
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = prop.Name;
                                }
                            }
                        }

                        GC.ReRegisterForFinalize(props);
                    }
                }

                GC.ReRegisterForFinalize(props);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        private bool _isDisposed = false;
        private string _selectScript = null;
        private string _connectionString = null;
        /// <summary>
        /// ID fields start at -1 and keep that value until the data or the JSON file sets them.
        /// </summary>
        private long _schemaID = -1;
        private string _tableSchema = null;
        private long _tableID = -1;
        private string _tableName = null;
        private long _columnID = -1;
        private string _columnName = null;
        private long _dataTypeSchemaID = -1;
        private string _dataTypeSchemaName = null;
        private long _dataTypeID = -1;
        /// <summary>
        /// With the default 'y', GetSelectColumn reads the column as CONVERT(VARBINARY(MAX), ...).
        /// CopyDataType is not part of the JSON, so every item that comes back from Load has 'y'
        /// again.
        /// </summary>
        private char _copyDataType = 'y';
        private string _dataTypeName = null;
        private string _dataTypeLength = null;
        private bool _isNullable = false;
        private bool _isKey = false;
        private bool _isIdentity = false;
        private bool _isComputed = false;
        private string _defaultValue = null;
        private long _ordinalPosition = 0;
        private string _computedColumnDefinition = null;
        private string _columnCollation = null;
        private bool _isColumnDataTypeUserDefined = false;
        private bool _isColumnDataTypeAssemblyTypeNonMicrosoft = false;

        public CopyTablesColumns()
        { }

        /// <summary>
        /// ToList needs this constructor, because it is the only place that sets the connection
        /// string and the SELECT template.
        /// </summary>
        public CopyTablesColumns(string ConnectionString,
            string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        [JsonIgnore]
        [IgnoreDbField]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        /// <summary>
        /// Explicit implementation, so the shared list is reachable only through an IDbDefault
        /// reference. Assigning it changes the static list for all instances.
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get { return SELECT_FIELDS; }
            set { SELECT_FIELDS = value; }
        }

        /// <summary>
        /// Saved to JSON as "sid" but not read from query results. The same split holds for TableID
        /// and the two data type IDs.
        /// </summary>
        [JsonProperty("sid")]
        [IgnoreDbField]
        public long SchemaID
        {
            get { return _schemaID; }
            set { _schemaID = value; }
        }

        /// <summary>
        /// Read from the query but left out of the JSON, as TableName, DataTypeSchemaName and
        /// DataTypeName also are. Items built by Load therefore carry null in these fields, and the
        /// CREATE and INSERT builders need them for the table and type names.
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

        [JsonProperty("cid")]
        [DbField("COLUMN_ID", DataType = SqlDbType.Int, IsNullable = false)]
        public long ColumnID
        {
            get { return _columnID; }
            set { _columnID = value; }
        }

        [JsonProperty("cn")]
        [DbField("COLUMN_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        [JsonProperty("dtsid")]
        [IgnoreDbField]
        public long DataTypeSchemaID
        {
            get { return _dataTypeSchemaID; }
            set { _dataTypeSchemaID = value; }
        }

        [JsonIgnore]
        [DbField("DATA_TYPE_SCHEMA", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string DataTypeSchemaName
        {
            get { return _dataTypeSchemaName; }
            set { _dataTypeSchemaName = value; }
        }

        [JsonProperty("dtid")]
        [IgnoreDbField]
        public long DataTypeID
        {
            get { return _dataTypeID; }
            set { _dataTypeID = value; }
        }

        [JsonIgnore]
        [IgnoreDbField]
        public char CopyDataType
        {
            get { return _copyDataType; }
            set { _copyDataType = value; }
        }

        [JsonIgnore]
        [DbField("DATA_TYPE", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string DataTypeName
        {
            get { return _dataTypeName; }
            set { _dataTypeName = value; }
        }

        /// <summary>
        /// When not empty, GetCreateTableScript writes it unchanged inside parentheses after the
        /// type, so "50" or "MAX" must already be valid SQL length text.
        /// </summary>
        [JsonProperty("dtl")]
        [DbField("DATA_TYPE_LENGTH", DataType = SqlDbType.VarChar, IsNullable = true, DefaultValue = "")]
        public string DataTypeLength
        {
            get { return _dataTypeLength; }
            set { _dataTypeLength = value; }
        }

        [JsonProperty("in")]
        [DbField("IS_NULLABLE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsNullable
        {
            get { return _isNullable; }
            set { _isNullable = value; }
        }

        [JsonProperty("ik")]
        [DbField("IS_KEY", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsKey
        {
            get { return _isKey; }
            set { _isKey = value; }
        }

        [JsonProperty("iid")]
        [DbField("IS_IDENTITY", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsIdentity
        {
            get { return _isIdentity; }
            set { _isIdentity = value; }
        }

        [JsonProperty("ic")]
        [DbField("IS_COMPUTED", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsComputed
        {
            get { return _isComputed; }
            set { _isComputed = value; }
        }

        /// <summary>
        /// GetCreateTableScript writes this text as it stands after DEFAULT, so it has to be a SQL
        /// expression and is not quoted or escaped.
        /// </summary>
        [JsonProperty("dv")]
        [DbField("COLUMN_DEFAULT", DataType = SqlDbType.VarChar, IsNullable = true, DefaultValue = "")]
        public string DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        /// <summary>
        /// Sets the INSERT parameter name, so every column in one list needs a distinct ordinal.
        /// </summary>
        [JsonProperty("op")]
        [DbField("ORDINAL_POSITION", DataType = SqlDbType.Int, IsNullable = true, DefaultValue = 0)]
        public long OrdinalPosition
        {
            get { return _ordinalPosition; }
            set { _ordinalPosition = value; }
        }

        /// <summary>
        /// Written as it stands inside AS (...) for computed columns, and only when the real table
        /// is created.
        /// </summary>
        [JsonProperty("ccd")]
        [DbField("COMPUTED_COLUMN_DEFINITION", DataType = SqlDbType.VarChar, IsNullable = true, DefaultValue = "")]
        public string ComputedColumnDefinition
        {
            get { return _computedColumnDefinition; }
            set { _computedColumnDefinition = value; }
        }

        [JsonIgnore]
        [IgnoreDbField]
        public string ColumnCollation
        {
            get { return _columnCollation; }
            set { _columnCollation = value; }
        }

        /// <summary>
        /// Gives the COLLATE clause used for the real table. Collation "Latin1_General_CI_AS" on an
        /// nvarchar column gives " COLLATE Latin1_General_CI_AS". XML columns, user-defined types
        /// and an empty collation all give "".
        /// </summary>
        [JsonIgnore]
        [IgnoreDbField]
        public string ColumnCollationScript
        {
            get
            {
                string _retVal = null;

                if (!string.IsNullOrEmpty(_columnCollation)
                    && DataTypeName.ToUpper().Trim() != "XML"
                    && !IsColumnDataTypeUserDefined)
                {
                    _retVal = " COLLATE " + _columnCollation;
                }
                else
                {
                    _retVal = "";
                }
                return _retVal;
            }
            // Any value assigned here is dropped, so the text is always derived from the
            // collation, type name and user-defined flag.
            set
            { }
        }

        [JsonIgnore]
        [IgnoreDbField]
        public bool IsColumnDataTypeUserDefined
        {
            get { return _isColumnDataTypeUserDefined; }
            set { _isColumnDataTypeUserDefined = value; }
        }

        [JsonIgnore]
        [IgnoreDbField]
        public bool IsColumnDataTypeAssemblyTypeNonMicrosoft
        {
            get { return _isColumnDataTypeAssemblyTypeNonMicrosoft; }
            set { _isColumnDataTypeAssemblyTypeNonMicrosoft = value; }
        }

        /// <summary>
        /// The IsDisposed check makes a second call do nothing.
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

                GC.ReRegisterForFinalize(_columnID);

                if (_columnName != null)
                {
                    GC.ReRegisterForFinalize(_columnName);
                }

                GC.ReRegisterForFinalize(_dataTypeID);
                GC.ReRegisterForFinalize(_copyDataType);

                if (_dataTypeName != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeName);
                }

                if (_dataTypeLength != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeLength);
                }

                GC.ReRegisterForFinalize(_isNullable);
                GC.ReRegisterForFinalize(_isKey);
                GC.ReRegisterForFinalize(_isIdentity);
                GC.ReRegisterForFinalize(_isComputed);

                if (_defaultValue != null)
                {
                    GC.ReRegisterForFinalize(_defaultValue);
                }

                GC.ReRegisterForFinalize(_ordinalPosition);

                if (_computedColumnDefinition != null)
                {
                    GC.ReRegisterForFinalize(_computedColumnDefinition);
                }

                if (_selectScript != null)
                {
                    GC.ReRegisterForFinalize(_selectScript);
                }

                if (_connectionString != null)
                {
                    GC.ReRegisterForFinalize(_connectionString);
                }

                if (_columnCollation != null)
                {
                    GC.ReRegisterForFinalize(_columnCollation);
                }

                GC.ReRegisterForFinalize(_dataTypeSchemaID);

                if (_dataTypeSchemaName != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeSchemaName);
                }

                GC.ReRegisterForFinalize(_isColumnDataTypeUserDefined);
                GC.ReRegisterForFinalize(_isColumnDataTypeAssemblyTypeNonMicrosoft);

                GC.ReRegisterForFinalize(this);

                IsDisposed = true;
            }
        }

        /// <summary>
        /// Joins the SELECT expression of each column with commas in list order. Column A with 's'
        /// and column B with 'd' give "[A],CONVERT(DATETIME2, [B]) AS [B]". An empty list gives "",
        /// and a null list throws.
        /// </summary>
        public static string GetColumnList(List<CopyTablesColumns> Columns)
        {
            StringBuilder sbRetVal = null;

            try
            {
                sbRetVal = new StringBuilder();

                foreach (CopyTablesColumns _columnItem in Columns)
                {
                    // A comma is needed before every item but the first, and GetSelectColumn never
                    // returns empty text, so a non-empty builder is enough to tell.
                    if (sbRetVal.ToString().Trim().Length > 0)
                    {
                        sbRetVal.Append(",");
                    }

                    sbRetVal.Append(
                        GetSelectColumn(_columnItem.ColumnName, _columnItem.CopyDataType));
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                if (sbRetVal == null)
                {
                    sbRetVal = new StringBuilder();
                }
            }

            return sbRetVal.ToString();
        }

        public static string[] GetCollationDiscoveryColumnScript(List<CopyTablesColumns> Columns)
        {
            string[] _retVal = null;
            StringBuilder sbColumns = null;
            StringBuilder sbSELECTs = null;

            try
            {
                sbColumns = new StringBuilder();
                sbSELECTs = new StringBuilder();
                foreach (CopyTablesColumns _columnItem in Columns)
                {
                    if (sbColumns.ToString().Trim().Length > 0)
                    {
                        sbColumns.Append(", ");
                    }

                    if (sbSELECTs.ToString().Trim().Length > 0)
                    {
                        sbSELECTs.Append("UNION ");
                    }

                    sbColumns.AppendFormat("'{0}'", EscapeLiteral(_columnItem.ColumnName));
                    // Each SELECT ends with CRLF, so the next "UNION " starts on its own line.
                    sbSELECTs.AppendFormat("SELECT '{0}' AS [COLUMN_NAME], @dbCollation AS [COLLATION_NAME]{1}",
                        EscapeLiteral(_columnItem.ColumnName),
                        "\r\n");
                }

                // For an empty list the placeholders "''" and a single SELECT with an empty name
                // keep both fragments valid SQL.
                _retVal = new string[]
                {
                    sbColumns.ToString().Length == 0 ? "''" : sbColumns.ToString(),
                    sbSELECTs.ToString().Length == 0 ? "SELECT '' AS [COLUMN_NAME], @dbCollation AS [COLLATION_NAME]" : sbSELECTs.ToString()
                };
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                if (sbColumns != null)
                {
                    GC.ReRegisterForFinalize(sbColumns);
                }

                if (sbSELECTs != null)
                {
                    GC.ReRegisterForFinalize(sbSELECTs);
                }
            }

            return _retVal;
        }


        /// <summary>
        /// When IsTableExisting is true, this writes a temporary #MM_ table instead of the real
        /// one. In that mode computed columns are left out, user-defined types are replaced by
        /// their base type, and non-Microsoft assembly types become VARBINARY(MAX). DataTypes must
        /// be given whenever a user-defined column can occur in that mode.
        /// </summary>
        public static string GetCreateTableScript(List<CopyTablesColumns> Columns,
            bool IsTableExisting,
            List<DataType> DataTypes = null)
        {
            // _first tracks whether any column has been written yet. The CREATE TABLE header
            // already makes the builder non-empty, so its length alone can't decide when to add a
            // comma.
            bool _first = true, _isTemporaryTable = false;
            StringBuilder sbRetVal = null;

            try
            {
                sbRetVal = new StringBuilder();
                foreach (CopyTablesColumns _columnItem in Columns)
                {
                    // The header is written only when the first item is reached, and the table
                    // name comes from that first item, so every item must belong to one table. An
                    // empty list gives only "\r\n);".
                    if (sbRetVal.ToString().Trim().Length == 0)
                    {
                        if (IsTableExisting)
                        {
                            // The temporary name joins schema and table with no separator; dbo and
                            // Orders give [#MM_dboOrders]. The INSERT builder forms the same name,
                            // so the two scripts match.
                            sbRetVal.AppendFormat("CREATE TABLE {0}({1}",
                                string.Format("[{0}]", EscapeIdentifier("#MM_" + _columnItem.TableSchema + _columnItem.TableName)),
                                "\r\n");

                            _isTemporaryTable = true;
                        }
                        else
                        {
                            sbRetVal.AppendFormat("CREATE TABLE {0}({1}",
                                string.Format("[{0}].[{1}]", EscapeIdentifier(_columnItem.TableSchema), EscapeIdentifier(_columnItem.TableName)),
                                "\r\n");
                        }
                    }

                    // Computed columns are written only for the real table. For the temporary copy
                    // they are left out entirely, and no comma is added for them.
                    if (!_columnItem.IsComputed
                        || (!_isTemporaryTable && _columnItem.IsComputed))
                    {
                        if (sbRetVal.ToString().Trim().Length > 0
                            && !_first)
                        {
                            sbRetVal.Append(",\r\n");
                        }

                        sbRetVal.AppendFormat("\t[{0}] ", EscapeIdentifier(_columnItem.ColumnName));

                        if (!_columnItem.IsComputed)
                        {
                            if (_isTemporaryTable
                                && _columnItem.IsColumnDataTypeUserDefined)
                            {
                                // Uses every DataTypes entry whose ID matches the column. Each one
                                // appends its own type text, so the list should hold exactly one
                                // entry per ID.
                                List<DataType> _dtFilterResult =
                                    DataTypes.FindAll(dtItem => dtItem.DataTypeID == _columnItem.DataTypeID);
                                foreach (DataType _dataTypeItem in _dtFilterResult)
                                {
                                    if (!string.IsNullOrEmpty(_dataTypeItem.BaseCharacterMaxLenght)
                                        || !string.IsNullOrEmpty(_dataTypeItem.BaseNumericPrecision))
                                    {
                                        // The 's' copy type picks the base character length, and
                                        // any other type picks precision and scale. A base
                                        // nvarchar of 50 gives "[nvarchar](50)", and a base
                                        // decimal of 10 and 2 gives "[decimal](10, 2)".
                                        sbRetVal.AppendFormat("[{0}]({1})", _dataTypeItem.BasedDataType,
                                            _columnItem.CopyDataType == 's'
                                                ? _dataTypeItem.BaseCharacterMaxLenght
                                                : _dataTypeItem.BaseNumericPrecision + ", " +
                                                  _dataTypeItem.BaseNumericScale);
                                    }
                                    else
                                    {
                                        sbRetVal.AppendFormat("[{0}]", _dataTypeItem.BasedDataType);
                                    }
                                }
                            }
                            else if (_isTemporaryTable
                                     && _columnItem.IsColumnDataTypeAssemblyTypeNonMicrosoft)
                            {
                                // The temporary copy stores these columns as
                                // [sys].[VARBINARY](MAX). This matches how GetSelectColumn reads
                                // 'y' columns.
                                sbRetVal.AppendFormat("[{0}].[{1}]({2})", "sys", "VARBINARY",
                                    "MAX");
                            }
                            else
                            {
                                // The usual path writes schema and type with the optional length,
                                // so sys, nvarchar and "50" give "[sys].[nvarchar](50)".
                                if (!string.IsNullOrEmpty(_columnItem.DataTypeLength))
                                {
                                    sbRetVal.AppendFormat("[{0}].[{1}]({2})", _columnItem.DataTypeSchemaName,
                                        _columnItem.DataTypeName, _columnItem.DataTypeLength);
                                }
                                else
                                {
                                    sbRetVal.AppendFormat("[{0}].[{1}]", _columnItem.DataTypeSchemaName,
                                        _columnItem.DataTypeName);
                                }
                            }

                            // Identity columns never get a DEFAULT, and a default that is only
                            // whitespace is skipped.
                            if (!string.IsNullOrEmpty(_columnItem.DefaultValue)
                                && !_columnItem.IsIdentity)
                            {
                                if (_columnItem.DefaultValue.Trim().Length > 0)
                                {
                                    sbRetVal.AppendFormat(" DEFAULT {0}", _columnItem.DefaultValue);
                                }
                            }

                            // Every identity column is created as IDENTITY(1, 1).
                            if (_columnItem.IsIdentity)
                            {
                                sbRetVal.Append(" IDENTITY(1, 1)");
                            }

                            // The real table uses ColumnCollationScript. In the temporary branch
                            // user-defined columns already have their base type, so only the XML
                            // check and the empty check remain.
                            if (!_isTemporaryTable)
                            {
                                sbRetVal.Append(_columnItem.ColumnCollationScript);
                            }
                            else
                            {
                                if (
                                    !string.IsNullOrEmpty(_columnItem.ColumnCollation) &&
                                    _columnItem.DataTypeName.ToUpper().Trim() != "XML"
                                )
                                {
                                    sbRetVal.AppendFormat(" COLLATE {0} ", _columnItem.ColumnCollation);
                                }
                            }

                            // Every non-computed column states NULL or NOT NULL explicitly.
                            if (_columnItem.IsNullable)
                            {
                                sbRetVal.Append(" NULL");
                            }
                            else
                            {
                                sbRetVal.Append(" NOT NULL");
                            }
                        }
                        else
                        {
                            // Computed columns get only their expression after the name, with no
                            // type, default or nullability.
                            sbRetVal.AppendFormat(" AS ({0})", _columnItem.ComputedColumnDefinition);
                        }

                        _first = false;
                    }
                }

                // The closing parenthesis is added even when no column was written.
                sbRetVal.Append("\r\n);");
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                if (sbRetVal == null)
                {
                    sbRetVal = new StringBuilder();
                }

                GC.ReRegisterForFinalize(_isTemporaryTable);
            }

            return sbRetVal.ToString();
        }

        public static string GetInsertTableScript(List<CopyTablesColumns> Columns,
            bool IsTableExisting)
        {
            string _retVal = null;
            StringBuilder sbColumns = null;
            StringBuilder sbValues = null;
            string sIDENTITY_INSERT_ON = null;
            string sIDENTITY_INSERT_OFF = null;
            bool hasIdentityColumn = false;
            bool _first = true;

            try
            {
                sbColumns = new StringBuilder();
                sbValues = new StringBuilder();
                // Checked over the whole list first, because the IDENTITY_INSERT statements wrap
                // the INSERT and SQL Server rejects explicit identity values without them.
                hasIdentityColumn =
                    Columns.Exists(item => item.IsIdentity);
                foreach (CopyTablesColumns _columnItem in Columns)
                {
                    // As in the CREATE builder, the first item gives the target name and the
                    // header is written only once. An empty list gives ")\r\n VALUES ();".
                    if (sbColumns.ToString().Trim().Length == 0)
                    {
                        if (IsTableExisting)
                        {
                            if (hasIdentityColumn)
                            {
                                // Each IDENTITY_INSERT statement ends with two CRLFs, which keeps
                                // it apart from the INSERT when the parts are joined.
                                sIDENTITY_INSERT_ON = string.Format(" SET IDENTITY_INSERT {0} {1};{2}{2}",
                                    string.Format("[{0}]", EscapeIdentifier("#MM_" + _columnItem.TableSchema + _columnItem.TableName)),
                                    "ON", "\r\n");

                                sIDENTITY_INSERT_OFF = string.Format(" SET IDENTITY_INSERT {0} {1};{2}{2}",
                                    string.Format("[{0}]", EscapeIdentifier("#MM_" + _columnItem.TableSchema + _columnItem.TableName)),
                                    "OFF", "\r\n");
                            }

                            sbColumns.AppendFormat("INSERT INTO {0}(",
                                string.Format("[{0}]", EscapeIdentifier("#MM_" + _columnItem.TableSchema + _columnItem.TableName)));
                        }
                        else
                        {
                            if (hasIdentityColumn)
                            {
                                sIDENTITY_INSERT_ON = string.Format(" SET IDENTITY_INSERT {0} {1};{2}{2}",
                                    string.Format("[{0}].[{1}]", EscapeIdentifier(_columnItem.TableSchema), EscapeIdentifier(_columnItem.TableName)),
                                    "ON", "\r\n");

                                sIDENTITY_INSERT_OFF = string.Format(" SET IDENTITY_INSERT {0} {1};{2}{2}",
                                    string.Format("[{0}].[{1}]", EscapeIdentifier(_columnItem.TableSchema), EscapeIdentifier(_columnItem.TableName)),
                                    "OFF", "\r\n");
                            }

                            sbColumns.AppendFormat("INSERT INTO {0}(",
                                string.Format("[{0}].[{1}]", EscapeIdentifier(_columnItem.TableSchema), EscapeIdentifier(_columnItem.TableName)));
                        }
                    }

                    // Computed columns are skipped because they can't be inserted into, so they
                    // get neither a column entry nor a parameter.
                    if (!_columnItem.IsComputed)
                    {
                        if (sbColumns.ToString().Trim().Length > 0
                            && !_first)
                        {
                            sbColumns.Append(", ");
                        }

                        sbColumns.AppendFormat("[{0}] ", EscapeIdentifier(_columnItem.ColumnName));

                        // The values builder has no header, so a non-empty check is enough to
                        // place the commas here.
                        if (sbValues.ToString().Trim().Length > 0)
                        {
                            sbValues.Append(", ");
                        }

                        // Parameter names take the column's ordinal position, so any column name
                        // gives a valid and distinct name. For example, the third column becomes
                        // @MM_3. The caller must bind parameters under the same rule.
                        sbValues.AppendFormat("@MM_{0} ", _columnItem.OrdinalPosition);

                        _first = false;
                    }
                }

                // The trims remove the trailing space that each column and parameter entry leaves
                // before the closing parenthesis.
                if (!hasIdentityColumn)
                {
                    _retVal = sbColumns.ToString().Trim() + ")" + "\r\n" + " VALUES " +
                              "(" + sbValues.ToString().Trim() + ");";
                }
                else
                {
                    _retVal =
                        sIDENTITY_INSERT_ON +
                        sbColumns.ToString().Trim() + ")" + "\r\n" +
                        " VALUES " + "(" + sbValues.ToString().Trim() +
                        ");" + "\r\n" + "\r\n" + sIDENTITY_INSERT_OFF;
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                if (sbColumns != null)
                {
                    GC.ReRegisterForFinalize(sbColumns);
                }

                if (sbValues != null)
                {
                    GC.ReRegisterForFinalize(sbValues);
                }

                if (sIDENTITY_INSERT_ON != null)
                {
                    GC.ReRegisterForFinalize(sIDENTITY_INSERT_ON);
                }

                if (sIDENTITY_INSERT_OFF != null)
                {
                    GC.ReRegisterForFinalize(sIDENTITY_INSERT_OFF);
                }

                GC.ReRegisterForFinalize(hasIdentityColumn);
            }

            return _retVal;
        }

        /// <summary>
        /// Returns the saved list for the table. A missing file gives an empty list, and a folder
        /// that does not exist gives null. An empty path falls back to Constants.TemporaryPath.
        /// </summary>
        public static List<CopyTablesColumns> Load(string DestinationPath,
            string TableSchema, string TableName)
        {
            List<CopyTablesColumns> _retVal = null;
            string _filePath = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (System.IO.Directory.Exists(DestinationPath))
                {
                    _filePath = System.IO.Path.Combine(DestinationPath,
                        string.Format(_defaultFileName, TableSchema, TableName));
                    if (System.IO.File.Exists(_filePath))
                    {
                        // The path variable is reused to hold the file's JSON text before it is
                        // deserialised.
                        _filePath =
                            System.IO.File.ReadAllText(_filePath);

                        _retVal =
                            Newtonsoft.Json.JsonConvert
                                .DeserializeObject<List<CopyTablesColumns>>(_filePath);
                    }
                    else
                    {
                        _retVal = new List<CopyTablesColumns>();
                    }
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_filePath))
                {
                    GC.ReRegisterForFinalize(_filePath);
                }
            }

            return _retVal;
        }

        /// <summary>
        /// Creates the folder if needed, then writes the list as JSON, replacing any file already
        /// there for the same schema and table.
        /// </summary>
        public static void Save(List<CopyTablesColumns> List, string DestinationPath,
            string TableSchema, string TableName)
        {
            string _filePath = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (!System.IO.Directory.Exists(DestinationPath))
                {
                    System.IO.Directory.CreateDirectory(DestinationPath);
                }

                _filePath = System.IO.Path.Combine(DestinationPath,
                    string.Format(_defaultFileName, TableSchema, TableName));
                // Only members without JsonIgnore are written, under their short names such as
                // "cid" and "cn", so the table, schema and data type names are not part of the
                // file.
                System.IO.File.WriteAllText(_filePath, ToJson(List));
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_filePath))
                {
                    GC.ReRegisterForFinalize(_filePath);
                }
            }
        }

        /// <summary>
        /// Fills the template's {0} with the escaped schema and {1} with the escaped table name,
        /// then runs the query on a new DbController. The controller is disposed in finally even
        /// when the query throws. The object must have been built with the two-argument
        /// constructor.
        /// </summary>
        public List<CopyTablesColumns> ToList(string TableSchema,
            string TableName)
        {
            List<CopyTablesColumns> _retVal = null;
            DbController DB = null;

            try
            {
                DB = new DbController(_connectionString);
                _retVal = DB.ToList<CopyTablesColumns>(
                    string.Format(_selectScript, EscapeLiteral(TableSchema), EscapeLiteral(TableName)));
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                if (DB != null)
                {
                    DB.Dispose();
                }
            }

            return _retVal;
        }

        /// <summary>
        /// Maps a copy type letter to the SELECT expression for one column. 'b', 'n' and 's' read
        /// the column as it is, and 'd' converts it to DATETIME2. 'y' and any other letter convert
        /// it to VARBINARY(MAX). The converted forms keep the column name as their alias.
        /// </summary>
        private static string GetSelectColumn(string ColumnName, char CopyDataType)
        {
            int _index = -1;
            string _retVal = null;

            try
            {
                switch (CopyDataType)
                {
                    case 'b':
                    case 'n':
                    case 's':
                        _retVal = string.Format("[{0}]", EscapeIdentifier(ColumnName));
                        break;
                    // Column "A]B" with 'd' gives "CONVERT(DATETIME2, [A]]B]) AS [A]]B]".
                    case 'd':
                        _retVal = string.Format("CONVERT(DATETIME2, [{0}]) AS [{0}]", EscapeIdentifier(ColumnName));
                        break;
                    default:
                    case 'y':
                        _retVal = string.Format("CONVERT(VARBINARY(MAX), [{0}]) AS [{0}]", EscapeIdentifier(ColumnName));
                        break;
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                GC.ReRegisterForFinalize(_index);
            }

            return _retVal;
        }

        /// <summary>
        /// Doubles each closing bracket, so a name inside [ ] can't end early; "a]b" becomes
        /// "a]]b". A null name stays null.
        /// </summary>
        private static string EscapeIdentifier(string Name)
        {
            return Name == null ? null : Name.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles each single quote for use inside '...' literals, so "O'Brien" becomes
        /// "O''Brien". A null value stays null.
        /// </summary>
        private static string EscapeLiteral(string Value)
        {
            return Value == null ? null : Value.Replace("'", "''");
        }

        /// <summary>
        /// Turns the list into an array and passes it to the array overload, which gives the same
        /// JSON array shape.
        /// </summary>
        private static string ToJson(List<CopyTablesColumns> List)
        {
            string _retVal = null;

            try
            {
                _retVal = ToJson(List.ToArray());
            }
            catch (Exception Ex)
            {
                throw Ex;
            }

            return _retVal;
        }

        private static string ToJson(CopyTablesColumns[] List)
        {
            string _retVal = null;

            try
            {
                // Newtonsoft.Json writes each public property that has no JsonIgnore, under the
                // name from its JsonProperty attribute.
                _retVal = JsonConvert.SerializeObject(List);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }

            return _retVal;
        }
    }
}
