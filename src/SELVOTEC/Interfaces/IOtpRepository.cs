/*
 * Declares OTP storage keyed by a nullable registration id and a nullable user id, with insert,
 * lookup and mark-used steps.
 */
using SELVOTEC.DTOs.Registration;
using System.Threading.Tasks;

namespace SELVOTEC.Interfaces
{
    public interface IOtpRepository
    {
        Task<bool> InsertOtpAsync(int? urId, int? userId, string otp, string moduleName);
        /// <summary>
        /// The nullable return type means a lookup may yield no record.
        /// </summary>
        Task<OtpRecord?> GetOtpRecordAsync(int? urId, int? userId, string otp);
        Task<bool> MarkOtpAsUsedAsync(int? urId, int? userId, string otp);
    }
}
