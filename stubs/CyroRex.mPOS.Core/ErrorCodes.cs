// Stand-in for the product's CyroRex.mPOS.Core.ErrorCodes: the codes of the errors the server answers with.
namespace CyroRex.mPOS.Core
{
    public static class ErrorCodes
    {
        public const string Unauthorized = "Unauthorized";

        public const string LicenceExpired = "LicenceExpired";
    }
}
