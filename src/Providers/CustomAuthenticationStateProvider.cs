/*
 * Turns the token from ITokenProvider into Blazor authentication state. Each
 * GetAuthenticationStateAsync call fetches the token, which may reload or refresh it, and wraps
 * its claims in a principal; an empty token or any exception gives an anonymous user.
 * GetUniqueName and GetUserRoleAsync each recompute that state rather than caching it.
 */
using Telnorex.CoffreFort.Portail.BLL;
using Microsoft.AspNetCore.Components.Authorization;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Json;
using System.IdentityModel.Tokens.Jwt;

namespace Telnorex.CoffreFort.PortailWeb.Providers;


public class CustomAuthenticationStateProvider : AuthenticationStateProvider, ICustomAuthenticationStateProvider
{
    private readonly ITokenProvider tokenService;

    public CustomAuthenticationStateProvider(ITokenProvider tokenService)
    {
        this.tokenService = tokenService;
    }

    public void StateChanged()
    {
        NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
    }

    public async Task<string> GetUniqueName()
    {
        var authState = await GetAuthenticationStateAsync();
        var userNameClaim = authState.User.Claims
            .Where(x => x.Type == "unique_name")
            .FirstOrDefault();

        return userNameClaim?.Value;
    }
    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        try
        {   
            var token = await tokenService.GetTokenAsync();
            // A non-empty authentication type such as "jwt" is what makes IsAuthenticated true;
            // the parameterless identity stays anonymous.
            var identity = string.IsNullOrEmpty(token) ? new ClaimsIdentity() : new ClaimsIdentity(ParseClaimsFromJwt(token), "jwt");
                return new AuthenticationState(new ClaimsPrincipal(identity));
        }
        catch
        {
            return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));
        }       
    }
    /// <summary>
    /// ReadJwtToken only decodes, checking neither signature nor lifetime, and keeps raw JWT claim
    /// names such as "unique_name" and "role".
    /// </summary>
    public IEnumerable<Claim> ParseClaimsFromJwt(string jwt)
    {

        var handler = new JwtSecurityTokenHandler();
        var jwtSecurityToken = handler.ReadJwtToken(jwt);
        return jwtSecurityToken.Claims;
    }
    public async Task<string> GetUserRoleAsync()
    {
        var authState = await GetAuthenticationStateAsync();
        // Only the first role claim is returned, and null when there is none.
        return authState.User.FindFirst("role")?.Value;
    }
}
