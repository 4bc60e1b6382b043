/*
 * Builds SqlClient connection strings and unopened SqlConnection objects from the active window's
 * connection info or from a given SqlOlapConnectionInfoBase. It also pulls server, database,
 * schema, user and object names out of tab captions, XPath-like context paths and SQL text. Each
 * GetConnection overload calls the matching GetConnectionString overload, which quotes the
 * password through QuoteConnectionValue. The parsing helpers share no state. Some rethrow failures
 * and others swallow them, so callers must handle both null and empty outputs.
 */
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using System;
using System.Text;

namespace MireRex.SSMSTools2019.Support {
    internal static class DataServerFunctions {
        /// <summary>
        /// Returns a new SqlConnection that has not been opened; the caller owns it and must open
        /// and dispose it.
        /// </summary>
        internal static System.Data.SqlClient.SqlConnection GetConnection(ScriptFactory scriptFactory, string database = null, bool databaseOverScriptFactory = false) {
            System.Data.SqlClient.SqlConnection sqlConnection = null;
            string connectionString = null;

            try {
                connectionString = GetConnectionString(scriptFactory, database, databaseOverScriptFactory);
                sqlConnection = new System.Data.SqlClient.SqlConnection(connectionString);
            } catch (Exception ex) {
                throw ex;
            }

            return sqlConnection;
        }

        internal static System.Data.SqlClient.SqlConnection GetConnection(SqlOlapConnectionInfoBase ConnecitonInfo, string database = null, bool databaseOverScriptFactory = false) {
            System.Data.SqlClient.SqlConnection sqlConnection = null;
            string connectionString = null;

            try {
                connectionString = GetConnectionString(ConnecitonInfo, database, databaseOverScriptFactory);
                sqlConnection = new System.Data.SqlClient.SqlConnection(connectionString);
            } catch (Exception ex) {
                throw ex;
            }

            return sqlConnection;
        }

        /// <summary>
        /// Server, user and authentication type come from the currently active window's
        /// UIConnectionInfo on ServiceCache.ScriptFactory. When databaseOverScriptFactory is false,
        /// a non-empty first AdvancedOptions entry replaces the database argument. When it is true,
        /// the argument is kept even if null.
        /// </summary>
        internal static string GetConnectionString(ScriptFactory scriptFactory, string database = null, bool databaseOverScriptFactory = false) {
            Microsoft.SqlServer.Management.Smo.RegSvrEnum.UIConnectionInfo m_ci = null;
            StringBuilder connectionString = null;

            try {
                connectionString = new StringBuilder();
                m_ci = ((ScriptFactory)ServiceCache.ScriptFactory).CurrentlyActiveWndConnectionInfo.UIConnectionInfo;

                if (m_ci.AdvancedOptions.Count > 0) {
                    if (!databaseOverScriptFactory) {
                        if (!string.IsNullOrEmpty(m_ci.AdvancedOptions[0])) {
                            database = m_ci.AdvancedOptions[0];
                        }
                    }
                }

                // Only authentication types 0 and 1 write anything; any other value returns an
                // empty string. Both forms set Connection Timeout to int.MaxValue.
                switch (m_ci.AuthenticationType) {
                    case 0:
                        connectionString.AppendFormat("Server={0};Database={1};Trusted_Connection=True;Connection Timeout={2};", m_ci.ServerName, database, int.MaxValue);
                        break;
                    case 1:
                        // Example: server SRV, database Db, user u and password p"w give
                        // Server=SRV;Database=Db;User Id=u;Password="p""w";Connection
                        // Timeout=2147483647;
                        connectionString.AppendFormat("Server={0};Database={1};User Id={2};Password={3};Connection Timeout={4};", m_ci.ServerName, database, m_ci.UserName, QuoteConnectionValue(m_ci.Password), int.MaxValue);
                        break;
                }

            } catch (Exception ex) {
                throw ex;
            }
            return connectionString.ToString();
        }

        internal static string GetConnectionString(SqlOlapConnectionInfoBase ConnecitonInfo, string database = null, bool databaseOverScriptFactory = false) {
            StringBuilder connectionString = null;

            try {
                connectionString = new StringBuilder();

                // The argument survives only when the flag is true and the argument is non-empty;
                // otherwise a non-empty DatabaseName wins. Unlike the other overload, an empty
                // argument falls back even when the flag is true. Example: flag true, database
                // null, DatabaseName Sales gives Database=Sales.
                if (!(databaseOverScriptFactory && !string.IsNullOrEmpty(database))) {
                    if (!string.IsNullOrEmpty(ConnecitonInfo.DatabaseName)) {
                        database = ConnecitonInfo.DatabaseName;
                    }
                }

                if (ConnecitonInfo.UseIntegratedSecurity) {
                    connectionString.AppendFormat("Server={0};Database={1};Trusted_Connection=True;Connection Timeout={2};", ConnecitonInfo.ServerName, database, int.MaxValue);
                } else {
                    connectionString.AppendFormat("Server={0};Database={1};User Id={2};Password={3};Connection Timeout={4};", ConnecitonInfo.ServerName, database, ConnecitonInfo.UserName, QuoteConnectionValue(ConnecitonInfo.Password), int.MaxValue);
                }

            } catch (Exception ex) {
                throw ex;
            }

            return connectionString.ToString();
        }

        /// <summary>
        /// Wraps the value in double quotes and doubles each inner double quote, so a semicolon or
        /// quote cannot end the value early; null becomes "". Example: a;b"c gives "a;b""c".
        /// </summary>
        private static string QuoteConnectionValue(string value) {
            return "\"" + (value ?? "").Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Without " - " in the caption, IndexOf gives -1, so the first cut starts at index 2.
        /// </summary>
        internal static string GetDatabaseNameFromCaption(string Caption) {
            string dbName = null;

            try {
                // Expects a caption like "file - server.database (user ...)": text after the first
                // " - ", cut before the first " (", then after the last dot, so neither a dot in the
                // user name nor a server such as "(local)" is taken. With no " (" the Substring call
                // throws.
                Caption = Caption.Substring(Caption.IndexOf(" - ") + 3);
                dbName = Caption.Substring(0, Caption.IndexOf(" ("));
                dbName = dbName.Substring(dbName.LastIndexOf(".") + 1).Trim();
            } catch (Exception ex) {
                throw ex;
            }

            return dbName;
        }

        /// <summary>
        /// Checks FROM, from, EXEC, exec, EXECUTE, execute, SELECT and select in that order, and
        /// only in all-upper or all-lower case. Each hit cuts the trimmed text after the first
        /// occurrence of that keyword, so a later keyword left in the remainder cuts again. A null
        /// value throws.
        /// </summary>
        internal static void GetOnlyTheObject(ref string value) {
            try {
                if (value.Contains(" FROM ")) {
                    value = value.Trim().Substring(value.Trim().IndexOf("FROM ", 0) + 5);
                }
                if (value.Contains(" from ")) {
                    value = value.Trim().Substring(value.Trim().IndexOf("from ", 0) + 5);
                }
                if (value.Contains("EXEC ")) {
                    value = value.Trim().Substring(value.Trim().IndexOf("EXEC ", 0) + 5);
                }
                if (value.Contains("exec ")) {
                    value = value.Trim().Substring(value.Trim().IndexOf("exec ", 0) + 5);
                }
                if (value.Contains("EXECUTE ")) {
                    value = value.Trim().Substring(value.Trim().IndexOf("EXECUTE ", 0) + 8);
                }
                if (value.Contains("execute ")) {
                    value = value.Trim().Substring(value.Trim().IndexOf("execute ", 0) + 8);
                }
                if (value.Contains("SELECT ")) {
                    value = value.Trim().Substring(value.Trim().IndexOf("SELECT ", 0) + 7);
                }
                if (value.Contains("select ")) {
                    value = value.Trim().Substring(value.Trim().IndexOf("select ", 0) + 7);
                }

                // Semicolons are dropped and parentheses become spaces, so the name ends at the
                // first space. Example: "EXEC dbo.MyProc(1);" becomes "dbo.MyProc(1);", then
                // "dbo.MyProc 1", then "dbo.MyProc". Likewise, "SELECT * FROM dbo.Orders WHERE x =
                // 1" gives "dbo.Orders".
                value = value.Replace(";", "");
                value = value.Replace("(", " ");
                value = value.Replace(")", " ");
                value = value.Trim();

                if (value.Contains(" ")) {
                    value = value.Substring(0, value.IndexOf(" "));
                }
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Outputs start as empty strings, and a part that cannot be parsed becomes null. A failure
        /// outside the inner blocks is swallowed, leaving each output as set so far.
        /// </summary>
        internal static void GetTabInformation(string Caption, out string Server, out string Database, out string User) {
            Server = "";
            Database = "";
            User = "";

            try {
                // Without ".sql - ", IndexOf gives -1, so the cut starts at index 6.
                Caption = Caption.Substring(Caption.IndexOf(".sql - ") + 7);

                if (!Caption.Contains("(local)")) {

                    try {
                        // Example: "SRV.Db (me (53))" gives user "me", database Db and server SRV.
                        // For a.b.Db, LastIndexOf keeps a.b as the server.
                        User = Caption.Substring(Caption.IndexOf("(") + 1);
                        User = User.Substring(0, User.IndexOf("(") - 1);
                    } catch (Exception) {
                        User = null;
                    }

                    try {
                        Database = Caption.Substring(0, Caption.IndexOf("(") - 1).Trim();

                        if (Database.Contains(".")) {
                            Database = Database.Substring(Database.LastIndexOf(".") + 1);
                        } else {
                            Database = null;
                        }
                    } catch (Exception) {
                        Database = null;
                    }

                    try {
                        Server = Caption.Substring(0, Caption.IndexOf("(") - 1).Trim();

                        if (Server.Contains(".")) {
                            Server = Server.Substring(0, Server.LastIndexOf("."));
                        } else {
                            Server = null;
                        }
                    } catch (Exception) {
                        Server = null;
                    }
                } else {
                    // Drops 8 characters, the seven of "(local)" plus the following dot. Any dots
                    // left in the database name are removed rather than split on.
                    Server = "(local)";
                    Caption = Caption.Substring(8);
                    try {
                        Database = Caption.Substring(0, Caption.IndexOf("(") - 1).Trim();

                        if (Database.Contains(".")) {
                            Database = Database.Replace(".", "");
                        }
                    } catch (Exception) {
                        Database = null;
                    }

                    try {
                        User = Caption.Substring(Caption.IndexOf("(") + 1);
                        User = User.Substring(0, User.IndexOf("(") - 1);
                    } catch (Exception) {
                        User = null;
                    }
                }
            } catch (Exception) {
            }
        }

        internal static void GetContextInformation(string Context, out string Server, out string Database, out string Schema, out string Table) {
            Server = "";
            Database = "";
            Schema = "";
            Table = "";

            try {
                if (Context.Contains("Server[@Name='")) {
                    Server = Context.Substring(Context.IndexOf("Server[@Name='") + 14, Context.IndexOf("']", Context.IndexOf("Server[@Name='") + 14) - (Context.IndexOf("Server[@Name='") + 14)).Trim();
                }
                if (Context.Contains("Database[@Name='")) {
                    Database = Context.Substring(Context.IndexOf("Database[@Name='") + 16, Context.IndexOf("']", Context.IndexOf("Database[@Name='") + 16) - (Context.IndexOf("Database[@Name='") + 16)).Trim();
                }
                // In the "' and @Schema='" form, the table name ends at the next single quote.
                // Example: Server[@Name='SRV']/Database[@Name='Db']/Table[@Name='T' and
                // @Schema='dbo'] gives SRV, Db, dbo and T.
                if (!Context.Contains("' and @Schema='")) {
                    if (Context.Contains("Schema[@Name='")) {
                        Schema = Context.Substring(Context.IndexOf("Schema[@Name='") + 14, Context.IndexOf("']", Context.IndexOf("Schema[@Name='") + 14) - (Context.IndexOf("Schema[@Name='") + 14)).Trim();
                    }
                    if (Context.Contains("Table[@Name='")) {
                        Table = Context.Substring(Context.IndexOf("Table[@Name='") + 13, Context.IndexOf("']", Context.IndexOf("Table[@Name='") + 13) - (Context.IndexOf("Table[@Name='") + 13)).Trim();
                    }
                } else {
                    if (Context.Contains("@Schema='")) {
                        Schema = Context.Substring(Context.IndexOf("@Schema='") + 9, Context.IndexOf("'", Context.IndexOf("@Schema='") + 9) - (Context.IndexOf("@Schema='") + 9)).Trim();
                    }
                    if (Context.Contains("Table[@Name='")) {
                        Table = Context.Substring(Context.IndexOf("Table[@Name='") + 13, Context.IndexOf("'", Context.IndexOf("Table[@Name='") + 13) - (Context.IndexOf("Table[@Name='") + 13)).Trim();
                    }
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Two parts are schema.object and three are database.schema.object. Any other count uses
        /// dbo as the schema, the first part as the object and leaves the database empty. Example:
        /// "Orders" gives dbo and Orders, while "a.b.c.d" gives dbo and a. A null Value throws
        /// after the outputs are set to "".
        /// </summary>
        internal static void SplitObject(string Value, out string Database, out string Schema, out string SQLObject) {
            string[] myValues = null;

            try {
                Database = "";
                Schema = "";
                SQLObject = "";

                myValues = Value.Split('.');

                switch (myValues.Length) {
                    case 2:
                        Database = "";
                        Schema = myValues[0];
                        SQLObject = myValues[1];
                        break;
                    case 3:
                        Database = myValues[0];
                        Schema = myValues[1];
                        SQLObject = myValues[2];
                        break;
                    default:
                        Database = "";
                        Schema = "dbo";
                        SQLObject = myValues[0];
                        break;
                }

            } catch (Exception ex) {
                throw ex;
            }
        }
    }
}
