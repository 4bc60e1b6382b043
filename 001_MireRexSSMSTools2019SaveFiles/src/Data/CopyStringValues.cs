/*
 * Keeps a list of distinct strings in which each string's position acts as its key. Add returns
 * the position of a string, appending it only when it is not yet stored, and Get maps a position
 * back to the string. Load reads the list from CopyStringValues.json in a folder, and Save writes
 * it back under the key "v". Positions remain valid across runs as long as the list is only
 * appended through Add and saved and loaded as a whole.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject(nameof(CopyStringValues))]
    public class CopyStringValues : IDisposable
    {
        /// <summary>
        /// One fixed name, so each folder holds at most one such file.
        /// </summary>
        internal static readonly string _defaultFileName = "CopyStringValues.json";

        public CopyStringValues()
        {
            // Starts with an empty list so Add and Get work at once. A file with {"v":null} leaves
            // Values null, and Add then throws.
            Values = new List<string>();
        }

        [JsonIgnore]
        public bool IsDisposed { get; private set; } = false;

        [JsonProperty("v")]
        public List<string> Values
        {
            get
            {
                return _values;
            }
            set
            {
                _values = value;
            }
        }
        List<string> _values = null;

        /// <summary>
        /// A linear search, so cost grows with list length. Starting empty, Add("a") returns 0,
        /// Add("A") returns 1, and Add("a") returns 0 again.
        /// </summary>
        public int Add(string Value)
        {
            int result = -1;

            try
            {
                // Ordinal, case-sensitive match; a null entry matches only a null value.
                result = _values.FindIndex(item => string.Equals(item, Value));

                if (result == -1)
                {
                    _values.Add(Value);

                    result = _values.Count - 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// A position outside 0..Count-1 throws ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        public string Get(int Position)
        {
            string result = null;

            try
            {
                result = _values[Position];
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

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

        /// <summary>
        /// Returns an empty instance if the folder or the file is missing.
        /// </summary>
        public static CopyStringValues Load(string DestinationPath)
        {
            string jsonPath = null;

            CopyStringValues result = null;

            try
            {
                if (string.IsNullOrEmpty(DestinationPath))
                {
                    DestinationPath = Constants.TemporaryPath;
                }

                if (Directory.Exists(DestinationPath))
                {
                    jsonPath = Path.Combine(DestinationPath, _defaultFileName);

                    if (File.Exists(jsonPath))
                    {
                        // A file whose content is the JSON literal null makes Load return null
                        // instead of an instance.
                        result = JsonConvert.DeserializeObject<CopyStringValues>(File.ReadAllText(jsonPath));
                    }
                    else
                    {
                        result = new CopyStringValues();
                    }
                }
                else
                {
                    result = new CopyStringValues();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(jsonPath))
                {
                    GC.ReRegisterForFinalize(jsonPath);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the folder when needed and overwrites any existing file. A null or empty path
        /// uses Constants.TemporaryPath, matching Load.
        /// </summary>
        public void Save(string DestinationPath)
        {
            string fileName = null;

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

                fileName = Path.Combine(DestinationPath, _defaultFileName);

                File.WriteAllText(fileName, ToJson());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    GC.ReRegisterForFinalize(fileName);
                }
            }
        }

        private string ToJson()
        {
            string result = null;

            try
            {
                // Only Values is written, as "v", because IsDisposed is JsonIgnore.
                result = JsonConvert.SerializeObject(this);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }
    }
}
