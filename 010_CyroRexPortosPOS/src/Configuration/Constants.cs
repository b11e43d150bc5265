/*
 * Fixed names that PathResolver combines into full paths: the nested product directories, the
 * modules and logs folders, the log file pattern and the two configuration files.
 */
namespace CyroRex.Portos.POS.Configuration
{
    internal static class Constants
    {
        public const string ProductCompanyDirectoryName = "CyroRex";
        public const string ProductFamilyDirectoryName = "PORTOS";
        public const string ProductDirectoryName = "POS";
        public const string ModuleDirectoryName = "Modules";

        public const string LogsDirectoryName = "Logs";
        public const string LogFileNameFormat = "pos-log-{Date}.txt";

        public const string ConfigFileName = "config.txt";
        public const string AppSettingsFilePath = "appsettings.json";
    }
}
