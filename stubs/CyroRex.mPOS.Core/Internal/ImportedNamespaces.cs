// Stand-in for the product's domain model: namespaces the parts import but call nothing of; each holds only this marker so the imports resolve.
namespace CyroRex.mPOS.Core.Services
{
    internal static class ImportedNamespace
    {
    }
}

namespace CyroRex.mPOS.Core.Common.Extensions
{
    internal static class ImportedNamespace
    {
    }
}

namespace CyroRex.mPOS.Core.Models.Extensions
{
    internal static class ImportedNamespace
    {
    }
}

namespace CyroRex.mPOS.Core.Models.Parameters
{
    internal static class ImportedNamespace
    {
    }
}

namespace CyroRex.mPOS.Core.Validators.Users
{
    internal static class ImportedNamespace
    {
    }
}
