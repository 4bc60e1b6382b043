/*
 * Finds occurrences of a word or regex pattern in a string and returns each one as a SnapshotSpan.
 * Each string match index is used directly as a snapshot position, so the string must line up with
 * the snapshot text. FindAll turns a word into a literal pattern and FindAllRegex picks the plain
 * or whole-word scan. The whole-word scan keeps a match only when IsMatchWholeWord sees a
 * separator or the text edge on both sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.Text;

namespace MireRex.SSMSTools2019.Support
{
    public class TextSearcher
    {
        /// <summary>
        /// With WholeWord off, an empty SearchWord gives the pattern "()". That pattern matches
        /// empty text, so a zero-length span is added at every position.
        /// </summary>
        public List<SnapshotSpan> FindAll(ITextSnapshot TextSnapshot, string TextToSearch, string SearchWord, bool WholeWord, bool CaseSensitive)
        {
            List<SnapshotSpan> lstSnapShotSpan = null;
            RegexOptions options = RegexOptions.None;
            StringBuilder sbRegex = null;

            try
            {
                sbRegex = new StringBuilder();
                // Each search character becomes its own range class, written as a \u escape,
                // followed by "{1}", so regex metacharacters (^, ], \ too) in the search word match
                // literally. Example: "a.b" gives "([\u0061-\u0061]{1}[\u002E-\u002E]{1}[\u0062-\u0062]{1})".
                sbRegex.Append("(");
                foreach (char loopChar in SearchWord.ToCharArray())
                {
                    sbRegex.AppendFormat("[\\u{0:X4}-\\u{0:X4}]", (int)loopChar);
                    sbRegex.Append("{1}");
                }
                sbRegex.Append(")");

                if (!CaseSensitive)
                {
                    options = RegexOptions.IgnoreCase;
                }

                lstSnapShotSpan = FindAllRegex(TextSnapshot, TextToSearch, sbRegex.ToString(), WholeWord, options);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return lstSnapShotSpan;
        }
        /// <summary>
        /// Pattern is used unchanged, so raw text passed here is read as regex syntax.
        /// </summary>
        public List<SnapshotSpan> FindAllRegex(ITextSnapshot TextSnapshot, string TextToSearch, string Pattern, bool WholeWord, RegexOptions Options = RegexOptions.None)
        {
            List<SnapshotSpan> lstSnapShotSpan;
            try
            {
                if (WholeWord)
                {
                    lstSnapShotSpan = FindAllRegexWholeWord(TextSnapshot, TextToSearch, Pattern, Options);
                }
                else
                {
                    lstSnapShotSpan = FindAllRegex(TextSnapshot, TextToSearch, Pattern, Options);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lstSnapShotSpan;
        }
        /// <summary>
        /// Collects non-overlapping matches from left to right. Example: pattern aa over aaaa gives
        /// spans at 0 and 2.
        /// </summary>
        private List<SnapshotSpan> FindAllRegex(ITextSnapshot snapshot, string textToSearch, string pattern, RegexOptions options = RegexOptions.None)
        {
            List<SnapshotSpan> list = null;
            Regex regex = null;
            Match match = null;
            int NextMatch = 0;
            bool done = false;

            list = new List<SnapshotSpan>();
            regex = new Regex(pattern, options);

            while (NextMatch < textToSearch.Length && !done)
            {
                match = regex.Match(textToSearch, NextMatch);

                if (match.Success)
                {
                    list.Add(new SnapshotSpan(snapshot, new Span(match.Index, match.Length)));
                }
                else
                {
                    done = true;
                }
                // A zero-length match advances by one, so the loop cannot stay on the same index.
                NextMatch = match.Index + (match.Length != 0 ? match.Length : 1);
            }

            return list;
        }
        /// <summary>
        /// A rejected match still moves the search past itself. Example: cat in "concat cat" is
        /// rejected at 3, after n, and accepted at 7.
        /// </summary>
        private List<SnapshotSpan> FindAllRegexWholeWord(ITextSnapshot snapshot, string textToSearch, string pattern, RegexOptions options = RegexOptions.None)
        {
            List<SnapshotSpan> list = null;
            Regex regex = null;
            Match match = null;
            int NextMatch = 0;
            bool done = false;

            list = new List<SnapshotSpan>();
            regex = new Regex(pattern, options);

            while (NextMatch < textToSearch.Length && !done)
            {
                match = regex.Match(textToSearch, NextMatch);

                if (match.Success)
                {
                    if (IsMatchWholeWord(textToSearch, ref match))
                    {
                        list.Add(new SnapshotSpan(snapshot, new Span(match.Index, match.Length)));
                    }
                }
                else
                {
                    done = true;
                }
                NextMatch = match.Index + (match.Length != 0 ? match.Length : 1);
            }

            return list;
        }
        /// <summary>
        /// Returns the 1-based line of MatchIndex by splitting the text up to and including it on
        /// "\n". Example: "ab\ncd" with index 3 gives "ab\nc", two pieces, so 2.
        /// </summary>
        private int GetSpanStartPosition(string TextToSearch, int MatchIndex){
            int intResult = 0;
            string[] strArrLines = null;

            try
            {
                strArrLines = TextToSearch.Substring(0, MatchIndex + 1).Split('\n');
                intResult = strArrLines.Length;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (strArrLines != null)
                {
                    GC.ReRegisterForFinalize(strArrLines);
                }
            }

            return intResult;
        }
        /// <summary>
        /// Takes a window from one character before the match to one after, clamped to the text.
        /// The match is whole when each end of that window is a listed separator or that end of the
        /// match touches the text edge.
        /// </summary>
        private bool IsMatchWholeWord(string TextToSearch, ref Match RegexMatch) {
            bool boolResult = false;
            bool boolBeforeCorrect = false;
            bool boolAfterCorrect = false;
            int intStart = 0;
            int intLength = 0;
            bool boolBeforeEOF = false;
            bool boolAfterEOF = false;
            string strSearchWord = null;

            try{
                intLength = TextToSearch.Length;
                if (RegexMatch.Index - 1 >= intStart)
                {
                    intStart = RegexMatch.Index - 1;
                } 
                else
                {
                    boolBeforeEOF = true;
                }

                // Example: "a cat." with a match at 2 of length 3 gives start 1, length 5+1-1 = 5
                // and window " cat.". Both ends are separators, so the result is true.
                if (RegexMatch.Index + RegexMatch.Length < intLength)
                {
                    intLength = RegexMatch.Index + RegexMatch.Length + 1 - intStart;
                }
                else
                {
                    intLength -= intStart;
                    boolAfterEOF = true;
                }

                strSearchWord = TextToSearch.Substring(intStart, intLength);
                // Letters, digits and underscore are not listed, so next to a match they make it
                // part of a longer word. At a text edge the flag passes even though that window
                // end then belongs to the match itself.
                if ( (" |\r\n.,()[]=-+*/\\{}&#$@!:;<>?\"'`~´^¡¢£¤¥¦§¨©ª«»¬\u00AD®¯°±²³µ¶·¸¹º¼½¾¿÷").IndexOf(strSearchWord.Substring(0, 1)) > -1 | boolBeforeEOF ) {
                    boolBeforeCorrect = true;
                }
                if ((" |\r\n.,()[]=-+*/\\{}&#$@!:;<>?\"'`~´^¡¢£¤¥¦§¨©ª«»¬\u00AD®¯°±²³µ¶·¸¹º¼½¾¿÷").IndexOf(strSearchWord.Substring(strSearchWord.Length - 1, 1)) > -1 | boolAfterEOF){
                    boolAfterCorrect = true;
                }

                if (boolBeforeCorrect & boolAfterCorrect) {
                    boolResult = true;
                }
            } catch (Exception ex){
                throw ex;
            }
            finally
            {
                GC.ReRegisterForFinalize(boolBeforeCorrect);
                GC.ReRegisterForFinalize(boolAfterCorrect);
                GC.ReRegisterForFinalize(intStart);
                GC.ReRegisterForFinalize(intLength);
                GC.ReRegisterForFinalize(boolBeforeEOF);
                GC.ReRegisterForFinalize(boolAfterEOF);
                if(strSearchWord != null)
                {
                    GC.ReRegisterForFinalize(strSearchWord);
                }
            }
            return boolResult;
        }
    }
}
