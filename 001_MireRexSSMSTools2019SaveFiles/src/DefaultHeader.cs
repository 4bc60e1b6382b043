/*
 * Keeps a header block made of a region name and a text, which CompleteHeader wraps in region
 * markers. Load reads DefaultHeader.json from Constants.AppDataPath and passes its text to Parse.
 * When the folder or file is absent, Load falls back to the built-in template from LoadDefault.
 * Save writes the JSON from ToString back to the same file, and Parse copies the two values from a
 * temporary deserialized instance.
 */
using System;
using System.IO;
using Newtonsoft.Json;
namespace MireRex.SSMSTools2019.SaveFiles
{
    [JsonObject("DefaultHeader")]
    public class DefaultHeader : IDisposable
    {
        private const string _defaultFileName = "DefaultHeader.json";
        private bool _isDisposed = false;
        private string _headerRegionName = null;
        /// <summary>
        /// The stored JSON keys are n and t. If either is renamed, existing files stop supplying
        /// that value.
        /// </summary>
        [JsonProperty("n")]
        public string HeaderRegionName
        {
            get { return _headerRegionName; }
            set { _headerRegionName = value; }
        }
        private string _headerText = null;
        [JsonProperty("t")]
        public string HeaderText
        {
            get { return _headerText; }
            set { _headerText = value; }
        }
        [JsonIgnore()]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }
        [JsonIgnore()]
        public string CompleteHeader
        {
            get
            {
                string result = null;
                try
                {
                    result = String.Format("/*region {0}*/\r\n{1}\r\n/*endregion*/", HeaderRegionName, HeaderText);
                }
                catch (Exception err)
                {
                    throw err;
                }
                if (String.IsNullOrEmpty(result))
                {
                    result = "";
                }
                return result;
            }
        }
        /// <summary>
        /// This property is not serialized and is set only by the second constructor.
        /// </summary>
        [JsonIgnore]
        private IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Newtonsoft uses this parameterless constructor to build the temporary instance inside
        /// Parse.
        /// </summary>
        public DefaultHeader() { }
        public DefaultHeader(IServiceProvider ServiceProvider)
        {
            this.ServiceProvider = ServiceProvider;
        }

        /// <summary>
        /// The body runs only once, and IsDisposed stops later calls. Neither field is cleared, so
        /// HeaderRegionName and HeaderText stay readable.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                if (!String.IsNullOrEmpty(_headerRegionName))
                {
                    GC.ReRegisterForFinalize(_headerRegionName);
                }
                if (!String.IsNullOrEmpty(_headerText))
                {
                    GC.ReRegisterForFinalize(_headerText);
                }
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        /// <summary>
        /// Unlike CRUDConfiguration.Load, a missing folder or file is not ignored. loadDefault
        /// sends control to LoadDefault, which replaces both values with the template. When the
        /// file exists, LoadDefault is skipped even if the file gives null values.
        /// </summary>
        public void Load()
        {
            string jsonValue = null;
            bool loadDefault = false;
            try
            {
                if (System.IO.Directory.Exists(Constants.AppDataPath))
                {
                    jsonValue = System.IO.Path.Combine(Constants.AppDataPath, _defaultFileName);
                    if (System.IO.File.Exists(jsonValue))
                    {
                        jsonValue = System.IO.File.ReadAllText(jsonValue);
                        Parse(jsonValue);
                    }
                    else
                    {
                        loadDefault = true;
                    }
                }
                else
                {
                    loadDefault = true;
                }
                if (loadDefault)
                {
                    LoadDefault();
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                if (!String.IsNullOrEmpty(jsonValue)) { GC.ReRegisterForFinalize(jsonValue); }
                GC.ReRegisterForFinalize(loadDefault);
            }
        }
        /// <summary>
        /// Only the two JSON properties are copied. A key missing from Value leaves its property
        /// null, because the temporary instance starts with null fields. For example, {"n":"Top"}
        /// sets HeaderRegionName to Top and HeaderText to null.
        /// </summary>
        public void Parse(string Value)
        {
            DefaultHeader p = null;
            try
            {
                p = Newtonsoft.Json.JsonConvert.DeserializeObject<DefaultHeader>(Value);
                HeaderRegionName = p.HeaderRegionName;
                HeaderText = p.HeaderText;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                if (p != null) { p.Dispose(); }
            }
        }
        public void ReLoad()
        {
            try
            {
                Load();
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// Save creates the folder when it is missing and replaces the whole file with the two
        /// current values.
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
                System.IO.File.WriteAllText(jsonFileName, this.ToString());
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                if (!String.IsNullOrEmpty(jsonFileName)) { GC.ReRegisterForFinalize(jsonFileName); }
            }
        }
        /// <summary>
        /// The result contains only the n and t keys, because IsDisposed, CompleteHeader and
        /// ServiceProvider are ignored.
        /// </summary>
        public override string ToString()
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

        /// <summary>
        /// LoadDefault sets the region name Header and a comment template with blank creation and
        /// modification fields. It does not save anything, so the file is written only when Save is
        /// called.
        /// </summary>
        private void LoadDefault()
        {
            try
            {
                HeaderRegionName = "Header";
                HeaderText = "/**************************************************************Creation\r\n * Author: \r\n * Date/Time:\r\n * Project ID:\r\n * \r\n * Description:\r\n *********************************************************Modifications\r\n * Author: \r\n * Date/Time:\r\n * Project ID:\r\n * \r\n * Description:\r\n**********************************************************************/";
            }
            catch (Exception err)
            {
                throw err;
            }
        }
    }
}
