using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MireRex.SSMSTools2019.SaveFiles;

namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// Writes the four settings into one JSON file, each under its class name in the class's own
    /// JSON form, and reads such a file back into the given instances. Touches no WPF type, so
    /// frmExportImportConfigurations keeps only the dialogs and the saving.
    /// </summary>
    public static class ConfigurationsExportImport
    {
        public const string NOT_AN_EXPORT_MESSAGE = "The selected file is not a configurations export.";

        private static readonly string[] _keys = { "DefaultHeader", "WindowConditions", "CRUDConfiguration", "HighlightConfiguration" };

        public static void Export(string FileName, DefaultHeader Header, WindowConditions Conditions,
            CRUDConfiguration CRUD, HighlightConfiguration Highlight)
        {
            Write(FileName, Header.ToString(), Conditions.ToString(), CRUD.ToString(), Highlight.ToJson());
        }

        /// <summary>
        /// The whole file is read and checked before any instance is changed, so a refused file
        /// leaves all four settings as they were. The highlight values go into the existing
        /// instance (its setters redraw the icons), so handlers of its update event stay attached.
        /// Nothing is saved here.
        /// </summary>
        public static void Import(string FileName, DefaultHeader Header, WindowConditions Conditions,
            CRUDConfiguration CRUD, HighlightConfiguration Highlight)
        {
            string[] values = Read(FileName);

            Header.Parse(values[0]);
            Conditions.Parse(values[1]);
            CRUD.Parse(values[2]);
            JsonConvert.PopulateObject(values[3], Highlight);
        }

        /// <summary>
        /// Each value is one setting's JSON text: header, window conditions, CRUD, highlight.
        /// </summary>
        public static void Write(string FileName, string HeaderJson, string ConditionsJson,
            string CRUDJson, string HighlightJson)
        {
            JObject export = new JObject();
            string[] values = { HeaderJson, ConditionsJson, CRUDJson, HighlightJson };

            for (int i = 0; i < _keys.Length; i++)
                export[_keys[i]] = JObject.Parse(values[i]);

            File.WriteAllText(FileName, export.ToString(Formatting.Indented));
        }

        /// <summary>
        /// Returns the four JSON texts in Write's order. A file that is not JSON, or lacks any of
        /// the four objects, throws NOT_AN_EXPORT_MESSAGE.
        /// </summary>
        public static string[] Read(string FileName)
        {
            JObject import = null;
            string[] values = new string[_keys.Length];

            try
            {
                import = JObject.Parse(File.ReadAllText(FileName));
            }
            catch (JsonReaderException)
            {
                throw new Exception(NOT_AN_EXPORT_MESSAGE);
            }

            for (int i = 0; i < _keys.Length; i++)
            {
                if (!(import[_keys[i]] is JObject))
                    throw new Exception(NOT_AN_EXPORT_MESSAGE);

                values[i] = import[_keys[i]].ToString(Formatting.None);
            }

            return values;
        }
    }
}
