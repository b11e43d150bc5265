/*
 * Resolves any view-model name to null; this is the locator's default resolver.
 */
using System.ComponentModel.Composition.Hosting;
using Unity;

namespace CyroRex.Portos.POS.Resolvers
{
  public class DefaultViewModelResolver : IViewModelResolver
  {
    public object Resolve(string viewModelName)
    {
      return null;
    }
  }
}
