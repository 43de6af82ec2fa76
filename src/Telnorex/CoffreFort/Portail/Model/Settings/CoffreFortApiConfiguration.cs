/*
 * Bound from the CoffreFortApi configuration section. Services join BaseUrl and an endpoint with
 * plain +, so the slash must be in one of them: /api plus /users gives /api/users.
 */
namespace Telnorex.CoffreFort.Portail.Model.Settings
{
    public class CoffreFortApiConfiguration
    {
        public string BaseUrl { get; set; }
        public string RefreshTokenEndPoint { get; set; }
        public string LoginEndPoint { get; set; }
        public string LogOutEndPoint { get; set; }
        public string ResetPasswordEndPoint { get; set; }
        public string UserEndPoint { get; set; }
        public string RoleEndPoint { get; set; }
        public string CompanyEndPoint { get; set; }
        public string TermEndPoint { get; set; }
        public string ContractEndPoint { get; set; }
    }
}
