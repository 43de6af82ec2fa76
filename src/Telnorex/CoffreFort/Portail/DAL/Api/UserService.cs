/*
 * Calls the user, role and company endpoints of the API. Single-user URLs come from UserUrl, which
 * joins BaseUrl, UserEndPoint and the escaped login. Each call awaits the token from
 * ITokenProvider first.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model;
using Telnorex.CoffreFort.Portail.Model.Settings;

namespace Telnorex.CoffreFort.Portail.DAL.Api
{
    public class UserService : CoffreFortApiRepository, IUserService
    {
        public UserService(ILogger<UserService> logger, IHttpClientFactory httpClientFactory, IOptions<CoffreFortApiConfiguration> apiSettings, ITokenProvider tokenProvider) : base(logger, httpClientFactory, apiSettings, tokenProvider)
        {
        }

        /// <summary>
        /// Escaping keeps the login a single path segment: a login A/B gives a URL ending in
        /// /A%2FB, and UpdatePasswordAsync appends /password after it.
        /// </summary>
        private string UserUrl(string login) => _apiSettings.BaseUrl + _apiSettings.UserEndPoint + "/" + Uri.EscapeDataString(login);

        public async Task<List<UserModel>> GetListUsersAsync() => await GetAsync<List<UserModel>>(_apiSettings.BaseUrl + _apiSettings.UserEndPoint, await _tokenProvider.GetTokenAsync());

        public async Task<UserModel> GetUserByLoginAsync(string login) => await GetAsync<UserModel>(UserUrl(login), await _tokenProvider.GetTokenAsync());

        public async Task CreateUserAsync(CreateUserModel user) => await PostAsync(_apiSettings.BaseUrl + _apiSettings.UserEndPoint, user, await _tokenProvider.GetTokenAsync());

        /// <summary>
        /// The URL is keyed by user.Email, so the e-mail in the model selects which user is
        /// updated.
        /// </summary>
        public async Task UpdateUserAsync(UserModel user) => await PutAsync(UserUrl(user.Email), user, await _tokenProvider.GetTokenAsync());

        public async Task DeleteUserAsync(string login) => await DeleteAsync(UserUrl(login), await _tokenProvider.GetTokenAsync());

        /// <summary>
        /// The new password goes in the body as an object with a single Password member, not in the
        /// URL.
        /// </summary>
        public async Task UpdatePasswordAsync(string login, string password) => await PutAsync(UserUrl(login) + "/password", new { Password = password }, await _tokenProvider.GetTokenAsync());

        public async Task<List<string>> GetRolesAsync() => await GetAsync<List<string>>(_apiSettings.BaseUrl + _apiSettings.RoleEndPoint, await _tokenProvider.GetTokenAsync());

        public async Task<List<string>> GetCompaniesAsync() => await GetAsync<List<string>>(_apiSettings.BaseUrl + _apiSettings.CompanyEndPoint, await _tokenProvider.GetTokenAsync());
    }
}
