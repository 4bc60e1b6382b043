/*
 * Describes a SQL Server data type, either read from a database or kept in a DataType.json file,
 * and builds T-SQL that recreates it. The static constructor collects each public property's
 * DbFieldAttribute into the shared SELECT_FIELDS list, which IDbDefault exposes. ToList fills
 * instances by running a select script through DbController. Load and Save move whole lists to and
 * from the JSON file, in a folder that defaults to Constants.AppDataPath. The computed properties
 * and GetCreateAssemblyTypeScript read only the stored fields, so they work the same on loaded or
 * queried instances. Their setters discard any value.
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
    /// <summary>
    /// JSON uses the short JsonProperty keys (dti, dtn, dts and so on). Renaming a key means
    /// existing DataType.json files no longer fill that property on Load, and it keeps its field
    /// default.
    /// </summary>
    [JsonObject("DataType")]
    public class DataType : IDisposable, IDbDefault
    {
        #region static
        /// <summary>
        /// One list is shared by every instance and by IDbDefault.SelectFields. Assigning through
        /// that setter replaces the field list for all DataType objects at once. The static
        /// constructor fills it with one entry per public property that carries a DbFieldAttribute.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        private const string _defaultFileName = "DataType.json";

        /// <summary>
        /// Runs once, before the type is first used. GetProperties returns only public properties,
        /// so the explicit IDbDefault.SelectFields is never scanned. The exact type test skips
        /// attributes of any other type, so properties marked only with IgnoreDbField, such as
        /// DataTypeSchemaID, add nothing. Each entry gets PropertyName set to its property: for
        /// example, the DATA_TYPE_ID entry gets "DataTypeID". Entry order follows GetProperties,
        /// which reflection does not guarantee. An exception here surfaces as
        /// TypeInitializationException, and the type then cannot be used.
        /// </summary>
        static DataType()
        {
            List<PropertyInfo> _PropList = null;
            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                _PropList = new List<PropertyInfo>();
                _PropList.AddRange(typeof(DataType).GetProperties());

                if (_PropList.Count > 0)
                {
                    foreach (PropertyInfo _Prop in _PropList)
                    {
                        object[] _PropObjects = _Prop.GetCustomAttributes(true);

                        if (_PropObjects != null)
                        {
                            foreach (object _PObject in _PropObjects)
                            {
                                if (_PObject.GetType() == typeof(DbFieldAttribute))
                                {
                                    SELECT_FIELDS.Add((DbFieldAttribute)_PObject);
                                    SELECT_FIELDS[SELECT_FIELDS.Count - 1].PropertyName = _Prop.Name;
                                }
                            }
                        }

                        GC.ReRegisterForFinalize(_PropList);
                    }
                }

                GC.ReRegisterForFinalize(_PropList);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Only the two-argument constructor sets these, and only ToList reads them. They are
        /// private and unattributed, so Newtonsoft does not serialize them, and instances from Load
        /// have both null.
        /// </summary>
        private string _selectScript = null;
        private string _connectionString = null;

        #region public
        /// <summary>
        /// Newtonsoft uses this public parameterless constructor when Load deserializes the list.
        /// </summary>
        public DataType() { }
        /// <summary>
        /// Makes this instance a query holder whose ToList runs SelectScript against
        /// ConnectionString.
        /// </summary>
        public DataType(string ConnectionString, string SelectScript)
        {
            _connectionString = ConnectionString;
            _selectScript = SelectScript;
        }
        #endregion

        #region propertie(s)
        [JsonIgnore, IgnoreDbField]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }
        private bool _isDisposed = false;

        [JsonIgnore, IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields
        {
            get { return SELECT_FIELDS; }
            set { SELECT_FIELDS = value; }
        }

        [JsonProperty("dti"), DbField("DATA_TYPE_ID", DataType = System.Data.SqlDbType.Int, IsNullable = false)]
        public long DataTypeID
        {
            get { return _dataTypeID; }
            set { _dataTypeID = value; }
        }
        private long _dataTypeID = 0;

        /// <summary>
        /// Kept only in JSON; IgnoreDbField keeps it out of SELECT_FIELDS.
        /// GetCreateAssemblyTypeScript matches on it together with DataTypeID.
        /// </summary>
        [JsonProperty("dtsid"), IgnoreDbField]
        public long DataTypeSchemaID
        {
            get { return _dataTypeSchemaID; }
            set { _dataTypeSchemaID = value; }
        }
        private long _dataTypeSchemaID = 0;

        [JsonProperty("dtn"), DbField("DATA_TYPE_NAME", DataType = System.Data.SqlDbType.NVarChar, IsNullable = false)]
        public string DataTypeName
        {
            get { return _dataTypeName; }
            set { _dataTypeName = value; }
        }
        private string _dataTypeName = null;

        [JsonProperty("dts"), DbField("DATA_TYPE_SCHEMA", DataType = System.Data.SqlDbType.NVarChar, IsNullable = false)]
        public string DataTypeSchema
        {
            get { return _dataTypeSchema; }
            set { _dataTypeSchema = value; }
        }
        private string _dataTypeSchema = null;

        [JsonProperty("prt"), DbField("PARAMETER_REPLACEMENT_TYPE", DataType = System.Data.SqlDbType.NVarChar, IsNullable = false)]
        public string ParameterReplacementType
        {
            get { return _parameterReplacementType; }
            set { _parameterReplacementType = value; }
        }
        private string _parameterReplacementType = null;

        [JsonProperty("iudt"), DbField("IS_USER_DEFINED_TYPE", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsUserDefinedType
        {
            get { return _isUserDefinedType; }
            set { _isUserDefinedType = value; }
        }
        private bool _isUserDefinedType = false;

        [JsonProperty("iat"), DbField("IS_ASSEMBLY_TYPE", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsAssemblyType
        {
            get { return _isAssemblyType; }
            set { _isAssemblyType = value; }
        }
        private bool _isAssemblyType = false;

        /// <summary>
        /// When true, GetCreateAssemblyTypeScript returns an empty string even though
        /// IsAssemblyType is also set.
        /// </summary>
        [JsonProperty("imat"), DbField("IS_MICROSOFT_ASSEMBLY_TYPE", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsMicrosoftAssemblyType
        {
            get { return _isMicrosoftAssemblyType; }
            set { _isMicrosoftAssemblyType = value; }
        }
        private bool _isMicrosoftAssemblyType = false;

        [JsonProperty("iuap"), DbField("IS_USABLE_AS_PARAMETER", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsUsableAsParameter
        {
            get { return _isUsableAsParameter; }
            set { _isUsableAsParameter = value; }
        }
        private bool _isUsableAsParameter = false;

        /// <summary>
        /// A non-empty value marks an alias type. CreateBasedDataTypeScript, CopyDataType and
        /// FinalDataTypeName all prefer it over DataTypeName for non-assembly types.
        /// </summary>
        [JsonProperty("bdt"), DbField("BASED_DATA_TYPE", DataType = System.Data.SqlDbType.NVarChar, IsNullable = false)]
        public string BasedDataType
        {
            get { return _basedDataType; }
            set { _basedDataType = value; }
        }
        private string _basedDataType = null;

        /// <summary>
        /// Stored as text and pasted verbatim inside parentheses by CreateBasedDataTypeScript. When
        /// it is non-empty, precision and scale are not looked at.
        /// </summary>
        [JsonProperty("bcml"), DbField("BASE_CHARACTER_MAX_LENGHT", DataType = System.Data.SqlDbType.NVarChar, IsNullable = false)]
        public string BaseCharacterMaxLenght
        {
            get { return _baseCharacterMaxLenght; }
            set { _baseCharacterMaxLenght = value; }
        }
        private string _baseCharacterMaxLenght = null;

        /// <summary>
        /// Only read when BaseCharacterMaxLenght is empty. A non-empty value makes
        /// CreateBasedDataTypeScript call GetNumericPrecisionAndScale, which decides from
        /// BasedDataType whether anything is appended.
        /// </summary>
        [JsonProperty("bnp"), DbField("BASE_NUMERIC_PRECISION", DataType = System.Data.SqlDbType.NVarChar, IsNullable = false)]
        public string BaseNumericPrecision
        {
            get { return _baseNumericPrecision; }
            set { _baseNumericPrecision = value; }
        }
        private string _baseNumericPrecision = null;

        [JsonProperty("bns"), DbField("BASE_NUMERIC_SCALE", DataType = System.Data.SqlDbType.NVarChar, IsNullable = false)]
        public string BaseNumericScale
        {
            get { return _baseNumericScale; }
            set { _baseNumericScale = value; }
        }
        private string _baseNumericScale = null;

        /// <summary>
        /// Returns the one-letter class from GetCharType for the effective type. For a non-assembly
        /// type it uses BasedDataType when set, otherwise DataTypeName; assembly types always give
        /// 'y'. For example, an alias type built on NVARCHAR reports 's', not the class of its own
        /// name. The setter discards its value.
        /// </summary>
        [JsonIgnore, IgnoreDbField]
        public char CopyDataType
        {
            get
            {
                char TypeChar = ' ';

                if (!IsAssemblyType)
                {
                    if (!string.IsNullOrEmpty(BasedDataType))
                    {
                        TypeChar = GetCharType(BasedDataType);
                    }
                    else
                    {
                        TypeChar = GetCharType(DataTypeName);
                    }
                }
                else
                {
                    TypeChar = 'y';
                }

                return TypeChar;
            }
            set { }
        }

        /// <summary>
        /// Uses the same choice as CopyDataType but returns the name itself. That is BasedDataType
        /// for a non-assembly alias type, otherwise DataTypeName; assembly types always return
        /// DataTypeName. The setter discards its value.
        /// </summary>
        [JsonIgnore, IgnoreDbField]
        public string FinalDataTypeName
        {
            get
            {
                string FinalDataTypeName = null;

                if (!IsAssemblyType)
                {
                    if (!string.IsNullOrEmpty(BasedDataType))
                    {
                        FinalDataTypeName = BasedDataType;
                    }
                    else
                    {
                        FinalDataTypeName = DataTypeName;
                    }
                }
                else
                {
                    FinalDataTypeName = DataTypeName;
                }

                return FinalDataTypeName;
            }
            set { }
        }

        /// <summary>
        /// Returns an empty string for assembly types and for types without a BasedDataType, so
        /// only alias types get a script here. The IF on sys.types turns a rerun into a no-op once
        /// the type exists. Example: schema dbo, name Phone, BasedDataType nvarchar and
        /// BaseCharacterMaxLenght 20 give CREATE TYPE [dbo].[Phone] FROM nvarchar(20); inside the
        /// BEGIN/END block. Length is checked before precision, so at most one suffix is appended.
        /// </summary>
        [JsonIgnore, IgnoreDbField]
        public string CreateBasedDataTypeScript
        {
            get
            {
                StringBuilder CreateScript = new StringBuilder();

                if (!IsAssemblyType)
                {
                    if (!string.IsNullOrEmpty(BasedDataType))
                    {
                        CreateScript.AppendFormat("IF((SELECT COUNT(*) FROM sys.types [T] WHERE [T].name = '{0}' AND SCHEMA_NAME([T].[schema_id]) = '{1}') = 0)\r\n\tBEGIN\r\n",
                            DataTypeName, DataTypeSchema
                            );

                        CreateScript.AppendFormat("\t\tCREATE TYPE [{0}].[{1}] FROM ", DataTypeSchema, DataTypeName);
                        CreateScript.Append(BasedDataType);

                        if (!string.IsNullOrEmpty(BaseCharacterMaxLenght))
                        {
                            CreateScript.AppendFormat("({0})", BaseCharacterMaxLenght);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(BaseNumericPrecision))
                            {
                                CreateScript.Append(GetNumericPrecisionAndScale());
                            }
                        }


                        CreateScript.Append(";\r\n\tEND\r\n");
                    }
                }

                return CreateScript.ToString();
            }
            set { }
        }

        #endregion

        #region public
        /// <summary>
        /// The IsDisposed guard makes repeat calls do nothing. No other member checks IsDisposed.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                if (_dataTypeName != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeName);
                }

                if (_parameterReplacementType != null)
                {
                    GC.ReRegisterForFinalize(_parameterReplacementType);
                }

                GC.ReRegisterForFinalize(_isUserDefinedType);
                GC.ReRegisterForFinalize(_isAssemblyType);
                GC.ReRegisterForFinalize(_isMicrosoftAssemblyType);
                GC.ReRegisterForFinalize(_isUsableAsParameter);

                if (_basedDataType != null)
                {
                    GC.ReRegisterForFinalize(_basedDataType);
                }

                if (_baseCharacterMaxLenght != null)
                {
                    GC.ReRegisterForFinalize(_baseCharacterMaxLenght);
                }
                if (_baseNumericPrecision != null)
                {
                    GC.ReRegisterForFinalize(_baseNumericPrecision);
                }
                if (_baseNumericScale != null)
                {
                    GC.ReRegisterForFinalize(_baseNumericScale);
                }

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
        /// Builds a CREATE TYPE ... EXTERNAL NAME script for an assembly type. It uses the first
        /// list entry whose DataTypeID and DataTypeSchemaID both equal this instance's values. For
        /// example, an entry with AssemblyName Geo and AssemblyClass Geo.Point yields EXTERNAL NAME
        /// [Geo].[Geo.Point]; inside an IF on sys.types. The result is an empty string when
        /// IsAssemblyType is false, when IsMicrosoftAssemblyType is true, when the list is null or
        /// empty, or when no entry matches. Exceptions are rethrown unchanged.
        /// </summary>
        public string GetCreateAssemblyTypeScript(List<CopyDataTypeAssembly> DataTypeAssemblyList)
        {
            StringBuilder _ScriptBuilder = null;
            string _Script = null;
            int _Index = -1;

            try
            {
                _ScriptBuilder = new StringBuilder();

                if (IsAssemblyType && !IsMicrosoftAssemblyType)
                {
                    if (DataTypeAssemblyList != null)
                    {
                        if (DataTypeAssemblyList.Count > 0)
                        {
                            _Index = DataTypeAssemblyList.FindIndex(item =>
                                item.DataTypeID == DataTypeID
                                && item.DataTypeSchemaID == DataTypeSchemaID
                            );

                            if (_Index > -1)
                            {
                                _ScriptBuilder.AppendFormat("IF((SELECT COUNT(*) FROM sys.types [T] WHERE [T].name = '{0}' AND SCHEMA_NAME([T].[schema_id]) = '{1}') = 0)\r\n\tBEGIN\r\n",
                                    DataTypeName, DataTypeSchema
                                );
                                _ScriptBuilder.AppendFormat("\t\tCREATE TYPE [{0}].[{1}] \r\n", DataTypeSchema, DataTypeName);
                                _ScriptBuilder.AppendFormat("\t\tEXTERNAL NAME [{0}].[{1}]; \r\n", DataTypeAssemblyList[_Index].AssemblyName, DataTypeAssemblyList[_Index].AssemblyClass);
                                _ScriptBuilder.Append("\tEND\r\n");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            _Script = _ScriptBuilder.ToString();

            return _Script;
        }

        /// <summary>
        /// Resolves the folder, with null or empty meaning Constants.AppDataPath, and reads
        /// DataType.json from it. There are three outcomes: a missing folder returns null, a
        /// missing file returns an empty list, and otherwise the deserialized list is returned.
        /// Callers must therefore handle null separately from an empty list.
        /// </summary>
        public static List<DataType> Load(string DestinationPath)
        {
            List<DataType> _List = null;
            string _Content = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.AppDataPath;
                }

                if (Directory.Exists(DestinationPath))
                {
                    // _Content first holds the file path and is then overwritten with the file's
                    // text.
                    _Content = Path.Combine(DestinationPath, _defaultFileName);

                    if (File.Exists(_Content))
                    {
                        _Content = File.ReadAllText(_Content);
                        _List = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DataType>>(_Content);
                    }
                    else
                    {
                        _List = new List<DataType>();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_Content))
                {
                    GC.ReRegisterForFinalize(_Content);
                }
            }

            return _List;
        }

        /// <summary>
        /// Creates the folder if it is missing, then overwrites DataType.json with the whole list.
        /// Entries not in List are gone from the file afterwards. List must not be null, because
        /// ToJson calls List.ToArray on it, which throws NullReferenceException.
        /// </summary>
        public static void Save(List<DataType> List, string DestinationPath)
        {
            string _Destination = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.AppDataPath;
                }

                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                _Destination = Path.Combine(DestinationPath, _defaultFileName);

                File.WriteAllText(_Destination, ToJson(List));
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (!string.IsNullOrEmpty(_Destination))
                {
                    GC.ReRegisterForFinalize(_Destination);
                }
            }
        }

        /// <summary>
        /// Depends on the two-argument constructor. It opens a DbController on the stored
        /// connection string, runs the stored select script and returns the rows as DataType
        /// objects. The controller is disposed in finally whether the query succeeds or throws, and
        /// exceptions are rethrown unchanged.
        /// </summary>
        public List<DataType> ToList()
        {
            List<DataType> _List = null;
            DbController _Database = null;

            try
            {
                _Database = new DbController(_connectionString);

                _List = _Database.ToList<DataType>(_selectScript);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (_Database != null)
                {
                    _Database.Dispose();
                }
            }

            return _List;
        }
        #endregion

        #region private
        /// <summary>
        /// Maps a type name to a letter by exact, case-sensitive match. 'n' covers the ten numeric
        /// names, 's' the character, text, SYSNAME and XML names, 'd' covers DATE, DATETIME,
        /// DATETIME2, SMALLDATETIME and TIME, and 'b' covers BIT. The listed binary, spatial and
        /// other names, and any unlisted name, give 'y'. DATETIMEOFFSET therefore gets 'y', not
        /// 'd'. Lower-case "int" and a null name both fall to the default and give 'y'.
        /// </summary>
        private char GetCharType(string DataTypeName)
        {
            char CharType = 'y';

            try
            {
                switch (DataTypeName)
                {
                    case "BIGINT":
                    case "DECIMAL":
                    case "FLOAT":
                    case "INT":
                    case "MONEY":
                    case "NUMERIC":
                    case "REAL":
                    case "SMALLINT":
                    case "SMALLMONEY":
                    case "TINYINT":
                        CharType = 'n';
                        break;
                    case "CHAR":
                    case "NCHAR":
                    case "NTEXT":
                    case "NVARCHAR":
                    case "SYSNAME":
                    case "TEXT":
                    case "VARCHAR":
                    case "XML":
                        CharType = 's';
                        break;
                    case "DATE":
                    case "DATETIME":
                    case "DATETIME2":
                    case "SMALLDATETIME":
                    case "TIME":
                        CharType = 'd';
                        break;
                    case "BINARY":
                    case "DATETIMEOFFSET":
                    case "GEOGRAPHY":
                    case "GEOMETRY":
                    case "HIERARCHYID":
                    case "IMAGE":
                    case "SQL_VARIANT":
                    case "TIMESTAMP":
                    case "UNIQUEIDENTIFIER":
                    case "VARBINARY":
                        CharType = 'y';
                        break;
                    case "BIT":
                        CharType = 'b';
                        break;
                    default:
                        CharType = 'y';
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return CharType;
        }
        /// <summary>
        /// Upper-cases BasedDataType before matching, unlike GetCharType. FLOAT and REAL both give
        /// "(53)". NUMERIC and DECIMAL use the stored strings, so decimal with precision 18 and
        /// scale 2 gives "(18,2)". Every other name, listed or not, gives an empty string. Any
        /// exception, such as from a null BasedDataType, is swallowed and also yields an empty
        /// string.
        /// </summary>
        private string GetNumericPrecisionAndScale()
        {
            string _NumericPrecisionAndScale = null;

            try
            {

                switch (BasedDataType.ToUpper())
                {
                    case "FLOAT":
                    case "REAL":
                        _NumericPrecisionAndScale = "(53)";
                        break;
                    case "NUMERIC":
                    case "DECIMAL":
                        _NumericPrecisionAndScale = string.Format("({0},{1})", BaseNumericPrecision, BaseNumericScale);
                        break;
                    case "BIGINT":
                    case "INT":
                    case "MONEY":
                    case "SMALLINT":
                    case "SMALLMONEY":
                    case "TINYINT":
                    case "BIT":
                    default:
                        _NumericPrecisionAndScale = "";
                        break;
                }
            }
            catch (Exception)
            {
                if (_NumericPrecisionAndScale == null)
                {
                    _NumericPrecisionAndScale = "";
                }
            }

            return _NumericPrecisionAndScale;
        }
        #endregion

        #region static private
        /// <summary>
        /// Converts to an array and delegates. The output is the same JSON array either way, which
        /// Load reads back as a List.
        /// </summary>
        private static string ToJson(List<DataType> List)
        {
            string _FinalJson = null;

            try
            {
                _FinalJson = ToJson(List.ToArray());
            }
            catch (Exception)
            {
                throw;
            }

            return _FinalJson;
        }

        /// <summary>
        /// Uses default Newtonsoft settings: no indentation, JsonIgnore properties left out, and
        /// the remaining properties written under their short keys.
        /// </summary>
        private static string ToJson(DataType[] List)
        {
            string _FinalJson = null;

            try
            {
                _FinalJson = JsonConvert.SerializeObject(List);
            }
            catch (Exception)
            {
                throw;
            }

            return _FinalJson;
        }
        #endregion
    }
}
