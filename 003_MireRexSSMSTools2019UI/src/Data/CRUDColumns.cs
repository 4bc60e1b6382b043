using MireRex.SSMSTools2019.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

#pragma warning disable CS0168, CS0219
namespace MireRex.SSMSTools2019.UI.Data
{
    /// <summary>
    /// Class File for the database table: CRUD.COLUMNS
    /// </summary>
    public class CRUDColumns : IDisposable, IDbDefault
    {
        /// <summary>
        /// Fields used when selecting from this table.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS;

        /// <summary>
        /// Default status is for IF this object IsDisposed.
        /// </summary>
        private bool _isDisposed = false;

        /// <summary>
        /// Default value for [PARAMETER_ID] column in the table CRUD.COLUMNS
        /// </summary>
        private Int64 _parameterID = 0;

        /// <summary>
        /// Default value for [PARAMETER_NAME] column in the table CRUD.COLUMNS
        /// </summary>
        private String _parameterName = null;

        /// <summary>
        /// Default value for [COLUMN_NAME] column in the table CRUD.COLUMNS
        /// </summary>
        private String _columnName = null;

        /// <summary>
        /// Default value for [DATA_TYPE] column in the table CRUD.COLUMNS
        /// </summary>
        private String _dataType = null;

        /// <summary>
        /// Default value for [DATA_TYPE_LENGTH] column in the table CRUD.COLUMNS
        /// </summary>
        private String _dataTypeLength = null;

        /// <summary>
        /// Default value for [IS_NULLABLE] column in the table CRUD.COLUMNS
        /// </summary>
        private Boolean _isNullable = false;

        /// <summary>
        /// Default value for [IS_KEY] column in the table CRUD.COLUMNS
        /// </summary>
        private Boolean _isKey = false;

        /// <summary>
        /// Default value for [IS_IDENTITY] column in the table CRUD.COLUMNS
        /// </summary>
        private Boolean _isIdentity = false;

        /// <summary>
        /// Default value for [IS_COMPUTED] column in the table CRUD.COLUMNS
        /// </summary>
        private Boolean _isComputed = false;

        /// <summary>
        /// Default value if ColumnDefault is NOT empty string then this column is using a DefaultValue
        /// </summary>
        private Boolean _columnDefaultUsed = false;

        /// <summary>
        /// Default value for [COLUMN_DEFAULT] column in the table CRUD.COLUMNS
        /// </summary>
        private String _columnDefault = null;

        /// <summary>
        /// Default value for [ORDINAL_POSITION] column in the table CRUD.COLUMNS
        /// </summary>
        private Int64 _ordinalPosition = 0;

        /// <summary>
        /// Select script used for filling this table.
        /// </summary>
        private String _selectScript = null;

        /// <summary>
        /// Connection string used for connecting to database.
        /// </summary>
        private String _connectionString = null;

        /// <summary>
        /// Default value if we are reading the SP as Output type View
        /// </summary>
        private Boolean _isReadOutputTypeView = false;

        /// <summary>
        /// Static constructor
        /// </summary>
        static CRUDColumns()
        {
            // Starts empty on every type load; the list is filled once here and shared by all
            // instances and by the IDbDefault.SelectFields setter, so a replacement assigned there
            // affects every CRUDColumns.
            SELECT_FIELDS = null;
            List<PropertyInfo> _properties = null;

            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                _properties = new List<PropertyInfo>();
                // Only public instance properties are scanned, so a DbFieldAttribute on a private
                // member is never added to SELECT_FIELDS.
                _properties.AddRange(typeof(CRUDColumns).GetProperties());
                if (_properties.Count > 0)
                {
                    foreach (PropertyInfo property in _properties)
                    {
                        object[] customAttributes = property.GetCustomAttributes(true);
                        if (customAttributes != null)
                        {
                            foreach (object customAttribute in customAttributes)
                            {
                                // Exact type match: a subclass of DbFieldAttribute is skipped, and
                                // IgnoreDbField properties add nothing because their attribute is
                                // a different type.
                                if (customAttribute.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)customAttribute);
                                    // The attribute instance is the one just added, so
                                    // PropertyName ties each column name back to the property it
                                    // maps to.
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = property.Name;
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
                // Rethrowing this way resets the stack trace; an exception here surfaces as a
                // TypeInitializationException and the type is unusable afterward.
                throw ex;
            }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CRUDColumns()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ConnectionString">Connection string used for connecting to database.</param>
        /// <param name="SelectScript">The Select statement used for fetching data.</param>
        public CRUDColumns(string ConnectionString, string SelectScript)
        {
            // Both values are needed by ToList; an instance built with the parameterless
            // constructor has neither.
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }

        #region "Public Properties"

        /// <summary>
        /// Property - IsDisposed
        /// </summary>
        [IgnoreDbField]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        /// <summary>
        /// Property - [PARAMETER_ID] column in the CRUD.COLUMNS table 
        /// </summary>
        [DbFieldAttribute("PARAMETER_ID", DataType = SqlDbType.Int, IsNullable = false, DefaultValue = 0)]
        public Int64 ParameterID
        {
            get { return _parameterID; }
            set { _parameterID = value; }
        }

        /// <summary>
        /// Get or Set the SelectFields for this object.
        /// </summary>
        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields { get => SELECT_FIELDS; set => SELECT_FIELDS = value; }

        /// <summary>
        /// Property - [PARAMETER_NAME] column in the CRUD.COLUMNS table 
        /// </summary>
        [DbFieldAttribute("PARAMETER_NAME", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string ParameterName
        {
            get { return _parameterName; }
            set { _parameterName = value; }
        }

        /// <summary>
        /// Property - [COLUMN_NAME] column in the CRUD.COLUMNS table 
        /// </summary>
        [DbFieldAttribute("COLUMN_NAME", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        /// <summary>
        /// Property - [DATA_TYPE] column in the CRUD.COLUMNS table 
        /// </summary>
        [DbFieldAttribute("DATA_TYPE", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        /// <summary>
        /// Property - [DATA_TYPE_LENGTH] column in the CRUD.COLUMNS table 
        /// </summary>
        [DbFieldAttribute("DATA_TYPE_LENGTH", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string DataTypeLength
        {
            get { return _dataTypeLength; }
            set { _dataTypeLength = value; }
        }

        /// <summary>
        /// Property - [IS_NULLABLE] column in the CRUD.COLUMNS table 
        /// </summary>
        [DbFieldAttribute("IS_NULLABLE", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public Boolean IsNullable
        {
            get { return _isNullable; }
            set { _isNullable = value; }
        }

        /// <summary>
        /// Property - [IS_KEY] column in the CRUD.COLUMNS table 
        /// </summary>
        [DbFieldAttribute("IS_KEY", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public Boolean IsKey
        {
            get { return _isKey; }
            set { _isKey = value; }
        }

        /// <summary>
        /// Property - [IS_IDENTITY] column in the CRUD.COLUMNS table 
        /// </summary>
        [DbFieldAttribute("IS_IDENTITY", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public Boolean IsIdentity
        {
            get { return _isIdentity; }
            set { _isIdentity = value; }
        }

        /// <summary>
        /// Property - [IS_COMPUTED] column in the CRUD.COLUMNS table 
        /// </summary>
        [DbFieldAttribute("IS_COMPUTED", DataType = SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public Boolean IsComputed
        {
            get { return _isComputed; }
            set { _isComputed = value; }
        }

        /// <summary>
        /// Property COLUMN_DEFAULT is a workaround property for [COLUMN_DEFAULT] i.e.
        /// - EnableClearButton property cannot be done in XAML on a binded datafield because
        /// it has a 'trigger' on string.IsNullOrEmpty which this excludes string [ColumnDefault].
        /// </summary>
        [IgnoreDbField]
        public bool ColumnDefaultUsed
        {
            get { return _columnDefaultUsed; }
            set { _columnDefaultUsed = value; }
        }

        /// <summary>
        /// Property - [COLUMN_DEFAULT] column in the CRUD.COLUMNS table 
        /// </summary>
        [DbFieldAttribute("COLUMN_DEFAULT", DataType = SqlDbType.NVarChar, IsNullable = true, DefaultValue = "NULL")]
        public string ColumnDefault
        {
            get { return _columnDefault; }
            set 
            { 
                _columnDefault = value;
                // Keeps ColumnDefaultUsed in step with the text: null or "" gives false, any other
                // string, including "NULL", gives true.
                if (string.IsNullOrEmpty(_columnDefault))
                {
                    ColumnDefaultUsed = false;
                }
                else
                {
                    ColumnDefaultUsed = true;
                }
            }
        }

        /// <summary>
        /// Property - [ORDINAL_POSITION] column in the CRUD.COLUMNS table 
        /// </summary>
        [DbFieldAttribute("ORDINAL_POSITION", DataType = SqlDbType.Int, IsNullable = false, DefaultValue = 0)]
        public Int64 OrdinalPosition
        {
            get { return _ordinalPosition; }
            set { _ordinalPosition = value; }
        }

        /// <summary>
        /// Property - IsCreateRemoveButtonEnabled is a workaround property since 
        /// EnableClearButton property cannot be done in XAML on a binded datafield.
        /// </summary>
        [IgnoreDbField]
        public bool IsCreateRemoveButtonEnabled
        {
            get 
            {
                // Remove is enabled only for negative ids, e.g. ParameterID -1 gives true and 0
                // gives false. The empty setter lets two-way bindings write without effect.
                return ParameterID > -1 ? false : true;
            }
            set { }
        }

        /// <summary>
        /// Property - CRUD button 'Remove' Is Enabled
        /// </summary>
        [IgnoreDbField]
        public bool IsReadRemoveButtonEnabled
        {
            get
            {
                bool _enabled = true;

                // A key column, or any column while reading the output as a view, cannot be
                // removed from the read script.
                if(IsKey || IsReadOutputTypeView)
                {
                    _enabled = false;
                }

                return _enabled;
            }
            set {}
        }

        /// <summary>
        /// Property IsReadOutputTypeView
        /// </summary>
        [IgnoreDbField]
        public bool IsReadOutputTypeView
        {
            get => _isReadOutputTypeView; 
            set => _isReadOutputTypeView = value;
        }

        /// <summary>
        /// Property - CRUD button 'Remove' Is Enabled
        /// </summary>
        [IgnoreDbField]
        public bool IsUpdateRemoveButtonEnabled
        {
            get
            {
                // Same rule as the create button: only negative ParameterID values enable Remove.
                return ParameterID > -1 ? false : true;
            }
            set { }
        }

        /// <summary>
        /// Property - CRUD button 'Remove' Is Enabled
        /// </summary>
        [IgnoreDbField]
        public bool IsDeleteRemoveButtonEnabled
        {
            get
            {
                // Delete scripts keep key columns; only non-key columns may be removed.
                return IsKey ? false : true;
            }
            set { }
        }

        #endregion

        #region "Public methods"

        /// <summary>
        /// Disposes the object
        /// </summary>
        public void Dispose()
        {
            // Guarded so a second Dispose call does nothing.
            if (!IsDisposed)
            {
                if (_parameterName != null)
                    GC.ReRegisterForFinalize(_parameterName);
                if (_dataType != null)
                    GC.ReRegisterForFinalize(_dataType);
                if (_dataTypeLength != null)
                    GC.ReRegisterForFinalize(_dataTypeLength);
                // Boolean and Int64 fields are boxed for these calls, so each call acts on a fresh
                // boxed copy and not on the field.
                GC.ReRegisterForFinalize(_isNullable);
                GC.ReRegisterForFinalize(_isKey);
                GC.ReRegisterForFinalize(_isIdentity);
                GC.ReRegisterForFinalize(_isComputed);
                GC.ReRegisterForFinalize(_columnDefaultUsed);
                if (_columnDefault != null)
                    GC.ReRegisterForFinalize(_columnDefault);
                GC.ReRegisterForFinalize(_ordinalPosition);
                if (_selectScript != null)
                    GC.ReRegisterForFinalize(_selectScript);
                if (_connectionString != null)
                    GC.ReRegisterForFinalize(_connectionString);
                GC.ReRegisterForFinalize(_isReadOutputTypeView);
                GC.ReRegisterForFinalize(this);
                // Set last; until this runs, Dispose may be entered again.
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Public method for initializing this table.
        /// </summary>
        /// <returns>Returns list of CRUDColumns.</returns>
        public List<CRUDColumns> ToList(string TableSchema, string TableName)
        {
            List<CRUDColumns> list = null;
            DbController dbController = null;

            try
            {
                // A new controller per call, released in finally even when the query throws.
                dbController = new DbController(_connectionString);

                // _selectScript is a format string: {0} takes the schema and {1} the table name,
                // e.g. "dbo" and "Orders". A null script throws here.
                list = dbController.ToList<CRUDColumns>(string.Format(_selectScript, TableSchema?.Replace("'", "''"), TableName?.Replace("'", "''")));
            }
            catch (Exception ex)
            {
                // Rethrowing this way replaces the original stack trace with this line's.
                throw ex;
            }
            finally
            {
                if (dbController != null)
                    dbController.Dispose();
            }
            return list;
        }

        /// <summary>
        /// Public method for cloning this entity.
        /// </summary>
        /// <returns>Returns CRUDColumns entity.</returns>
        public CRUDColumns Clone()
        {
            CRUDColumns clone = null;

            try
            {
                // ColumnDefaultUsed is assigned after ColumnDefault, so it overrides the value the
                // ColumnDefault setter derived. ParameterID, IsReadOutputTypeView and the
                // connection details are not copied; the clone's ParameterID is 0, so its create
                // and update Remove buttons are disabled.
                clone = new CRUDColumns()
                {
                    ColumnDefault = this.ColumnDefault,
                    ColumnDefaultUsed = this.ColumnDefaultUsed,
                    DataType = this.DataType,
                    DataTypeLength = this.DataTypeLength,
                    IsComputed = this.IsComputed,
                    IsDisposed = this.IsDisposed,
                    IsIdentity = this.IsIdentity,
                    IsKey = this.IsKey,
                    IsNullable = this.IsNullable,
                    OrdinalPosition = this.OrdinalPosition,
                    ParameterName = this.ParameterName,
                    ColumnName = this.ColumnName
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return clone;
        }
        #endregion
    }
}
