// Stand-in for the Portos API's sign-in model: the user name, PIN and device a user signs in with.
using System.Net;
using System.Security;
using CyroRex.Portos.API.Core.DTOs;

namespace CyroRex.Portos.API.Core.Models
{
    public class UserCredentials
    {
        public UserCredentials(string userName, SecureString password, string deviceName)
        {
            UserName = userName;
            Password = password;
            DeviceName = deviceName;
        }

        public string UserName { get; }

        public SecureString Password { get; }

        public string DeviceName { get; }

        /// <summary>The request body, with the PIN as plain text.</summary>
        public UserCredentialsDto ToDto() => new UserCredentialsDto { UserName = UserName, Password = new NetworkCredential(string.Empty, Password).Password, DeviceName = DeviceName };
    }
}
