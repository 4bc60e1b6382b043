/*
 * Runs the installer's custom actions against a real SSMS 18 extensions path. It checks that
 * install writes the manifest and a big-endian UTF-16 pkgdef pointing at the test assembly's
 * folder, that uninstall removes them, and that install reports failure when its folder cannot be
 * made.
 */
using System.IO;
using System.Text;
using MireRex.SSMSTools2019.SetupActions;
using Xunit;

namespace MireRex.SSMSTools2019.Tests {
    public class SetupActionsTests {
        [Fact]
        public void InstallWritesManifestAndPkgdefAndUninstallRemovesThem() {
            // The test creates this root only if it is absent and deletes it afterwards only in
            // that case.
            string root = "/Program Files (x86)";
            string extensions = Path.Combine(root, "Microsoft SQL Server Management Studio 18", "Common7", "IDE", "Extensions");
            bool madeRoot = !Directory.Exists(root);
            Directory.CreateDirectory(extensions);
            try {
                string folder = Path.Combine(extensions, "MireRex_SSMSTools2019");
                Assert.Equal(1u, CustomActions.InstallPackage());
                byte[] manifest = File.ReadAllBytes(Path.Combine(folder, "extension.vsixmanifest"));
                Assert.Contains("<VsPackage>MireRex.SSMSTools2019.pkgdef</VsPackage>", Encoding.UTF8.GetString(manifest));
                byte[] pkgdef = File.ReadAllBytes(Path.Combine(folder, "MireRex.SSMSTools2019.pkgdef"));
                // FE FF is the UTF-16 big-endian byte order mark; the text is decoded from byte 2
                // onward to skip it.
                Assert.Equal(new byte[] { 0xFE, 0xFF }, new[] { pkgdef[0], pkgdef[1] });
                string text = Encoding.BigEndianUnicode.GetString(pkgdef, 2, pkgdef.Length - 2);
                string dllFolder = Path.GetDirectoryName(typeof(CustomActions).Assembly.Location);
                Assert.Contains("\"CodeBase\"=\"" + dllFolder + "\\MireRex.SSMSTools2019.dll\"", text);
                Assert.Contains("\"Class\"=\"MireRex.SSMSTools2019.MireRexPackage\"", text);

                CustomActions.UninstallPackage();
                Assert.False(Directory.Exists(folder));
                // Uninstall removes only the add-in's folder, not the Extensions folder around it.
                Assert.True(Directory.Exists(extensions));

                // A file where the add-in's folder goes: nothing can be written, and the install says so.
                File.WriteAllText(folder, "");
                Assert.Equal(0u, CustomActions.InstallPackage());
                File.Delete(folder);
            } finally {
                if (madeRoot) Directory.Delete(root, true);
            }
        }
    }
}
