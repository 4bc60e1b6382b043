/*
 * Builds three folder path strings on first read and caches them in static fields, so later reads
 * return the stored string without asking the environment again. Two of them append the
 * "MireRex.SSMSTools2019" subfolder to a system location, while the desktop path is returned
 * exactly as the system reports it. Only strings are built, and no getter checks for or creates a
 * directory.
 */
using System;
using System.IO;

namespace MireRex.SSMSTools2019.UI.Support
{
    static class Constants
    {
        /// <summary>
        /// Null until AppDataPath is first read. Because of the IsNullOrEmpty test, it is
        /// recomputed on every read for as long as the lookup keeps returning an empty string.
        /// </summary>
        private static string _appDataPath     = null;                                                  
        private static string _destktopPath    = null;                                                  
        private static string _temporaryPath   = null;                                                  

        //---------------------------------------------------------------------------------------------------------
        public static string AppDataPath
        {
            get
            {
                try
                {
                    if(String.IsNullOrEmpty(_appDataPath))
                    {
                        // For example, a local application data folder of <LocalAppData> gives
                        // <LocalAppData>\MireRex.SSMSTools2019.
                        _appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MireRex.SSMSTools2019");
                    }
                }
                catch(Exception e)
                {
                    throw e;
                }

                return _appDataPath;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        public static string DesktopPath
        {
            get
            {
                try
                {
                    if(String.IsNullOrEmpty(_destktopPath))
                    {
                        _destktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    }
                }
                catch(Exception e)
                {
                    throw e;
                }

                return _destktopPath;
            }
        }

        //---------------------------------------------------------------------------------------------------------
        public static string TemporaryPath
        {
            get
            {
                try
                {
                    if(String.IsNullOrEmpty(_temporaryPath))
                    {
                        // If TEMP is not set, GetEnvironmentVariable returns null and Path.Combine
                        // throws ArgumentNullException, which the catch passes on. Nothing is
                        // cached in that case, so the next read tries again.
                        _temporaryPath = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "MireRex.SSMSTools2019");
                    }
                }
                catch(Exception e)
                {
                    throw e;
                }

                return _temporaryPath;
            }
        }
    }
}
