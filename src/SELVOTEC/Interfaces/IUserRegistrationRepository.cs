/*
 * Declares the user registration store. It covers creating a registration from a DTO, lookups by
 * email, setting the verification flag and password, and assigning a DDP. It also covers admin
 * listing, approval and rejection, with rows keyed by ur_id.
 */
using SELVOTEC.DTOs.Registration;
using SELVOTEC.Models;

namespace SELVOTEC.Interfaces
{
    public interface IUserRegistrationRepository
    {
        Task<SPResult> RegisterUserAsync(UserRegistrationDto user);
        /// <summary>
        /// When isVerified is omitted, it is passed as false.
        /// </summary>
        Task<int> GetUserRegistrationIdAsync(string email_id, bool isVerified = false);
        Task<UserRegistration> GetUserByEmailAsync(string email_id);
        Task<bool> SetVerificationFlagAsync(int ur_id);
        Task<bool> UpdatePasswordAsync(int ur_id, string hashedPassword);
        Task<bool> UpdateDDPAsync(int ur_id, int ddpId);

        /// <summary>
        /// When ddpId is omitted, it is passed as null.
        /// </summary>
        Task<List<UserRegistration>> GetAllUserRegistrations(int? ddpId = null);
        /// <summary>
        /// Approval and rejection both take the acting admin's DP id and report success as a bool.
        /// </summary>
        Task<bool> ApproveUserRegistration(int urId, int adminDpId);
        Task<bool> RejectUserRegistration(int urId, int adminDpId);
    }
}
