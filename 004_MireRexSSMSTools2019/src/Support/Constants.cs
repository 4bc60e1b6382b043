/*
 * Holds process-wide settings: two folder paths and two loaded save-file objects. The static
 * constructor fills all four once, before any member of the class is first used. The paths are
 * read-only properties, while the two settings fields stay publicly assignable.
 */
using System;
using System.Windows;

namespace MireRex.SSMSTools2019.Support {
    internal static class Constants {
        public static MireRex.SSMSTools2019.SaveFiles.DefaultHeader DEFAULT_HEADER = null;
        public static MireRex.SSMSTools2019.SaveFiles.HighlightConfiguration HIGHLIGHT_CONFIGURATION = null;
        private static string _temporaryPath = null;
        private static string _desktopPath = null;

        public static string TemporaryPath {
            get {
                return _temporaryPath;
            }
        }

        public static string DesktopPath {
            get {
                return _desktopPath;
            }
        }

        /// <summary>
        /// A missing TEMP variable makes Path.Combine throw, which surfaces as a
        /// TypeInitializationException on first use of the class. The temp path is only combined
        /// here, not created on disk.
        /// </summary>
        static Constants() {
            if (string.IsNullOrEmpty(_temporaryPath)) {
                _temporaryPath = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"), "MireRex.SSMSTools2019");
            }
            if (string.IsNullOrEmpty(_desktopPath)) {
                _desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            }

            DEFAULT_HEADER = new MireRex.SSMSTools2019.SaveFiles.DefaultHeader(); 
            DEFAULT_HEADER.Load();

            HIGHLIGHT_CONFIGURATION = SaveFiles.HighlightConfiguration.Load();
        }
    }
}
