// Stand-in for the Portos API client's sign-in answer: the session's access token and the signed-in user's context.
using CyroRex.mPOS.Core.DTOs;

namespace CyroRex.mPOS.ApiClient
{
    public class SignInResult
    {
        public string TokenId { get; set; }

        public UserProfileContextDto User { get; set; }
    }
}
