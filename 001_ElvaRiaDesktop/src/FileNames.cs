namespace ElvaRia.Desktop {
    /// <summary>
    /// Settings for file names.
    /// </summary>
    internal static class FileNames {
        // Directory.
        public static string DIR_NAME = @"ElvaRia\ElvaRia.Desktop\";
        // File.
        public static string SETTINGS_FILE_NAME = "settings.xml";
        /// <summary>
        /// DIR_NAME ends in a backslash, so file names can be appended to it directly.
        /// </summary>
        public static string SETTINGS_UNIQUE_FILE_NAME = "settings.unique.xml";
    }
}
