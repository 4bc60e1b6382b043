/*
 * Exercises the SaveFiles data classes with xUnit: column lists saved to and loaded from a folder,
 * the CREATE TABLE, INSERT and CREATE SCHEMA scripts built from them, CRUD settings turned to JSON
 * and back, and the search history. Tests that touch disk clean up in finally blocks, so a failed
 * assertion leaves no folder behind and the user's saved CRUD settings are put back.
 */
using System.Collections.Generic;
using System.IO;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.SaveFiles.Data;
using Xunit;

namespace MireRex.SSMSTools2019.Tests {
    public class SaveFilesTests {
        /// <summary>
        /// Three columns of one table, one of each kind the script writer handles: an identity key
        /// with a default, a nullable sized string with a collation, and a computed column with no
        /// data type.
        /// </summary>
        private static List<CopyTablesColumns> Columns() {
            return new List<CopyTablesColumns> {
                new CopyTablesColumns { TableSchema = "dbo", TableName = "Orders", ColumnID = 1, ColumnName = "Id", DataTypeSchemaName = "sys", DataTypeName = "INT", IsKey = true, IsIdentity = true, DefaultValue = "((0))", OrdinalPosition = 1 },
                new CopyTablesColumns { TableSchema = "dbo", TableName = "Orders", ColumnID = 2, ColumnName = "Name", DataTypeSchemaName = "sys", DataTypeName = "VARCHAR", DataTypeLength = "50", IsNullable = true, ColumnCollation = "Latin1_General_CI_AS", OrdinalPosition = 2 },
                new CopyTablesColumns { TableSchema = "dbo", TableName = "Orders", ColumnID = 3, ColumnName = "Twice", IsComputed = true, ComputedColumnDefinition = "[Id]*(2)", OrdinalPosition = 3 },
            };
        }

        [Fact]
        public void CopyFileModelSavesAndLoadsItsColumns() {
            // A random name under the temp folder keeps repeated runs apart; the folder is deleted
            // recursively whatever the asserts do.
            string folder = Path.Combine(Path.GetTempPath(), "mmtest-" + Path.GetRandomFileName());
            try {
                CopyTablesColumns.Save(Columns(), folder, "dbo", "Orders");
                List<CopyTablesColumns> loaded = CopyTablesColumns.Load(folder, "dbo", "Orders");
                Assert.Equal(3, loaded.Count);
                Assert.Equal("Name", loaded[1].ColumnName);
                Assert.Equal("50", loaded[1].DataTypeLength);
                Assert.True(loaded[0].IsIdentity && loaded[0].IsKey && loaded[1].IsNullable && loaded[2].IsComputed);
                Assert.Equal("[Id]*(2)", loaded[2].ComputedColumnDefinition);
                // Only JsonProperty members travel in the file: the table's name is not one of them.
                Assert.Null(loaded[0].TableName);
                // A table never saved loads as an empty list rather than failing.
                Assert.Empty(CopyTablesColumns.Load(folder, "dbo", "Missing"));
            } finally {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CreateTableScriptWritesEachKindOfColumn() {
            string script = CopyTablesColumns.GetCreateTableScript(Columns(), false);
            // Types are written as bracketed schema and name, a length goes in parentheses, the
            // identity seeds at 1 stepping 1, and the computed column has only AS with its
            // definition; the default given to Id does not appear.
            Assert.Equal("CREATE TABLE [dbo].[Orders](\r\n"
                + "\t[Id] [sys].[INT] IDENTITY(1, 1) NOT NULL,\r\n"
                + "\t[Name] [sys].[VARCHAR](50) COLLATE Latin1_General_CI_AS NULL,\r\n"
                + "\t[Twice]  AS ([Id]*(2))\r\n);", script);
            // The temporary table for an existing table leaves the computed column out.
            string temporary = CopyTablesColumns.GetCreateTableScript(Columns(), true);
            // The temporary name joins #MM_, schema and table with no separator: dbo and Orders
            // give #MM_dboOrders.
            Assert.StartsWith("CREATE TABLE [#MM_dboOrders](", temporary);
            Assert.DoesNotContain("Twice", temporary);
            // The insert binds each column under a parameter of its own, whatever its name holds.
            string insert = CopyTablesColumns.GetInsertTableScript(new List<CopyTablesColumns> {
                new CopyTablesColumns { TableSchema = "dbo", TableName = "Orders", ColumnName = "Unit Price", OrdinalPosition = 1 },
                new CopyTablesColumns { TableSchema = "dbo", TableName = "Orders", ColumnName = "Unit_Price", OrdinalPosition = 2 } }, false);
            // Parameters are numbered rather than named after the column, so the space in Unit
            // Price needs no handling and the two near-identical names get @MM_1 and @MM_2.
            Assert.EndsWith("VALUES (@MM_1 , @MM_2);", insert);
        }

        [Fact]
        public void SchemaCreateScriptCreatesTheSchemaOnlyWhenMissing() {
            string script = new Schema { SchemaName = "sales" }.CreateScript;
            Assert.Contains("SET @schemaName = 'sales'", script);
            Assert.Contains("IF((SELECT COUNT(*) FROM sys.schemas [S] WHERE [S].name = @schemaName) = 0)", script);
            Assert.Contains("EXEC('CREATE SCHEMA [sales];');", script);
            // A quote in the name stays inside the literal and the dynamic SQL.
            script = new Schema { SchemaName = "O'Neil" }.CreateScript;
            // The quote is doubled, as T-SQL escapes it, in both the variable and the EXEC string.
            Assert.Contains("SET @schemaName = 'O''Neil'", script);
            Assert.Contains("EXEC('CREATE SCHEMA [O''Neil];');", script);
        }

        [Fact]
        public void CRUDConfigurationRoundTripsAndMissingKeysFallBackToDefaults() {
            CRUDConfiguration saved = new CRUDConfiguration { IsCreationDifferentFiles = false, CreateStartsWith = "ins_", PreferredReadType = CRUDConfiguration.PREFERRED_READ_TYPE_PROCEDURE };
            CRUDConfiguration loaded = new CRUDConfiguration();
            loaded.Parse(saved.ToString());
            Assert.False(loaded.IsCreationDifferentFiles);
            Assert.Equal("ins_", loaded.CreateStartsWith);
            Assert.Equal(CRUDConfiguration.PREFERRED_READ_TYPE_PROCEDURE, loaded.PreferredReadType);

            // The previous parse set CreateStartsWith to ins_, so seeing the default here shows
            // that keys absent from the JSON are reset to defaults, not kept from earlier values.
            loaded.Parse("{\"icdf\":false}");
            Assert.False(loaded.IsCreationDifferentFiles);
            Assert.True(loaded.IsCreateWithIFEXISTDROP);
            Assert.Equal(new CRUDConfiguration().CreateStartsWith, loaded.CreateStartsWith);
        }

        [Fact]
        public void CRUDConfigurationLoadsWhatWasSaved() {
            // Save and Load use a fixed file under the user's local application data, so the test
            // keeps any existing copy and writes it back, or deletes the file if there was none.
            string file = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "MireRex.SSMSTools2019", "CRUDConfiguration.json");
            string before = File.Exists(file) ? File.ReadAllText(file) : null;
            try {
                new CRUDConfiguration { IsCreateWithGO = false, DeleteStartsWith = "del_" }.Save();
                CRUDConfiguration loaded = new CRUDConfiguration();
                loaded.Load();
                Assert.False(loaded.IsCreateWithGO);
                Assert.Equal("del_", loaded.DeleteStartsWith);
            } finally {
                if (before == null) File.Delete(file); else File.WriteAllText(file, before);
            }
        }

        [Fact]
        public void CompleteHeaderWrapsTheTextInRegionMarkers() {
            DefaultHeader header = new DefaultHeader { HeaderRegionName = "Header", HeaderText = "-- Author: me" };
            Assert.Equal("/*region Header*/\r\n-- Author: me\r\n/*endregion*/", header.CompleteHeader);
        }

        [Fact]
        public void SearchHistoryMovesARepeatToTheFrontAndKeepsForty() {
            GridSearchHistory history = new GridSearchHistory();
            // Newest goes first and the list is capped at 40: after t0 to t44, t44 leads and t5 is
            // last, so t0 to t4 were dropped.
            for (int i = 0; i < 45; i++) history.AddSearchText("t" + i);
            Assert.Equal(40, history.SearchTexts.Count);
            Assert.Equal("t44", history.SearchTexts[0]);
            Assert.Equal("t5", history.SearchTexts[39]);
            // Adding a text already present moves it to the front instead of duplicating it, and
            // the count stays 40.
            history.AddSearchText("t10");
            Assert.Equal(new[] { "t10", "t44", "t43" }, history.SearchTexts.GetRange(0, 3));
            Assert.Single(history.SearchTexts, "t10");
            Assert.Equal(40, history.SearchTexts.Count);
        }
    }
}
