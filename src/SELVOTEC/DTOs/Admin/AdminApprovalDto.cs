/*
 * Carries a UrId and whether an admin approves it.
 */
namespace SELVOTEC.DTOs.Admin
{
    public class AdminApprovalDto
    {
        public int UrId { get; set; }
        public bool Approve { get; set; }
    }
}
