namespace CyroRex.Portos.POS.Infrastructure.Services
{
    using System;
    using System.Security;

    /// <summary>
    /// What a user signs in with: user name, the device the sign-in is for, and the PIN, which
    /// is cleared when the credentials are disposed.
    /// </summary>
    public sealed class AuthCredentials : IDisposable
    {
        public AuthCredentials(string userName, string deviceName, SecureString password)
        {
            UserName = userName;
            DeviceName = deviceName;
            Password = password;
        }

        public string UserName { get; }

        public string DeviceName { get; }

        public SecureString Password { get; }

        public void Dispose()
        {
            Password?.Dispose();
        }
    }
}
