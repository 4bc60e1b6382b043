/*
 * Remembers grid search options and a list of search texts, newest first and capped at 40 entries.
 * AddSearchText keeps that order and the cap. The static Load builds an instance from
 * GridSearchHistory.json in Constants.AppDataPath, or creates a fresh one, and Save writes the
 * output of ToJson back to that file. SearchOn and SearchMode hold the byte codes defined by the
 * static fields, and both start at 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
namespace MireRex.SSMSTools2019.SaveFiles
{
    [JsonObject("GridSearchHistory")]
    public class GridSearchHistory : IDisposable
    {
        private const string _defaultFileName = "GridSearchHistory.json";
        /// <summary>
        /// These are the scope codes for SearchOn: entire grid is 0, row is 1 and column is 2.
        /// </summary>
        [JsonIgnore()]
        public static readonly byte SEARCH_ON_ENTIRE_GRID = 0;

        [JsonIgnore()]
        public static readonly byte SEARCH_ON_ROW = 1;

        [JsonIgnore()]
        public static readonly byte SEARCH_ON_COLUMN = 2;

        /// <summary>
        /// These are the mode codes for SearchMode. The scope and mode sets both use the values 0
        /// to 2, so a byte alone does not show which set it belongs to.
        /// </summary>
        [JsonIgnore()]
        public static readonly byte SEARCH_MODE_NORMAL = 0;

        [JsonIgnore()]
        public static readonly byte SEARCH_MODE_REGEX = 1;

        [JsonIgnore()]
        public static readonly byte SEARCH_MODE_EXTENDED = 2;


        private bool _isDisposed = false;
        [JsonIgnore()]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }
        [JsonProperty("st")]
        public List<string> SearchTexts
        {
            get { return _searchTexts; }
            set { _searchTexts = value; }
        }
        /// <summary>
        /// The constructor replaces this null with an empty list. A file containing "st":null can
        /// set it back to null, and AddSearchText recreates the list in that case.
        /// </summary>
        private List<string> _searchTexts = null;
        [JsonProperty("so")]
        public byte SearchOn
        {
            get { return _searchOn; }
            set { _searchOn = value; }
        }
        private byte _searchOn = SEARCH_ON_ENTIRE_GRID;

        [JsonProperty("sm")]
        public byte SearchMode
        {
            get { return _searchMode; }
            set { _searchMode = value; }
        }
        private byte _searchMode = SEARCH_MODE_NORMAL;
        [JsonProperty("ismc")]
        public bool IsMatchCase
        {
            get { return _isMatchCase; }
            set { _isMatchCase = value; }
        }
        private bool _isMatchCase = false;

        [JsonProperty("isww")]
        public bool IsWholeWord
        {
            get { return _isWholeWord; }
            set { _isWholeWord = value; }
        }
        private bool _isWholeWord = false;

        public GridSearchHistory()
        {
            _searchTexts = new List<string>();
        }
        /// <summary>
        /// Null or empty text is ignored. Matching uses string ==, which is ordinal and
        /// case-sensitive, so Abc and abc are kept as two separate entries.
        /// </summary>
        public void AddSearchText(string SearchText)
        {
            int itemIndex = 0;
            string currentItem = null;
            try
            {
                if (!String.IsNullOrEmpty(SearchText))
                {
                    if (_searchTexts == null)
                    {
                        _searchTexts = new List<string>();
                    }
                    itemIndex = _searchTexts.FindIndex(item => item == SearchText);
                    if (itemIndex == -1)
                    {
                        _searchTexts.Insert(0, SearchText);
                    }
                    else
                    {
                        // To move an existing entry to the front, inserting it at index 0 shifts
                        // the old copy one place right, which is why itemIndex + 1 is removed. For
                        // example, adding c to [a, b, c] gives [c, a, b, c] and then [c, a, b].
                        currentItem = _searchTexts[itemIndex];
                        _searchTexts.Insert(0, currentItem);
                        _searchTexts.RemoveAt(itemIndex + 1);
                    }
                    // Entries beyond the first 40 are removed. Adding a new text to a full list of
                    // 40 drops the oldest entry, which now sits at index 40.
                    if (_searchTexts.Count > 40)
                    {
                        _searchTexts.RemoveRange(40, _searchTexts.Count - 40);
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                GC.ReRegisterForFinalize(itemIndex);
            }
        }
        /// <summary>
        /// The body runs only once, and IsDisposed stops later calls. The list and the options are
        /// left in place.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                if (_searchTexts != null)
                {
                    GC.ReRegisterForFinalize(_searchTexts);
                }
                GC.ReRegisterForFinalize(_searchOn);
                GC.ReRegisterForFinalize(_searchMode);
                GC.ReRegisterForFinalize(_isMatchCase);
                GC.ReRegisterForFinalize(_isWholeWord);
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        /// <summary>
        /// This Load is static and returns a new object instead of filling an existing one. A
        /// missing folder or file, or content that deserializes to null, gives a fresh instance
        /// with an empty list and default options. Read errors and JSON errors reach the caller.
        /// </summary>
        public static GridSearchHistory Load()
        {
            GridSearchHistory result = null;
            string jsonValue = null;
            System.IO.FileInfo currentInfo = null;
            try
            {
                if (System.IO.Directory.Exists(Constants.AppDataPath))
                {
                    jsonValue = System.IO.Path.Combine(Constants.AppDataPath, _defaultFileName);
                    if (System.IO.File.Exists(jsonValue))
                    {
                        currentInfo = new System.IO.FileInfo(jsonValue);
                        jsonValue = System.IO.File.ReadAllText(jsonValue);
                        result = Newtonsoft.Json.JsonConvert.DeserializeObject<GridSearchHistory>(jsonValue);
                    }
                }
                if (result == null)
                {
                    result = new GridSearchHistory();
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                if (!String.IsNullOrEmpty(jsonValue))
                {
                    GC.ReRegisterForFinalize(jsonValue);
                }
                if (currentInfo != null)
                {
                    GC.ReRegisterForFinalize(currentInfo);
                }
            }
            return result;
        }
        /// <summary>
        /// Save creates the folder when it is missing and replaces the file with the JSON from
        /// ToJson, including the whole list.
        /// </summary>
        public void Save()
        {
            string jsonFileName = null;
            try
            {
                if (!System.IO.Directory.Exists(Constants.AppDataPath))
                {
                    System.IO.Directory.CreateDirectory(Constants.AppDataPath);
                }
                jsonFileName = System.IO.Path.Combine(Constants.AppDataPath, _defaultFileName);
                System.IO.File.WriteAllText(jsonFileName, this.ToJson());
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                if (!String.IsNullOrEmpty(jsonFileName))
                {
                    GC.ReRegisterForFinalize(jsonFileName);
                }
            }
        }
        /// <summary>
        /// ToString and Save share ToJson, so both produce the same text that Load reads back.
        /// </summary>
        public override string ToString()
        {
            return this.ToJson();
        }

        private string ToJson()
        {
            string jsonValue = null;
            try
            {
                jsonValue = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }
            catch (Exception err)
            {
                throw err;
            }
            return jsonValue;
        }
    }
}
