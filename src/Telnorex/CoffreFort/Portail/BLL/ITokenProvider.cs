/*
 * Token store that LoginService fills and clears and that API calls read.
 */
namespace Telnorex.CoffreFort.Portail.BLL
{
    public interface ITokenProvider
    {
        Task SetTokenAsync(string accessToken, string refreshToken, bool keepAuth);
        Task<string?> GetTokenAsync();
        Task RemoveTokenAsync();
    }
}
