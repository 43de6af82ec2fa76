/*
 * Calls the contract endpoints of the API. Each URL is BaseUrl plus ContractEndPoint plus a
 * suffix, and each call first awaits the current token from ITokenProvider and passes it along.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model;
using Telnorex.CoffreFort.Portail.Model.Settings;

namespace Telnorex.CoffreFort.Portail.DAL.Api
{
    public class ContractService : CoffreFortApiRepository, IContractService
    {
        public ContractService(ILogger<ContractService> logger, IHttpClientFactory httpClientFactory, IOptions<CoffreFortApiConfiguration> apiSettings, ITokenProvider tokenProvider) : base(logger, httpClientFactory, apiSettings, tokenProvider)
        {
        }

        public async Task<List<ContractModel>> GetAllContractsAsync() => await GetAsync<List<ContractModel>>(_apiSettings.BaseUrl + _apiSettings.ContractEndPoint, await _tokenProvider.GetTokenAsync());

        /// <summary>
        /// Sends null as the body, so the target comes from the URL alone.
        /// </summary>
        public async Task<int> SendRemiderAsync() => await PostAsync<int>(_apiSettings.BaseUrl + _apiSettings.ContractEndPoint + "/reminder", null, await _tokenProvider.GetTokenAsync());

        /// <summary>
        /// Uri.EscapeDataString turns a company such as "A &amp; B" into A%20%26%20B, so the name
        /// stays one path segment instead of breaking the URL.
        /// </summary>
        public async Task<int> SendRemiderByCompanyAsync(string company) => await PostAsync<int>(_apiSettings.BaseUrl + _apiSettings.ContractEndPoint + "/reminder/company/" + Uri.EscapeDataString(company), null, await _tokenProvider.GetTokenAsync());

        public async Task SendRemiderAsync(ContractModel contract) => await PostAsync(_apiSettings.BaseUrl + _apiSettings.ContractEndPoint + "/reminder/contract", contract, await _tokenProvider.GetTokenAsync());
    }
}
