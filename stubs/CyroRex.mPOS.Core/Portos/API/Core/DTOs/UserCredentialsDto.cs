// Stand-in for the product's CyroRex.Portos.API.Core.DTOs.UserCredentialsDto: a sign-in as the server takes it.
namespace CyroRex.Portos.API.Core.DTOs
{
    public class UserCredentialsDto
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string DeviceName { get; set; }
    }
}
