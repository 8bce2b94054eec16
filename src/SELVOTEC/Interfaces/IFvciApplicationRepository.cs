/*
 * Declares storage for FVCI applications. It covers saving drafts under a role code, checking that
 * an application exists for a user, and listing by user and role. It also stores and fetches KYC
 * documents, submits, approves or rejects, and records ATS users and certificate details.
 */
using Microsoft.Extensions.Primitives;
using SELVOTEC.DTOs.Fvci;
using SELVOTEC.Models;
using SELVOTEC.Models.Fvci;

namespace SELVOTEC.Interfaces
{
    public interface IFvciApplicationRepository
    {
        Task<string> SaveFvciApplicationAsync(DraftFvciApplicationDto application, string role_code);
        /// <summary>
        /// Returns only a bool, so a caller that needs the record must also call
        /// GetFvciApplicationByIdAsync.
        /// </summary>
        Task<bool> ApplicationExistsForUserAsync(int userId, string applicationId);
        Task<FvciApplication> GetFvciApplicationByIdAsync(int userId, string applicationId);
        Task<List<FvciApplicationMaster>> GetApplicationListAsync(int userId, string role_code);
        Task UpdateKycDocumentsAsync(string applicationId, FvciKycDocument kycDocuments);
        Task<IEnumerable<FvciKycDocument>> GetKycDocumentsAsync(string applicationId);
        Task<FvciKycDocument> GetDocumentByPathAsync(string applicationId, string filePath);
        Task<string> SubmitApplicationAsync(int userId, string applicationId);
        /// <summary>
        /// The outcome is passed as a status string along with remarks, the acting user id and role
        /// code.
        /// </summary>
        Task<string> ApproveRejectApplicationAsync(int userId, string role_code, string applicationId, string remarks, string status);
        /// <summary>
        /// Takes the application id as an int, unlike the string id used by the earlier members, so
        /// callers must convert it.
        /// </summary>
        Task<bool> ATSSelectedUser(int applicationId, List<AtsUserModel> atsUserList, int signReqd);
        /// <summary>
        /// Certificate details, including the valid date, are passed as strings together with the
        /// asmid and acting user id.
        /// </summary>
        Task<string> ATSUpdateCertificate(int applicationId, int asmid, string cert_serial_no, string cert_validdate, string cert_thumbprint, string cert_subname, int userId);
    }
}
