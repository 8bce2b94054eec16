/*
 * Declares one call, with no arguments, that returns dashboard data wrapped in a ResponseObject.
 */
using SELVOTEC.Models;

namespace SELVOTEC.Interfaces
{
    public interface IDashboardRepository
    {
        Task<ResponseObject<DashboardResponse>> GetDashboardDataAsync();
    }
}
