/*
 * The three role names as string constants, for comparing role strings.
 */
namespace Telnorex.CoffreFort.Portail.Model.Constants
{
    public class UserRoleConstant
    {
        public const string SuperAdmin = "SuperAdmin";
        public const string Admin = "Admin";
        public const string User = "User";
    }
}
