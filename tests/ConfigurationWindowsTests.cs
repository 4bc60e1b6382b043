/*
 * Checks that an export file carries its four settings strings back unchanged. It also checks that
 * Import refuses a file that isn't an export with NOT_AN_EXPORT_MESSAGE, and that
 * RegionEncapsulation builds the same region block as DefaultHeader.
 */
using System;
using System.IO;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.UI;
using Xunit;

namespace MireRex.SSMSTools2019.Tests {
    public class ConfigurationWindowsTests {
        // Mono cannot build the JSON of WindowConditions or HighlightConfiguration (their members
        // name System.Windows.Media types and Newtonsoft's reflection over them crashes the
        // runtime), so Export/Import run here only through Write/Read: the header and CRUD
        // settings in their own JSON form, the other two as the text those classes write.
        [Fact]
        public void ExportedSettingsReadBackIntoTheirClasses() {
            string file = Path.GetTempFileName();
            try {
                DefaultHeader header = new DefaultHeader { HeaderRegionName = "Head", HeaderText = "/* text */" };
                CRUDConfiguration crud = new CRUDConfiguration { CreateStartsWith = "ins_", IsCreationDifferentFiles = true };
                // These are opaque JSON texts for the other two settings; the test only needs Read
                // to return them verbatim.
                string conditions = "{\"c\":[{\"i\":0,\"u\":\"sa\",\"s\":\"srv\",\"d\":null,\"bgc1\":\"AQID\",\"bgc2\":\"BAUG\",\"tc\":\"BwgJ\"}]}";
                string highlight = "{\"isshce\":false,\"shc\":\"m/+b\",\"smoc\":\"//8A\"}";

                ConfigurationsExportImport.Write(file, header.ToString(), conditions, crud.ToString(), highlight);
                // Read returns the values by position: header, conditions, CRUD, highlight, the
                // order Write took them in.
                string[] values = ConfigurationsExportImport.Read(file);

                DefaultHeader header2 = new DefaultHeader();
                header2.Parse(values[0]);
                CRUDConfiguration crud2 = new CRUDConfiguration();
                crud2.Parse(values[2]);
                // Header and CRUD settings are compared after parsing them back, through
                // CompleteHeader and ToString, rather than as raw strings.
                Assert.Equal(header.CompleteHeader, header2.CompleteHeader);
                Assert.Equal(crud.ToString(), crud2.ToString());
                Assert.Equal(conditions, values[1]);
                Assert.Equal(highlight, values[3]);
            } finally {
                File.Delete(file);
            }
        }

        [Fact]
        public void ImportRefusesAFileThatIsNotAnExport() {
            string file = Path.GetTempFileName();
            try {
                DefaultHeader header = new DefaultHeader { HeaderRegionName = "Head" };
                // One file isn't JSON and one is JSON but holds only a header name; both must fail
                // with the same message.
                foreach (string text in new[] { "not json", "{\"DefaultHeader\":{\"n\":\"Other\"}}" }) {
                    File.WriteAllText(file, text);
                    Exception ex = Assert.ThrowsAny<Exception>(() => ConfigurationsExportImport.Import(file, header, null, null, null));
                    Assert.Equal(ConfigurationsExportImport.NOT_AN_EXPORT_MESSAGE, ex.Message);
                }
                // The header passed in keeps its region name, so a refused import leaves it
                // unchanged.
                Assert.Equal("Head", header.HeaderRegionName);
            } finally {
                File.Delete(file);
            }
        }

        [Fact]
        public void EncapsulatedCodeIsTheRegionTheHeaderWrites() {
            DefaultHeader header = new DefaultHeader { HeaderRegionName = "Totals", HeaderText = "SELECT 1\r\nSELECT 2" };
            Assert.Equal(header.CompleteHeader, RegionEncapsulation.Encapsulate("Totals", "SELECT 1\r\nSELECT 2"));
            Assert.Equal("/*region Totals*/\r\nSELECT 1\r\n/*endregion*/\r\n", RegionEncapsulation.Encapsulate("Totals", "SELECT 1\r\n"));
        }
    }
}
