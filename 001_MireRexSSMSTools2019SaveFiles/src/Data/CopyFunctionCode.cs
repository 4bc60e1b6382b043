/*
 * Copies the source text of a SQL Server function and keeps such copies in a JSON file for each
 * table. GetFunctionCode runs sp_helptext over an open connection and joins the returned rows into
 * FunctionCode. Save writes a list of these objects to "{schema}.{table}.CopyFunctionCode.json"
 * and Load reads that file back. Only the dependency ID, the schema ID and the code go into the
 * file, so loaded entries have no schema or function name. The connection string is set only by
 * the one-argument constructor, and GetFunctionCode needs it.
 */
using MireRex.SSMSTools2019.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject("CopyFunctionCode")]    
    public class CopyFunctionCode : IDisposable
    {
        #region Static

        private const string _selectScript = "EXECUTE sys.sp_helptext @objname;";
        private const string _objectNameFormat = "[{0}].[{1}]";
        /// <summary>
        /// One file holds all function copies for a table, for example schema "dbo" and table
        /// "Orders" give "dbo.Orders.CopyFunctionCode.json".
        /// </summary>
        private const string _defaultFileName = "{0}.{1}.CopyFunctionCode.json";

        #endregion

        #region Attributes

        private bool _isDisposed = false;
        /// <summary>
        /// Stays null when the parameterless constructor is used, and JSON deserialization uses
        /// that constructor.
        /// </summary>
        private string _connectionString = null;

        /// <summary>
        /// Both IDs stay at -1 until a caller or the JSON reader assigns them.
        /// </summary>
        private long _tableFunctionDependencyID = -1;
        private long _functionSchemaID = -1;
        private string _functionSchema = null;
        private string _functionName = null;
        private string _functionCode = null;

        #endregion

        #region Constructors

        public CopyFunctionCode() { }

        public CopyFunctionCode(string ConnectionString)
        {
            _connectionString = ConnectionString;
        }
        #endregion

        #region Properties

        [JsonIgnore]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        [JsonProperty("tfdid")]
        public long TableFunctionDependencyID
        {
            get { return _tableFunctionDependencyID; }
            set { _tableFunctionDependencyID = value; }
        }

        [JsonProperty("fsid")]
        public long FunctionSchemaID
        {
            get { return _functionSchemaID; }
            set { _functionSchemaID = value; }
        }

        /// <summary>
        /// FunctionSchema and FunctionName are ignored by JSON, so after Load they are null and
        /// only tfdid, fsid and fc round-trip.
        /// </summary>
        [JsonIgnore]
        public string FunctionSchema
        {
            get { return _functionSchema; }
            set { _functionSchema = value; }
        }

        [JsonIgnore]
        public string FunctionName
        {
            get { return _functionName; }
            set { _functionName = value; }
        }

        [JsonProperty("fc")]
        public string FunctionCode
        {
            get { return _functionCode; }
            set { _functionCode = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Copies the five data properties into a new instance made with the parameterless
        /// constructor. The connection string and the disposed flag are not carried over, so the
        /// clone starts undisposed with a null connection string.
        /// </summary>
        public CopyFunctionCode Clone()
        {
            CopyFunctionCode _CopyFunctionCode = null;

            try
            {
                _CopyFunctionCode = new CopyFunctionCode();
                _CopyFunctionCode.FunctionCode = this.FunctionCode;
                _CopyFunctionCode.FunctionName = this.FunctionName;
                _CopyFunctionCode.FunctionSchema = this.FunctionSchema;
                _CopyFunctionCode.FunctionSchemaID = this.FunctionSchemaID;
                _CopyFunctionCode.TableFunctionDependencyID = this.TableFunctionDependencyID;
            }
            catch (Exception ex)
            { throw ex; }
            return _CopyFunctionCode;
        }

        /// <summary>
        /// The body runs only on the first call, because IsDisposed is set at its end and later
        /// calls skip it.
        /// </summary>
        public void Dispose()
        {
            if (false == this.IsDisposed)
            {
                GC.ReRegisterForFinalize(_tableFunctionDependencyID);
                GC.ReRegisterForFinalize(_functionSchemaID);
                if (null != _functionSchema)
                { GC.ReRegisterForFinalize(_functionSchema); }
                if (null != FunctionName)
                { GC.ReRegisterForFinalize(FunctionName); }
                if (null != _functionCode)
                { GC.ReRegisterForFinalize(_functionCode); }
                if (null != this._connectionString)
                { GC.ReRegisterForFinalize(this._connectionString); }

                GC.ReRegisterForFinalize(this);

                this.IsDisposed = true;
            }
        }

        public static List<CopyFunctionCode> Load(string DestinationPath, string TableSchema, string TableName)
        {
            List<CopyFunctionCode> list = null;

            string Json = null;

            try
            {

                if (string.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }

                // When the directory does not exist, list stays null and null is returned. A
                // missing file gives an empty list instead, so callers must handle both cases.
                if (Directory.Exists(DestinationPath))
                {
                    // Json first holds the file path and is then replaced by the file's contents.
                    Json = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));
                    if (File.Exists(Json))
                    {
                        Json = File.ReadAllText(Json);
                        list = JsonConvert.DeserializeObject<List<CopyFunctionCode>>(Json);
                    }
                    else
                    { list = new List<CopyFunctionCode>(); }
                }
            }
            catch (Exception ex)
            { throw ex; }
            finally
            {
                if (false == string.IsNullOrEmpty(Json))
                { GC.ReRegisterForFinalize(Json); }
            }

            return list;
        }

        /// <summary>
        /// Overwrites the table's file.
        /// </summary>
        public static void Save(List<CopyFunctionCode> List, string DestinationPath, string TableSchema, string TableName)
        {
            string FilePath = null;

            try
            {

                if (string.IsNullOrEmpty(DestinationPath)) { DestinationPath = Constants.TemporaryPath; }

                // Unlike Load, Save creates a missing directory so that WriteAllText can write the
                // file, and it replaces any existing file completely.
                if (false == Directory.Exists(DestinationPath)) { Directory.CreateDirectory(DestinationPath); }

                FilePath = Path.Combine(DestinationPath, string.Format(_defaultFileName, TableSchema, TableName));

                // A null List throws from ToJson when it calls ToArray, before anything is
                // written.
                System.IO.File.WriteAllText(FilePath, ToJson(List));
            }
            catch (Exception ex)
            { throw ex; }
            finally
            {
                if (false == string.IsNullOrEmpty(FilePath))
                { GC.ReRegisterForFinalize(FilePath); }
            }
        }

        /// <summary>
        /// An instance method, because it needs this object's connection string. It returns a new
        /// object whose schema and name are the arguments and whose IDs stay -1.
        /// </summary>
        public CopyFunctionCode GetFunctionCode(string FunctionSchema, string FunctionName)
        {
            CopyFunctionCode CopyFunctionCode = null;
            SqlConnection connection = null;
            SqlCommand command = null;
            SqlDataReader reader = null;

            try
            {
                // FunctionCode starts as an empty string so that the loop below can append to it.
                CopyFunctionCode = new CopyFunctionCode()
                {
                    FunctionSchema = FunctionSchema,
                    FunctionName = FunctionName,
                    FunctionCode = ""
                };

                connection = new SqlConnection(this._connectionString);
                connection.Open();

                command = new SqlCommand(_selectScript, connection);
                command.Parameters.AddWithValue("@objname", string.Format(_objectNameFormat, FunctionSchema, FunctionName));
                // A timeout of 0 removes the time limit, so a slow server blocks this call for as
                // long as it takes.
                command.CommandTimeout = 0;

                reader = command.ExecuteReader();

                // When the procedure returns no rows, the result is null. A server error arrives
                // as an exception, which is rethrown after the cleanup in finally.
                if (reader.HasRows)
                {
                    // Rows are appended in the order read, with no separator added, so any line
                    // breaks come from the row text itself. A DBNull row adds nothing.
                    while (reader.Read())
                    { CopyFunctionCode.FunctionCode += (reader.GetValue(0) == DBNull.Value ? "" : reader.GetValue(0).ToString()); }
                }
                else
                { CopyFunctionCode = null; }

                // Closing here covers the success path. The finally block repeats the cleanup so
                // that the reader, command and connection are also released when an exception is
                // thrown.
                reader.Close();
                reader.Dispose();
                command.Dispose();
            }
            catch (Exception ex)
            {
                CopyFunctionCode = null;
                throw ex;
            }
            finally
            {
                if (null != reader)
                {
                    if (false == reader.IsClosed) { reader.Close(); }
                    reader.Dispose();
                }

                if (null != command) { command.Dispose(); }
                if (null != connection)
                {
                    // Close is called only when the connection is neither Closed nor Broken.
                    // Dispose is then always called.
                    if (System.Data.ConnectionState.Closed != connection.State &&
                        System.Data.ConnectionState.Broken != connection.State)
                    { connection.Close(); }

                    connection.Dispose();
                }
            }

            return CopyFunctionCode;
        }

        /// <summary>
        /// Turns the list into an array and passes it to the array overload.
        /// </summary>
        private static string ToJson(List<CopyFunctionCode> List)
        {
            string Json = null;

            try
            {
                Json = ToJson(List.ToArray());
            }
            catch (Exception ex)
            { throw ex; }
            return Json;
        }

        private static string ToJson(CopyFunctionCode[] List)
        {
            string Json = null;

            try
            {
                // Produces a JSON array in which each object has only the keys tfdid, fsid and fc.
                Json = JsonConvert.SerializeObject(List);
            }
            catch (Exception ex)
            { throw ex; }
            return Json;
        }

        #endregion
    }
}
