/*
 * Tests round trips through a folder compressor and a password-based file encrypter. Each test
 * works in its own temporary directory, which the constructor creates and Dispose deletes
 * recursively. The compression test zips two files, checks the progress events and the archive
 * size, then extracts the archive and compares the files. The encryption tests check that the
 * right password restores the exact bytes, and that a wrong one throws and leaves no output file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using MireRex.SSMSTools2019.DataAccess.Compression;
using MireRex.SSMSTools2019.DataAccess.Security;
using Xunit;

namespace MireRex.SSMSTools2019.Tests {
    public class ZipCompressorEncrypterTests : IDisposable {
        /// <summary>
        /// The "N" format Guid gives each test instance its own folder, and xUnit builds a new
        /// instance per test, so tests never share files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "ZipEncTests_" + Guid.NewGuid().ToString("N"));
        public ZipCompressorEncrypterTests() { Directory.CreateDirectory(_root); }
        public void Dispose() { Directory.Delete(_root, true); }

        [Fact]
        public void FolderCompressedAndDecompressedGivesTheSameFilesAtTheRoot() {
            string source = Path.Combine(_root, "Copy");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "Schema.json"), "[{\"SchemaName\":\"dbo\"}]");
            // Seventy thousand zero bytes compress to far less, which the archive size check
            // depends on.
            File.WriteAllBytes(Path.Combine(source, "dbo.Table.values"), new byte[70000]);
            string zip = Path.Combine(_root, "Copy.mmc");
            var status = new List<int[]>();
            using (var compressor = new ZipCompressor()) {
                // Each progress event is stored as a current and quantity pair. Two files should
                // give exactly the events 1 of 2 and then 2 of 2.
                compressor.CompressionStatus += (current, quantity) => status.Add(new[] { current, quantity });
                Assert.True(compressor.Compress(source, zip, 9, true, true));
            }
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 2, 2 } }, status);
            Assert.True(new FileInfo(zip).Length < 70000);

            string target = Path.Combine(_root, "Paste");
            Directory.CreateDirectory(target);
            using (var compressor = new ZipCompressor()) {
                Assert.True(compressor.Decompress(zip, target, true));
            }
            Assert.Equal("[{\"SchemaName\":\"dbo\"}]", File.ReadAllText(Path.Combine(target, "Schema.json")));
            Assert.Equal(new byte[70000], File.ReadAllBytes(Path.Combine(target, "dbo.Table.values")));
            // Exactly two entries shows that the files were extracted straight into the target
            // root, with no extra folder.
            Assert.Equal(2, Directory.GetFileSystemEntries(target).Length);
        }

        [Fact]
        public void FileEncryptedAndDecryptedGivesTheSameBytes() {
            byte[] data = new byte[200000];
            // The fixed seed makes the random data the same on every run.
            new Random(3).NextBytes(data);
            string plain = Path.Combine(_root, "Copy.mmc"), encrypted = Path.Combine(_root, "Copy.mec"), back = Path.Combine(_root, "Paste.mmc");
            File.WriteAllBytes(plain, data);
            long[] last = null;
            using (var encrypter = new Encrypter()) {
                encrypter.EncryptionStatus += (red, total) => last = new[] { red, total };
                encrypter.EncryptFile(plain, encrypted, "s3cret");
            }
            // Only the last event is kept, and both values must equal the plain length.
            Assert.Equal(new long[] { data.Length, data.Length }, last);
            Assert.NotEqual(data, File.ReadAllBytes(encrypted));
            using (var encrypter = new Encrypter()) {
                encrypter.DecryptionStatus += (red, total) => last = new[] { red, total };
                encrypter.DecryptFile(encrypted, back, "s3cret");
            }
            // Decryption progress is checked only for completion, read equal to total, and not
            // against the plain length.
            Assert.Equal(last[1], last[0]);
            Assert.Equal(data, File.ReadAllBytes(back));
        }

        [Fact]
        public void WrongPasswordFailsAndWritesNothing() {
            string plain = Path.Combine(_root, "Copy.mmc"), encrypted = Path.Combine(_root, "Copy.mec"), back = Path.Combine(_root, "Paste.mmc");
            File.WriteAllText(plain, "data");
            using (var encrypter = new Encrypter()) {
                encrypter.EncryptFile(plain, encrypted, "right");
                Assert.Throws<CryptographicException>(() => encrypter.DecryptFile(encrypted, back, "wrong"));
            }
            // The failed decryption must not leave a partial output file behind.
            Assert.False(File.Exists(back));
        }
    }
}
