// Stand-in for the maker's framework repository (Tbs.Apps.Framework.Core), which can't be had here:
// JSON calls to a web API through IHttpClientFactory, with an optional bearer token.
// An answer without a success code throws a WebApiException carrying the server's text.
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Elmevex.Apps.Framework.Core.Exceptions;
using Microsoft.Extensions.Logging;

namespace Tbs.Apps.Framework.Core.Repository.Impl;

public class SimpleWebApiRepository
{
    private readonly ILogger _logger;
    private readonly IHttpClientFactory _httpClientFactory;

    public SimpleWebApiRepository(ILogger logger, IHttpClientFactory httpClientFactory)
    {
        _logger = logger;
        _httpClientFactory = httpClientFactory;
    }

    protected async Task<T?> GetAsync<T>(string url, string? token = null)
    {
        var response = await SendAsync(HttpMethod.Get, url, null, token);
        return await response.Content.ReadFromJsonAsync<T>();
    }

    protected async Task<T?> PostAsync<T>(string url, object? body, string? token = null)
    {
        var response = await SendAsync(HttpMethod.Post, url, body, token);
        return await response.Content.ReadFromJsonAsync<T>();
    }

    protected Task PostAsync(string url, object? body, string? token = null) => SendAsync(HttpMethod.Post, url, body, token);

    protected Task PutAsync(string url, object? body, string? token = null) => SendAsync(HttpMethod.Put, url, body, token);

    protected Task DeleteAsync(string url, string? token = null) => SendAsync(HttpMethod.Delete, url, null, token);

    private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, object? body, string? token)
    {
        using var request = new HttpRequestMessage(method, url);
        if (body != null)
            request.Content = JsonContent.Create(body, body.GetType());
        if (!string.IsNullOrEmpty(token))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

        var response = await _httpClientFactory.CreateClient().SendAsync(request);
        if (!response.IsSuccessStatusCode)
        {
            string message = await response.Content.ReadAsStringAsync();
            _logger.LogWarning("{Method} {Url} answered {Status}", method, url, (int)response.StatusCode);
            throw new WebApiException(response.StatusCode, string.IsNullOrEmpty(message) ? response.ReasonPhrase ?? response.StatusCode.ToString() : message);
        }
        return response;
    }
}
