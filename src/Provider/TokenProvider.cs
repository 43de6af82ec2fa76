/*
 * Holds a JWT access and refresh token in memory and, when staying signed in was requested, in
 * browser local storage. GetTokenAsync reloads the pair from storage when memory is empty and
 * checks only the access token's time window. On expiry it posts both tokens to the refresh
 * endpoint and saves the new pair through SetTokenAsync. State lives on the instance, so its
 * service lifetime bounds how long in-memory tokens last.
 */
using System.IdentityModel.Tokens.Jwt;
using Blazored.LocalStorage;
using Telnorex.CoffreFort.Dtos.Authentication;
using Telnorex.CoffreFort.Portail.BLL;
using Telnorex.CoffreFort.Portail.Model.Settings;
using Microsoft.Extensions.Options;
using Tbs.Apps.Framework.Core.Repository.Impl;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Extensions.Logging;

namespace Telnorex.CoffreFort.PortailWeb.Provider;

public class TokenProvider : SimpleWebApiRepository, ITokenProvider
{
    private ILocalStorageService _localStorageService;
    protected CoffreFortApiConfiguration _apiSettings { get; private set; }
    public string? _accessToken { get; set; }
    public string? _refreshToken { get; set; }
    /// <summary>
    /// True when tokens are persisted; passed back on refresh so the new pair is stored the same
    /// way as the old one.
    /// </summary>
    public bool _keepAuth { get; set; }
    private string _accessTokenString = "accessToken";
    private readonly string _refreshTokenString = "refreshToken";

    public TokenProvider(ILocalStorageService localStorageService, ILogger<TokenProvider> logger, IHttpClientFactory httpClientFactory, IOptions<CoffreFortApiConfiguration> apiSettinds) : base(logger, httpClientFactory)
    {
        _localStorageService = localStorageService;
        _apiSettings = apiSettinds.Value;
    }
    
    public async Task SetTokenAsync(string accessToken, string refreshToken, bool keepAuth)
    {
        // With keepAuth false the pair is kept only in memory, and local storage is not written.
        if (keepAuth)
        {
            await _localStorageService.SetItemAsync<string>(_accessTokenString, accessToken);
            await _localStorageService.SetItemAsync<string>(_refreshTokenString, refreshToken);
        }
        _accessToken = accessToken;
        _refreshToken = refreshToken;
        _keepAuth = keepAuth;
    }

    public async Task<string?> GetTokenAsync()
    {
        if (String.IsNullOrEmpty(_accessToken))
        {
            _accessToken = await _localStorageService.GetItemAsync<string>(_accessTokenString);
            _refreshToken = await _localStorageService.GetItemAsync<string>(_refreshTokenString);
            // Only SetTokenAsync with keepAuth true writes storage, so a stored token means
            // persistence was requested.
            if (!String.IsNullOrEmpty(_accessToken))
            {
                _keepAuth = true;
            }    
        }
        if (!string.IsNullOrEmpty(_accessToken) && !string.IsNullOrEmpty(_refreshToken))
        {
            var handler = new JwtSecurityTokenHandler();
            try
            {
                // Only lifetime is evaluated: issuer, audience and key checks are off, and the
                // signature validator just parses the token. A false lifetime result surfaces as
                // SecurityTokenInvalidLifetimeException; other failures, such as a malformed
                // token, propagate to the caller.
                handler.ValidateToken(_accessToken, new TokenValidationParameters()
                {
                    ValidateLifetime = true,
                    LifetimeValidator = (notBefore, expires, securityToken, validationParameters) =>
                    {
                        bool valid = true;   
                        if (notBefore != null) {
                            valid = DateTime.UtcNow >= notBefore.Value.ToUniversalTime();
                        }

                        // No clock skew is applied: with exp at 10:00:00 UTC, a call at 10:00:01
                        // counts as expired and triggers a refresh.
                        bool expired = false;
                        if (expires != null) {
                          expired = DateTime.UtcNow > securityToken.ValidTo.ToUniversalTime();
                        }

                        return valid && !expired;
                    },
                    ValidateIssuerSigningKey = false,
                    ValidateAudience = false,
                    ValidateActor = false,
                    ValidateIssuer = false,
                    ValidateSignatureLast = false,
                    ValidateTokenReplay = false,
                    ValidateWithLKG = false,
                    SignatureValidator = (string token, TokenValidationParameters parameters) =>
                    {
                        return new JwtSecurityToken(token);
                    }
                }, out _);
                return _accessToken;
            }
            catch (SecurityTokenInvalidLifetimeException)
            {                
                var request = new RefreshTokenRequestDto() { AccessToken = _accessToken, RefreshToken = _refreshToken };
                    
                // The URL is plain concatenation, so BaseUrl and RefreshTokenEndPoint must
                // together form a valid path.
                var response = await base.PostAsync<UserLoginResponseDto>(_apiSettings.BaseUrl + _apiSettings.RefreshTokenEndPoint, request);
                await SetTokenAsync(response.AccessToken, response.RefreshToken, _keepAuth);

                return _accessToken;

            }
        }
        else
        {
            // Missing either token clears the in-memory access token and yields null, which the
            // authentication state provider treats as signed out.
            _accessToken = null;
            return _accessToken;
        }  

    }
    /// <summary>
    /// Clears both stored and in-memory tokens; _keepAuth is left as it was.
    /// </summary>
    public async Task RemoveTokenAsync()
    {
        await _localStorageService.RemoveItemAsync(_accessTokenString);
        await _localStorageService.RemoveItemAsync(_refreshTokenString);
        _accessToken = null;
        _refreshToken = null;
    }
}
