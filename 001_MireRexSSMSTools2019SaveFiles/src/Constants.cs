/*
 * Provides three folder paths, each computed on its first read and cached in a static field: a
 * tool folder under local application data, the desktop, and a tool folder under the TEMP
 * directory. The value is computed again on every read while the cache is still null or empty.
 */
using System;
using System.IO;
namespace MireRex.SSMSTools2019.SaveFiles
{
    internal static class Constants
    {
        private static string _appDataPath = null;
        public static string AppDataPath
        {
            get
            {
                try
                {
                    if (String.IsNullOrEmpty(_appDataPath))
                    {
                        // All three settings classes read and write their JSON files here. This
                        // getter only builds the path, and Save creates the folder when needed.
                        _appDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MireRex.SSMSTools2019");
                    }
                }
                catch (Exception err)
                {
                    throw err;
                }
                return _appDataPath;
            }
        }

        private static string _destktopPath = null;
        public static string DesktopPath
        {
            get
            {
                try
                {
                    if (String.IsNullOrEmpty(_destktopPath))
                    {
                        _destktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    }
                }
                catch (Exception err)
                {
                    throw err;
                }
                return _destktopPath;
            }
        }

        private static string _temporaryPath = null;
        public static string TemporaryPath
        {
            get
            {
                try
                {
                    if (String.IsNullOrEmpty(_temporaryPath))
                    {
                        // This path needs the TEMP environment variable. If the variable is unset,
                        // Path.Combine receives null and throws ArgumentNullException, which
                        // reaches the caller and leaves the cache empty.
                        _temporaryPath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "MireRex.SSMSTools2019");
                    }
                }
                catch (Exception err)
                {
                    throw err;
                }
                return _temporaryPath;
            }
        }
    }
}
