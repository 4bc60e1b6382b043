/*
 * Keeps a list of DateTime values without duplicates, where each value is identified by its
 * position, and stores that list as one JSON file in a folder. Add returns the position of a value
 * and appends the value only when it is absent. Get turns a position back into its value. Load and
 * Save read and write the file, and both default to Constants.TemporaryPath.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Newtonsoft.Json;


namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject("CopyDateTimeValues")]
    public class CopyDateTimeValues : IDisposable
    {
        private bool _isDisposed = false;
        /// <summary>
        /// The constructor creates this list empty, and Add and Get use it directly, so setting
        /// Values to null makes both of them throw.
        /// </summary>
        private List<DateTime> _values = null;


        public CopyDateTimeValues()
        {
            Values = new List<DateTime>();
        }

        #region Data Fields

        [JsonIgnore]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        /// <summary>
        /// Stored under the key v. It is the only property written, because IsDisposed is
        /// JsonIgnore.
        /// </summary>
        [JsonProperty("v")]
        public List<DateTime> Values
        {
            get{ return _values; }
            set{ _values = value; }
        }
        #endregion

        /// <summary>
        /// Returns the index of an equal value, or appends the value and returns the new last
        /// index. Example: adding A and then B returns 0 and 1, and adding A again returns 0 while
        /// the count stays at 2. DateTime.Equals compares ticks only, so two values with equal
        /// ticks but a different Kind count as one.
        /// </summary>
        public int Add(DateTime Value)
        {
            int _retVal = -1;

            try
            {
                // The search is linear, so each Add of a new value scans the whole list first.
                _retVal = _values.FindIndex(item => item.Equals(Value));

                if (_retVal == -1)
                {
                    _values.Add(Value);
                    _retVal = _values.Count - 1;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return _retVal;
        }

        public DateTime Get(int Position)
        {
            // A valid index replaces this starting value, and an index outside 0 to Count-1 makes
            // the indexer throw ArgumentOutOfRangeException, so the starting value is never
            // returned.
            DateTime _retVal = Convert.ToDateTime("1900-01-01 00:00:00");
            try
            {
                _retVal = _values[Position];
            }
            catch (Exception)
            {
                throw;
            }

            return _retVal;
        }

        #region Interfaces
        /// <summary>
        /// Only the first call has any effect, because IsDisposed then stays true.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                if (_values != null)
                {
                    GC.ReRegisterForFinalize(_values);
                }

                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        #endregion

        #region Save and Restore
        internal static readonly string _defaultFileName = "CopyDateTimeValues.json";

        /// <summary>
        /// Loads the stored values
        /// </summary>
        /// <param name="DestinationPath"></param>
        /// <returns></returns>
        public static CopyDateTimeValues Load(string DestinationPath)
        {
            string _filename = null;
            CopyDateTimeValues _retVal = null;

            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }


                // Unlike the list types, a missing folder and a missing file both yield a new
                // empty instance. The result is therefore non-null unless the file holds the JSON
                // literal null.
                if (Directory.Exists(DestinationPath))
                {
                    _filename = Path.Combine(DestinationPath, _defaultFileName);

                    if (File.Exists(_filename))
                    {
                        _retVal = JsonConvert.DeserializeObject<CopyDateTimeValues>(File.ReadAllText(_filename));
                    }
                    else
                    {
                        _retVal = new CopyDateTimeValues();
                    }
                }
                else
                {
                    _retVal = new CopyDateTimeValues();
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (!String.IsNullOrEmpty(_filename))
                {
                    GC.ReRegisterForFinalize(_filename);
                }
            }

            return _retVal;
        }

        /// <summary>
        /// Writes this instance under the fixed file name and replaces any earlier file in that
        /// folder. The folder is created first when it is missing.
        /// </summary>
        public void Save(string DestinationPath)
        {
            string _filename = null;

            try
            {
                if (String.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }


                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                _filename = Path.Combine(DestinationPath, _defaultFileName);
                File.WriteAllText(_filename, ToJson());
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (!String.IsNullOrEmpty(_filename))
                {
                    GC.ReRegisterForFinalize(_filename);
                }
            }
        }
        /// <summary>
        /// Exports the values to Json.
        /// </summary>
        /// <returns></returns>
        private string ToJson()
        {
            string _retVal = null;

            try
            {
                _retVal = JsonConvert.SerializeObject(this);
            }
            catch (Exception)
            {
                throw;
            }

            return _retVal;
        }

        #endregion
    }
}
