/*
 * Registers MEF exports in a Unity child container so view models can be resolved by contract
 * name. At construction every export already in the catalog is registered, and later additions
 * arrive through ExportsChanged. Each exported type is registered under its contract name, with a
 * lifetime taken from the part's creation and registration policy attributes. Resolve first asks
 * the catalog which type exports the name, then has the child container build that type under the
 * same name; a name no part exports yields null.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using Unity;
using Unity.Lifetime;
using CyroRex.Common.Extensions;

namespace CyroRex.Portos.POS.Resolvers
{
  public class UnityViewModelResolver : IViewModelResolver
  {
    private readonly CompositionContainer compositionContainer;
    private readonly IUnityContainer unityViewModelContainer;
    private readonly IUnityContainer unityContainer;

    public UnityViewModelResolver()
    {
      // With an empty catalog and no event subscription, no type is ever found, so Resolve returns
      // null for every name.
      this.compositionContainer = new CompositionContainer(new AggregateCatalog());
      this.unityContainer = new UnityContainer();
      this.unityViewModelContainer = this.unityContainer.CreateChildContainer();
    }
    
    public UnityViewModelResolver(CompositionContainer compositionContainer, IUnityContainer unityContainer)
    {
      if (compositionContainer == null)
        throw new ArgumentNullException(nameof(compositionContainer));

      if (unityContainer == null)
        throw new ArgumentNullException(nameof(unityContainer));

      // create child container
      var unityViewModelContainer = unityContainer.CreateChildContainer();

      this.compositionContainer = compositionContainer;
      this.unityViewModelContainer = unityViewModelContainer;
      this.unityContainer = unityContainer;
      
      // add all exports available
      var exportDefinitions = compositionContainer.Catalog.Parts.SelectMany(i => i.ExportDefinitions).ToArray();
      if (exportDefinitions.Length > 0)
        AddExports(exportDefinitions);

      // Keeps registrations current as parts are added; only added exports are handled, and
      // removals leave existing registrations in place.
      compositionContainer.ExportsChanged += this.compositionContainer_ExportsChanged;
      compositionContainer.ExportsChanging += this.compositionContainer_ExportsChanging; 
    }

    public object Resolve(string viewModelName)
    {
      object viewModel = null;

      var viewModelType = ResolveType(viewModelName);
      if (viewModelType != null)
      {
        viewModel = Resolve(viewModelType, viewModelName);
      }

      return viewModel;
    }

    private object Resolve(Type viewModelType)
    {
      return unityViewModelContainer.Resolve(viewModelType);
    }

    private object Resolve(Type viewModelType, string viewModelName)
    {
      return unityViewModelContainer.Resolve(viewModelType, viewModelName);
    }

    private Type ResolveType(string viewModelName)
    {
      return compositionContainer.GetExportedTypes(viewModelName).FirstOrDefault();
    }

    private void AddExports(ExportDefinition[] exportDefinitions)
    {
      if (exportDefinitions == null)
        throw new ArgumentNullException(nameof(exportDefinitions));

      for (int i = 0; i < exportDefinitions.Length; i++)
      {
        var contractName = exportDefinitions[i].ContractName;

        // Re-queries the catalog for each contract, so every part exporting that contract is
        // checked together.
        var viewModelTypes = compositionContainer.GetExportedTypes(contractName);
        if (viewModelTypes.Length == 0)
          continue;

        // ensure only one type is exported per name
        var viewModelType = viewModelTypes.First();
        // Two parts exporting the same contract as one type pass; e.g. contract "OrderViewModel"
        // exported by types A and B throws.
        if (!viewModelTypes.All(t => t == viewModelType))
          throw new CompositionException("Found multiple registrations for specified name");

        // skip registration if already registered
        if (unityViewModelContainer.IsRegistered(viewModelType, contractName))
          continue;

        var customAttributes = viewModelType.GetCustomAttributes(true);
        var creationPolicyAttr = (PartCreationPolicyAttribute)customAttributes.FirstOrDefault(attr => attr is PartCreationPolicyAttribute);
        var registrationPolicyAttr = (PartRegistrationPolicyAttribute)customAttributes.FirstOrDefault(attr => attr is PartRegistrationPolicyAttribute);
        // Defaults are ExportThisType and transient, i.e. a new instance on every resolve unless
        // the attributes say otherwise.
        var registrationPolicy = RegistrationPolicy.ExportThisType;
        var lifeTimeManager = (LifetimeManager)new TransientLifetimeManager();

        if (registrationPolicyAttr != null)
          registrationPolicy = registrationPolicyAttr.RegistrationPolicy;

        if (creationPolicyAttr != null)
        {
          // Only Shared gives one instance per container; NonShared and Any stay transient.
          if (creationPolicyAttr.CreationPolicy == CreationPolicy.Shared)
            lifeTimeManager = new ContainerControlledLifetimeManager();
        }

        switch (registrationPolicy)
        {
          case RegistrationPolicy.ExportThisType:
          // Register and Manual are handled exactly like ExportThisType and use the lifetime from
          // the creation policy.
          case RegistrationPolicy.Register:
          case RegistrationPolicy.Manual:
            unityViewModelContainer.RegisterType(viewModelType, contractName, (ITypeLifetimeManager)lifeTimeManager);
            break;
          case RegistrationPolicy.Singleton:
            // One instance for every resolve, whatever the creation policy.
            unityViewModelContainer.RegisterType(viewModelType, contractName, new ContainerControlledLifetimeManager());
            break;
          case RegistrationPolicy.SubstituteSingleType:
            // Builds one instance now by resolving the type without a name, then registers that
            // object under the contract name so later resolves return it.
            var viewModelInstance = Resolve(viewModelType);
            unityViewModelContainer.RegisterInstance(viewModelType, contractName, viewModelInstance, lifeTimeManager as IInstanceLifetimeManager);
            break;
          default:
            var registrationPolicyMessage = Enum.GetName(typeof(RegistrationPolicy), registrationPolicy);
            // Any other policy value ends the registration pass with this exception; exports
            // handled earlier in the loop stay registered.
            throw new InvalidOperationException("Unsupported registration policy: {0}.".FormatWith(registrationPolicyMessage));
        }
      }
    }

    private void compositionContainer_ExportsChanging(object sender, ExportsChangeEventArgs e)
    {
    }

    private void compositionContainer_ExportsChanged(object sender, ExportsChangeEventArgs e)
    {
      var addedExports = e.AddedExports.ToArray();
      if (addedExports.Length > 0)
        AddExports(addedExports);
    }
  }
}
