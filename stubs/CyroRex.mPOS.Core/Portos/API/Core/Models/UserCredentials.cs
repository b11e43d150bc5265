// Stand-in for the product's CyroRex.Portos.API.Core.Models.UserCredentials: who signs in, with which PIN, at which cash register.
using CyroRex.Portos.API.Core.DTOs;

namespace CyroRex.Portos.API.Core.Models
{
    public class UserCredentials
    {
        public UserCredentials(string userName, string password, string deviceName)
        {
            UserName = userName;
            Password = password;
            DeviceName = deviceName;
        }

        public string UserName { get; }

        public string Password { get; }

        public string DeviceName { get; }

        public UserCredentialsDto ToDto() => new UserCredentialsDto { UserName = UserName, Password = Password, DeviceName = DeviceName };
    }
}
