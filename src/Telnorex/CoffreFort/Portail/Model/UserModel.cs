/*
 * A user as listed and updated; Email doubles as the login in the URL of UpdateUserAsync.
 */
namespace Telnorex.CoffreFort.Portail.Model
{
    public class UserModel
    {
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Email { get; set; }
        public string Role { get; set; }
        public string Society { get; set; }
        public bool Active { get; set; }
    }
}
