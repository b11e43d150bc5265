// Stand-in for Prism's module manager and initializer: creates each module of the catalog through the service locator, in dependency order, and initializes it.
using System;
using System.Linq;
using CommonServiceLocator;
using Prism.Logging;

namespace Prism.Modularity
{
    public interface IModuleInitializer
    {
        void Initialize(ModuleInfo moduleInfo);
    }

    public interface IModuleManager
    {
        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        void Run();
    }

    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(ModuleInfo moduleInfo, Exception error)
        {
            ModuleInfo = moduleInfo ?? throw new ArgumentNullException(nameof(moduleInfo));
            Error = error;
        }

        public ModuleInfo ModuleInfo { get; }

        public Exception Error { get; }
    }

    public class ModuleInitializer : IModuleInitializer
    {
        private readonly IServiceLocator serviceLocator;
        private readonly ILoggerFacade loggerFacade;

        public ModuleInitializer(IServiceLocator serviceLocator, ILoggerFacade loggerFacade)
        {
            this.serviceLocator = serviceLocator ?? throw new ArgumentNullException(nameof(serviceLocator));
            this.loggerFacade = loggerFacade ?? throw new ArgumentNullException(nameof(loggerFacade));
        }

        /// <summary>
        /// A module that CreateModule returns as null is skipped.
        /// </summary>
        public void Initialize(ModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
                throw new ArgumentNullException(nameof(moduleInfo));

            IModule module = null;
            try
            {
                module = CreateModule(moduleInfo);
                module?.Initialize();
            }
            catch (Exception ex)
            {
                HandleModuleInitializationError(moduleInfo, module?.GetType().Assembly.FullName, ex);
            }
        }

        public virtual void HandleModuleInitializationError(ModuleInfo moduleInfo, string assemblyName, Exception exception)
        {
            // Any ModularityException passes through unwrapped in this stub, while Prism's
            // ModuleInitializer passes through only a ModuleInitializeException and wraps every
            // other exception, other ModularityExceptions included.
            var moduleException = exception as ModularityException
                ?? (assemblyName != null
                    ? new ModuleInitializeException(moduleInfo.ModuleName, assemblyName, exception.Message, exception)
                    : new ModuleInitializeException(moduleInfo.ModuleName, exception.Message, exception));

            loggerFacade.Log(moduleException.ToString(), Category.Exception, Priority.High);
            throw moduleException;
        }

        protected virtual IModule CreateModule(ModuleInfo moduleInfo)
        {
            var moduleType = Type.GetType(moduleInfo.ModuleType)
                ?? throw new ModuleInitializeException(moduleInfo.ModuleName, $"The module type '{moduleInfo.ModuleType}' could not be found.", null);

            return (IModule)serviceLocator.GetInstance(moduleType);
        }
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleInitializer moduleInitializer;
        private readonly ILoggerFacade loggerFacade;

        public ModuleManager(IModuleInitializer moduleInitializer, IModuleCatalog moduleCatalog, ILoggerFacade loggerFacade)
        {
            this.moduleInitializer = moduleInitializer ?? throw new ArgumentNullException(nameof(moduleInitializer));
            ModuleCatalog = moduleCatalog ?? throw new ArgumentNullException(nameof(moduleCatalog));
            this.loggerFacade = loggerFacade ?? throw new ArgumentNullException(nameof(loggerFacade));
        }

        public event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        protected IModuleCatalog ModuleCatalog { get; }

        /// <summary>
        /// Initializes every module not yet started, each after the modules it depends on.
        /// </summary>
        public void Run()
        {
            ModuleCatalog.Initialize();

            // Every module not yet started is initialized here, in catalog order; Prism's
            // ModuleManager starts only modules whose InitializationMode is WhenAvailable, loads
            // their types through its module type loaders first, and leaves on-demand modules to
            // LoadModule.
            foreach (var moduleInfo in ModuleCatalog.Modules.Where(m => m.State == ModuleState.NotStarted).ToArray())
            {
                loggerFacade.Log($"Initializing module '{moduleInfo.ModuleName}'.", Category.Debug, Priority.Low);

                moduleInfo.State = ModuleState.Initializing;
                moduleInitializer.Initialize(moduleInfo);
                moduleInfo.State = ModuleState.Initialized;

                LoadModuleCompleted?.Invoke(this, new LoadModuleCompletedEventArgs(moduleInfo, null));
            }
        }
    }
}
