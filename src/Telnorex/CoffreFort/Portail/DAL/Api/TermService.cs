/*
 * Calls the term endpoints of the API under BaseUrl plus TermEndPoint. List and add go by user
 * login, update and delete go by term id, and import posts a file. Each call first awaits the
 * token from ITokenProvider.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model;
using Telnorex.CoffreFort.Portail.Model.Enum;
using Telnorex.CoffreFort.Portail.Model.Settings;

namespace Telnorex.CoffreFort.Portail.DAL.Api
{
    public class TermService : CoffreFortApiRepository, ITermService
    {
        public TermService(ILogger<TermService> logger, IHttpClientFactory httpClientFactory, IOptions<CoffreFortApiConfiguration> apiSettings, ITokenProvider tokenProvider) : base(logger, httpClientFactory, apiSettings, tokenProvider)
        {
        }

        /// <summary>
        /// Uri.EscapeDataString turns a login such as A/B into A%2FB, so the slash does not add a
        /// path segment.
        /// </summary>
        public async Task<List<TermModel>> GetDocumentDeadLinesAsync(string login) => await GetAsync<List<TermModel>>(_apiSettings.BaseUrl + _apiSettings.TermEndPoint + "/user/" + Uri.EscapeDataString(login), await _tokenProvider.GetTokenAsync());

        public async Task AddTermAsync(string login, TermModel term) => await PostAsync(_apiSettings.BaseUrl + _apiSettings.TermEndPoint + "/user/" + Uri.EscapeDataString(login), term, await _tokenProvider.GetTokenAsync());

        /// <summary>
        /// The id in the URL comes from the term itself, so term.Id must hold the stored term's id;
        /// the whole term is also sent as the body.
        /// </summary>
        public async Task UpdateDocumentDeadLineAsync(TermModel term) => await PutAsync(_apiSettings.BaseUrl + _apiSettings.TermEndPoint + "/" + term.Id, term, await _tokenProvider.GetTokenAsync());

        public async Task DeleteDocumentDeadLineAsync(int id) => await DeleteAsync(_apiSettings.BaseUrl + _apiSettings.TermEndPoint + "/" + id, await _tokenProvider.GetTokenAsync());

        public async Task ImportTerms(byte[] file, DeadLineNotifType deadLineNotif) => await PostAsync(_apiSettings.BaseUrl + _apiSettings.TermEndPoint + "/import", new ImportTermModel { File = file, DeadLineNotif = deadLineNotif }, await _tokenProvider.GetTokenAsync());
    }
}
