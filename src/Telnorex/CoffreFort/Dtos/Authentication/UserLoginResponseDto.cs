/*
 * Login answer with both tokens, which LoginService passes to ITokenProvider.
 */
namespace Telnorex.CoffreFort.Dtos.Authentication
{
    public class UserLoginResponseDto
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
