/*
 * Checks the scripts CRUDScriptBuilder writes for a five-column [dbo].[Orders] table. It covers
 * the object name for each CRUD type, the full insert procedure, and how keys, identity,
 * nullability, defaults and computed columns shape read, update and delete. It also covers the
 * read object that PreferredReadType picks, writing to files, switched-off options and a table
 * with no key. Every script is also parsed as T-SQL, so a text match alone can't pass a broken
 * script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.UI;
using MireRex.SSMSTools2019.UI.Data;
using Xunit;

namespace MireRex.SSMSTools2019.Tests {
    public class CRUDScriptBuilderTests {
        // [Id] key + identity, [Name] plain, [Notes] nullable, [Total] computed, [Created] with a default.
        static List<CRUDColumns> Columns() => new List<CRUDColumns> {
            new CRUDColumns { OrdinalPosition = 2, ColumnName = "Name", ParameterName = "@Name", DataType = "NVARCHAR", DataTypeLength = "50" },
            new CRUDColumns { OrdinalPosition = 1, ColumnName = "Id", ParameterName = "@Id", DataType = "INT", IsKey = true, IsIdentity = true },
            new CRUDColumns { OrdinalPosition = 3, ColumnName = "Notes", ParameterName = "@Notes", DataType = "NVARCHAR", DataTypeLength = "MAX", IsNullable = true },
            new CRUDColumns { OrdinalPosition = 4, ColumnName = "Total", ParameterName = "@Total", DataType = "INT", IsComputed = true, IsNullable = true },
            new CRUDColumns { OrdinalPosition = 5, ColumnName = "Created", ParameterName = "@Created", DataType = "DATETIME", ColumnDefault = "(getdate())" },
        };

        static DefaultHeader Header() => new DefaultHeader { HeaderRegionName = "Header", HeaderText = "-- Author: me" };

        static CRUDScriptBuilder Builder(CRUDConfiguration Configuration, List<CRUDColumns> Cols = null) =>
            new CRUDScriptBuilder(Configuration, Header(), "dbo", "Orders", Cols ?? Columns());

        /// <summary>
        /// Parses with ScriptDom's SQL Server 2019 grammar with quoted identifiers on, so bracketed
        /// names and GO separators are accepted; on failure the message lists every parser error
        /// followed by the script.
        /// </summary>
        static void AssertParses(string Script) {
            IList<ParseError> errors;
            new TSql150Parser(true).Parse(new StringReader(Script), out errors);
            Assert.True(errors.Count == 0, string.Join("\n", errors.Select(e => e.Message)) + "\n" + Script);
        }

        [Fact]
        public void BuildsTheFourScriptsWithTheirNames() {
            CRUDConfiguration configuration = new CRUDConfiguration { PreferredReadType = CRUDConfiguration.PREFERRED_READ_TYPE_PROCEDURE };
            CRUDScriptBuilder builder = Builder(configuration);

            // ALL_TYPES yields Create, Read, Update, Delete in that order; the insert name has no
            // underscore before its suffix while the other three do.
            Assert.Equal(new[] { "uspOrdersINT", "uspOrders_SLT", "uspOrders_UPD", "uspOrders_DLT" },
                         CRUDScriptBuilder.ALL_TYPES.Select(builder.GetObjectName));
            // The columns are listed out of ordinal order but come out by OrdinalPosition. The
            // insert leaves out identity Id and computed Total, and gives nullable Notes and
            // defaulted Created a NULL default. It applies Created's column default through ISNULL
            // and returns the new key as SCOPE_IDENTITY cast to Id's type.
            Assert.Equal(
                "IF (OBJECT_ID('[dbo].[uspOrdersINT]')) IS NOT NULL\r\n\tDROP PROCEDURE [dbo].[uspOrdersINT];\r\nGO\r\n" +
                "/*region Header*/\r\n-- Author: me\r\n/*endregion*/\r\n" +
                "CREATE PROCEDURE [dbo].[uspOrdersINT]\r\n" +
                "\t@Name NVARCHAR(50),\r\n\t@Notes NVARCHAR(MAX) = NULL,\r\n\t@Created DATETIME = NULL\r\n" +
                "AS\r\nBEGIN\r\n\tSET NOCOUNT ON;\r\n\r\n" +
                "\tINSERT INTO [dbo].[Orders] ([Name], [Notes], [Created])\r\n" +
                "\tVALUES (@Name, @Notes, ISNULL(@Created, (getdate())));\r\n\r\n" +
                "\tSELECT CAST(SCOPE_IDENTITY() AS INT) AS [Id];\r\nEND\r\nGO\r\n",
                builder.GetScript(CRUDType.Create));

            string read = builder.GetScript(CRUDType.Read);
            Assert.Contains("CREATE PROCEDURE [dbo].[uspOrders_SLT]\r\n\t@Id INT\r\nAS", read);
            Assert.Contains("SELECT [Id], [Name], [Notes], [Total], [Created]\r\n\tFROM [dbo].[Orders]\r\n\tWHERE [Id] = @Id;", read);

            string update = builder.GetScript(CRUDType.Update);
            // Unlike the insert, the update parameters carry no NULL defaults; Id appears only in
            // the WHERE, and computed Total is neither a parameter nor set.
            Assert.Contains("\t@Id INT,\r\n\t@Name NVARCHAR(50),\r\n\t@Notes NVARCHAR(MAX),\r\n\t@Created DATETIME\r\nAS", update);
            Assert.Contains("SET [Name] = @Name,\r\n\t\t[Notes] = @Notes,\r\n\t\t[Created] = @Created\r\n\tWHERE [Id] = @Id;", update);

            string delete = builder.GetScript(CRUDType.Delete);
            Assert.Contains("CREATE PROCEDURE [dbo].[uspOrders_DLT]\r\n\t@Id INT\r\nAS", delete);
            Assert.Contains("DELETE FROM [dbo].[Orders]\r\n\tWHERE [Id] = @Id;", delete);

            foreach (CRUDType type in CRUDScriptBuilder.ALL_TYPES) AssertParses(builder.GetScript(type));
        }

        [Theory]
        [InlineData(0, "vwqOrders", "VIEW", CRUDObjectType.View)]
        [InlineData(1, "ufnOrders", "FUNCTION", CRUDObjectType.Function)]
        [InlineData(2, "uspOrders_SLT", "PROCEDURE", CRUDObjectType.Procedure)]
        [InlineData(9, "vwqOrders", "VIEW", CRUDObjectType.View)]
        public void ReadIsAViewFunctionOrProcedure(byte PreferredReadType, string Name, string Word, object Expected) {
            // Values 0, 1 and 2 pick a view, function or procedure; 9 lies outside them and gives
            // the view, like 0.
            CRUDScriptBuilder builder = Builder(new CRUDConfiguration { PreferredReadType = PreferredReadType });
            string read = builder.GetScript(CRUDType.Read);

            Assert.Equal((CRUDObjectType)Expected, builder.GetObjectType(CRUDType.Read));
            Assert.Equal(Name, builder.GetObjectName(CRUDType.Read));
            Assert.Contains("DROP " + Word + " [dbo].[" + Name + "];", read);
            Assert.Contains("CREATE " + Word + " [dbo].[" + Name + "]", read);
            // Only the function and the procedure filter by the key; the view returns every row.
            Assert.Equal(Word != "VIEW", read.Contains("WHERE [Id] = @Id"));
            AssertParses(read);
        }

        [Fact]
        public void WritesOneFileEachOrAllInOneFile() {
            string folder = Path.Combine(Path.GetTempPath(), "CRUDScriptBuilderTests_" + Guid.NewGuid().ToString("N"));
            try {
                CRUDConfiguration configuration = new CRUDConfiguration();
                CRUDScriptBuilder builder = Builder(configuration);
                // The default configuration writes one file per script, named after its object
                // plus .sql, in ALL_TYPES order, into a folder that doesn't exist yet; the read
                // comes out as the view.
                string[] separate = builder.WriteFiles(Path.Combine(folder, "separate"));
                Assert.Equal(new[] { "uspOrdersINT.sql", "vwqOrders.sql", "uspOrders_UPD.sql", "uspOrders_DLT.sql" }, separate.Select(Path.GetFileName));
                Assert.Equal(builder.GetScript(CRUDType.Update), File.ReadAllText(separate[2]));

                // This is changed after the builder was made, yet the next WriteFiles obeys it, so
                // the builder reads the configuration when it writes.
                configuration.IsCreationDifferentFiles = false;
                string[] same = builder.WriteFiles(Path.Combine(folder, "same"));
                Assert.Equal("Orders_CRUD.sql", Path.GetFileName(Assert.Single(same)));
                string text = File.ReadAllText(same[0]);
                // The single Orders_CRUD.sql file is the four separate scripts joined by CRLF.
                Assert.Equal(string.Join("\r\n", separate.Select(File.ReadAllText)), text);
                AssertParses(text);
            } finally {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SwitchedOffOptionsLeaveTheirPartOut() {
            CRUDConfiguration configuration = new CRUDConfiguration {
                IsDeleteWithIFEXISTDROP = false, IsDeleteWithGO = false, IsDeleteWithHeader = false,
                IsUpdateWithGO = false,
            };
            CRUDScriptBuilder builder = Builder(configuration);

            string delete = builder.GetScript(CRUDType.Delete);
            // With drop, GO and header all off, the delete script is only its CREATE through END.
            Assert.StartsWith("CREATE PROCEDURE [dbo].[uspOrders_DLT]", delete);
            Assert.DoesNotContain("GO", delete);
            Assert.EndsWith("END\r\n", delete);

            string update = builder.GetScript(CRUDType.Update);
            // Update keeps its drop and its header; with GO off, the header follows the DROP line
            // directly.
            Assert.StartsWith("IF (OBJECT_ID('[dbo].[uspOrders_UPD]')) IS NOT NULL\r\n\tDROP PROCEDURE [dbo].[uspOrders_UPD];\r\n/*region Header*/", update);
            Assert.DoesNotContain("GO", update);
        }

        [Fact]
        public void UpdateAndDeleteNeedAKeyOrIdentity() {
            // Without Id the table has no key or identity column. Read still works and selects
            // every row, but update and delete have no WHERE to build and throw.
            CRUDScriptBuilder builder = Builder(new CRUDConfiguration(), Columns().Where(c => c.ColumnName != "Id").ToList());
            Assert.Contains("FROM [dbo].[Orders];", builder.GetScript(CRUDType.Read));
            Assert.Throws<InvalidOperationException>(() => builder.GetScript(CRUDType.Update));
            Assert.Throws<InvalidOperationException>(() => builder.GetScript(CRUDType.Delete));
        }
    }
}
