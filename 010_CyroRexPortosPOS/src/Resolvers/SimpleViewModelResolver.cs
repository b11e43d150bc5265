using System;
using System.Linq;
using System.Reflection;

namespace CyroRex.Portos.POS.Resolvers
{
  public class SimpleViewModelResolver : IViewModelResolver
  {
    public object Resolve(string viewModelName)
    {
      // we need to get all types of current wpf application, not only public/exported ones  
      var viewModelType = GetType().Assembly.GetTypes()
        .FirstOrDefault(type => type.Name == viewModelName);

      if (viewModelType == null)
        return null;

      // Needs a public parameterless constructor and returns a new instance on every call.
      return Activator.CreateInstance(viewModelType);
    }
  }
}
