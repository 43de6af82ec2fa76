/*
 * Term calls: list and add by user login, update and delete by term id, and import a file's bytes
 * under one DeadLineNotifType.
 */
using Telnorex.CoffreFort.Portail.Model;
using Telnorex.CoffreFort.Portail.Model.Enum;

namespace Telnorex.CoffreFort.Portail.BLL
{
    public interface ITermService
    {
        Task<List<TermModel>> GetDocumentDeadLinesAsync(string login);
        Task AddTermAsync(string login, TermModel term);
        Task UpdateDocumentDeadLineAsync(TermModel term);
        Task DeleteDocumentDeadLineAsync(int id);
        Task ImportTerms(byte[] file, DeadLineNotifType deadLineNotif);
    }
}
