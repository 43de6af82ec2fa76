/*
 * Body of ImportTerms: raw file bytes with one DeadLineNotifType.
 */
using Telnorex.CoffreFort.Portail.Model.Enum;

namespace Telnorex.CoffreFort.Portail.Model
{
    public class ImportTermModel
    {
        public byte[] File { get; set; }
        public DeadLineNotifType DeadLineNotif { get; set; }
    }
}
