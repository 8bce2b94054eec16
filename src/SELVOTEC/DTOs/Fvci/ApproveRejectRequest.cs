using SELVOTEC.Models.Fvci;

namespace SELVOTEC.DTOs.Fvci
{
    /// <summary>
    /// The ATS users a DDP picks for an application, and whether a signature is required.
    /// </summary>
    public class ApproveRejectRequest
    {
        public int ApplicationId { get; set; }
        public List<AtsUserModel> AtsUserList { get; set; }
        public int SignReqd { get; set; }
    }
}
