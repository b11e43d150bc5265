/*
 * Exposes view models by name to dynamic or indexer binding, passing every lookup to one static
 * resolver shared by all locator instances.
 */
using System;
using System.Dynamic;
using CyroRex.Portos.POS.Resolvers;

namespace CyroRex.Portos.POS
{
  public class ViewModelLocator : DynamicObject
  {
    public ViewModelLocator()
    {

    }

    public static IViewModelResolver Resolver { get; private set; } = new DefaultViewModelResolver();

    public static void SetResolver(IViewModelResolver resolver)
    {
      Resolver = resolver ?? throw new ArgumentNullException(nameof(resolver));
    }

    public object this[string viewModelName] => Resolver.Resolve(viewModelName);

    public override bool TryGetMember(GetMemberBinder binder, out object result)
    {
      result = this[binder.Name];
      // This always succeeds, so an unknown name gives null instead of a binding error.
      return true;
    }
  }
}
