/*
 * Keeps a list of byte arrays addressed by position and stores it in CopyBinaryValues.json. Add
 * returns the position of a value and appends the value only when FindIndex finds no match; Get
 * reads a value back by that position. Positions stay stable only while the list is just appended
 * to. Load returns an instance built from the file or a new empty one, and Save writes the whole
 * instance back; both use Constants.TemporaryPath when no folder is given.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject("CopyBinaryValues")]
    public class CopyBinaryValues : IDisposable
    {
        #region Variables
        internal static readonly string _defaultFileName = "CopyBinaryValues.json";
        private bool _isDisposed = false;
        /// <summary>
        /// Serialized under the key v, so the file looks like {"v":[...]}, with each array written
        /// as a base64 string.
        /// </summary>
        private List<byte[]> _values = null;
        #endregion

        /// <summary>
        /// Starts with an empty list so that Add and Get work at once; Json.NET also uses this
        /// constructor when loading and then fills Values from the v entry.
        /// </summary>
        public CopyBinaryValues()
        {
            Values = new List<byte[]>();
        }

        #region Fields
        [JsonIgnore]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        [JsonProperty("v")]
        public List<byte[]> Values
        {
            get { return _values; }
            set { _values = value; }
        }
        #endregion

        /// <summary>
        /// Equals on byte[] compares references, so FindIndex finds a match only when the same
        /// array instance was added before. An equal copy is appended again. Example: on an empty
        /// list, adding array A returns 0, adding A again returns 0, and adding a new array with
        /// the same bytes returns 1. A null argument is appended rather than matched, and a later
        /// lookup that reaches a null item throws.
        /// </summary>
        public int Add(byte[] Value)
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
        /// Position is the index Add returned. Outside 0..Count-1 the list indexer throws
        /// ArgumentOutOfRangeException, which is passed on to the caller.
        /// </summary>
        public byte[] Get(int Position)
        {
            byte[] m_Value = null;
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
        public static CopyBinaryValues Load(string DestinationPath)
        {
            CopyBinaryValues m_CopyBinaryValues = null;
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
                        m_CopyBinaryValues = JsonConvert.DeserializeObject<CopyBinaryValues>(File.ReadAllText(m_FullPathFile));
                    }
                    else
                    {
                        m_CopyBinaryValues = new CopyBinaryValues();
                    }
                }
                else
                {
                    m_CopyBinaryValues = new CopyBinaryValues();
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
            return m_CopyBinaryValues;
        }

        /// <summary>
        /// Creates the folder when needed and replaces CopyBinaryValues.json with the current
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
