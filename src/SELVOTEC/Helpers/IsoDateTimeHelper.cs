/*
 * Maps an optional date to midnight of the following day and passes null through unchanged.
 */
namespace SELVOTEC.Helpers
{
    public static class IsoDateTimeHelper
    {
        public static DateTime? AdjustDateForDb(DateTime? date)
        {
            if (date == null)
            {
                return null;
            }

            // The time is dropped before adding a day, so 18:30 on the 5th becomes 00:00 on the
            // 6th.
            DateTime originalDate = date.Value.Date;
            return originalDate.AddDays(1);
        }
    }
}
