/*
 * Shapes a dashboard reply: overall registration and user totals in Counts, plus one registration
 * count per country in Countries.
 */
namespace SELVOTEC.Models
{
    public class DashboardResponse
    {
        public DashboardCounts? Counts { get; set; }
        /// <summary>
        /// This property has no initializer, so it stays null until a reader or caller sets it.
        /// </summary>
        public List<CountryData> Countries { get; set; }
    }

    public class DashboardCounts
    {
        public int TotalRegistrations { get; set; }
        public int PendingRegistrations { get; set; }
        public int ApprovedRegistrations { get; set; }
        public int TotalUsers { get; set; }
    }

    public class CountryData
    {
        public string Country { get; set; }
        public int RegistrationCount { get; set; }
    }
}
