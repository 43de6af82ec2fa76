using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Tbs.Apps.Framework.Core.Repository.Impl;
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model.Settings;

namespace Telnorex.CoffreFort.Portail.DAL.Api
{
    /// <summary>
    /// Base des services de l'API du coffre-fort : adresses lues dans la configuration, jeton d'accès fourni par ITokenProvider
    /// </summary>
    public abstract class CoffreFortApiRepository : SimpleWebApiRepository
    {
        protected CoffreFortApiConfiguration _apiSettings { get; private set; }
        protected ITokenProvider _tokenProvider { get; private set; }

        protected CoffreFortApiRepository(ILogger logger, IHttpClientFactory httpClientFactory, IOptions<CoffreFortApiConfiguration> apiSettings, ITokenProvider tokenProvider) : base(logger, httpClientFactory)
        {
            _apiSettings = apiSettings.Value;
            _tokenProvider = tokenProvider;
        }
    }
}
