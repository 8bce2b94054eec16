/*
 * Declares saving, loading and updating of Application records. Saving also takes the user id and
 * a permission list. Loading needs both user id and application id, and save and update return a
 * string result.
 */
using Microsoft.Extensions.Primitives;
using SELVOTEC.DTOs.Fvci;
using SELVOTEC.Models.Application;
using SELVOTEC.Models.Fvci;

namespace SELVOTEC.Interfaces
{
    public interface IApplicationRepository
    {
        Task<string> SaveFvciApplicationAsync(Models.Application.Application application, int userId, List<string> permissions);
        Task<Models.Application.Application> GetFvciApplicationByIdAsync(int userId, string applicationId);
        Task<string> UpdateApplicationAsync(Models.Application.Application application, string role_code);
    }
}
