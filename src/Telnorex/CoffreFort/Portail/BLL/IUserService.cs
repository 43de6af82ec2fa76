/*
 * User administration calls keyed by login, plus the role and company lists; CreateUserAsync takes
 * CreateUserModel because a new user also needs a password.
 */
using Telnorex.CoffreFort.Portail.Model;

namespace Telnorex.CoffreFort.Portail.BLL
{
    public interface IUserService
    {
        Task<List<UserModel>> GetListUsersAsync();
        Task<UserModel> GetUserByLoginAsync(string login);
        Task CreateUserAsync(CreateUserModel user);
        Task UpdateUserAsync(UserModel user);
        Task DeleteUserAsync(string login);
        Task UpdatePasswordAsync(string login, string password);
        Task<List<string>> GetRolesAsync();
        Task<List<string>> GetCompaniesAsync();
    }
}
