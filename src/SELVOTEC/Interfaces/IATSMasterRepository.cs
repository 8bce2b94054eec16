/*
 * Declares lookups of ATSMaster rows by numeric DDP code and of certificate PdfData by an
 * application id string.
 */
using SELVOTEC.Models;
using SELVOTEC.Models.Fvci;

namespace SELVOTEC.Interfaces
{
    public interface IATSMasterRepository
    {
        Task<List<ATSMaster>> GetATSDataByDDPCodeAsync(int ddpCode);
        Task<PdfData> GetPdfDataByApplicationIdAsync(string applicationId);
    }
}
