// Stand-in for the Portos API's sign-in request body: the user name, PIN and device as the server takes them.
namespace CyroRex.Portos.API.Core.DTOs
{
    public class UserCredentialsDto
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string DeviceName { get; set; }
    }
}
