/*
 * Holds one assembly record (ID, name and binary content) that can be read from a database and
 * kept in a JSON file named CopyAssemblies.json. The static constructor collects the DbField
 * attributes of the public properties once into SELECT_FIELDS, and the instance exposes that list
 * through IDbDefault for DbController. An instance built with a connection string and a select
 * script acts as a query object: ToList runs the script and returns the records DbController
 * builds from it. Load and Save are static and move a whole list between memory and the JSON file,
 * and both fall back to Constants.TemporaryPath when no folder is given.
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
    [JsonObject("CopyAssemblies")]
    public class CopyAssemblies : IDisposable, IDbDefault
    {
        /// <summary>
        /// Runs once for the type before its first use. It fills SELECT_FIELDS with each
        /// DbFieldAttribute found on a public property and stamps each attribute with that
        /// property's name. Properties marked only with IgnoreDbField are passed over, and the
        /// explicit IDbDefault.SelectFields is not public, so here the list gets three entries:
        /// ASSEMBLY_ID, ASSEMBLY_NAME and BINARY_CONTENT. Their order follows GetProperties, which
        /// does not promise declaration order.
        /// </summary>
        static CopyAssemblies()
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
                pis.AddRange(typeof(CopyAssemblies).GetProperties());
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
        /// so the list built in the static constructor is the one that remains. Assigning through
        /// IDbDefault.SelectFields replaces it for every instance.
        /// </summary>
        public static List<DbFieldAttribute> SELECT_FIELDS = null;

        #region Variables
        private const string _defaultFileName = "CopyAssemblies.json";

        private bool _isDisposed = false;

        /// <summary>
        /// Set only by the two-argument constructor and used only by ToList; the parameterless
        /// constructor leaves both this and the connection string null.
        /// </summary>
        private string _selectScript = null;

        private string _connectionString = null;

        /// <summary>
        /// Starts at -1 until a value comes from the database mapping or from JSON.
        /// </summary>
        private long _assemblyID = -1;

        private string _assemblyName = null;

        private byte[] _binaryContent = null;

        #endregion

        public CopyAssemblies()
        {

        }

        public CopyAssemblies(string ConnectionString, string SelectScript)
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
        /// The JSON key aid and the column ASSEMBLY_ID carry the same value, so the select script
        /// must return a column with exactly this name.
        /// </summary>
        [JsonProperty("aid"), DbField("ASSEMBLY_ID", IsNullable = false, DataType = System.Data.SqlDbType.Int)]
        public long AssemblyID
        {
            get { return _assemblyID; }
            set { _assemblyID = value; }
        }

        [JsonProperty("an"), DbField("ASSEMBLY_NAME", IsNullable = false, DataType = System.Data.SqlDbType.VarChar)]
        public string AssemblyName
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        /// <summary>
        /// Json.NET writes a byte array as a base64 string, so the file holds the assembly bytes as
        /// text.
        /// </summary>
        [JsonProperty("bc"), DbField("BINARY_CONTENT", IsNullable = false, DataType = System.Data.SqlDbType.VarBinary)]
        public byte[] BinaryContent
        {
            get { return _binaryContent; }
            set { _binaryContent = value; }
        }
        #endregion

        /// <summary>
        /// Guarded by _isDisposed, so a second call does nothing; the field values stay readable
        /// after disposal.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
            {
                GC.ReRegisterForFinalize(_assemblyID);
                if (_assemblyName != null)
                {
                    GC.ReRegisterForFinalize(_assemblyName);
                }
                if(_binaryContent != null)
                {
                    GC.ReRegisterForFinalize(_binaryContent);
                }
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns the records in CopyAssemblies.json, or an empty list when the folder exists but
        /// the file does not. When the folder itself is missing nothing is assigned, and the method
        /// returns null, so callers must check for null. A file holding the JSON literal null also
        /// yields null.
        /// </summary>
        public static List<CopyAssemblies> Load(string DestinationPath)
        {
            List<CopyAssemblies> m_List = null;
            string m_FullPathFile = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }
                if (Directory.Exists(DestinationPath))
                {
                    m_FullPathFile = Path.Combine(DestinationPath, _defaultFileName);
                    if (File.Exists(m_FullPathFile))
                    {
                        // From here on m_FullPathFile holds the file's text rather than its path.
                        m_FullPathFile = File.ReadAllText(m_FullPathFile);
                        m_List = JsonConvert.DeserializeObject<List<CopyAssemblies>>(m_FullPathFile);
                    }
                    else
                    {
                        m_List = new List<CopyAssemblies>();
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
        /// Creates the folder when needed and overwrites CopyAssemblies.json with the whole list. A
        /// null list makes ToJson throw before anything is written, so an existing file stays as it
        /// was.
        /// </summary>
        public static void Save(List<CopyAssemblies> List, string DestinationPath)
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

                m_FullPathFile = Path.Combine(DestinationPath, _defaultFileName);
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
        /// Opens a DbController on this instance's connection string and runs the select script
        /// unchanged. The controller is disposed in finally whether or not the query fails, and a
        /// failure still reaches the caller.
        /// </summary>
        public List<CopyAssemblies> ToList()
        {
            List<CopyAssemblies> m_Assemblies = null;
            DbController db = null;
            try
            {
                db = new DbController(_connectionString);
                m_Assemblies = db.ToList<CopyAssemblies>(_selectScript);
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
            return m_Assemblies;
        }

        #region Private Methods

        /// <summary>
        /// Converts the list to an array and hands it to the array overload, so both overloads
        /// produce the same JSON array.
        /// </summary>
        private static string ToJson(List<CopyAssemblies> List)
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

        private static string ToJson(CopyAssemblies[] List)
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
