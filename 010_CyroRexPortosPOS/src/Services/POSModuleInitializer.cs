/*
 * Extends Prism's module initializer to attach per-module settings to each POS module and to drop
 * modules whose settings are inactive. Initialization failures are turned into
 * ModuleInitializeException, logged and rethrown.
 */
using System;
using Microsoft.Extensions.Logging;
using CyroRex.Portos.POS.Infrastructure.Models;
using Prism.Modularity;

namespace CyroRex.Portos.POS.Services
{
  internal class POSModuleInitializer : ModuleInitializer
  {
    private readonly IAppSettings appSettings;
    private readonly ILogger logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="POSModuleInitializer" /> class.
    /// </summary>
    public POSModuleInitializer(
      IAppSettings appSettings,
      CommonServiceLocator.IServiceLocator serviceLocator,
      ILoggerFactory loggerFactory)
      : this(serviceLocator, loggerFactory.CreateLogger<POSModuleInitializer>())
    {
      this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
    }

    /// <summary>
    /// This constructor lets the logger be created before the base constructor needs it, wrapped in
    /// a LoggerFacade for Prism.
    /// </summary>
    private POSModuleInitializer(
      CommonServiceLocator.IServiceLocator serviceLocator,
      ILogger logger)
      : base(serviceLocator, new LoggerFacade(logger))
    {
      this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    protected override IModule CreateModule(ModuleInfo moduleInfo)
    {
      var module = base.CreateModule(moduleInfo);

      if (module is IPosModule posModule)
      {
        // Settings are looked up by the module's Name; modules not implementing IPosModule are
        // returned without settings.
        posModule.Settings = appSettings.GetSettingsForModule(posModule.Name);

        // An inactive module yields null instead of the created instance.
        if (!posModule.Settings.IsActive)
          return null;
      }

      return module;
    }

    public override void HandleModuleInitializationError(ModuleInfo moduleInfo, string assemblyName, Exception exception)
    {
      ModuleInitializeException moduleException;

      // An existing ModuleInitializeException passes through unchanged; any other exception is
      // wrapped, with the assembly name only when one is given, and kept as the inner exception.
      if (exception is ModuleInitializeException initializeException)
      {
        moduleException = initializeException;
      }
      else if (!string.IsNullOrEmpty(assemblyName))
      {
        moduleException = new ModuleInitializeException(moduleInfo.ModuleName, assemblyName, exception.Message, exception);
      }
      else
      {
        moduleException = new ModuleInitializeException(moduleInfo.ModuleName, exception.Message, exception);
      }

      logger.LogError(moduleException, "Module initialization failed");

      // This method always rethrows after logging, so it never returns normally.
      throw moduleException;
    }
  }
}
