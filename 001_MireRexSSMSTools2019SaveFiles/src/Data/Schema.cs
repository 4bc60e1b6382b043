/*
 * Describes a database schema, read from a database through DbController or kept in Schema.json,
 * and builds a script that recreates it. It follows the same pattern as DataType in this
 * namespace. A static constructor collects DbFieldAttribute entries into the shared SELECT_FIELDS
 * list exposed through IDbDefault. The two-argument constructor supplies the connection string and
 * select script that ToList needs. Load and Save move whole lists to and from the JSON file in a
 * folder that defaults to Constants.AppDataPath. CreateScript depends on SchemaName alone and is
 * neither serialized nor mapped.
 */
using MireRex.SSMSTools2019.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    /// <summary>
    /// JSON uses the short keys si, sn, so and ims. Renaming one means existing Schema.json files
    /// no longer fill that property on Load.
    /// </summary>
    [JsonObject("Schema")]
    public class Schema : IDisposable, IDbDefault
    {
        #region static
        /// <summary>
        /// One list is shared by every Schema instance. Assigning through IDbDefault.SelectFields
        /// replaces it for all of them.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        private const string _defaultFileName = "Schema.json";

        /// <summary>
        /// SchemaID, SchemaName, SchemaOwner and IsMicrosoftSchema are the four properties with
        /// DbFieldAttribute, so they give the four entries, each with PropertyName set to its
        /// property name. IsDisposed and CreateScript carry IgnoreDbField and fail the exact type
        /// test. An exception here surfaces as TypeInitializationException.
        /// </summary>
        static Schema()
        {
            List<PropertyInfo> _PropList = null;
            try
            {
                if (SELECT_FIELDS == null)
                {
                    SELECT_FIELDS = new List<DbFieldAttribute>();
                }

                _PropList = new List<PropertyInfo>();
                _PropList.AddRange(typeof(Schema).GetProperties());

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
        /// Only the two-argument constructor sets these, and only ToList reads them. They are not
        /// serialized, so instances from Load have both null.
        /// </summary>
        private string _selectScript = null;
        private string _connectionString = null;

        #region public
        public Schema() { }

        public Schema(string ConnectionString, string SelectScript)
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

        [JsonProperty("si"), DbField("SCHEMA_ID", DataType = System.Data.SqlDbType.Int, IsNullable = false)]
        public long SchemaID
        {
            get { return _schemaID; }
            set { _schemaID = value; }
        }
        private long _schemaID = 0;

        [JsonProperty("sn"), DbField("SCHEMA_NAME", DataType = System.Data.SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string SchemaName
        {
            get { return _schemaName; }
            set { _schemaName = value; }
        }
        private string _schemaName = null;

        [JsonProperty("so"), DbField("SCHEMA_OWNER", DataType = System.Data.SqlDbType.NVarChar, IsNullable = true, DefaultValue = "")]
        public string SchemaOwner
        {
            get { return _schemaOwner; }
            set { _schemaOwner = value; }
        }
        private string _schemaOwner = null;

        [JsonProperty("ims"), DbField("IS_MICROSOFT_SCHEMA", DataType = System.Data.SqlDbType.Bit, IsNullable = true, DefaultValue = false)]
        public bool IsMicrosoftSchema
        {
            get { return _isMicrosoftSchema; }
            set { _isMicrosoftSchema = value; }
        }
        private bool _isMicrosoftSchema = false;

        /// <summary>
        /// The IF check on sys.schemas makes the script harmless to run again. CREATE SCHEMA goes
        /// through EXEC because it has to be the only statement in its batch. SchemaName has its
        /// quotes and closing brackets escaped for the literal and the dynamic SQL, and when it is
        /// null the name becomes empty. The setter discards its value.
        /// </summary>
        [JsonIgnore, IgnoreDbField]
        public string CreateScript
        {
            get
            {
                // Worked example: for the name a'b], the literal becomes 'a''b]'. The EXEC text
                // becomes 'CREATE SCHEMA [a''b]]];', which EXEC runs as CREATE SCHEMA [a'b]]];,
                // creating a schema named a'b].
                string _name = SchemaName ?? "";
                return string.Format(
                    "DECLARE @schemaName AS VARCHAR(128);\r\n\r\nSET @schemaName = '{0}'\r\n\r\nIF((SELECT COUNT(*) FROM sys.schemas [S] WHERE [S].name = @schemaName) = 0)\r\n\tBEGIN\r\n\t\tEXEC('CREATE SCHEMA [{1}];');\r\n\tEND",
                    _name.Replace("'", "''"),
                    _name.Replace("]", "]]").Replace("'", "''")
                );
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
                GC.ReRegisterForFinalize(_schemaID);
                if (_schemaName != null)
                {
                    GC.ReRegisterForFinalize(_schemaName);
                }
                if (_schemaOwner != null)
                {
                    GC.ReRegisterForFinalize(_schemaOwner);
                }
                GC.ReRegisterForFinalize(_isMicrosoftSchema);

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
        /// Null or empty DestinationPath means Constants.AppDataPath. A missing folder returns
        /// null, a missing Schema.json returns an empty list, and otherwise the deserialized list
        /// is returned. Callers must handle null separately from an empty list.
        /// </summary>
        public static List<Schema> Load(string DestinationPath)
        {
            List<Schema> _List = null;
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
                        _List = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Schema>>(_Content);
                    }
                    else
                    {
                        _List = new List<Schema>();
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
        /// Creates the folder if it is missing and overwrites Schema.json with the whole list. A
        /// null List throws NullReferenceException in ToJson.
        /// </summary>
        public static void Save(List<Schema> List, string DestinationPath)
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
        /// Depends on the two-argument constructor's connection string and select script. The
        /// DbController is disposed in finally whether the query succeeds or throws.
        /// </summary>
        public List<Schema> ToList()
        {
            List<Schema> _List = null;
            DbController _Database = null;

            try
            {
                _Database = new DbController(_connectionString);

                _List = _Database.ToList<Schema>(_selectScript);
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

        #region static private
        /// <summary>
        /// Converts to an array and delegates. Load reads the resulting JSON array back as a List.
        /// </summary>
        private static string ToJson(List<Schema> List)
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
        /// Uses default Newtonsoft settings, so CreateScript and IsDisposed are left out through
        /// JsonIgnore.
        /// </summary>
        private static string ToJson(Schema[] List)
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
