namespace SELVOTEC.Models.Fvci
{
    /// <summary>
    /// The investor and signer details stamped on a registration certificate.
    /// </summary>
    public class PdfData
    {
        public string? Username { get; set; }
        public string? FvciRegNo { get; set; }
        public string? Address { get; set; }
        public string? Date { get; set; }
        public string? Place { get; set; }
        public string? CertName { get; set; }
        public string? CertSignedDate { get; set; }
        public string? Reason { get; set; }
    }
}
