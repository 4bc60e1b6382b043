// Replacement for PoorMansTSqlFormatterLib's SqlFormattingManager (that library is not served): formats a T-SQL
// script with the formatter set in Formatter, which hands the work on to Microsoft.SqlServer.TransactSql.ScriptDom.
using PoorMansTSqlFormatterLib.Formatters;

namespace PoorMansTSqlFormatterLib
{
    public class SqlFormattingManager
    {
        public SqlFormattingManager()
        {
            Formatter = new TSqlStandardFormatter(new TSqlStandardFormatterOptions());
        }

        public TSqlStandardFormatter Formatter { get; set; }

        /// <summary>
        /// Returns the script formatted. A script that doesn't parse throws a FormatException naming the first
        /// error, so the caller keeps its text as it was.
        /// </summary>
        public string Format(string InputSQL)
        {
            return Formatter.Format(InputSQL);
        }
    }
}
