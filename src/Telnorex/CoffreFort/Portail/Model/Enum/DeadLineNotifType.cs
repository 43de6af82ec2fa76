/*
 * Four choices, numbered by default from 0 (SevenDays) to 3 (ThreeMonths).
 */
namespace Telnorex.CoffreFort.Portail.Model.Enum
{
    public enum DeadLineNotifType
    {
        SevenDays,
        FifteenDays,
        OneMonth,
        ThreeMonths
    }
}
