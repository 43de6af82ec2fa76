/*
 * UserModel plus the password, used only by CreateUserAsync.
 */
namespace Telnorex.CoffreFort.Portail.Model
{
    public class CreateUserModel : UserModel
    {
        public string Password { get; set; }
    }
}
