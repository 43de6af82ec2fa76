/*
 * Turns a deadline notification type into a French label saying how long before the deadline the
 * notice is sent, such as SevenDays giving "7 jours avant".
 */
using Telnorex.CoffreFort.Portail.Model.Enum;

namespace Telnorex.CoffreFort.PortailWeb.Converters
{
    public static class DeadLineNotifTypeStringConverter
    {
        public static string GetDeadlineNotifTypeString(DeadLineNotifType deadline)
        {
            // Starts empty so any value not matched by a case below comes back as an empty string
            // rather than null.
            string deadlineString = "";
            switch (deadline)
            {
                case DeadLineNotifType.SevenDays:
                    deadlineString = "7 jours avant";
                    break;
                case DeadLineNotifType.FifteenDays:
                    deadlineString = "15 jours avant";
                    break;
                case DeadLineNotifType.OneMonth:
                    deadlineString = "1 mois avant";
                    break;
                case DeadLineNotifType.ThreeMonths:
                    deadlineString = "3 mois avant";
                    break;
            }

            return deadlineString;
        }
    }
}
