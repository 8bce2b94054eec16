using SELVOTEC.Models.Fvci;

namespace SELVOTEC.DTOs.Fvci
{
    /// <summary>
    /// A draft FVCI application as sent by the client, with the sections of a stored application:
    /// no ApplicationId creates a draft, an id updates that draft. A section left out keeps what is
    /// stored; KycDocuments are managed by the uploads.
    /// </summary>
    public class DraftFvciApplicationDto : FvciApplication
    {
        public int UserId { get; set; }
    }
}
