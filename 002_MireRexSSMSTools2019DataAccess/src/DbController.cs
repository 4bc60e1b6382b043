/*
 * Runs a SQL script against SQL Server and maps each result row onto a new object of a
 * caller-chosen type. ToList opens a connection and builds a command through CreateCommand. On a
 * non-empty result, GetFieldsPositions first records each mapped column's ordinal on the type's
 * static SELECT_FIELDS list. Then, for each row, CreateInstance builds an object and Fill copies
 * the columns into its properties through ConvertNetValue. Besides its disposed flag, the
 * controller keeps only the connection string; connections, commands and readers are created and
 * disposed within one ToList call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
namespace MireRex.SSMSTools2019.DataAccess
{
    public class DbController : IDisposable {
        private bool _isDisposed = false;
        private string _connectionString = null;
        /// <summary>
        /// The string is only stored here; nothing connects until ToList runs, so a bad string
        /// fails only there.
        /// </summary>
        public DbController(string ConnectionString) { _connectionString = ConnectionString; }
        public bool IsDisposed { get { return _isDisposed; } private set { _isDisposed = value; } }
        private string ConnecitonString { get { return _connectionString; } set { _connectionString = value; } }
        public void Dispose() {
            if (!IsDisposed) {
                if (_connectionString is object) GC.ReRegisterForFinalize(_connectionString);
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        public List<T> ToList<T>(string Script, params object[] Parameters) {
            List<T> ret = null;
            SqlConnection sqlConnectionObj = null;
            SqlDataReader sqlDataReaderObj = null;
            SqlCommand sqlCommandObj = null;
            try {
                ret = new List<T>();
                sqlConnectionObj = new SqlConnection(ConnecitonString);
                sqlConnectionObj.Open();
                sqlCommandObj = CreateCommand(Script, Parameters, sqlConnectionObj);
                // Zero removes the timeout, so a long script blocks the caller until it ends.
                sqlCommandObj.CommandTimeout = 0;
                sqlDataReaderObj = sqlCommandObj.ExecuteReader();
                // Column ordinals are looked up once per query, before the first Read, and then
                // reused for every row.
                if (sqlDataReaderObj.HasRows) {
                    GetFieldsPositions<T>(ref sqlDataReaderObj);
                    while (sqlDataReaderObj.Read()) {
                        ret.Add(CreateInstance<T>());
                        Fill(ref sqlDataReaderObj, ret[ret.Count - 1]);
                    }
                }
            } catch (Exception ex) { throw ex; } finally {
                // Cleanup runs whether or not the query failed. Each object is checked first
                // because an exception can occur before it is created, and errors from Close are
                // swallowed so that Dispose still runs.
                if (sqlCommandObj is object) sqlCommandObj.Dispose();
                if (sqlDataReaderObj is object) {
                    try { sqlDataReaderObj.Close(); } catch (Exception) { }
                    sqlDataReaderObj.Dispose();
                }
                if (sqlConnectionObj is object) {
                    if (sqlConnectionObj.State != ConnectionState.Closed) {
                        try { sqlConnectionObj.Close(); } catch (Exception) { }
                    }
                    sqlConnectionObj.Dispose();
                }
            }
            return ret;
        }
        private SqlCommand CreateCommand(string Script, object[] Parameters, SqlConnection Connection) {
            // With no parameters the script still passes through string.Format, so literal braces
            // in it must be doubled as {{ and }}, and a {0} placeholder throws FormatException.
            if (Parameters is null || Parameters.Length == 0) return new SqlCommand(string.Format(Script, Parameters ?? new object[0]), Connection);
            string[] names = new string[Parameters.Length];
            for (int i = 0; i < Parameters.Length; i++) names[i] = "@p" + i;
            SqlCommand cmd = new SqlCommand(string.Format(Script, names), Connection);
            // A null argument is bound as DBNull.Value, and AddWithValue infers each parameter's
            // SQL type from the runtime type of its value.
            for (int i = 0; i < Parameters.Length; i++) cmd.Parameters.AddWithValue(names[i], Parameters[i] ?? DBNull.Value);
            return cmd;
        }
        /// <summary>
        /// Turns a reader value into the CLR value handed to a property, choosing the conversion by
        /// the field's SqlDbType. Each non-null integer type is widened one step: TinyInt to Int16,
        /// SmallInt to Int32, and Int and BigInt to Int64. All fractional types become decimal.
        /// </summary>
        private object ConvertNetValue(object Value, SqlDbType DataType) {
            try {
                // A null becomes a type-specific default. Example: an Int column holding NULL
                // returns 0 as a long, the date types return DateTime.MinValue, Bit returns false,
                // binary types an empty array, and the text types, Variant, Xml and unlisted types
                // return null.
                if (Value is null || Value == DBNull.Value) {
                    switch (DataType) {
                        case SqlDbType.BigInt:
                        case SqlDbType.Decimal:
                        case SqlDbType.Float:
                        case SqlDbType.Int:
                        case SqlDbType.Money:
                        case SqlDbType.Real:
                        case SqlDbType.SmallInt:
                        case SqlDbType.SmallMoney:
                        case SqlDbType.TinyInt:
                            // Zero is converted like a non-null value, so it has the same type
                            // the property receives for non-null values.
                            Value = ConvertNetValue(0, DataType);
                            break;
                        case SqlDbType.DateTime:
                        case SqlDbType.SmallDateTime:
                        case SqlDbType.Date:
                        case SqlDbType.Time:
                        case SqlDbType.DateTime2:
                        case SqlDbType.DateTimeOffset:
                            Value = DateTime.MinValue;
                            break;
                        case SqlDbType.Char:
                        case SqlDbType.NChar:
                        case SqlDbType.NText:
                        case SqlDbType.NVarChar:
                        case SqlDbType.UniqueIdentifier:
                        case SqlDbType.Text:
                        case SqlDbType.VarChar:
                        case SqlDbType.Variant:
                            Value = null;
                            break;
                        case SqlDbType.Bit:
                            Value = false;
                            break;
                        case SqlDbType.Binary:
                        case SqlDbType.Image:
                        case SqlDbType.VarBinary:
                            Value = new byte[0];
                            break;
                        case SqlDbType.Xml:
                            Value = null;
                            break; 
                        default:
                            Value = null;
                            break;
                    }
                } else {
                    switch (DataType) {
                        case SqlDbType.TinyInt:
                            Value = Convert.ToInt16(Value);
                            break;
                        case SqlDbType.SmallInt:
                            Value = Convert.ToInt32(Value);
                            break;
                        case SqlDbType.BigInt:
                        case SqlDbType.Int:
                            Value = Convert.ToInt64(Value);
                            break;
                        case SqlDbType.Decimal:
                        case SqlDbType.Float:
                        case SqlDbType.Money:
                        case SqlDbType.Real:
                        case SqlDbType.SmallMoney:
                            Value = Convert.ToDecimal(Value);
                            break;
                        case SqlDbType.DateTime:
                        case SqlDbType.SmallDateTime:
                        case SqlDbType.Date:
                        case SqlDbType.Time:
                        case SqlDbType.DateTime2:
                        case SqlDbType.DateTimeOffset:
                            // DateTimeOffset and time values are turned into DateTime as well,
                            // so the properties receive DateTime.
                            if (Value is DateTimeOffset) Value = ((DateTimeOffset)Value).DateTime;
                            else if (Value is TimeSpan) Value = DateTime.MinValue.Add((TimeSpan)Value);
                            else Value = Convert.ToDateTime(Value);
                            break;
                        case SqlDbType.Char:
                        case SqlDbType.NChar:
                        case SqlDbType.NText:
                        case SqlDbType.NVarChar:
                        case SqlDbType.UniqueIdentifier:
                        case SqlDbType.Text:
                        case SqlDbType.VarChar:
                        case SqlDbType.Variant:
                            Value = Value.ToString();
                            break;
                        case SqlDbType.Bit:
                            Value = Convert.ToBoolean(Value);
                            break;
                        case SqlDbType.Binary:
                        case SqlDbType.Image:
                        case SqlDbType.VarBinary:
                            Value = (byte[])Value;
                            break;
                        case SqlDbType.Xml:
                            // Xml text is parsed into an XElement; text that is not a single
                            // well-formed element throws XmlException.
                            Value = System.Xml.Linq.XElement.Parse(Value.ToString());
                            break;
                        default:
                            Value = Value.ToString();
                            break;
                    }
                }
            } catch (Exception ex) { throw ex; }
            return Value;
        }

        /// <summary>
        /// Does the reverse, preparing a property value for SQL. Null becomes DBNull.Value, and
        /// integer and fractional types widen as in ConvertNetValue. Every date type goes through
        /// Convert.ToDateTime, the Xml and text types become strings, and Bit becomes the int 1 or
        /// 0.
        /// </summary>
        private object ConvertSqlValue(object Value, SqlDbType DataType) {
            try {
                if (Value is null) Value = DBNull.Value;
                else {
                    switch (DataType) {
                        case SqlDbType.TinyInt:
                            Value = Convert.ToInt16(Value);
                            break;
                        case SqlDbType.SmallInt:
                            Value = Convert.ToInt32(Value);
                            break;
                        case SqlDbType.BigInt:
                        case SqlDbType.Int:
                            Value = Convert.ToInt64(Value);
                            break;
                        case SqlDbType.Decimal:
                        case SqlDbType.Float:
                        case SqlDbType.Money:
                        case SqlDbType.Real:
                        case SqlDbType.SmallMoney:
                            Value = Convert.ToDecimal(Value);
                            break;
                        case SqlDbType.DateTime:
                        case SqlDbType.SmallDateTime:
                        case SqlDbType.Date:
                        case SqlDbType.Time:
                        case SqlDbType.DateTime2:
                        case SqlDbType.DateTimeOffset:
                            Value = Convert.ToDateTime(Value);
                            break;
                        case SqlDbType.Char:
                        case SqlDbType.NChar:
                        case SqlDbType.NText:
                        case SqlDbType.NVarChar:
                        case SqlDbType.UniqueIdentifier:
                        case SqlDbType.Text:
                        case SqlDbType.VarChar:
                        case SqlDbType.Variant:
                        case SqlDbType.Xml:
                            Value = Value.ToString();
                            break;
                        case SqlDbType.Bit:
                            Value = Convert.ToBoolean(Value) ? 1 : 0;
                            break;
                        case SqlDbType.Binary:
                        case SqlDbType.Image:
                        case SqlDbType.VarBinary:
                            Value = (byte[])Value;
                            break;
                        default:
                            Value = Value.ToString();
                            break;
                    }
                }
            } catch (Exception ex) { throw ex; }
            return Value;
        }
        /// <summary>
        /// Invoking with CreateInstance and a null argument list calls T's public parameterless
        /// constructor; a type without one makes the call throw MissingMethodException.
        /// </summary>
        private T CreateInstance<T>() {
            object ret = null;
            Type tObj = null;
            try {
                tObj = typeof(T);
                ret = tObj.InvokeMember(tObj.Name, System.Reflection.BindingFlags.CreateInstance, null, null, null);
            } catch (Exception ex) { throw ex; }
            return (T)ret;
        }
        /// <summary>
        /// Walks the object's IDbDefault.SelectFields, so T must implement IDbDefault or the cast
        /// throws InvalidCastException. Entries whose OrdinalPosition is -1 are skipped. For each
        /// other entry, the column value is converted by ConvertNetValue and written to the public
        /// instance property named by PropertyName. A name that matches no property makes
        /// GetProperty return null, and SetValue then throws NullReferenceException.
        /// </summary>
        private void Fill<T>(ref SqlDataReader Reader, T Obj) {
            object tmp = null;
            try {
                for (int i = 0; i < ((IDbDefault)Obj).SelectFields.Count; i++) {
                    if (((IDbDefault)Obj).SelectFields[i].OrdinalPosition > -1) {
                        tmp = Reader.GetValue(((IDbDefault)Obj).SelectFields[i].OrdinalPosition);
                        tmp = ConvertNetValue(tmp, ((IDbDefault)Obj).SelectFields[i].DataType);
                        // SetValue throws ArgumentException when the converted type does not fit
                        // the property; for example, an Int field converts to long and cannot be
                        // set on an int property.
                        typeof(T).GetProperty(((IDbDefault)Obj).SelectFields[i].PropertyName).SetValue(Obj, tmp, null);
                    }
                }
            } catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Reads T's public static SELECT_FIELDS list by reflection and stores on each entry the
        /// ordinal of its Name in the current result. T must declare that field as a
        /// List&lt;DbFieldAttribute&gt;; otherwise GetField returns null or the cast fails. Because
        /// the list is static, the ordinals stay on it between calls and every ToList&lt;T&gt; call
        /// shares them.
        /// </summary>
        private void GetFieldsPositions<T>(ref SqlDataReader Reader) {
            List<DbFieldAttribute> tObj = null;
            try {
                System.Reflection.FieldInfo fObj = typeof(T).GetField("SELECT_FIELDS", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                tObj = (List<DbFieldAttribute>)fObj.GetValue(null);
                for (int i = 0; i < tObj.Count; i++) {
                    // A field missing from the result makes GetOrdinal throw; that is swallowed
                    // and the field's ordinal is set to -1 so Fill skips it.
                    try { tObj[i].OrdinalPosition = Reader.GetOrdinal(tObj[i].Name); } catch (Exception) { tObj[i].OrdinalPosition = -1; }
                }
            } catch (Exception ex) { throw ex; }
        }
    }
}
