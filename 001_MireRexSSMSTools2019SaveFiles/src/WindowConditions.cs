/*
 * Keeps the list of window coloring rules and stores it as JSON in WindowConditions.json under
 * Constants.AppDataPath. Add builds a rule with the next free ID and drops it if an equal rule is
 * already listed. Load reads the file when it exists, and Parse replaces the list from a JSON
 * string. Save renumbers the IDs from zero in ID order and then overwrites the file. Only the list
 * is written to the JSON, under the key "c".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace MireRex.SSMSTools2019.SaveFiles
{
    /// <summary>
    /// Root object of the JSON file. Json.NET creates it through the public constructor, so a
    /// document without a "c" key still ends up with the empty list set there.
    /// </summary>
    [JsonObject("WindowConditions")]
    public class WindowConditions : IDisposable
    {
        #region "Constants"
        /// <summary>
        /// Default Filename
        /// </summary>
        private const string _defaultFileName = "WindowConditions.json";
        #endregion

        #region "Variables"
        /// <summary>
        /// Is class disposable
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// List of Conditions
        /// </summary>
        private List<WindowCondition> _conditions = null;
        #endregion

        #region "Properties"
        /// <summary>
        /// The setter accepts null, and Parse assigns whatever list the file held.
        /// </summary>
        [JsonProperty("c")]
        public List<WindowCondition> Conditions
        {
            get
            {
                return _conditions;
            }
            set
            {
                _conditions = value;
            }
        }
        /// <summary>
        /// Highest ID in the list, or 0 when the list is empty or null: IDs 0, 2 and 1 give 2.
        /// After Save, a single rule has ID 0, so the next Add gets 1.
        /// </summary>
        [JsonIgnore]
        public int MaxID
        {
            get
            {
                int maxID = 0;
                if (_conditions != null)
                {
                    for (int i = 0; i < _conditions.Count; i++)
                    {
                        if (_conditions[i].ID > maxID)
                        {
                            maxID = _conditions[i].ID;
                        }
                    }
                }
                return maxID;
            }
        }
        [JsonIgnore]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }
        #endregion

        #region "Construction"
        public WindowConditions()
        {
            Conditions = new List<WindowCondition>();
        }
        #endregion

        #region "Functions"
        /// <summary>
        /// Add a Condition to list
        /// </summary>
        /// <param name="User">User</param>
        /// <param name="Server">Server</param>
        /// <param name="Database">Database</param>
        /// <param name="BackgroundColorOne">Background Color One</param>
        /// <param name="BackgroundColorTwo">Background Color Two</param>
        /// <param name="TextColor">Text Color (Foreground)</param>
        public void Add(string User, string Server, string Database
            , Color BackgroundColorOne, Color BackgroundColorTwo, Color TextColor)
        {
            // The new rule gets MaxID + 1, for example 4 when the highest ID is 3. If an equal
            // rule already exists, the new one is discarded without notice and the existing rule
            // is not changed.
            WindowCondition wc = null;
            try
            {
                wc = new WindowCondition();
                wc.User = User;
                wc.Server = Server;
                wc.Database = Database;
                wc.BGColorOne = BackgroundColorOne;
                wc.BGColorTwo = BackgroundColorTwo;
                wc.TXTColor = TextColor;
                wc.ID = (MaxID + 1);

                // Exists uses WindowCondition.Equals, which ignores ID, so the new ID does not
                // stop a match on colors, user, server and database.
                if (!Conditions.Exists(item => item.Equals(wc)))
                {
                    Conditions.Add(wc);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Dispose Class and its' contents
        /// </summary>
        public void Dispose()
        {
            // Disposes every non-null rule in the list and then marks this object; the list
            // reference itself is kept. Later calls do nothing.
            if (!IsDisposed)
            {
                if (_conditions != null)
                {
                    foreach (WindowCondition item in _conditions)
                    {
                        if (item != null)
                        {
                            item.Dispose();
                        }
                    }
                    GC.ReRegisterForFinalize(_conditions);
                }
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Load Json
        /// </summary>
        public void Load()
        {
            // When the folder or the file is missing, nothing changes and the current list stays
            // as it is. Read errors and JSON errors reach the caller.
            string newValue = null;
            try
            {
                if (Directory.Exists(Constants.AppDataPath))
                {
                    newValue = System.IO.Path.Combine(Constants.AppDataPath, _defaultFileName);
                    if (File.Exists(newValue))
                    {
                        newValue = File.ReadAllText(newValue);
                        Parse(newValue);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (!string.IsNullOrEmpty(newValue))
                {
                    GC.ReRegisterForFinalize(newValue);
                }
            }
        }

        /// <summary>
        /// Parse into a Object
        /// </summary>
        /// <param name="Value">Json</param>
        public void Parse(string Value)
        {
            // A JSON text of "null" makes DeserializeObject return null, and reading
            // inValue.Conditions then throws NullReferenceException; malformed JSON throws from
            // Json.NET. In both cases the current list is left unchanged.
            WindowConditions inValue = null;
            try
            {
                inValue = JsonConvert.DeserializeObject<WindowConditions>(Value);
                // The list object is taken as is, not copied, and then detached from inValue so
                // disposing inValue leaves the rules now held here untouched.
                this.Conditions = inValue.Conditions;
                inValue.Conditions = null;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (inValue != null)
                {
                    inValue.Dispose();
                }
            }
        }

        /// <summary>
        /// Reload Json
        /// </summary>
        public void ReLoad()
        {
            try
            {
                // Does exactly what Load does, so when the file is missing the in-memory list is
                // kept rather than cleared.
                Load();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Save Json
        /// </summary>
        public void Save()
        {
            string jsonFilename = null;
            try
            {
                // Renumbers before writing so the file holds IDs 0 to n-1. The live objects get
                // these new IDs too, so a caller holding a rule sees its ID change.
                ResortID();
                // Create Path
                if (!Directory.Exists(Constants.AppDataPath))
                {
                    Directory.CreateDirectory(Constants.AppDataPath);
                }
                // Construct Path
                jsonFilename = System.IO.Path.Combine(Constants.AppDataPath, _defaultFileName);
                // Save Json File
                System.IO.File.WriteAllText(jsonFilename, this.ToString());
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (!string.IsNullOrEmpty(jsonFilename))
                {
                    GC.ReRegisterForFinalize(jsonFilename);
                }
            }
        }

        /// <summary>
        /// JSON
        /// </summary>
        /// <returns>JSON</returns>
        public override string ToString()
        {
            string json = null;
            try
            {
                // Only Conditions is written, under "c", because MaxID and IsDisposed are
                // JsonIgnore, and each rule is written with its own short keys.
                json = JsonConvert.SerializeObject(this);
            }
            catch (Exception)
            {
                throw;
            }
            return json;
        }
        #endregion

        #region "Privates"
        /// <summary>
        /// ReSort IDs
        /// </summary>
        private void ResortID()
        {
            // Sorts by the current ID, and OrderBy keeps equal IDs in their existing order. It
            // then relabels from 0: IDs 5, 1 and 3 are ordered 1, 3, 5 and become 0, 1, 2. ToList
            // creates a new list, so a reference taken earlier from Conditions is no longer the
            // stored list. A null list throws ArgumentNullException here.
            try
            {
                // Resort
                _conditions = _conditions.OrderBy(item => item.ID).ToList();
                // Relabel
                for (int i = 0; i < _conditions.Count; i++)
                {
                    _conditions[i].ID = i;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
