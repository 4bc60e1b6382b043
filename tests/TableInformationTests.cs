/*
 * Builds in-memory tables shaped like the table-information scripts' results and reads them into
 * the model classes through TIReader.ToList<T>. The tests check that each result column fills the
 * property of the same name and keeps its type. DBNull leaves the property's default, and columns
 * with no matching property are skipped. TIReader.GroupByIndex is expected to bucket index columns
 * by index name in OrdinalPosition order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MireRex.SSMSTools2019.UI.TableInformationModel;
using Xunit;

namespace MireRex.SSMSTools2019.Tests {
    public class TableInformationTests {
        // One table whose columns are named (and typed) as the scripts return them; one row per values array.
        static List<T> Read<T>(string columns, params object[][] rows) where T : new() {
            DataTable table = new DataTable();
            string[] names = columns.Split(',');
            for (int i = 0; i < names.Length; i++)
                table.Columns.Add(names[i], rows[0][i] == DBNull.Value ? typeof(string) : rows[0][i].GetType());
            foreach (object[] row in rows) table.Rows.Add(row);
            // The reader is disposed as soon as ToList returns, so the returned list must already
            // hold every row.
            using (DataTableReader reader = table.CreateDataReader()) return TIReader.ToList<T>(reader);
        }

        [Fact]
        public void EachScriptsColumnsFillTheirClass() {
            TIMainTable main = Read<TIMainTable>("SchemaName,TableName,CreateDate,ModifyDate,RowCount",
                new object[] { "dbo", "Orders", new DateTime(2020, 1, 2), new DateTime(2021, 3, 4), 1234567890123L })[0];
            Assert.Equal(new DateTime(2021, 3, 4), main.ModifyDate);
            Assert.Equal(1234567890123L, main.RowCount);

            TIColumns column = Read<TIColumns>("ColumnName,DataType,IsNullable,IsIdentity,IsComputed,DefaultValue,OrdinalPosition",
                new object[] { "Id", "int", "NO", "YES", "NO", "((0))", 1 })[0];
            Assert.Equal("YES", column.IsIdentity);
            Assert.Equal("((0))", column.DefaultValue);
            Assert.Equal(1, column.OrdinalPosition);

            // Mapping is by exact name, so the column names must be spelled as the properties are.
            TIPrimaryKey key = Read<TIPrimaryKey>("PimaryKeySchema,PimaryKeyName,TableSchema,TableName,ColumnName,OrdinalPosition",
                new object[] { "dbo", "PK_Orders", "dbo", "Orders", "Id", 1 })[0];
            Assert.Equal("PK_Orders", key.PimaryKeyName);

            TIForeignKeys fk = Read<TIForeignKeys>("ForeignKeySchema,ForeignKeyName,TableSchema,TableName,ColumnName,ReferentiedKeySchema,ReferentiedKeyName,ReferentiedTableSchema,ReferentiedTableName,ReferentiedColumnName,MatchOption,UpdateRule,DeleteRule,OrdinalPosition",
                new object[] { "dbo", "FK_Orders_Customers", "dbo", "Orders", "CustomerId", "dbo", "PK_Customers", "dbo", "Customers", "Id", "SIMPLE", "NO ACTION", "CASCADE", 1 })[0];
            Assert.Equal("Customers", fk.ReferentiedTableName);
            Assert.Equal("CASCADE", fk.DeleteRule);

            TICheckConstraints check = Read<TICheckConstraints>("CheckConstraintSchema,CheckConstraintName,TableSchema,TableName,CheckClause",
                new object[] { "dbo", "CK_Qty", "dbo", "Orders", "([Qty]>(0))" })[0];
            Assert.Equal("([Qty]>(0))", check.CheckClause);

            TIIndexes index = Read<TIIndexes>("TableSchema,TableName,IndexName,IndexType,FragmentationPercent",
                new object[] { "dbo", "Orders", "IX_Date", "NONCLUSTERED", 12.5m })[0];
            Assert.Equal(12.5m, index.FragmentationPercent);

            TITriggers trigger = Read<TITriggers>("TableSchema,TableName,TriggerName,TriggerType,Enabled,IsNotForReplication,IsInteadOf,TriggerEvents,TriggerCreateDate,TriggerModifyDate",
                new object[] { "dbo", "Orders", "trOrders", "SQL_TRIGGER", "YES", "NO", "NO", "INSERT, UPDATE", "2020-01-02", "2021-03-04" })[0];
            Assert.Equal("INSERT, UPDATE", trigger.TriggerEvents);
            Assert.Equal("2021-03-04", trigger.TriggerModifyDate);
        }

        [Fact]
        public void NullsKeepTheDefaultsAndUnknownColumnsAreSkipped() {
            List<TIColumns> columns = Read<TIColumns>("ColumnName,DefaultValue,OrdinalPosition,Extra",
                new object[] { "Name", DBNull.Value, 2, "x" }, new object[] { "Code", "('A')", DBNull.Value, "y" });
            Assert.Equal(2, columns.Count);
            Assert.Null(columns[0].DefaultValue);
            Assert.Equal(2, columns[0].OrdinalPosition);
            Assert.Equal("('A')", columns[1].DefaultValue);
            // A DBNull in OrdinalPosition leaves the int default of 0.
            Assert.Equal(0, columns[1].OrdinalPosition);
        }

        [Fact]
        public void IndexColumnsAreGroupedUnderTheirIndexInOrder() {
            List<TIIndexesColumns> all = Read<TIIndexesColumns>("IndexName,ColumnName,IncludedColumn,ColumnOrder,OrdinalPosition",
                new object[] { "IX_B", "Total", "YES", "ASC", 3 },
                new object[] { "IX_A", "Id", "NO", "ASC", 1 },
                new object[] { "IX_B", "Date", "NO", "DESC", 1 },
                new object[] { "IX_B", "Customer", "NO", "ASC", 2 });
            // The result is keyed by IndexName, so four rows give two groups.
            Dictionary<string, List<TIIndexesColumns>> groups = TIReader.GroupByIndex(all);
            Assert.Equal(2, groups.Count);
            Assert.Equal(new[] { "Id" }, groups["IX_A"].ConvertAll(c => c.ColumnName));
            // The input listed Total (3) before Date (1) and Customer (2). The expected order
            // follows OrdinalPosition, not row order.
            Assert.Equal(new[] { "Date", "Customer", "Total" }, groups["IX_B"].ConvertAll(c => c.ColumnName));
            // The grouped entries are the same objects, so other fields such as IncludedColumn
            // survive the grouping.
            Assert.Equal("YES", groups["IX_B"][2].IncludedColumn);
        }
    }
}
