using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.UI.Data;

namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// Builds the create (insert), read, update and delete scripts of one table from its
    /// CRUDColumns rows, as a CRUDConfiguration says. It touches no WPF type.
    /// </summary>
    internal class CRUDScriptBuilder
    {
        #region Class Variables
        private readonly CRUDConfiguration _configuration = null;
        private readonly DefaultHeader _header = null;
        private readonly string _tableSchema = null;
        private readonly string _table = null;
        private readonly List<CRUDColumns> _columns = null;
        private readonly Dictionary<string, string> _parameterReplacementTypes = null;
        #endregion Class Variables

        /// <summary>
        /// The generated objects are written in the table's schema unless ObjectSchema is set.
        /// ParameterReplacementTypes maps an upper-case type name that cannot be a parameter to
        /// the type its parameter is declared with.
        /// </summary>
        public CRUDScriptBuilder(CRUDConfiguration Configuration, DefaultHeader Header, string TableSchema, string Table,
                                 List<CRUDColumns> Columns, Dictionary<string, string> ParameterReplacementTypes = null)
        {
            _configuration = Configuration;
            _header = Header;
            _tableSchema = TableSchema;
            _table = Table;
            _columns = Columns.OrderBy(c => c.OrdinalPosition).ToList();
            _parameterReplacementTypes = ParameterReplacementTypes ?? new Dictionary<string, string>();
            ObjectSchema = TableSchema;
        }

        public string ObjectSchema { get; set; }

        /// <summary>
        /// The four scripts in the order they are written.
        /// </summary>
        public static readonly CRUDType[] ALL_TYPES = { CRUDType.Create, CRUDType.Read, CRUDType.Update, CRUDType.Delete };

        /// <summary>
        /// Maps CRUDConfiguration.PreferredReadType (0 view, 1 function, 2 procedure) to
        /// CRUDObjectType, whose procedure is 3. Any other value falls back to view, as in
        /// frmCRUDConfiguration.
        /// </summary>
        public static CRUDObjectType ToObjectType(byte PreferredReadType)
        {
            if (PreferredReadType == CRUDConfiguration.PREFERRED_READ_TYPE_FUNCTION)
                return CRUDObjectType.Function;
            if (PreferredReadType == CRUDConfiguration.PREFERRED_READ_TYPE_PROCEDURE)
                return CRUDObjectType.Procedure;
            return CRUDObjectType.View;
        }

        public CRUDObjectType GetObjectType(CRUDType Type)
        {
            return Type == CRUDType.Read ? ToObjectType(_configuration.PreferredReadType) : CRUDObjectType.Procedure;
        }

        /// <summary>
        /// Prefix + table + suffix; views and functions have only a prefix.
        /// </summary>
        public string GetObjectName(CRUDType Type)
        {
            switch (Type)
            {
                case CRUDType.Create:
                    return _configuration.CreateStartsWith + _table + _configuration.CreateEndsWith;
                case CRUDType.Update:
                    return _configuration.UpdateStartsWith + _table + _configuration.UpdateEndsWith;
                case CRUDType.Delete:
                    return _configuration.DeleteStartsWith + _table + _configuration.DeleteEndsWith;
                default:
                    switch (GetObjectType(CRUDType.Read))
                    {
                        case CRUDObjectType.Function:
                            return _configuration.ReadFunctionStartsWith + _table;
                        case CRUDObjectType.Procedure:
                            return _configuration.ReadProcedureStartsWith + _table + _configuration.ReadProcedureEndsWith;
                        default:
                            return _configuration.ReadViewStartsWith + _table;
                    }
            }
        }

        /// <summary>
        /// The whole script of one object: IF ... DROP, GO, the header, the CREATE and GO, each
        /// part as the configuration says.
        /// </summary>
        public string GetScript(CRUDType Type)
        {
            bool withDrop, withGO, withHeader;
            switch (Type)
            {
                case CRUDType.Create:
                    withDrop = _configuration.IsCreateWithIFEXISTDROP; withGO = _configuration.IsCreateWithGO; withHeader = _configuration.IsCreateWithHeader;
                    break;
                case CRUDType.Read:
                    withDrop = _configuration.IsReadWithIFEXISTDROP; withGO = _configuration.IsReadWithGO; withHeader = _configuration.IsReadWithHeader;
                    break;
                case CRUDType.Update:
                    withDrop = _configuration.IsUpdateWithIFEXISTDROP; withGO = _configuration.IsUpdateWithGO; withHeader = _configuration.IsUpdateWithHeader;
                    break;
                default:
                    withDrop = _configuration.IsDeleteWithIFEXISTDROP; withGO = _configuration.IsDeleteWithGO; withHeader = _configuration.IsDeleteWithHeader;
                    break;
            }

            string name = Quote(ObjectSchema) + "." + Quote(GetObjectName(Type));
            string objectWord = GetObjectType(Type).ToString().ToUpperInvariant();
            StringBuilder script = new StringBuilder();

            if (withDrop)
            {
                script.AppendFormat("IF (OBJECT_ID('{0}')) IS NOT NULL\r\n\tDROP {1} {2};\r\n", name.Replace("'", "''"), objectWord, name);
                if (withGO)
                    script.Append("GO\r\n");
            }
            if (withHeader)
                script.Append(_header.CompleteHeader).Append("\r\n");

            script.AppendFormat("CREATE {0} {1}", objectWord, name);
            switch (Type)
            {
                case CRUDType.Create:
                    AppendCreateBody(script);
                    break;
                case CRUDType.Read:
                    AppendReadBody(script);
                    break;
                case CRUDType.Update:
                    AppendUpdateBody(script);
                    break;
                default:
                    AppendDeleteBody(script);
                    break;
            }
            if (withGO)
                script.Append("GO\r\n");

            return script.ToString();
        }

        /// <summary>
        /// File name (without folder) and text of each file: one per script, named after its
        /// object, or all four in one file named after the table.
        /// </summary>
        public List<KeyValuePair<string, string>> GetFiles()
        {
            List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
            if (_configuration.IsCreationDifferentFiles)
            {
                foreach (CRUDType type in ALL_TYPES)
                    files.Add(new KeyValuePair<string, string>(GetObjectName(type) + ".sql", GetScript(type)));
            }
            else
            {
                files.Add(new KeyValuePair<string, string>(_table + "_CRUD.sql",
                          string.Join("\r\n", ALL_TYPES.Select(t => GetScript(t)))));
            }
            return files;
        }

        /// <summary>
        /// Writes GetFiles into Folder, creating it, and returns the full paths.
        /// </summary>
        public string[] WriteFiles(string Folder)
        {
            List<string> paths = new List<string>();
            Directory.CreateDirectory(Folder);
            foreach (KeyValuePair<string, string> file in GetFiles())
            {
                paths.Add(Path.Combine(Folder, file.Key));
                File.WriteAllText(paths[paths.Count - 1], file.Value, Encoding.UTF8);
            }
            return paths.ToArray();
        }

        #region Script bodies
        /// <summary>
        /// Insert: every column the server doesn't fill is a parameter. Nullable columns
        /// and columns with a default may be left out (= NULL); a left-out column with a default
        /// gets its default. The new identity value is selected back.
        /// </summary>
        private void AppendCreateBody(StringBuilder Script)
        {
            List<CRUDColumns> insertColumns = _columns.Where(IsWritable).ToList();
            CRUDColumns identity = _columns.FirstOrDefault(c => c.IsIdentity);

            AppendParameters(Script, insertColumns, c => c.IsNullable || c.ColumnDefaultUsed);
            Script.Append("AS\r\nBEGIN\r\n\tSET NOCOUNT ON;\r\n\r\n");
            Script.AppendFormat("\tINSERT INTO {0} ({1})\r\n", TableName, string.Join(", ", insertColumns.Select(c => Quote(c.ColumnName))));
            Script.AppendFormat("\tVALUES ({0});\r\n", string.Join(", ", insertColumns.Select(c =>
                c.ColumnDefaultUsed ? string.Format("ISNULL({0}, {1})", ParameterName(c), c.ColumnDefault) : ParameterName(c))));
            if (identity != null)
                Script.AppendFormat("\r\n\tSELECT CAST(SCOPE_IDENTITY() AS {0}) AS {1};\r\n", ParameterType(identity), Quote(identity.ColumnName));
            Script.Append("END\r\n");
        }

        /// <summary>
        /// Read: a view of every row; a function or procedure taking the key columns.
        /// </summary>
        private void AppendReadBody(StringBuilder Script)
        {
            string select = string.Format("SELECT {0}\r\n\tFROM {1}", string.Join(", ", _columns.Select(c => Quote(c.ColumnName))), TableName);
            CRUDObjectType objectType = GetObjectType(CRUDType.Read);

            if (objectType == CRUDObjectType.View)
            {
                Script.AppendFormat("\r\nAS\r\n\t{0};\r\n", select);
                return;
            }

            List<CRUDColumns> keys = KeyColumns();
            string where = keys.Count > 0 ? "\r\n\tWHERE " + KeyCondition(keys) : "";
            if (objectType == CRUDObjectType.Function)
            {
                Script.Append(keys.Count > 0 ? "\r\n(\r\n" : "\r\n(");
                Script.Append(string.Join(",\r\n", keys.Select(c => "\t" + ParameterName(c) + " " + ParameterType(c))));
                Script.Append(keys.Count > 0 ? "\r\n)\r\n" : ")\r\n");
                Script.AppendFormat("RETURNS TABLE\r\nAS\r\nRETURN\r\n(\r\n\t{0}{1}\r\n);\r\n", select, where);
            }
            else
            {
                AppendParameters(Script, keys, c => false);
                Script.AppendFormat("AS\r\nBEGIN\r\n\tSET NOCOUNT ON;\r\n\r\n\t{0}{1};\r\nEND\r\n", select, where);
            }
        }

        /// <summary>
        /// Update: the key columns find the row, every other column that can be written is set.
        /// </summary>
        private void AppendUpdateBody(StringBuilder Script)
        {
            List<CRUDColumns> keys = RequireKeys(CRUDType.Update);
            List<CRUDColumns> setColumns = _columns.Where(c => !c.IsKey && IsWritable(c)).ToList();

            AppendParameters(Script, keys.Concat(setColumns).ToList(), c => false);
            Script.Append("AS\r\nBEGIN\r\n\tSET NOCOUNT ON;\r\n\r\n");
            Script.AppendFormat("\tUPDATE {0}\r\n\tSET {1}\r\n\tWHERE {2};\r\n", TableName,
                                string.Join(",\r\n\t\t", setColumns.Select(c => Quote(c.ColumnName) + " = " + ParameterName(c))),
                                KeyCondition(keys));
            Script.Append("END\r\n");
        }

        private void AppendDeleteBody(StringBuilder Script)
        {
            List<CRUDColumns> keys = RequireKeys(CRUDType.Delete);

            AppendParameters(Script, keys, c => false);
            Script.Append("AS\r\nBEGIN\r\n\tSET NOCOUNT ON;\r\n\r\n");
            Script.AppendFormat("\tDELETE FROM {0}\r\n\tWHERE {1};\r\nEND\r\n", TableName, KeyCondition(keys));
        }
        #endregion Script bodies

        #region Helpers
        private string TableName
        {
            get { return Quote(_tableSchema) + "." + Quote(_table); }
        }

        /// <summary>
        /// The primary key columns; a table without one is keyed by its identity column.
        /// </summary>
        private List<CRUDColumns> KeyColumns()
        {
            List<CRUDColumns> keys = _columns.Where(c => c.IsKey).ToList();
            return keys.Count > 0 ? keys : _columns.Where(c => c.IsIdentity).ToList();
        }

        private List<CRUDColumns> RequireKeys(CRUDType Type)
        {
            List<CRUDColumns> keys = KeyColumns();
            if (keys.Count == 0)
                throw new InvalidOperationException(string.Format("The {0} script needs a primary key or an identity column, and {1} has neither.", Type, TableName));
            return keys;
        }

        private string KeyCondition(List<CRUDColumns> Keys)
        {
            return string.Join("\r\n\t  AND ", Keys.Select(c => Quote(c.ColumnName) + " = " + ParameterName(c)));
        }

        /// <summary>
        /// One parameter a line after the object's name; an optional one defaults to NULL.
        /// </summary>
        private void AppendParameters(StringBuilder Script, List<CRUDColumns> Columns, Func<CRUDColumns, bool> IsOptional)
        {
            Script.Append("\r\n");
            for (int i = 0; i < Columns.Count; i++)
            {
                Script.AppendFormat("\t{0} {1}{2}{3}\r\n", ParameterName(Columns[i]), ParameterType(Columns[i]),
                                    IsOptional(Columns[i]) ? " = NULL" : "",
                                    i == Columns.Count - 1 ? "" : ",");
            }
        }

        /// <summary>
        /// Identity, computed and rowversion columns are filled by the server.
        /// </summary>
        private static bool IsWritable(CRUDColumns Column)
        {
            string type = Column.DataType.ToUpperInvariant();
            return !Column.IsIdentity && !Column.IsComputed && type != "TIMESTAMP" && type != "ROWVERSION";
        }

        private static string ParameterName(CRUDColumns Column)
        {
            string name = string.IsNullOrEmpty(Column.ParameterName) ? Column.ColumnName.Replace(" ", "_") : Column.ParameterName;
            return name.StartsWith("@") ? name : "@" + name;
        }

        /// <summary>
        /// DATA_TYPE with DATA_TYPE_LENGTH ("50", "MAX", "18,2" or already in brackets), or the
        /// replacement type of a type that cannot be a parameter.
        /// </summary>
        private string ParameterType(CRUDColumns Column)
        {
            string replacement;
            if (_parameterReplacementTypes.TryGetValue(Column.DataType.ToUpperInvariant(), out replacement))
                return replacement;
            if (string.IsNullOrEmpty(Column.DataTypeLength))
                return Column.DataType;
            return Column.DataTypeLength.StartsWith("(") ? Column.DataType + Column.DataTypeLength : Column.DataType + "(" + Column.DataTypeLength + ")";
        }

        private static string Quote(string Name)
        {
            return "[" + Name.Replace("]", "]]") + "]";
        }
        #endregion Helpers
    }
}
