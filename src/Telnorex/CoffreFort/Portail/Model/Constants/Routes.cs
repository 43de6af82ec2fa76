/*
 * Holds a shared constant for the authentication route path.
 */
namespace Telnorex.CoffreFort.Portail.Model.Constants
{
    public class Routes
    {
        public const string AUTH_ROUTE = "/authenticate";
    }
}
