/*
 * Stores the user's choices for generating create, read, update and delete scripts. For each
 * operation it keeps the IFEXISTDROP, GO and Header flags, and it keeps name prefixes and suffixes
 * plus a preferred read kind. The values are saved as JSON with short keys in
 * CRUDConfiguration.json under Constants.AppDataPath. Load reads that file and hands the text to
 * Parse, which deserializes a temporary instance and copies every setting into this one. Save
 * writes the text from ToString, which is the Newtonsoft serialization of the current instance,
 * and ReLoad simply runs Load again.
 */
using System;
using System.IO;
using Newtonsoft.Json;
namespace MireRex.SSMSTools2019.SaveFiles
{
    [JsonObject("CRUDConfiguration")]
    public class CRUDConfiguration
    {
        /// <summary>
        /// Load and Save both combine this name with Constants.AppDataPath, so they always read and
        /// write the same file.
        /// </summary>
        private const string _defaultFileName = "CRUDConfiguration.json";

        /// <summary>
        /// These are the allowed codes for PreferredReadType. They are static readonly rather than
        /// const, and code 0 (view) is the initial value of _preferredReadType.
        /// </summary>
        [JsonIgnore]
        public static readonly byte PREFERRED_READ_TYPE_VIEW = 0;

        [JsonIgnore]
        public static readonly byte PREFERRED_READ_TYPE_FUNCTION = 1;

        [JsonIgnore]
        public static readonly byte PREFERRED_READ_TYPE_PROCEDURE = 2;

        private bool _isDisposed = false;
        /// <summary>
        /// The JSON keys are abbreviations and act as the on-disk format. If a key is renamed,
        /// files saved earlier lose that setting, and Parse fills it with the initializer default
        /// instead.
        /// </summary>
        [JsonProperty("icdf")]
        public bool IsCreationDifferentFiles
        {
            get { return _isCreationDifferentFiles; }
            set { _isCreationDifferentFiles = value; }
        }
        /// <summary>
        /// Every bool setting in this class starts as true. A fresh instance that finds no file
        /// therefore has all the GO, Header and IFEXISTDROP extras switched on.
        /// </summary>
        private bool _isCreationDifferentFiles = true;

        [JsonProperty("icwifd")]
        public bool IsCreateWithIFEXISTDROP
        {
            get { return _isCreateWithIFEXISTDROP; }
            set { _isCreateWithIFEXISTDROP = value; }
        }
        private bool _isCreateWithIFEXISTDROP = true;


        [JsonProperty("icqg")]
        public bool IsCreateWithGO
        {
            get { return _isCreateWithGO; }
            set { _isCreateWithGO = value; }
        }
        private bool _isCreateWithGO = true;

        [JsonProperty("icwh")]
        public bool IsCreateWithHeader
        {
            get { return _isCreateWithHeader; }
            set { _isCreateWithHeader = value; }
        }
        private bool _isCreateWithHeader = true;

        [JsonProperty("csw")]
        public string CreateStartsWith
        {
            get { return _createStartsWith; }
            set { _createStartsWith = value; }
        }
        /// <summary>
        /// Create, update and delete all default to the prefix usp and differ only by their
        /// suffixes: INT, _UPD and _DLT.
        /// </summary>
        private string _createStartsWith = "usp";

        [JsonProperty("cew")]
        public string CreateEndsWith
        {
            get { return _createEndsWith; }
            set { _createEndsWith = value; }
        }
        private string _createEndsWith = "INT";

        [JsonProperty("irwied")]
        public bool IsReadWithIFEXISTDROP
        {
            get { return _isReadWithIFEXISTDROP; }
            set { _isReadWithIFEXISTDROP = value; }
        }
        private bool _isReadWithIFEXISTDROP = true;


        [JsonProperty("irwg")]
        public bool IsReadWithGO
        {
            get { return _isReadWithGO; }
            set { _isReadWithGO = value; }
        }
        private bool _isReadWithGO = true;

        [JsonProperty("irwh")]
        public bool IsReadWithHeader
        {
            get { return _isReadWithHeader; }
            set { _isReadWithHeader = value; }
        }
        private bool _isReadWithHeader = true;

        [JsonProperty("rwsw")]
        public string ReadViewStartsWith
        {
            get { return _readViewStartsWith; }
            set { _readViewStartsWith = value; }
        }
        /// <summary>
        /// The read settings have a separate prefix for each object kind: vwq for views, ufn for
        /// functions and usp for procedures. Only procedures have an ends-with value.
        /// </summary>
        private string _readViewStartsWith = "vwq";

        [JsonProperty("rfsw")]
        public string ReadFunctionStartsWith
        {
            get { return _readFunctionStartsWith; }
            set { _readFunctionStartsWith = value; }
        }
        private string _readFunctionStartsWith = "ufn";

        [JsonProperty("rpsw")]
        public string ReadProcedureStartsWith
        {
            get { return _readProcedureStartsWith; }
            set { _readProcedureStartsWith = value; }
        }
        private string _readProcedureStartsWith = "usp";

        [JsonProperty("rpew")]
        public string ReadProcedureEndsWith
        {
            get { return _readProcedureEndsWith; }
            set { _readProcedureEndsWith = value; }
        }
        private string _readProcedureEndsWith = "_SLT";

        [JsonProperty("prt")]
        public byte PreferredReadType
        {
            get { return _preferredReadType; }
            set { _preferredReadType = value; }
        }
        /// <summary>
        /// PreferredReadType is a raw byte, and nothing in this class limits it to the three codes
        /// above. A value such as 5 read from the file is kept as it is.
        /// </summary>
        private byte _preferredReadType = PREFERRED_READ_TYPE_VIEW;

        [JsonProperty("iuwied")]
        public bool IsUpdateWithIFEXISTDROP
        {
            get { return _isUpdateWithIFEXISTDROP; }
            set { _isUpdateWithIFEXISTDROP = value; }
        }
        private bool _isUpdateWithIFEXISTDROP = true;


        [JsonProperty("iuwg")]
        public bool IsUpdateWithGO
        {
            get { return _isUpdateWithGO; }
            set { _isUpdateWithGO = value; }
        }
        private bool _isUpdateWithGO = true;

        [JsonProperty("iuwh")]
        public bool IsUpdateWithHeader
        {
            get { return _isUpdateWithHeader; }
            set { _isUpdateWithHeader = value; }
        }
        private bool _isUpdateWithHeader = true;

        [JsonProperty("usw")]
        public string UpdateStartsWith
        {
            get { return _updateStartsWith; }
            set { _updateStartsWith = value; }
        }
        private string _updateStartsWith = "usp";

        [JsonProperty("uew")]
        public string UpdateEndsWith
        {
            get { return _updateEndsWith; }
            set { _updateEndsWith = value; }
        }
        private string _updateEndsWith = "_UPD";

        [JsonProperty("idwied")]
        public bool IsDeleteWithIFEXISTDROP
        {
            get { return _isDeleteWithIFEXISTDROP; }
            set { _isDeleteWithIFEXISTDROP = value; }
        }
        private bool _isDeleteWithIFEXISTDROP = true;


        [JsonProperty("idwg")]
        public bool IsDeleteWithGO
        {
            get { return _isDeleteWithGO; }
            set { _isDeleteWithGO = value; }
        }
        private bool _isDeleteWithGO = true;

        [JsonProperty("idwh")]
        public bool IsDeleteWithHeader
        {
            get { return _isDeleteWithHeader; }
            set { _isDeleteWithHeader = value; }
        }
        private bool _isDeleteWithHeader = true;

        [JsonProperty("dsw")]
        public string DeleteStartsWith
        {
            get { return _deleteStartsWith; }
            set { _deleteStartsWith = value; }
        }
        private string _deleteStartsWith = "usp";

        [JsonProperty("dew")]
        public string DeleteEndsWith
        {
            get { return _deleteEndsWith; }
            set { _deleteEndsWith = value; }
        }
        private string _deleteEndsWith = "_DLT";

        /// <summary>
        /// Only Dispose can set this flag, and the JsonIgnore attribute keeps it out of the saved
        /// file.
        /// </summary>
        [JsonIgnore()]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }
        /// <summary>
        /// The body runs only once, because IsDisposed is set at the end and later calls skip
        /// everything. No setting is cleared, so the properties can still be read after the call.
        /// Parse calls this on its temporary instance.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {
                GC.ReRegisterForFinalize(_isCreationDifferentFiles);
                GC.ReRegisterForFinalize(_isCreateWithIFEXISTDROP);
                GC.ReRegisterForFinalize(_isCreateWithGO);
                GC.ReRegisterForFinalize(_isCreateWithHeader);
                if (_createStartsWith != null) { GC.ReRegisterForFinalize(_createStartsWith); }
                if (_createEndsWith != null) { GC.ReRegisterForFinalize(_createEndsWith); }

                GC.ReRegisterForFinalize(_isReadWithIFEXISTDROP);
                GC.ReRegisterForFinalize(_isReadWithGO);
                GC.ReRegisterForFinalize(_isReadWithHeader);
                if (_readViewStartsWith != null) { GC.ReRegisterForFinalize(_readViewStartsWith); }
                if (_readFunctionStartsWith != null) { GC.ReRegisterForFinalize(_readFunctionStartsWith); }
                if (_readProcedureStartsWith != null) { GC.ReRegisterForFinalize(_readProcedureStartsWith); }
                if (_readProcedureEndsWith != null) { GC.ReRegisterForFinalize(_readProcedureEndsWith); }

                GC.ReRegisterForFinalize(_isUpdateWithIFEXISTDROP);
                GC.ReRegisterForFinalize(_isUpdateWithGO);
                GC.ReRegisterForFinalize(_isUpdateWithHeader);
                if (_updateStartsWith != null) { GC.ReRegisterForFinalize(_updateStartsWith); }
                if (_updateEndsWith != null) { GC.ReRegisterForFinalize(_updateEndsWith); }

                GC.ReRegisterForFinalize(_isDeleteWithIFEXISTDROP);
                GC.ReRegisterForFinalize(_isDeleteWithGO);
                GC.ReRegisterForFinalize(_isDeleteWithHeader);
                if (_deleteStartsWith != null) { GC.ReRegisterForFinalize(_deleteStartsWith); }
                if (_deleteEndsWith != null) { GC.ReRegisterForFinalize(_deleteEndsWith); }

                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        /// <summary>
        /// If the folder or the file is missing, Load returns without touching any field, so the
        /// instance keeps its current values. jsonValue first holds the file path and then the file
        /// text. Errors from reading the file or from Parse reach the caller.
        /// </summary>
        public void Load()
        {
            string jsonValue = null;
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
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                if (!String.IsNullOrEmpty(jsonValue)) { GC.ReRegisterForFinalize(jsonValue); }
            }
        }
        /// <summary>
        /// ReLoad has the same effect as Load, including leaving the values unchanged when no file
        /// exists.
        /// </summary>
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
        /// Parse overwrites all 24 setting fields with the values of a freshly deserialized
        /// instance, and _isDisposed is never copied. A key missing from Value therefore becomes
        /// the class default, not this instance's current value. For example, {"csw":"sp"} sets
        /// CreateStartsWith to sp and resets CreateEndsWith to INT and every flag to true.
        /// </summary>
        public void Parse(string Value)
        {
            CRUDConfiguration p = null;
            try
            {
                p = Newtonsoft.Json.JsonConvert.DeserializeObject<CRUDConfiguration>(Value);

                _createEndsWith = p._createEndsWith;
                _createStartsWith = p._createStartsWith;
                _deleteEndsWith = p._deleteEndsWith;
                _deleteStartsWith = p._deleteStartsWith;
                _isCreateWithGO = p._isCreateWithGO;
                _isCreateWithHeader = p._isCreateWithHeader;
                _isCreateWithIFEXISTDROP = p._isCreateWithIFEXISTDROP;
                _isCreationDifferentFiles = p._isCreationDifferentFiles;
                _isDeleteWithGO = p._isDeleteWithGO;
                _isDeleteWithHeader = p._isDeleteWithHeader;
                _isDeleteWithIFEXISTDROP = p._isDeleteWithIFEXISTDROP;
                _isReadWithGO = p._isReadWithGO;
                _isReadWithHeader = p._isReadWithHeader;
                _isReadWithIFEXISTDROP = p._isReadWithIFEXISTDROP;
                _isUpdateWithGO = p._isUpdateWithGO;
                _isUpdateWithHeader = p._isUpdateWithHeader;
                _isUpdateWithIFEXISTDROP = p._isUpdateWithIFEXISTDROP;
                _preferredReadType = p._preferredReadType;
                _readFunctionStartsWith = p._readFunctionStartsWith;
                _readProcedureEndsWith = p._readProcedureEndsWith;
                _readProcedureStartsWith = p._readProcedureStartsWith;
                _readViewStartsWith = p._readViewStartsWith;
                _updateEndsWith = p._updateEndsWith;
                _updateStartsWith = p._updateStartsWith;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // The temporary instance is disposed even when copying fails partway through, as
                // long as deserialization produced an object.
                if (p != null) { p.Dispose(); }
            }
        }
        /// <summary>
        /// Save creates the folder when it is absent and then replaces the whole file with the
        /// current JSON. The file is not touched until Save is called.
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
        /// Save writes exactly this text. Any change to the JsonProperty keys or to this method
        /// changes the file format that Load and Parse must read.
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
    }
}
