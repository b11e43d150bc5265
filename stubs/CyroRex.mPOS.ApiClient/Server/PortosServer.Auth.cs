// Replacement of the Portos API server: sign-in by PIN, sessions and the licence endpoint, which always refuses.
using System;
using System.Net;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.Portos.API.Core.DTOs;

namespace CyroRex.mPOS.ApiClient.Server
{
    internal sealed partial class PortosServer
    {
        /// <summary>
        /// Opens a session for an active user whose PIN matches, at a known device; anything else
        /// is refused alike, so the answer tells no user name apart.
        /// </summary>
        public SignInResult SignIn(UserCredentialsDto credentials)
        {
            lock (sync)
            {
                var user = FindRow("users", credentials.UserName);
                var device = FindRow("devices", credentials.DeviceName);
                if (user == null || !(bool)user["IsActive"] || (string)user["Pin"] != credentials.Password)
                    throw ServerError.BadRequest("Wrong user name or PIN.");
                if (device == null)
                    throw ServerError.BadRequest($"No device '{credentials.DeviceName}'.");

                var profile = user.ToObject<UserProfileDto>();
                var token = Guid.NewGuid().ToString("N");
                sessions[token] = new Session(profile.UserName, (string)device["Name"]);
                var context = new UserProfileContextDto { UserName = profile.UserName, Name = profile.Name, Roles = profile.Roles, Device = device.ToObject<DeviceDto>() };
                return new SignInResult { TokenId = token, User = context };
            }
        }

        public object SignOut(string accessToken)
        {
            lock (sync)
            {
                RequireSession(accessToken);
                sessions.Remove(accessToken);
            }
            return null;
        }

        public ServerError LicenceExpired() => new ServerError(HttpStatusCode.Forbidden, ErrorCodes.LicenceExpired, "The licence has expired.");
    }
}
