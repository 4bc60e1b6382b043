// Replacement for PoorMansTSqlFormatterLib's TSqlStandardFormatter and TSqlStandardFormatterOptions (that library
// is not served): parses T-SQL with Microsoft.SqlServer.TransactSql.ScriptDom and writes it out again with the
// script generator, its options mapped from TSqlStandardFormatterOptions where the generator has a match.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace PoorMansTSqlFormatterLib.Formatters
{
    public class TSqlStandardFormatterOptions
    {
        /// <summary>ON of a JOIN on its own line.</summary>
        public bool BreakJoinOnSections { get; set; }
        /// <summary>A space after a comma that starts a line (leading commas).</summary>
        public bool SpaceAfterExpandedComma { get; set; }
        /// <summary>Commas of a list at the end of the line instead of at the start of the next one.</summary>
        public bool TrailingCommas { get; set; }
        /// <summary>AND / OR of a WHERE or HAVING on their own lines.</summary>
        public bool ExpandBooleanExpressions { get; set; }
    }

    public class TSqlStandardFormatter
    {
        public TSqlStandardFormatter(TSqlStandardFormatterOptions Options)
        {
            this.Options = Options;
        }

        public TSqlStandardFormatterOptions Options { get; private set; }

        internal string Format(string InputSQL)
        {
            IList<ParseError> errors = null;
            TSqlFragment script = null;
            string formatted = null;

            using (StringReader reader = new StringReader(InputSQL))
            {
                script = new TSql150Parser(true).Parse(reader, out errors);
            }

            if (errors.Count > 0)
            {
                throw new FormatException(string.Format("The script was not formatted: line {0}, column {1}: {2}",
                    errors[0].Line, errors[0].Column, errors[0].Message));
            }

            new Sql150ScriptGenerator(new SqlScriptGeneratorOptions
            {
                PreserveComments = true,
                PersistTrailingGo = true,
                NewLineBeforeOnClause = Options.BreakJoinOnSections,
                CommaPlacement = Options.TrailingCommas ? CommaPlacement.Trailing : CommaPlacement.Leading,
                LeadingCommaSpaceCount = Options.SpaceAfterExpandedComma ? 1 : 0,
                MultilineWherePredicatesList = Options.ExpandBooleanExpressions,
                MultilineHavingPredicatesList = Options.ExpandBooleanExpressions
            }).GenerateScript(script, out formatted);

            return formatted;
        }
    }
}
