/*
 * Lists the concrete types of every catalog part that exports a given contract name, by querying
 * the container's catalog directly and mapping each matching part definition to its reflected
 * type.
 */
using System;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.Linq;
using System.ComponentModel.Composition.Hosting;

namespace CyroRex.Portos.POS.Resolvers
{
  public static class CompositionContainerExtensions
  {
    public static Type[] GetExportedTypes(this CompositionContainer container, string contractName)
    {
      // Matches on contract name alone, with zero-or-more cardinality, so an absent contract
      // yields an empty array instead of an exception.
      ImportDefinition def = new ImportDefinition(
        i => i.ContractName == contractName,
        contractName,
        ImportCardinality.ZeroOrMore,
        true,
        false);

      return container.Catalog
        .GetExports(def)
        .Select(i => GetExportedType(i.Item1))
        .ToArray();
    }
    
    private static Type GetExportedType(ComposablePartDefinition part)
    {
      if (part == null)
        throw new ArgumentNullException(nameof(part));

      // assume only one component
      return ReflectionModelServices.GetPartType(part).Value;
    }
  }
}
