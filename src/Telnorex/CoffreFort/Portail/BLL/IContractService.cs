/*
 * Lists contracts and sends SendRemider calls for all contracts, one company or one contract.
 */
using Telnorex.CoffreFort.Portail.Model;

namespace Telnorex.CoffreFort.Portail.BLL
{
    public interface IContractService
    {
        Task<List<ContractModel>> GetAllContractsAsync();
        Task<int> SendRemiderAsync();
        Task<int> SendRemiderByCompanyAsync(string company);
        Task SendRemiderAsync(ContractModel contract);
    }
}
