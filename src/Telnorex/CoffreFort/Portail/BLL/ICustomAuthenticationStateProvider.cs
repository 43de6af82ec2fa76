/*
 * Declares a state-change signal and async lookups of unique name and role.
 */
namespace Telnorex.CoffreFort.Portail.BLL
{
    public interface ICustomAuthenticationStateProvider
    {
        void StateChanged();
        Task<string> GetUniqueName();
        Task<string> GetUserRoleAsync();
    }
}
