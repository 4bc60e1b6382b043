/*
 * Keeps a list of boolean values addressed by position and stores it in CopyBooleanValues.json.
 * Add returns the position of a value and appends the value only when it is not already there, so
 * through Add alone the list holds at most one true and one false; Get reads a value by position.
 * Load returns an instance built from the file or a new empty one, and Save writes it back. Both
 * use Constants.TemporaryPath when no folder is given.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject("CopyBooleanValues")]
    public class CopyBooleanValues : IDisposable
    {
        #region Variables
        internal static readonly string _defaultFileName = "CopyBooleanValues.json";
        private bool _isDisposed = false;
        /// <summary>
        /// Serialized under the key v, so the file looks like {"v":[true,false]}.
        /// </summary>
        private List<bool> _values = null;
        #endregion

        /// <summary>
        /// Starts with an empty list so that Add and Get work at once; Json.NET also uses this
        /// constructor when loading and then fills Values from the v entry.
        /// </summary>
        public CopyBooleanValues()
        {
            Values = new List<bool>();
        }

        #region Fields
        [JsonIgnore]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        [JsonProperty("v")]
        public List<bool> Values
        {
            get { return _values; }
            set { _values = value; }
        }
        #endregion

        /// <summary>
        /// bool.Equals compares values, so each value is stored once. Example: on an empty list,
        /// Add(true) returns 0, Add(false) returns 1, and Add(true) again returns 0 without growing
        /// the list.
        /// </summary>
        public int Add(bool Value)
        {
            int m_Position = -1;
            try
            {
                m_Position = _values.FindIndex(item => item.Equals(Value));
                if (m_Position == -1)
                {
                    _values.Add(Value);
                    m_Position = _values.Count - 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return m_Position;
        }

        /// <summary>
        /// Position is the index Add returned. Outside 0..Count-1 the indexer throws
        /// ArgumentOutOfRangeException, which is passed on; the false assigned first is never what
        /// an out-of-range call returns.
        /// </summary>
        public bool Get(int Position)
        {
            bool m_Value = false;
            try
            {
                m_Value = _values[Position];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return m_Value;
        }

        /// <summary>
        /// Guarded by _isDisposed, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
            {
                if (_values != null)
                {
                    GC.ReRegisterForFinalize(_values);
                }
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns a new empty instance if the folder or the file does not exist. A null or empty
        /// path uses Constants.TemporaryPath.
        /// </summary>
        public static CopyBooleanValues Load(string DestinationPath)
        {
            CopyBooleanValues m_CopyBooleanValues = null;
            string m_FullPathFile = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }
                if (Directory.Exists(DestinationPath))
                {
                    m_FullPathFile = Path.Combine(DestinationPath, _defaultFileName);
                    if (File.Exists(m_FullPathFile))
                    {
                        // The whole file is read and parsed in one step; text that is not valid
                        // JSON makes Json.NET throw from this method.
                        m_CopyBooleanValues = JsonConvert.DeserializeObject<CopyBooleanValues>(File.ReadAllText(m_FullPathFile));
                    }
                    else
                    {
                        m_CopyBooleanValues = new CopyBooleanValues();
                    }
                }
                else
                {
                    m_CopyBooleanValues = new CopyBooleanValues();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(m_FullPathFile))
                {
                    GC.ReRegisterForFinalize(m_FullPathFile);
                }
            }
            return m_CopyBooleanValues;
        }

        /// <summary>
        /// Creates the folder when needed and replaces CopyBooleanValues.json with the current
        /// instance. IsDisposed is marked JsonIgnore, so only Values is written.
        /// </summary>
        public void Save(string DestinationPath)
        {
            string m_FullPathFile = null;
            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }
                if (!Directory.Exists(DestinationPath))
                {
                    Directory.CreateDirectory(DestinationPath);
                }

                m_FullPathFile = Path.Combine(DestinationPath, _defaultFileName);
                File.WriteAllText(m_FullPathFile, ToJson());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(m_FullPathFile))
                {
                    GC.ReRegisterForFinalize(m_FullPathFile);
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Serializes this instance into an object with the single key v.
        /// </summary>
        private string ToJson()
        {
            string m_Json = null;
            try
            {
                m_Json = JsonConvert.SerializeObject(this);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return m_Json;
        }

        #endregion
    }
}
