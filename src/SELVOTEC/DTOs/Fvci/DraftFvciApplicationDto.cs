namespace SELVOTEC.DTOs.Fvci
{
    /// <summary>
    /// A draft FVCI application as sent by the client.
    /// </summary>
    public class DraftFvciApplicationDto
    {
        public int UserId { get; set; }
    }
}
