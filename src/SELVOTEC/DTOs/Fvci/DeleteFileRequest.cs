/*
 * Names an application and a file path to delete; both may be null.
 */
namespace SELVOTEC.DTOs.Fvci
{
    public class DeleteFileRequest
    {
        public string? ApplicationId { get; set; }
        public string? FilePath { get; set; }
    }
}
