namespace SELVOTEC.Models.Common
{
    /// <summary>
    /// Outcome of a repository call: whether it succeeded and a message.
    /// </summary>
    public class Response
    {
        public bool Status { get; set; }
        public string? Message { get; set; }
    }
}
