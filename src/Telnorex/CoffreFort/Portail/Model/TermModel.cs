/*
 * One term: Id picks the target in update and delete, and LimitDate may be null.
 */
using Telnorex.CoffreFort.Portail.Model.Enum;

namespace Telnorex.CoffreFort.Portail.Model
{
    public class TermModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime? LimitDate { get; set; }
        public DeadLineNotifType DeadLineNotif { get; set; }
    }
}
