/*
 * Signs in, signs out and asks for a password reset against the API, keeping the token pair in
 * ITokenProvider between sign-in and sign-out. Login and reset send no token; logout sends the
 * current one.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Telnorex.CoffreFort.Dtos.Authentication;
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model.Settings;

namespace Telnorex.CoffreFort.Portail.DAL.Api
{
    public class LoginService : CoffreFortApiRepository, ILoginService
    {
        public LoginService(ILogger<LoginService> logger, IHttpClientFactory httpClientFactory, IOptions<CoffreFortApiConfiguration> apiSettings, ITokenProvider tokenProvider) : base(logger, httpClientFactory, apiSettings, tokenProvider)
        {
        }

        public async Task LoginAsync(string login, string password, bool keepAuth)
        {
            var response = await PostAsync<UserLoginResponseDto>(_apiSettings.BaseUrl + _apiSettings.LoginEndPoint, new { Login = login, Password = password });
            // keepAuth is passed through unchanged, and how long the tokens are kept is left to
            // ITokenProvider.
            await _tokenProvider.SetTokenAsync(response.AccessToken, response.RefreshToken, keepAuth);
        }

        public async Task LogOutAsync()
        {
            try
            {
                await PostAsync(_apiSettings.BaseUrl + _apiSettings.LogOutEndPoint, null, await _tokenProvider.GetTokenAsync());
            }
            finally
            {
                // This runs in finally, so the local tokens are removed even when the logout call
                // throws, leaving the portal signed out either way.
                await _tokenProvider.RemoveTokenAsync();
            }
        }

        public Task ResetPasswordAsync(string login, string code) => PostAsync(_apiSettings.BaseUrl + _apiSettings.ResetPasswordEndPoint, new { Login = login, Code = code });
    }
}
