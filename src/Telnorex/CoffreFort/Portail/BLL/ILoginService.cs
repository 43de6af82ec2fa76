/*
 * Sign-in, sign-out and reset calls; keepAuth is passed on to ITokenProvider.
 */
namespace Telnorex.CoffreFort.Portail.BLL
{
    public interface ILoginService
    {
        Task LoginAsync(string login, string password, bool keepAuth);
        Task LogOutAsync();
        Task ResetPasswordAsync(string login, string code);
    }
}
