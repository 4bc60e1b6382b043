/*
 * Keeps a list of distinct decimals in which each value's position acts as its key. Add returns
 * the position of a value, appending it only when no equal value is stored, and Get turns a
 * position back into the value. Load reads the list from CopyNumericValues.json in a folder, and
 * Save writes it back under the key "v". Positions stay stable only while the list is appended to
 * through Add and saved and loaded as a whole.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace MireRex.SSMSTools2019.SaveFiles.Data
{
    [JsonObject(nameof(CopyNumericValues))]
    public class CopyNumericValues : IDisposable
    {
        /// <summary>
        /// One fixed name, so each folder holds at most one such file.
        /// </summary>
        internal static readonly string _defaultFileName = "CopyNumericValues.json";

        public CopyNumericValues()
        {
            // Starts with an empty list so Add and Get work on a fresh instance. A file written as
            // {"v":null} leaves Values null, and Add then throws.
            Values = new List<decimal>();
        }

        [JsonIgnore]
        public bool IsDisposed { get; private set; } = false;

        [JsonProperty("v")]
        public List<decimal> Values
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
        List<decimal> _values = null;

        /// <summary>
        /// A linear search, so each call costs time in proportion to the list length.
        /// </summary>
        public int Add(decimal Value)
        {
            int result = -1;

            try
            {
                // decimal.Equals compares numeric value, not scale, so 5.0m matches a stored 5m
                // and the first stored form is kept. Starting empty, Add(5m) returns 0, Add(7m)
                // returns 1, and Add(5.0m) returns 0.
                result = _values.FindIndex(item => item.Equals(Value));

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
        public decimal Get(int Position)
        {
            decimal result = default;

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
        /// Returns an empty instance when the folder or the file is missing.
        /// </summary>
        public static CopyNumericValues Load(string DestinationPath)
        {
            string jsonPath = null;

            CopyNumericValues result = null;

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
                        result = JsonConvert.DeserializeObject<CopyNumericValues>(File.ReadAllText(jsonPath));
                    }
                    else
                    {
                        result = new CopyNumericValues();
                    }
                }
                else
                {
                    result = new CopyNumericValues();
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
        /// uses Constants.TemporaryPath, the same folder Load falls back to.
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
