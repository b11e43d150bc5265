/*
 * Works out where the application finds its configuration files, modules and logs. In debug mode
 * everything sits beside the executing assembly. Otherwise the modules and logs folders live under
 * the shared application data directory, while each configuration file is looked up first beside
 * the assembly and then in that data directory. All paths are computed once in the constructor and
 * exposed as read-only properties.
 */
using System;
using System.IO;
using System.Reflection;

namespace CyroRex.Portos.POS.Configuration
{
    internal sealed class PathResolver
    {
        public PathResolver(bool isDebug)
        {
            var assemblyDirectoryPath = GetAssemblyDirectoryPath();
            var programDataDirectoryPath = GetProgramDataDirectoryPath();

            // Base directory for modules and logs: the assembly folder in debug mode, the shared
            // data folder otherwise.
            var appDirectoryPath = isDebug ? assemblyDirectoryPath : programDataDirectoryPath;

            ModulesDirectoryPath = Path.Combine(appDirectoryPath, Constants.ModuleDirectoryName);
            LogsDirectoryPath = Path.Combine(appDirectoryPath, Constants.LogsDirectoryName);
            // The rolling log format is a full path, so the {Date} token ends up in the file name
            // part only.
            LogsRollingFileNameFormat = Path.Combine(LogsDirectoryPath, Constants.LogFileNameFormat);

            if (isDebug)
            {
                YamlConfigurationFilePath = Path.Combine(appDirectoryPath, Constants.ConfigFileName);
                JsonAppSettingsFilePath = Path.Combine(appDirectoryPath, Constants.AppSettingsFilePath);
            }
            else
            {
                // A file beside the assembly takes precedence. If neither candidate exists, the
                // data directory path is returned anyway, so these properties always hold a path
                // even when no file is present.
                YamlConfigurationFilePath = GetFirstExistingFilePathOrLast(Constants.ConfigFileName, assemblyDirectoryPath, programDataDirectoryPath);
                JsonAppSettingsFilePath = GetFirstExistingFilePathOrLast(Constants.AppSettingsFilePath, assemblyDirectoryPath, programDataDirectoryPath);
            }
        }

        public string JsonAppSettingsFilePath { get; }
        public string YamlConfigurationFilePath { get; }

        public string ModulesDirectoryPath { get; }
        public string LogsDirectoryPath { get; }
        public string LogsRollingFileNameFormat { get; }

        private static string GetAssemblyDirectoryPath()
        {
            string assemblyDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return assemblyDirectoryPath;
        }

        private static string GetProgramDataDirectoryPath()
        {
            // Gives CommonApplicationData\CyroRex\PORTOS\POS.
            string programDataDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Constants.ProductCompanyDirectoryName, Constants.ProductFamilyDirectoryName, Constants.ProductDirectoryName);
            return programDataDirectoryPath;
        }

        /// <summary>
        /// Checks the directories in the given order and returns the first path whose file exists.
        /// If none exists, returns the path built for the last directory.
        /// </summary>
        private static string GetFirstExistingFilePathOrLast(string fileName, params string[] directoryPaths)
        {
            if (directoryPaths == null)
            {
                throw new ArgumentNullException(nameof(directoryPaths));
            }

            if (directoryPaths.Length < 1)
            {
                throw new ArgumentException($"At least one directory path must be provided.", nameof(directoryPaths));
            }

            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException($"Invalid file name.", nameof(fileName));
            }

            // Keeps the most recent candidate, so falling out of the loop returns the last
            // directory's path. The guards above ensure at least one pass, so the result is never
            // null.
            string filePath = null;

            foreach (var directoryPath in directoryPaths)
            {
                filePath = Path.Combine(directoryPath, fileName);

                if (File.Exists(filePath))
                {
                    return filePath;
                }
            }

            return filePath;
        }
    }
}
