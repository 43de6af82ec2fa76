/*
 * Access token paired with its refresh token, as one request payload.
 */
namespace Telnorex.CoffreFort.Dtos.Authentication
{
    public class RefreshTokenRequestDto
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
