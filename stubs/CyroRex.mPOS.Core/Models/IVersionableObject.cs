// Stand-in for the product's CyroRex.mPOS.Core.Models.IVersionableObject: a model whose version the server raises with each change.
namespace CyroRex.mPOS.Core.Models
{
    public interface IVersionableObject
    {
        long GetVersion();
    }
}
