using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace MireRex.SSMSTools2019.UI.TableInformationModel
{
    /// <summary>
    /// Reads the table information scripts' results into the TI* classes: each result column fills
    /// the property of the same name; NULL leaves the property's default.
    /// </summary>
    internal static class TIReader
    {
        //-----------------------------------------------------------------------------------------------------
        public static List<T> ToList<T>(IDataReader Reader) where T : new()
        {
            List<T> list = new List<T>();

            while (Reader.Read())
            {
                T item = new T();
                for (int i = 0; i < Reader.FieldCount; i++)
                {
                    var property = typeof(T).GetProperty(Reader.GetName(i));
                    if (property != null && !Reader.IsDBNull(i))
                        property.SetValue(item, Convert.ChangeType(Reader.GetValue(i), property.PropertyType));
                }
                list.Add(item);
            }
            return list;
        }

        //-----------------------------------------------------------------------------------------------------
        /// <summary>
        /// The index columns by index name, each index's columns in OrdinalPosition order.
        /// </summary>
        public static Dictionary<string, List<TIIndexesColumns>> GroupByIndex(List<TIIndexesColumns> Columns)
        {
            return Columns.GroupBy(c => c.IndexName ?? "")
                          .ToDictionary(g => g.Key, g => g.OrderBy(c => c.OrdinalPosition).ToList());
        }

        //-----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Runs one script on an open connection with @SchemaName and @TableName (NULL schema when
        /// none was given).
        /// </summary>
        public static List<T> Run<T>(SqlConnection Connection, string Script, string Schema, string Table) where T : new()
        {
            using (SqlCommand command = new SqlCommand(Script, Connection))
            {
                command.Parameters.AddWithValue("@SchemaName", (object)Schema ?? DBNull.Value);
                command.Parameters.AddWithValue("@TableName", (object)Table ?? DBNull.Value);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    return ToList<T>(reader);
                }
            }
        }
    }
}
