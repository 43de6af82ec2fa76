/*
 * Contract row from GetAllContractsAsync; IsApproved is nullable, so it has three states.
 */
namespace Telnorex.CoffreFort.Portail.Model
{
    public class ContractModel
    {
        public string Name { get; set; }
        public string UserLogin { get; set; }
        public string UserCompanie { get; set; }
        public bool? IsApproved { get; set; }
    }
}
