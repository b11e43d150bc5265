/*
 * Raises LoadModulesCompleted whenever every catalog module has reached Initialized, checking once
 * at construction and again after each single module load.
 */
using System;
using System.Linq;
using Prism.Events;
using Prism.Logging;
using Prism.Modularity;

namespace CyroRex.Portos.POS.Services
{
  internal class POSModuleManager : ModuleManager
  {
    /// <summary>
    /// Hides the base event; the empty default handler means Invoke never meets a null delegate.
    /// </summary>
    public new event EventHandler<EventArgs> LoadModulesCompleted = (e, i) => { };

    public POSModuleManager(
      IModuleInitializer moduleInitializer,
      IModuleCatalog moduleCatalog,
      ILoggerFacade loggerFacade
    ) : base(
      moduleInitializer,
      moduleCatalog,
      loggerFacade
    )
    {
      this.LoadModuleCompleted += this.CustomModuleManager_LoadModuleCompleted;

      // At this point only the empty handler is attached; with an empty catalog All is true, so
      // the event fires here.
      RaiseModulesInitialized();
    }

    void CustomModuleManager_LoadModuleCompleted(object sender, LoadModuleCompletedEventArgs e)
    {
      RaiseModulesInitialized();
    }

    private void RaiseModulesInitialized()
    {
      if (this.AreAllModulesInitialized())
      {
        this.LoadModulesCompleted.Invoke(this, EventArgs.Empty);
      }
    }

    private bool AreAllModulesInitialized()
    {
      return this.ModuleCatalog.Modules.All(m => m.State == ModuleState.Initialized);
    }
  }
}
