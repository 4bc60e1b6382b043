/*
 * Tests package logic that normally needs a running IDE. Interfaces such as DTE2, Document and
 * TextSelection are replaced with RealProxy fakes, and private members are reached through
 * reflection. Fake<T> sends every interface call to a lambda keyed by method name, so a test can
 * answer property getters such as get_Name and record the order of calls. Objects created by
 * FormatterServices skip their constructors, so each test sets only the private fields the method
 * under test reads. ServiceCache.ScriptFactory and MenuController's static _applicationObject are
 * set directly and stay set for the rest of the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using EnvDTE;
using EnvDTE80;
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.TextManager.Interop;
using MireRex.SSMSTools2019.Menus;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.Support;
using MireRex.SSMSTools2019.Tabs;
using Xunit;

namespace MireRex.SSMSTools2019.Tests {
    public class PackageLogicTests {
        /// <summary>An object of interface T whose calls go to Handler(method name, arguments).</summary>
        private class Fake<T> : RealProxy {
            /// <summary>
            /// Receives the called member's name and its in-arguments; whatever it returns becomes
            /// the call's return value.
            /// </summary>
            private readonly Func<string, object[], object> _handler;
            private Fake(Func<string, object[], object> Handler) : base(typeof(T)) { _handler = Handler; }
            /// <summary>
            /// The transparent proxy turns each member access on T into a call to Invoke below, so
            /// property reads arrive as their accessor names, for example get_Version.
            /// </summary>
            public static T Of(Func<string, object[], object> Handler) { return (T)new Fake<T>(Handler).GetTransparentProxy(); }
            public override IMessage Invoke(IMessage msg) {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                // No out-arguments are returned (null, 0), so a faked member can only answer
                // through its return value.
                return new ReturnMessage(_handler(call.MethodName, call.InArgs), null, 0, call.LogicalCallContext, call);
            }
        }

        private static ITextSnapshot Snapshot(string Text) {
            // Only the length getter answers, with the text's length; every other member of the
            // snapshot yields null.
            return Fake<ITextSnapshot>.Of((name, args) => name == "get_Length" ? (object)Text.Length : null);
        }

        [Fact]
        public void PackageStartsOnlyInThisManagementStudioVersion() {
            // The constructor is skipped, so no package initialisation runs; only
            // _applicationObject is set before the private check is invoked.
            MireRexPackage package = (MireRexPackage)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MireRexPackage));
            // Both members are looked up by name; if either is renamed, GetField or GetMethod
            // returns null and the test fails with a null reference, not an assertion.
            FieldInfo application = typeof(MireRexPackage).GetField("_applicationObject", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo isForThisVersion = typeof(MireRexPackage).GetMethod("IsForThisSSMSVersion", BindingFlags.NonPublic | BindingFlags.Instance);
            // Each call installs a fresh fake application that answers only Name and Version, then
            // runs the private check on the package.
            Func<string, string, bool> starts = (name, version) => {
                application.SetValue(package, Fake<DTE2>.Of((member, args) => member == "get_Name" ? name : member == "get_Version" ? version : null));
                return (bool)isForThisVersion.Invoke(package, null);
            };

            // The accepted pair is the Management Studio name with a 2018.0150 version.
            Assert.True(starts("Microsoft SQL Server Management Studio", "2018.0150.18118.0"));
            // With the same name, a 2017.0140 version is refused. With the accepted version,
            // another application name is refused, so the check needs both to match.
            Assert.False(starts("Microsoft SQL Server Management Studio", "2017.0140.17289.0"));
            Assert.False(starts("Microsoft Visual Studio", "2018.0150.18118.0"));
        }

        [Fact]
        public void SqlRegionsCanBeCollapsed() {
            // An explicit conversion turns a region position into the editor's hidden-region
            // structure. The banner is expected to be the title text, and the region starts
            // collapsible, editor-controlled and expanded.
            NewHiddenRegion region = (NewHiddenRegion)new MireRex.SSMSTools2019.Regions.RegionPosition { ID = 3, Title = "#region Totals", StartLine = 2, EndLine = 9 };
            Assert.Equal((int)HIDDEN_REGION_TYPE.hrtCollapsible, region.iType);
            Assert.Equal((uint)HIDDEN_REGION_BEHAVIOR.hrbEditorControlled, region.dwBehavior);
            Assert.Equal((uint)HIDDEN_REGION_STATE.hrsExpanded, region.dwState);
            Assert.Equal("#region Totals", region.pszBanner);
        }

        [Fact]
        public void SelectionAndCaptionGiveDatabaseSchemaAndObject() {
            // As the table information and CRUD buttons read a selection in a query window.
            string table = "SELECT * FROM Sales.dbo.Orders (nolock);";
            // Passed by ref, so the query text is replaced by the bare object name, here
            // "Sales.dbo.Orders", before it is split.
            DataServerFunctions.GetOnlyTheObject(ref table);
            DataServerFunctions.SplitObject(table, out string database, out string schema, out table);
            Assert.Equal(new[] { "Sales", "dbo", "Orders" }, new[] { database, schema, table });

            string procedure = "exec Person.usp_GetAddress @id = 1";
            DataServerFunctions.GetOnlyTheObject(ref procedure);
            DataServerFunctions.SplitObject(procedure, out database, out schema, out procedure);
            // A two-part name leaves the database empty instead of guessing one.
            Assert.Equal(new[] { "", "Person", "usp_GetAddress" }, new[] { database, schema, procedure });

            // A one-part name gets "dbo" as its schema and an empty database.
            DataServerFunctions.SplitObject("Orders", out database, out schema, out table);
            Assert.Equal(new[] { "", "dbo", "Orders" }, new[] { database, schema, table });

            // The server part "SRV01.corp" has dots of its own, yet only "AdventureWorks", the
            // segment before the login in parentheses, is taken as the database.
            Assert.Equal("AdventureWorks", DataServerFunctions.GetDatabaseNameFromCaption("SQLQuery1.sql - SRV01.corp.AdventureWorks (CORP\\john.doe (53))"));
            Assert.Equal("master", DataServerFunctions.GetDatabaseNameFromCaption("SQLQuery1.sql - (local).master (sa (54))"));
        }

        [Fact]
        public void ConnectionStringComesFromTheActiveQueryWindow() {
            // AuthenticationType 0 is expected to give Trusted_Connection; 1, set below, gives
            // User Id and Password.
            UIConnectionInfo info = new UIConnectionInfo { ServerName = "SRV01", AuthenticationType = 0 };
            info.AdvancedOptions["DATABASE"] = "master";
            // A static cache is set here for the whole process, so GetConnectionString reads the
            // active window from it.
            ServiceCache.ScriptFactory = new ScriptFactory { CurrentlyActiveWndConnectionInfo = new CurrentlyActiveWndConnectionInfo(info) };

            // The caller's database wins when databaseOverScriptFactory is set.
            Assert.Equal("Server=SRV01;Database=Sales;Trusted_Connection=True;Connection Timeout=2147483647;",
                DataServerFunctions.GetConnectionString(ServiceCache.ScriptFactory, "Sales", true));

            // The same info object is changed between the two calls, and the second expected
            // string reflects the new login.
            info.AuthenticationType = 1;
            info.UserName = "ana";
            info.Password = "pw";
            // Otherwise the window's own database does.
            Assert.Equal("Server=SRV01;Database=master;User Id=ana;Password=\"pw\";Connection Timeout=2147483647;",
                DataServerFunctions.GetConnectionString(ServiceCache.ScriptFactory, "Sales", false));
            // A password with a semicolon or an equals sign stays whole.
            info.Password = "p;w=\"1";
            // Parsing the result back with SqlConnectionStringBuilder proves that the quoting
            // keeps a semicolon, an equals sign and a quote inside the password.
            Assert.Equal("p;w=\"1", new System.Data.SqlClient.SqlConnectionStringBuilder(
                DataServerFunctions.GetConnectionString(ServiceCache.ScriptFactory, "Sales", false)).Password);
        }

        [Fact]
        public void TabCaptionGivesServerDatabaseAndUser() {
            // The caption "file - server.database (user (spid))" is expected to yield the dotted
            // server, the database and the login, with the session number dropped.
            DataServerFunctions.GetTabInformation("SQLQuery1.sql - SRV01.corp.Sales (CORP\\ana (53))", out string server, out string database, out string user);
            Assert.Equal(new[] { "SRV01.corp", "Sales", "CORP\\ana" }, new[] { server, database, user });

            DataServerFunctions.GetTabInformation("SQLQuery2.sql - (local).master (sa (54))", out server, out database, out user);
            Assert.Equal(new[] { "(local)", "master", "sa" }, new[] { server, database, user });
        }

        /// <summary>
        /// An empty field leaves that part of the window unconstrained, as the outcomes below show.
        /// </summary>
        private static WindowCondition Rule(int Id, string Server, string Database, string User) {
            return new WindowCondition { ID = Id, Server = Server, Database = Database, User = User };
        }

        [Fact]
        public void MostSpecificWindowConditionWins() {
            WindowConditions conditions = new WindowConditions();
            conditions.Conditions.AddRange(new[] { Rule(1, "SRV01", "", ""), Rule(2, "", "Sales", ""), Rule(3, "SRV01", "Sales", ""), Rule(4, "SRV01", "Sales", "ana") });
            // Only _windowConditions is set on an unconstrained instance; GetCondition is private,
            // so it is called by reflection.
            TabController controller = (TabController)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(TabController));
            typeof(TabController).GetField("_windowConditions", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, conditions);
            MethodInfo getCondition = typeof(TabController).GetMethod("GetCondition", BindingFlags.NonPublic | BindingFlags.Instance);
            // Returns the winning rule's ID, or null when no rule matches.
            Func<string, string, string, int?> winner = (s, d, u) => ((WindowCondition)getCondition.Invoke(controller, new object[] { s, d, u }))?.ID;

            // All four rules match here, and rule 4 wins because it names server, database and
            // user.
            Assert.Equal(4, winner("SRV01", "Sales", "ana"));
            // A server and database rule holds for any user of that window.
            Assert.Equal(3, winner("SRV01", "Sales", "bob"));
            // Only rule 1 matches: HR rules out 2 and 3, and "bob" rules out 4.
            Assert.Equal(1, winner("SRV01", "HR", "bob"));
            // A null user still matches rule 2, which names only the database.
            Assert.Equal(2, winner("SRV02", "Sales", null));
            // No rule names SRV02 or HR, so no condition applies.
            Assert.Null(winner("SRV02", "HR", "bob"));
        }

        [Fact]
        public void TextSearcherFindsEachOccurrence() {
            // Offsets in this text: "id" at 7, "idx" at 11, "ID" at 28, "a^b" at 39, "a.b" at 51,
            // and the backslash at 59.
            string text = "select id, idx from t where ID = 1 and a^b > 0 and a.b = 'x\\y'";
            TextSearcher searcher = new TextSearcher();
            Func<string, bool, bool, int[]> starts = (word, wholeWord, caseSensitive) =>
                searcher.FindAll(Snapshot(text), text, word, wholeWord, caseSensitive).Select(span => span.Span.Start).ToArray();

            // Without whole-word matching, "idx" at 11 counts, and case-insensitive matching takes
            // "ID" at 28.
            Assert.Equal(new[] { 7, 11, 28 }, starts("id", false, false));
            // Whole-word matching drops 11, where "id" is followed by "x".
            Assert.Equal(new[] { 7, 28 }, starts("id", true, false));
            Assert.Equal(new[] { 28 }, starts("ID", true, true));
            // Regex characters of the search word match only themselves.
            Assert.Equal(new[] { 39 }, starts("a^b", false, false));
            // As a regular expression, "a.b" would also match "a^b" at 39, so the single hit at 51
            // proves the dot is escaped.
            Assert.Equal(new[] { 51 }, starts("a.b", false, false));
            // A lone backslash is not a valid pattern by itself; it is expected at 59, inside the
            // quoted literal.
            Assert.Equal(new[] { 59 }, starts("\\", false, false));
        }

        [Fact]
        public void FormatSelectionWritesTheFormattedSqlInItsPlace() {
            string selection = "select a.id,b.name from dbo.A a inner join dbo.B b on a.id=b.id where a.x=1 and b.y=2";
            List<string> calls = new List<string>();
            // Every member call is recorded. Insert replaces the selection text, so the final
            // formatted SQL can be inspected after the click.
            TextSelection textSelection = Fake<TextSelection>.Of((name, args) => {
                calls.Add(name);
                if (name == "Insert") { selection = (string)args[0]; }
                return name == "get_Text" ? selection : null;
            });
            // The chain that the handler walks is application, then ActiveDocument, then
            // Selection; every other member returns null.
            Document document = Fake<Document>.Of((name, args) => name == "get_Selection" ? textSelection : null);
            DTE2 dte = Fake<DTE2>.Of((name, args) => name == "get_ActiveDocument" ? document : null);
            typeof(MenuController).GetField("_applicationObject", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, dte);

            // On a thread of its own: a failure would open a modal message box.
            System.Threading.Thread click = new System.Threading.Thread(() =>
                typeof(MenuController).GetMethod("onClickFormatSelection", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, false })) { IsBackground = true };
            // A background thread cannot keep the test process alive if the handler blocks on a
            // dialog.
            click.Start();
            // This waits at most 60 seconds, and fails instead of hanging if the handler never
            // returns.
            Assert.True(click.Join(60000));

            // Exactly these three calls, in this order: read the text, delete it, insert the
            // formatted result.
            Assert.Equal(new[] { "get_Text", "Delete", "Insert" }, calls);
            // Lines are split on the platform newline and trimmed, so indentation does not affect
            // the assertions.
            string[] lines = selection.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Select(line => line.Trim()).ToArray();
            Assert.Equal("SELECT a.id,", lines[0]);
            Assert.Equal("b.name", lines[1]);
            Assert.Contains("INNER JOIN", selection);
            Assert.Contains("ON a.id = b.id", lines);
            // Trailing semicolons are collapsed to one, so the line matches whether or not the
            // formatter ends the statement with one.
            Assert.Contains("AND b.y = 2;", lines.Select(line => line.TrimEnd(';') + ";"));
        }
    }
}
