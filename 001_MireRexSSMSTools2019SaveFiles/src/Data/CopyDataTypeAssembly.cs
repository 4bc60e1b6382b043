/*
 * Describes one row that ties a SQL data type and its schema to an assembly and class, fills lists
 * of such rows from a database query, and keeps a list in one JSON file inside a folder. The
 * static constructor collects the DbField attributes of the properties into a list shared by every
 * instance, and the data layer reaches that list through IDbDefault. ToList needs an instance
 * built with a connection string and select script. Load and Save are static and both fall back to
 * Constants.TemporaryPath when no folder is given. The database side and the JSON side persist
 * different properties, so names read by the query are not kept in the file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;

using System.Linq;
using System.Reflection;
using System.Windows;

using Newtonsoft.Json;

using MireRex.SSMSTools2019.DataAccess;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    /// <summary>
    /// In Json.NET's default opt-out mode every public property without JsonIgnore is written,
    /// which here means DataTypeID, DataTypeSchemaID, AssemblyID and AssemblyClass under the keys
    /// dtid, dtsid, aid and ac.
    /// </summary>
    [JsonObject("CopyDataTypeAssembly")]
    public class CopyDataTypeAssembly : IDisposable, IDbDefault
    {
        /// <summary>
        /// The static constructor fills this list once per type, and all instances share it.
        /// Assigning to the explicit IDbDefault.SelectFields replaces it for every instance at
        /// once.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS;

        /// <summary>
        /// The file name is fixed, so a folder holds one saved list, and a later Save to the same
        /// folder overwrites it.
        /// </summary>
        const string _defaultFileName = "CopyDataTypeAssembly.json";

        /// <summary>
        /// Stamps each DbFieldAttribute on a public property with the name of that property, so the
        /// data layer can pair column names with properties. The type check is an exact match, so a
        /// subclass of DbFieldAttribute is skipped. For this class the list ends with four entries:
        /// DATA_TYPE_NAME, DATA_TYPE_SCHEMA, ASSEMBLY_NAME and ASSEMBLY_CLASS, in the order
        /// GetProperties returns them.
        /// </summary>
        static CopyDataTypeAssembly()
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
                pis.AddRange(typeof(CopyDataTypeAssembly).GetProperties());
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
                                    // The name is written onto the attribute object just added,
                                    // which is the last item in the list.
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
        /// IDs start at -1 and are marked IgnoreDbField, so rows read by ToList keep -1 unless
        /// something else sets them. These IDs are the values stored in JSON.
        /// </summary>
        private long _dataTypeID = -1;
        private string _dataTypeName = null;

        private long _dataTypeSchemaID = -1;
        private string _dataTypeSchemaName = null;

        private long _assemblyID = -1;
        private string _assemblyName = null;
        private string _assemblyClass = null;
        /// <summary>
        /// Empty Constructor
        /// </summary>
        public CopyDataTypeAssembly()
        {
        }

        /// <summary>
        /// This constructor is required before calling ToList. The parameterless constructor, which
        /// Json.NET uses when loading, leaves both values null.
        /// </summary>
        public CopyDataTypeAssembly(string ConnectionString, string SelectScript)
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

        [JsonIgnore]
        [IgnoreDbField]
        List<DbFieldAttribute> IDbDefault.SelectFields 
        {
            get { return SELECT_FIELDS; }
            set { SELECT_FIELDS = value; }
        }

        [JsonProperty("dtid")]
        [IgnoreDbField]
        public long DataTypeID 
        {
            get { return _dataTypeID; }
            set { _dataTypeID = value; }
        }
        
        /// <summary>
        /// Read from the DATA_TYPE_NAME column, but JsonIgnore keeps it out of the file, so it is
        /// null after Load. The same applies to DataTypeSchemaName and AssemblyName.
        /// </summary>
        [JsonIgnore]
        [DbField("DATA_TYPE_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string DataTypeName 
        {
            get { return _dataTypeName; }
            set { _dataTypeName = value; }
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

        [JsonProperty("aid")]
        [IgnoreDbField]
        public long AssemblyID 
        {
            get { return _assemblyID; }
            set { _assemblyID = value; }
        }

        [JsonIgnore]
        [DbField("ASSEMBLY_NAME", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string AssemblyName 
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        /// <summary>
        /// AssemblyClass is the only property both read from the database and written to JSON.
        /// </summary>
        [JsonProperty("ac")]
        [DbField("ASSEMBLY_CLASS", DataType = SqlDbType.VarChar, IsNullable = false)]
        public string AssemblyClass 
        {
            get { return _assemblyClass; }
            set { _assemblyClass = value; }
        }
        #endregion

        #region Interfaces
        /// <summary>
        /// Only the first call has any effect, because IsDisposed blocks the body on later calls.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                GC.ReRegisterForFinalize(_dataTypeID);
                if (_dataTypeName != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeName);
                }
                GC.ReRegisterForFinalize(_assemblyID);
                if (_assemblyName != null)
                {
                    GC.ReRegisterForFinalize(_assemblyName);
                }
                if(_assemblyClass != null)
                {
                    GC.ReRegisterForFinalize(_assemblyClass);
                }
                GC.ReRegisterForFinalize(_dataTypeSchemaID);
                if (_dataTypeSchemaName != null)
                {
                    GC.ReRegisterForFinalize(_dataTypeSchemaName);
                }

                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Loads the stored list
        /// </summary>
        /// <param name="DestinationPath"></param>
        /// <returns></returns>
        public static List<CopyDataTypeAssembly> Load(string DestinationPath)
        {
            List<CopyDataTypeAssembly> _list = null;
            string _filename = null;
            string _json = null;

            try
            {
                // A null or empty path falls back to the same default folder that Save uses, so
                // both reach the same file.
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }


                // If the folder is missing, neither branch runs and null is returned. A missing
                // file gives an empty list, so callers must handle both outcomes.
                if (Directory.Exists(DestinationPath))
                {
                    _filename = Path.Combine(DestinationPath, _defaultFileName);

                    if (File.Exists(_filename))
                    {
                        _json = File.ReadAllText(_filename);
                        // A file containing the JSON literal null also yields null here.
                        _list = JsonConvert.DeserializeObject<List<CopyDataTypeAssembly>>(_json);
                    }
                    else
                    {
                        _list = new List<CopyDataTypeAssembly>();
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

        public static void Save(List<CopyDataTypeAssembly> List, string DestinationPath)
        {
            string _filename = null;

            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }


                // Creating the folder first lets WriteAllText succeed on a new path. WriteAllText
                // then replaces any earlier file.
                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                _filename = Path.Combine(DestinationPath, _defaultFileName);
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
        /// Opens a DbController on the stored connection string, runs the stored select script and
        /// lets the controller map the rows into new instances. The finally block disposes the
        /// controller even when the query throws.
        /// </summary>
        public List<CopyDataTypeAssembly> ToList()
        {
            List<CopyDataTypeAssembly> _retVal = null;

            DbController _controller = null;

            try
            {
                _controller = new DbController(_connectionString);

                _retVal = _controller.ToList<CopyDataTypeAssembly>(_selectScript);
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
        /// Exports the List to Json.
        /// </summary>
        /// <returns></returns>
        private static string ToJson(List<CopyDataTypeAssembly> List)
        {
            string _retVal = null;

            try
            {
                // A null List throws at ToArray before anything is serialized, so Save leaves the
                // existing file untouched.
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
        private static string ToJson(CopyDataTypeAssembly[] List)
        {
            string _retVal = null;

            try
            {
                // An empty array serializes as [], which Load reads back as an empty list.
                _retVal = JsonConvert.SerializeObject(List);
            }
            catch (Exception)
            {
                throw;
            }

            return _retVal;
        }
    }
}
