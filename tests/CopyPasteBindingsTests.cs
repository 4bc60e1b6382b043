using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Text.RegularExpressions;
using MireRex.SSMSTools2019.SaveFiles.Data;
using MireRex.SSMSTools2019.UI;
using Xunit;

namespace MireRex.SSMSTools2019.Tests {
    /// <summary>
    /// The pages' bindings name properties of what they are bound to; a name that doesn't exist
    /// binds to nothing and the user's choice never reaches the copy or the paste.
    /// </summary>
    public class CopyPasteBindingsTests {
        private static string[] Bindings(string Page) {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(folder, "003_MireRexSSMSTools2019UI"))) folder = Path.GetDirectoryName(folder);
            string xaml = File.ReadAllText(Path.Combine(folder, "003_MireRexSSMSTools2019UI", "src", Page));
            return Regex.Matches(xaml, @"\{Binding (\w+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        // The view-model holds WPF fields, so Mono can't load its type: its properties are read from
        // the assembly's metadata instead.
        private static string[] ViewModelProperties(string TypeName) {
            using (PEReader pe = new PEReader(File.OpenRead(typeof(CRUDScriptBuilder).Assembly.Location))) {
                MetadataReader md = pe.GetMetadataReader();
                TypeDefinition type = md.TypeDefinitions.Select(md.GetTypeDefinition).First(t => md.GetString(t.Name) == TypeName);
                return type.GetProperties().Select(p => md.GetString(md.GetPropertyDefinition(p).Name)).ToArray();
            }
        }

        [Fact]
        public void CopyTablesPageBindsTheViewModelAndTheTableRows() {
            string[] bindings = Bindings("pgCopyDataTables.xaml");
            Assert.Contains("FinalFileLocation", bindings);
            Assert.Contains("CompressLevel", bindings);
            string[] viewModel = ViewModelProperties("frmCopyDataMVVM");
            Assert.All(bindings, name => Assert.True(viewModel.Contains(name) || typeof(CopyTables).GetProperty(name) != null, name));
            Assert.Contains("IsSelected", bindings);
            Assert.Contains("IncludeIndex", bindings);
        }

        [Fact]
        public void PasteRowsBindTheirSelection() {
            Assert.All(Bindings("pgPasteDataForeignKeys.xaml"), name => Assert.True(typeof(CopyForeignKeys).GetProperty(name) != null, name));
            Assert.All(Bindings("pgPasteDataCheckConstraints.xaml"), name => Assert.True(typeof(CopyCheckConstraints).GetProperty(name) != null, name));
        }
    }
}
