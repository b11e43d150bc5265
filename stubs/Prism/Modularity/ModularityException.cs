// Stand-in for Prism's modularity exceptions: a module that cannot be loaded, and one whose initialization failed.
using System;

namespace Prism.Modularity
{
    [Serializable]
    public class ModularityException : Exception
    {
        public ModularityException()
        {
        }

        public ModularityException(string message) : base(message)
        {
        }

        public ModularityException(string moduleName, string message) : this(moduleName, message, null)
        {
        }

        public ModularityException(string moduleName, string message, Exception innerException) : base(message, innerException)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; set; }
    }

    [Serializable]
    public class ModuleInitializeException : ModularityException
    {
        /// <summary>
        /// This stub words its message otherwise than Prism does, and neither exception has Prism's
        /// serialization constructor.
        /// </summary>
        public ModuleInitializeException(string moduleName, string assemblyName, string message, Exception innerException)
            : base(moduleName, $"An exception occurred while initializing module '{moduleName}' of assembly '{assemblyName}': {message}", innerException)
        {
        }

        public ModuleInitializeException(string moduleName, string message, Exception innerException)
            : base(moduleName, $"An exception occurred while initializing module '{moduleName}': {message}", innerException)
        {
        }
    }
}
