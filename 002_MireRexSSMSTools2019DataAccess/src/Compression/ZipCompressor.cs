using System;
using System.IO;
using System.IO.Compression;
namespace MireRex.SSMSTools2019.DataAccess.Compression
{
    /// <summary>
    /// Packs the files of a folder into one zip file and unpacks it again. A file lying directly
    /// in the source folder is stored at the root of the zip, so unpacking puts it straight into
    /// the target folder.
    /// </summary>
    public class ZipCompressor : IDisposable {
        private bool _isDisposed = false;
        public delegate void CompressionStatusHandler(int CurrentFile, int FileQuantity);
        /// <summary>
        /// Raised after each file has been written into the zip, with the files done so far and
        /// the number of files to pack.
        /// </summary>
        public event CompressionStatusHandler CompressionStatus = null;
        public bool IsDisposed { get { return _isDisposed; } private set { _isDisposed = value; } }
        public void Dispose() {
            if (!IsDisposed) {
                CompressionStatus = null;
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        #region Compression
        /// <summary>
        /// Level runs from 0 (store only) to 9 (smallest). The framework knows three levels: 0 is
        /// NoCompression, 1 to 3 are Fastest and 4 to 9 are Optimal. Without OverwriteZipFile an
        /// existing ZipFile makes the call throw. Without IncludeSubFolders only the files lying
        /// directly in SourceFolder are packed; with it, files of subfolders keep their relative path.
        /// </summary>
        public bool Compress(string SourceFolder, string ZipFile, int Level, bool OverwriteZipFile, bool IncludeSubFolders) {
            bool ret = false;
            FileStream zipStream = null;
            ZipArchive archive = null;
            try {
                string root = Path.GetFullPath(SourceFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string[] files = Directory.GetFiles(root, "*", IncludeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                CompressionLevel level = Level <= 0 ? CompressionLevel.NoCompression : (Level <= 3 ? CompressionLevel.Fastest : CompressionLevel.Optimal);
                zipStream = new FileStream(ZipFile, OverwriteZipFile ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);
                archive = new ZipArchive(zipStream, ZipArchiveMode.Create);
                for (int i = 0; i < files.Length; i++) {
                    // Entry names use forward slashes, as the zip format asks.
                    ZipArchiveEntry entry = archive.CreateEntry(files[i].Substring(root.Length).Replace('\\', '/'), level);
                    using (Stream entryStream = entry.Open())
                    using (FileStream fileStream = File.OpenRead(files[i])) {
                        fileStream.CopyTo(entryStream);
                    }
                    CompressionStatus?.Invoke(i + 1, files.Length);
                }
                ret = true;
            } catch (Exception ex) { throw ex; } finally {
                // Disposing the archive writes the zip's central directory and closes the stream.
                if (archive is object) archive.Dispose();
                else if (zipStream is object) zipStream.Dispose();
            }
            return ret;
        }
        #endregion
        #region Decompression
        /// <summary>
        /// Unpacks every entry of ZipFile into TargetFolder, creating the folders it needs. Without
        /// OverwriteFiles a file that already exists in TargetFolder makes the call throw.
        /// </summary>
        public bool Decompress(string ZipFile, string TargetFolder, bool OverwriteFiles) {
            bool ret = false;
            FileStream zipStream = null;
            ZipArchive archive = null;
            try {
                Directory.CreateDirectory(TargetFolder);
                zipStream = File.OpenRead(ZipFile);
                archive = new ZipArchive(zipStream, ZipArchiveMode.Read);
                foreach (ZipArchiveEntry entry in archive.Entries) {
                    string target = Path.Combine(TargetFolder, entry.FullName.Replace('/', Path.DirectorySeparatorChar));
                    // Entries whose name ends in a slash are folders and hold no data.
                    if (entry.Name.Length == 0) { Directory.CreateDirectory(target); continue; }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream entryStream = entry.Open())
                    using (FileStream fileStream = new FileStream(target, OverwriteFiles ? FileMode.Create : FileMode.CreateNew, FileAccess.Write)) {
                        entryStream.CopyTo(fileStream);
                    }
                }
                ret = true;
            } catch (Exception ex) { throw ex; } finally {
                if (archive is object) archive.Dispose();
                else if (zipStream is object) zipStream.Dispose();
            }
            return ret;
        }
        #endregion
    }
}
