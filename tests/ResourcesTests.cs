/*
 * Formats each SQL resource the way its caller would and parses it with the T-SQL 150 parser. The
 * text of string literals run by EXEC is then parsed too, so dynamic SQL is checked. Resources are
 * read through the generated class's non-public static properties by reflection. Other tests count
 * those properties, require each to return a value, check two image types, and read the separate
 * VSPackage resource set by key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using MireRex.SSMSTools2019.SaveFiles.Data;
using Xunit;

namespace MireRex.SSMSTools2019.Tests
{
    /// <summary>
    /// The package's resources: every SQL script, formatted as its caller formats it, parses as T-SQL
    /// (the strings it runs through EXEC too), and every resource the Designer class names is there.
    /// </summary>
    public class ResourcesTests
    {
        /// <summary>
        /// throwOnError is true, so a renamed class or assembly fails when the type is first used
        /// rather than giving null.
        /// </summary>
        private static readonly Type ResourcesType = Type.GetType("MireRex.SSMSTools2019.Properties.Resources, MireRex.SSMSTools2019", true);

        private static string Resource(string Name)
        {
            // An unknown name makes GetProperty return null, and the test fails with a null
            // reference.
            return (string)ResourcesType.GetProperty(Name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        // DbController.CreateCommand formats every script once more, with no arguments.
        private static string Db(string Script)
        {
            // Even with no arguments, Format turns {{ and }} into braces and throws
            // FormatException on any {n} left in the text, so a script that still holds a
            // placeholder fails here.
            return string.Format(Script, new object[0]);
        }

        // Each script as its caller hands it to SQL Server (004 Menus, 003 copy/paste view-models, 001 Data ToList).
        private static IEnumerable<Script> FormattedScripts()
        {
            // The quote in "O'Note" tests that column names are escaped inside the generated
            // script.
            var columns = new List<CopyTablesColumns> { new CopyTablesColumns { ColumnName = "Name" }, new CopyTablesColumns { ColumnName = "O'Note" } };
            // A quote in the table and key names and a closing bracket in a column name test both
            // kinds of escaping.
            var primaryKey = new List<CopyPrimaryKey>
            {
                new CopyPrimaryKey { TableSchema = "dbo", TableName = "Order's", PrimaryKeyName = "PK_Order's", ColumnName = "Id" },
                new CopyPrimaryKey { TableSchema = "dbo", TableName = "Order's", PrimaryKeyName = "PK_Order's", ColumnName = "Line]1" }
            };
            // The two returned parts fill placeholders 2 and 3 of PasteCollationDiscovery. The
            // empty list gives the variant with no string column.
            string[] collation = CopyTablesColumns.GetCollationDiscoveryColumnScript(columns);
            string[] noCollation = CopyTablesColumns.GetCollationDiscoveryColumnScript(new List<CopyTablesColumns>());

            foreach (string name in new[] { "Schemas", "Types", "CopyAssemblies", "CopyDataTypeAssembly" })
                yield return Pair(name, Db(Resource(name)));
            yield return Pair("CopyTables", Db(string.Format(Resource("CopyTables"), CopyTables.GetSelectedTableInserScript("dbo", "Order's"))));
            foreach (string name in new[] { "CopyIndexes", "CopyCheckConstraints" })
                yield return Pair(name, Db(string.Format(string.Format(Resource(name), "dbo", "Orders"), "dbo", "Orders")));
            foreach (string name in new[] { "CopyForeignKeys", "CopyTablesColumns", "CopyPrimaryKey", "CopyTableFunctionDependencies", "CRUDColumns" })
                yield return Pair(name, Db(string.Format(Resource(name), "dbo", "Orders")));
            yield return Pair("CopyIndexesColumns", Db(string.Format(Resource("CopyIndexesColumns"), "dbo", "Orders", "IX_Orders_Date")));
            // The table name is passed with its quote already doubled, as SQL literal text.
            yield return Pair("CopyForeignKeysColumns", Db(string.Format(Resource("CopyForeignKeysColumns"), "dbo", "Order''s", "FK_Orders_Customers")));
            // Parameter names stand in the placeholders, and there is no extra no-argument pass
            // for this script.
            yield return Pair("ProcedureAndFunctionInfo", string.Format(Resource("ProcedureAndFunctionInfo"), "@SelectedSchema", "@SelectedObject"));
            yield return Pair("PasteCollationDiscovery", string.Format(Resource("PasteCollationDiscovery"), "dbo", "Orders", collation[0], collation[1]));
            yield return Pair("PasteCollationDiscovery (no string column)", string.Format(Resource("PasteCollationDiscovery"), "dbo", "Orders", noCollation[0], noCollation[1]));
            yield return Pair("PasteCreatePrimaryKeyScript", CopyPrimaryKey.GetCreatePrimaryKeyScript(primaryKey, "dbo", "Order's", Resource("PasteCreatePrimaryKeyScript")));
            // Run for every table: without a key its guard skips the EXEC, whose text is then not T-SQL.
            yield return Pair("PasteCreatePrimaryKeyScript (no key)", CopyPrimaryKey.GetCreatePrimaryKeyScript(new List<CopyPrimaryKey>(), "dbo", "Heap", Resource("PasteCreatePrimaryKeyScript")), false);
            yield return Pair("PasteCreateAssembly", Resource("PasteCreateAssembly"));
            yield return Pair("PasteTableOrderDiscovery", string.Format(Resource("PasteTableOrderDiscovery"), "Latin1_General_CI_AS",
                "INSERT INTO #tblTableToImport (TABLE_SCHEMA, TABLE_NAME, NR_TableImportOrder) VALUES('dbo', 'Orders', -1);INSERT INTO #tblTableToImport (TABLE_SCHEMA, TABLE_NAME, NR_TableImportOrder) VALUES('dbo', 'Customers', -1);",
                "INSERT INTO #tblImpotReferences(TABLE_SCHEMA, TABLE_NAME, REFERENTIED_TABLE_SCHEMA, REFERENTIED_TABLE_NAME) VALUES('dbo', 'Orders', 'dbo', 'Customers');"));
            // The trailing arguments are an integer and option fragments such as WITH NOCHECK and
            // ON DELETE CASCADE; the last one is empty.
            yield return Pair("PasteCreateForeignKeyScript", string.Format(Resource("PasteCreateForeignKeyScript"), "dbo", "Orders", "dbo", "Customers", "FK_Orders_Customers",
                "'CustomerId'", "'Id'", "[CustomerId]", "[Id]", 1, " WITH NOCHECK ", " ON DELETE CASCADE ", ""));
            yield return Pair("PasteCreateIndexScript", string.Format(Resource("PasteCreateIndexScript"), "dbo", "Orders", 1, "IX_Orders_Date", "'Date', 'Note'", "[Date]", 2,
                " INCLUDE([Note])", " WHERE " + new CopyIndexes { FilterDefinition = "([Date]>'20200101')" }.FilterDefinitionScript));
            yield return Pair("PasteCheckForeignKeyTables", string.Format(Resource("PasteCheckForeignKeyTables"), "Latin1_General_CI_AS",
                new CopyForeignKeys { ReferentiedTableSchema = "dbo", ReferentiedTableName = "Customers" }.CheckReferentiedTableScript));
            yield return Pair("PasteCheckForeignKeyColumns", string.Format(Resource("PasteCheckForeignKeyColumns"), "Latin1_General_CI_AS",
                new CopyForeignKeysColumns { ReferentiedTableSchema = "dbo", ReferentiedTableName = "Customers", ReferentiedColumnName = "Id" }.CheckReferentiedTableScript));
            yield return Pair("PasteCreateCheckContraintScript", string.Format(Resource("PasteCreateCheckContraintScript"), "dbo", "Orders", "CK_Orders_Code",
                new CopyCheckConstraints { CheckConstraintDefinition = "([Code]<>'')" }.CheckConstraintDefinitionScript));
            // frmTableInformation runs these as they are, with @SchemaName and @TableName as parameters.
            foreach (string name in new[] { "MainTableInformation", "TableInformationColumns", "TableInformationPrimaryKey", "TableInformationForeignKeys",
                                            "TableInformationCheckConstraints", "TableInformationIndexes", "TableInformationIndexesColumns", "TableInformationTriggers" })
                yield return Pair(name, Resource(name));
        }

        /// <summary>
        /// By default the strings run by EXEC are parsed as well.
        /// </summary>
        private static Script Pair(string Name, string Sql, bool ExecutedStringsRun = true)
        {
            return new Script { Name = Name, Sql = Sql, ExecutedStringsRun = ExecutedStringsRun };
        }

        private class Script
        {
            public string Name;
            public string Sql;
            public bool ExecutedStringsRun;
        }

        private static IEnumerable<string> ParseErrors(string Sql, bool ParseExecutedStrings)
        {
            IList<ParseError> errors;
            // Passing true turns quoted identifiers on, so double-quoted names parse as
            // identifiers.
            TSqlFragment tree = new TSql150Parser(true).Parse(new StringReader(Sql), out errors);
            foreach (ParseError error in errors)
                yield return "line " + error.Line + ": " + error.Message;
            // The visitor runs only on an error-free tree, so inner scripts are taken from a
            // complete parse.
            if (errors.Count == 0 && ParseExecutedStrings)
            {
                var executed = new ExecutedStrings();
                tree.Accept(executed);
                foreach (string inner in executed.Found)
                    foreach (string error in ParseErrors(inner, true))
                        yield return "EXEC: " + error;
            }
        }

        /// <summary>
        /// Collects the string literals run by EXEC ( ... ), so the statements built inside them are parsed too.
        /// </summary>
        private class ExecutedStrings : TSqlFragmentVisitor
        {
            public readonly List<string> Found = new List<string>();

            public override void ExplicitVisit(ExecutableStringList node)
            {
                // Only literal strings are kept; variables or other expressions in the EXEC list
                // are skipped. The literal's Value is the text that the recursion parses.
                Found.AddRange(node.Strings.OfType<StringLiteral>().Select(literal => literal.Value));
            }
        }

        [Fact]
        public void EverySqlResourceFormattedAsItsCallerDoesParses()
        {
            var scripts = FormattedScripts().ToList();
            var failures = scripts.SelectMany(script => ParseErrors(script.Sql, script.ExecutedStringsRun).Select(error => script.Name + ": " + error)).ToList();

            // 34 entries are produced, and two are variants named with a parenthesised suffix.
            // Taking the text before the first space counts 32 distinct scripts, so a script
            // dropped from the list fails here.
            Assert.Equal(32, scripts.Select(script => script.Name.Split(' ')[0]).Distinct().Count());
            Assert.Empty(failures);
        }

        [Fact]
        public void EveryDesignerPropertyReadsAValue()
        {
            // Culture and ResourceManager are the generated plumbing properties; every other
            // property names one resource.
            var properties = ResourcesType.GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                                          .Where(property => property.Name != "Culture" && property.Name != "ResourceManager").ToList();
            // A null value means that the property's resource could not be found in the assembly.
            var missing = properties.Where(property => property.GetValue(null) == null).Select(property => property.Name).ToList();

            // The count makes an added or removed resource fail until this number is changed.
            Assert.Equal(47, properties.Count);
            Assert.Empty(missing);
            Assert.IsType<System.Drawing.Icon>(ResourcesType.GetProperty("MMIcon", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
            Assert.IsType<System.Drawing.Bitmap>(ResourcesType.GetProperty("Logo", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        }

        [Fact]
        public void PackageRegistrationResourcesAreEmbedded()
        {
            // The base name "VSPackage" is looked up in the package assembly. If that resource set
            // is not embedded, GetString throws MissingManifestResourceException, so this test
            // fails with an exception rather than with a failed assertion.
            var package = new ResourceManager("VSPackage", ResourcesType.Assembly);

            Assert.False(string.IsNullOrEmpty(package.GetString("110")));
            Assert.False(string.IsNullOrEmpty(package.GetString("112")));
            Assert.IsType<System.Drawing.Icon>(package.GetObject("400"));
        }
    }
}
