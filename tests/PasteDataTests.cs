using System;
using System.Collections.Generic;
using System.IO;
using MireRex.SSMSTools2019.DataAccess.Compression;
using MireRex.SSMSTools2019.DataAccess.Security;
using MireRex.SSMSTools2019.SaveFiles.Data;
using Xunit;

namespace MireRex.SSMSTools2019.Tests {
    // frmPasteDataMVVM cannot be loaded under Mono: its field _owner is the frmPasteData window
    // (PresentationFramework), so the type itself fails to load. These tests take the steps its
    // LoadCopyFile runs (DecryptFile, DecompressFile, LoadSchemasFile, LoadTableFile) through the
    // same 001/002 calls, on a copy file written the way the copy side writes it.
    public class PasteDataTests : IDisposable {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "PasteTests_" + Guid.NewGuid().ToString("N"));
        public PasteDataTests() { Directory.CreateDirectory(_root); }
        public void Dispose() { Directory.Delete(_root, true); }

        // The copy side: the Data classes save their files in one folder, which is zipped into the .mmc.
        private string MakeCopyFile() {
            string folder = Path.Combine(_root, "Copy");
            Schema.Save(new List<Schema> { new Schema { SchemaID = 5, SchemaName = "sales" } }, folder);
            CopyTables.Save(new List<CopyTables> {
                new CopyTables { TableID = 1, TableSchemaID = 5, TableName = "Orders" },
                new CopyTables { TableID = 2, TableSchemaID = 5, TableName = "Lines" },
            }, folder);
            CopyIndexes.Save(new List<CopyIndexes> { new CopyIndexes { IndexID = 1, IndexName = "IX_Orders" } }, folder, "sales", "Orders");
            string file = Path.Combine(_root, "Copy.mmc");
            using (var compressor = new ZipCompressor()) {
                Assert.True(compressor.Compress(folder, file, 9, true, true));
            }
            return file;
        }

        // The paste side's DecompressFile, LoadSchemasFile and LoadTableFile.
        private List<CopyTables> LoadCopyFile(string file) {
            string folder = Path.Combine(_root, "Paste");
            using (var compressor = new ZipCompressor()) {
                Assert.True(compressor.Decompress(file, folder, true));
            }
            List<Schema> schemas = Schema.Load(folder);
            List<CopyTables> tables = CopyTables.Load(folder);
            foreach (CopyTables table in tables) {
                table.TableSchema = schemas.Find(item => item.SchemaID == table.TableSchemaID).SchemaName;
                table.ReCheckDependentFiles(folder);
            }
            return tables;
        }

        [Fact]
        public void CopyFileLoadsIntoTheTablesThePastePageLists() {
            List<CopyTables> tables = LoadCopyFile(MakeCopyFile());
            Assert.Equal(new[] { "sales.Orders", "sales.Lines" }, tables.ConvertAll(item => item.TableSchema + "." + item.TableName));
            // Only Orders has an indexes file, so only its Indexes "Specified" page has rows to offer.
            Assert.True(tables[0].IsIndexesExisting);
            Assert.False(tables[1].IsIndexesExisting);
            Assert.False(tables[0].IsForeingKeyExisting);
        }

        [Fact]
        public void EncryptedCopyFileIsRefusedWithTheWrongPasswordAndLoadsWithTheRightOne() {
            string encrypted = Path.Combine(_root, "Copy.mec");
            // DecryptFile writes the .mmc beside the work folder; LoadCopyFile then decompresses that.
            string decrypted = Path.Combine(_root, "Paste.mmc");
            using (var encrypter = new Encrypter()) {
                encrypter.EncryptFile(MakeCopyFile(), encrypted, "secret1");
            }
            // The view model's DecryptFile turns this exception into false: the loading page shows
            // "Fail" and LoadCopyFile stops before the tables.
            using (var encrypter = new Encrypter()) {
                Assert.ThrowsAny<Exception>(() => encrypter.DecryptFile(encrypted, decrypted, "secret2"));
            }
            using (var encrypter = new Encrypter()) {
                encrypter.DecryptFile(encrypted, decrypted, "secret1");
            }
            Assert.Equal(2, LoadCopyFile(decrypted).Count);
        }
    }
}
