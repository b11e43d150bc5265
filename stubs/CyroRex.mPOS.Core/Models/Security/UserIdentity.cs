// Stand-in for the product's CyroRex.mPOS.Core.Models.Security.UserIdentity: who made a change, and at which device.
namespace CyroRex.mPOS.Core.Models.Security
{
    public class UserIdentity
    {
        public UserIdentity(string userName, string deviceName)
        {
            UserName = userName;
            DeviceName = deviceName;
        }

        public string UserName { get; }

        public string DeviceName { get; }

        public override string ToString() => UserName + "@" + DeviceName;
    }
}
